using UnityEngine;

/// <summary>
/// 오브젝트 관련 미션
/// 1. 장애물에 부딪친 횟수
/// 2. 타입별 오브젝트에 부딪힌 횟수
/// </summary>	
public class MapObjectMissionObject : MissionObject
{
    /// <summary>
    /// 체크할 비교 타입
    /// </summary>
    public enum CompareType
    {
        Equal = 0
       ,Less
       ,LessOr
       ,GreatOr
       ,Great
    }

    /// <summary>
    /// 장애물 종류
    /// </summary>
    public CollisionType obstacleType;
    /// <summary>
    /// 비교 타입
    /// </summary>
    public CompareType  compareType;
    /// <summary>
    /// 장애물 부딪힌 횟수
    /// </summary>
    public int          interactionNum;
    /// <summary>
    /// 현재 장애물에 부딪힌 횟수
    /// </summary>
    private int curInteractionNum;
    // ---------------------------------------------------
    // name:visibleProgress
    // desc:진행상황 표시 여부
    // ---------------------------------------------------
    public override bool visibleProgress { get { return true; } }
    // ---------------------------------------------------
    // name:maxNum
    // desc:미션의 최대 양
    // ---------------------------------------------------
    public override int maxNum { get { return interactionNum; } }
    // ---------------------------------------------------
    // name:curNum
    // desc:미션의 진행률
    // ---------------------------------------------------
    public override int     curNum { get { return curInteractionNum; } }

    public override float GetCompletePercent()
	{
		switch (compareType)
		{
		case CompareType.Less:
            // Less and LessOr read as fully done while still under the limit, and drop to 0 once
            // it is passed.
            return (curInteractionNum < interactionNum) ? 1.0f : 0.0f;
		case CompareType.LessOr:
            return (curInteractionNum <= interactionNum) ? 1.0f : 0.0f;
		case CompareType.GreatOr:
			// Guards the divide by zero: with no hits required, GreatOr is always reported as
			// done.
			return interactionNum == 0.0f ? 1.0f : (float)curInteractionNum / (float)interactionNum;
		case CompareType.Great:
			// Great needs one hit beyond interactionNum, so the target used here is interactionNum
			// + 1, e.g. 3 hits against 2 reads 1.0.
			return (float)curInteractionNum / ((float)interactionNum + 1.0f);
		default:
			// For Equal, overshooting the exact count reads as 0, and a zero target follows the
			// complete flag.
			return interactionNum == 0.0f ? (complete ? 1.0f : 0.0f) : 
                (curInteractionNum <= interactionNum ? ((float)curInteractionNum / (float)interactionNum) : 0.0f);
		}
	}

	// ---------------------------------------------------
	// name : RegistToObserver
	// desc : 관찰자를 등록하는 함수.
	// ---------------------------------------------------
	protected override void RegistToObserver()
    {
        base.RegistToObserver();

        // Environment missions track time spent in the environment rather than collision counts,
        // so they listen to a different event.
        if (obstacleType == CollisionType.Environment)
		{	// 주인공이 환경에 충돌하면 충돌 시간 체크
			PlayMng.Instance.RegistObserver(this, OnHeroineStayEnvChangedTime, PlayMng.Event.HeroineStayEnvChangedTime);
		}
		else
		{
			PlayMng.Instance.RegistObserver(this, OnHeroineCollision, PlayMng.Event.HeroineCollision);
            // Coin missions listen to collisions as well as coin pickups, so both routes add to
            // the same counter.
            if(obstacleType == CollisionType.Coin)
            {
                PlayMng.Instance.RegistObserver(this, OnHeroineGotCoinItem, PlayMng.Event.GotCoin);
            }
		}
    }

    // ---------------------------------------------------
    // name : DeregistToObserver
    // desc : 관찰자를 제거하는 함수.
    // ---------------------------------------------------
    protected override void DeregistFromObserver()
    {
        base.DeregistFromObserver();

        if (PlayMng.Instance != null)
        {
			if (obstacleType == CollisionType.Environment)
			{
				PlayMng.Instance.DeregistObserver(this, PlayMng.Event.HeroineStayEnvChangedTime);
			}
			else
			{
				PlayMng.Instance.DeregistObserver(this, PlayMng.Event.HeroineCollision);
                if (obstacleType == CollisionType.Coin)
                {
                    PlayMng.Instance.DeregistObserver(this, PlayMng.Event.GotCoin);
                }
			}
        }
    }

	/// <summary>
	/// [관찰] 주인공이 환경 위에 머무르고 있는 시간이 변경됨
	/// </summary>
	private void OnHeroineStayEnvChangedTime(object result)
	{
		// The payload is a boxed float; it is unboxed as float, then truncated, so 2.9 seconds
		// counts as 2.
		curInteractionNum = (int)(float)result;

		// Only the "at least" comparisons can complete mid-race. Less, LessOr and Equal are
		// decided at the goal.
		switch (compareType)
		{
		case CompareType.GreatOr:
			if (curInteractionNum >= interactionNum)
			{
				Complete();
			}
			break;
		case CompareType.Great:
			if (curInteractionNum > interactionNum)
			{
				Complete();
			}
			break;
		}
	}

    /// <summary>
    /// [관찰] 주인공이 코인 획득
    /// </summary>
    private void OnHeroineGotCoinItem(object result)
    {
        // Adds the coin amount carried by the event, not 1 per pickup.
        int coin = (int)result;
        curInteractionNum += coin;

        switch (compareType)
        {
            case CompareType.GreatOr:
                if (curInteractionNum >= interactionNum)
                {
                    Complete();
                }
                break;
            case CompareType.Great:
                if (curInteractionNum > interactionNum)
                {
                    Complete();
                }
                break;
        }
    }
    /// <summary>
    /// [관찰] 주인공이 어떤 물건에 충돌
    /// </summary>
	private void OnHeroineCollision(object result)
	{
		CollisionType colType = (CollisionType)((int)result);

        // 전방 방어막과 투사체 반사는 장애 횟수 카운트에서 제외
        if(colType == CollisionType.Obstruct_SurfNormal || colType == CollisionType.Obstruct_Reflection)
        {
            return;
        }

		if (obstacleType == colType)
		{
			curInteractionNum++;

			switch (compareType)
			{
			case CompareType.GreatOr:
				if (curInteractionNum >= interactionNum)
				{
					Complete();
				}
				break;
			case CompareType.Great:
				if (curInteractionNum > interactionNum)
				{
					Complete();
				}
				break;
			}
		}
	}

	/// <summary>
	/// 골인지점 관련 프로세스 처리
	/// </summary>
	/// <param name="result">Result.</param>
	protected override void OnHeroineGoal(object result)
	{
		base.OnHeroineGoal (result);

        // The upper-bound comparisons and Equal are settled only at the finish, from the final
        // count.
        switch (compareType)
        {
            case CompareType.Less:
                if (curInteractionNum < interactionNum)
                {
                    Complete();
                }
                break;
            case CompareType.LessOr:
                if (curInteractionNum <= interactionNum)
                {
                    Complete();
                }
                break;
            case CompareType.Equal:
                if (curInteractionNum == interactionNum)
                {
                    Complete();
                }
                break;
        }
	}
}
