using UnityEngine;

/// <summary>
/// 부스터 미션.
/// - 로드 시점을 기억해두고, 이 이후에 몇개를 사용하는지 체크 한다.
/// </summary>	
public class BoosterMissionObject : MissionObject
{
    /// <summary>
    /// 필요한 부스터 갯수
    /// </summary>
    public int boosterNum;
    
    // ---------------------------------------------------
    // name:visibleProgress
    // desc:진행상황 표시 여부
    // ---------------------------------------------------
    public override bool	visibleProgress	{ get { return true; } }
    // ---------------------------------------------------
    // name:maxNum
    // desc:미션의 최대 양
    // ---------------------------------------------------
    public override int		maxNum			{ get { return boosterNum; } }
    // ---------------------------------------------------
    // name:curNum
    // desc:미션의 진행률
    // ---------------------------------------------------
    public override int curNum
    {
        get
        {
            return curBoosterNum;
        }
    }

    /// <summary>
    /// 현재 부스터를 사용한 횟수
    /// </summary>
    private int curBoosterNum;
	
	/// <summary>
	/// 미션 조건을 확인.
	/// </summary>
	private bool condition;
    /// <summary>
    /// Name of the event that opens the counting window. Left empty, counting is on from
    /// registration and never waits for an event.
    /// </summary>
    public string onConditionEventName = string.Empty;
    /// <summary>
    /// Name of the event that closes the counting window. Boosters used while it is closed are not
    /// counted until the on event fires again.
    /// </summary>
    public string offConditionEventName = string.Empty;

	public override float GetCompletePercent ()
	{
		// A zero or negative target cannot be divided into, so it is logged and reported as 0%
		// instead.
		if (boosterNum <= 0)
		{
			Debug.LogError("Mission object error!!. Invalid interactionNum: " + boosterNum + ", name: " + name + ", id: " + id + ", type: " + GetType());
			return 0.0f;
		}
		// Capped at 1 because curBoosterNum is clamped on completion, e.g. 3 of 5 boosters gives
		// 0.6.
		return (float)curBoosterNum / (float)boosterNum;
	}
	
	// ---------------------------------------------------
	// name : RegistToObserver
	// desc : 관찰자를 등록하는 함수.
	// ---------------------------------------------------
	protected override void RegistToObserver ()
	{
		base.RegistToObserver ();
		
		PlayMng.Instance.RegistObserver (this, OnHeroineBooster, PlayMng.Event.HeroineUsedBooster);
        PlayMng.Instance.RegistObserver(this, OnEventOccurred, PlayMng.Event.OccurredEvent);

        // With no on-condition event there is nothing to wait for, so counting starts right away.
        if (string.IsNullOrEmpty(onConditionEventName))
            condition = true;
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
            PlayMng.Instance.DeregistObserver(this, PlayMng.Event.HeroineUsedBooster);
            PlayMng.Instance.DeregistObserver(this, PlayMng.Event.OccurredEvent);
        }
	}

	/// <summary>
	/// [관찰] 주인공이 부스터를 사용
	/// </summary>
	private void OnHeroineBooster (object result)
	{
		// 특정 이벤트가 발생한 후부터 사용한 부스터를 미션에 체크할 수 있도록 수정.
		// OnEventOccurred 함수로 condition에 대한 부울값을 받아온다.
		if (condition)
		{
			curBoosterNum++;
			
			// The count is clamped to the target so curNum never shows more than maxNum once
			// complete.
			if (boosterNum <= curBoosterNum)
			{
                curBoosterNum = boosterNum;
				Complete ();
			}
		}
	}
    /// <summary>
    /// [관찰] 이벤트가 발생
    /// </summary>
    private void OnEventOccurred(object result)
    {
        // OccurredEvent is expected to carry the event name as a string; any other payload throws
        // here.
        string occurredEventName = (string)result;

        // 이벤트 조건이 false 인데
        // 이벤트 on 조건과 일치하는 이벤트 발생 시 
        if (!condition && string.Compare(occurredEventName, onConditionEventName) == 0)
        {
            condition = true;
        }

        // 이벤트 조건이 true 인데
        // 이벤트 off 조건과 일치하는 이벤트 발생 시 
        else if (condition && string.Compare(occurredEventName, offConditionEventName) == 0)
        {
            condition = false;
        }
    }
}
