using UnityEngine;

/// <summary>
/// 랜덤 부스터 미션.
/// - 로드 시점을 기억해두고, 이 이후에 몇개를 사용하는지 체크 한다.
/// </summary>	
public class RandomItemMissionObject : MissionObject
{
	/// <summary>
	/// 부스터 식별자.
	/// 이 이후에 몇개를 사용하는지 체크한다.
	/// </summary>
	public int 		itemId;
	/// <summary>
	/// Number of uses needed to complete.
	/// </summary>
	public int 		useNum;

	/// <summary>
	/// 현재 아이템 이용 횟수 - 필요한 횟수면 미션 완료
	/// </summary>
	private int    curUsedNum;

    // ---------------------------------------------------
    // name:visibleProgress
    // desc:진행상황 표시 여부
    // ---------------------------------------------------
    public override bool visibleProgress { get { return true; } }
    // ---------------------------------------------------
    // name:maxNum
    // desc:미션의 최대 양
    // ---------------------------------------------------
    public override int maxNum { get { return useNum; } }
    // ---------------------------------------------------
    // name:curNum
    // desc:미션의 진행률
    // ---------------------------------------------------
    public override int curNum
    {
        get
        {
            return curUsedNum;
        }
    }

    public override float GetCompletePercent ()
	{
		// A negative count or a zero target is logged and reported as 0% instead of being divided.
		if (useNum <= 0 || curUsedNum < 0)
		{
			Debug.LogError("Mission object error!!. Invalid useNum: " + useNum + ", cur: " + curUsedNum + ", name: " + name + ", id: " + id + ", type: " + GetType());
			return 0.0f;
		}
		return (float)curUsedNum / (float)useNum;
    }

	// ---------------------------------------------------
	// name : RegistToObserver
	// desc : 관찰자를 등록하는 함수.
	// ---------------------------------------------------
	protected override void RegistToObserver ()
	{
		base.RegistToObserver ();

		PlayMng.Instance.RegistObserver (this, OnUsedItem, PlayMng.Event.HeroineUsedItem);
	}

	// ---------------------------------------------------
	// name : DeregistToObserver
	// desc : 관찰자를 제거하는 함수.
	// ---------------------------------------------------
	protected override void DeregistFromObserver ()
	{
		base.DeregistFromObserver ();

		if (PlayMng.Instance != null)
		{
			PlayMng.Instance.DeregistObserver (this, PlayMng.Event.HeroineUsedItem);
		}
	}

	/// <summary>
	/// [관찰] 주인공이 아이템을 사용함
	/// </summary>
	private void OnUsedItem (object result)
	{
		int itemId = (int)result;
		
		// Only the configured item counts, yet the completion check below runs on every item use.
		if (this.itemId == itemId)
		{	// 만약 등록한 아이템 번호와 같다면 카운트
			curUsedNum++;
		}
		
		if (curUsedNum >= useNum)
		{	// 특정 숫자만큼 사용했다면 클리어
			Complete();
		}
	}
}
