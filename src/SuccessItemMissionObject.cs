using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 아이템 성공 미션
/// </summary>	
public class SuccessItemMissionObject : MissionObject
{
    /// <summary>
    /// 성공시키는 아이템 종류
    /// </summary>
    public enum SUCCESS_ITEM_TYPE
    {
        MISSILE,
        SHIELD,
        LASER
    }
    public SUCCESS_ITEM_TYPE successType;
    /// <summary>
    /// 아이템을 꽂을 대상
    /// </summary>
    public int targetCharId;

    /// <summary>
    /// 목표 대상 아이템 갯수
    /// </summary>
    public int       targetNum;
    /// <summary>
    /// 목표 성공 횟수
    /// </summary>
    public int       successNum;
    /// <summary>
    /// 현재 성공 횟수
    /// </summary>
    private int curSuccess;

    /// <summary>
    /// 충돌한 아이템별 충돌한 캐릭터
    /// </summary>
    private Dictionary<int, List<Character>> dicColChar = new Dictionary<int, List<Character>>();

    // ---------------------------------------------------
    // name:visibleProgress
    // desc:진행상황 표시 여부
    // ---------------------------------------------------
    public override bool visibleProgress { get { return true; } }
    // ---------------------------------------------------
    // name:maxNum
    // desc:미션의 최대 양
    // ---------------------------------------------------
    public override int maxNum { get { return successNum; } }
    // ---------------------------------------------------
    // name:curNum
    // desc:미션의 진행률
    // ---------------------------------------------------
    public override int     curNum { get { return curSuccess; } }

    public override float GetCompletePercent()
	{
		if (successNum <= 0)
		{
			Debug.LogError("Mission object error!!. Invalid successNum: " + successNum + ", cur: " + curSuccess + ", name: " + name + ", id: " + id + ", type: " + GetType());
			return 0.0f;
		}
		return (float)curSuccess / (float)successNum;
	}

	// ---------------------------------------------------
	// name : RegistToObserver
	// desc : 관찰자를 등록하는 함수.
	// ---------------------------------------------------
	protected override void RegistToObserver()
	{
		base.RegistToObserver ();

		PlayMng.Instance.RegistObserver(this, OnItemCollided, PlayMng.Event.ItemCollided);
    }

    // ---------------------------------------------------
    // name : DeregistToObserver
    // desc : 관찰자를 제거하는 함수.
    // ---------------------------------------------------
    protected override void DeregistFromObserver()
    {
        base.DeregistFromObserver ();

		if (PlayMng.Instance != null)
        {
			PlayMng.Instance.DeregistObserver(this, PlayMng.Event.ItemCollided);
        }
    }

    private void OnItemCollided(object result)
    {
        // 완료 시 바로 쳐내고 리턴.
        if (complete)
            return;
        Parameter param = result as Parameter;
        if (param == null)
        {
            Debug.LogError("Invalid parameter.");
            return;
        }

        // Events for other item types are ignored.
        if (param.itemType != successType)
            return;

        switch (successType)
        {
            case SUCCESS_ITEM_TYPE.MISSILE:
            case SUCCESS_ITEM_TYPE.LASER:
                if (param.lstChar == null || param.itemId < 0)
                    return;
                List<Character> tempChar;

                // A target id of 0 means any character hit counts. Otherwise the stored id is one
                // higher than the character id it selects, e.g. 3 selects characterId 2.
                if (targetCharId == 0)
                {
                    tempChar = param.lstChar;
                }
                else
                {
                    tempChar = new List<Character>();
                    int charId = targetCharId - 1;
                    for (int i = 0; i < param.lstChar.Count; i++)
                    {
                        Character curChar = param.lstChar[i];
                        if (curChar.source.characterId == charId)
                        {
                            tempChar.Add(curChar);
                        }
                    }
                }


                // Hits are gathered per fired item and each character counts once, so repeat hits
                // on the same character don't inflate the total.
                if (dicColChar.ContainsKey(param.itemId))
                {
                    List<Character> lst = dicColChar[param.itemId];
                    // 이미 목표 갯수에 도달한 아이템은 다시 세지 않음.
                    if (lst.Count >= targetNum)
                        break;
                    for (int i = 0; i < tempChar.Count; i++)
                    {
                        // 해당 캐릭터 충돌 없으면 추가.
                        if (!lst.Contains(tempChar[i]))
                            lst.Add(tempChar[i]);
                    }
                }
                else
                {
                    // Holds the list passed in, not a copy, when no target is set, so later
                    // additions change the event's list too.
                    dicColChar.Add(param.itemId, tempChar);
                }
            
                // 해당 아이템 충돌 체크가 완료 되었는지 체크.
                if (dicColChar[param.itemId].Count >= targetNum)
                   Increase();
                break;
            case SUCCESS_ITEM_TYPE.SHIELD:
                // Every shield event counts as one success with no per-target check.
                Increase();
                break;
        }
    }
    /// <summary>
    /// 성공 횟수 증가.
    /// </summary>
    private void Increase()
    {
        curSuccess++;

        if (curSuccess >= successNum)
        {
            Complete();
        }
    }

    /// <summary>
    /// 충돌 변수 넘길 구조체
    /// </summary>
    public class Parameter
    {
        public SuccessItemMissionObject.SUCCESS_ITEM_TYPE itemType;
        public int itemId;
        public List<Character> lstChar;

        public Parameter(SuccessItemMissionObject.SUCCESS_ITEM_TYPE _itemType, int _itemId, List<Character> _lstChar)
        {
            itemType = _itemType;
            itemId = _itemId;
            lstChar = _lstChar;
        }
    }
}
