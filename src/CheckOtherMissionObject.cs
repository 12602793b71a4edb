using UnityEngine;
using System.Collections;

/// <summary>
/// 상대방 성공을 체크하는 미션 객체.
/// 4 Min Problem - #008. 미션 연구.
/// </summary>	
public class CheckOtherMissionObject : MissionObject
{
    public enum WinType { Win, Lose }
    /// <summary>
    /// 승부 결과.
    /// </summary>
	public WinType          winType;

    public enum Target         { Rank1 = 0, Rank2, Rank3, Rank4, SpecCharacter }
    /// <summary>
    /// 비교 대상.
    /// </summary>
    public Target           target;
    /// <summary>
    /// 특정 캐릭터 승리 일 때 비교 대상의 캐릭터 id
    /// </summary>
    public int              targetCharId;
    /// <summary>
    /// 특정 캐릭터 승리 일 때 비교 대상과의 최소 시간 차이
    /// </summary>
    public float            minGapTime;
    /// <summary>
    /// 특정 캐릭터 승리 일 때 비교 대상과의 최대 시간 차이
    /// </summary>
    public float            maxGapTime;

    /// <summary>
    /// 주인공의 골인 시간
    /// </summary>
    float heroineGoalTime = 0f;
    /// <summary>
    /// 주인공 골인 체크
    /// </summary>
    bool heroineGoal = false;


    /// <summary>
    /// 찾는 캐릭터 플레이어 골인 체크
    /// </summary>
    bool foundTarget = false;
    /// <summary>
    /// 찾는 캐릭터 플레이어 골인 시간
    /// </summary>
    float targetTime = 0f;

    /// <summary>
    /// 주인공의 랭킹
    /// </summary>
    int heroineRanking = 0;

    // ---------------------------------------------------
	// name : GetCompletePercent
	// desc : 
	// ---------------------------------------------------
    public override float GetCompletePercent()
	{
		return complete ? 1.0f : 0.0f;
	}

    /// <summary>
    /// 주인공 패배 미션이면 비교 대상이 주인공보다 먼저 골인했는지와 골인 시간 차를 체크.
    /// </summary>
    /// <param name="result"></param>
    protected override void OnHeroineGoal(object result)
    {
        // Only Lose missions are judged at the heroine's own goal; Win missions wait for other
        // players through OnPlayerGoalIn.
        if (winType == WinType.Lose )
        {
            base.OnHeroineGoal(result);

            // 1. 일단 비교 대상이 주인공의 랭킹보다 아래에 있는지 체크하고
            int targetRank = 0;  // 비교대상의 랭킹
            switch (target)
            {
                case Target.Rank1:
                case Target.Rank2:
                case Target.Rank3:
                case Target.Rank4:
                    // Rank1..Rank4 are 0..3, so the ranking to look for is one higher, e.g. Rank2
                    // means ranking 2.
                    targetRank = (int)target + 1;

                    // If the heroine holds the target rank herself there is no other player to
                    // lose to, so the mission fails.
                    if (PlayMng.Instance.heroinePlayer.ranking == targetRank)
                    {
                        return;
                    }
                    else
                    {
                        // 탑승자의 타겟 랭킹과 일치하는 캐릭터 찾기
                        int i = 0;
                        for (; i < PlayMng.Instance.playerNum; i++)
                        {
                            if (PlayMng.Instance.players[i].ranking == targetRank)
                            {
                                break;
                            }
                        }
                        // The loop stops early on a match, so i reaching playerNum means no player
                        // holds that rank.
                        if (i < PlayMng.Instance.playerNum)
                        {
                            // 타겟의 골인 시간 기억
                            targetTime = PlayMng.Instance.players[i].goalTime;
                            
                        }
                        else
                        {
                            Debug.LogError("Mission error!! Invalid player index: " + i + ", player num: " + PlayMng.Instance.playerNum);
                            return;
                        }
                    }

                    break;
                case Target.SpecCharacter:
                    // 특정 캐릭터가 주인공보다 등수가 높은지 체크
                    int heroineRank = PlayMng.Instance.heroinePlayer.ranking;
                    bool foundChar = false;
                    for (int j = 0; j < PlayMng.Instance.playerNum; j++)
                    {
                        Character player = PlayMng.Instance.players[j];
                        // The heroine is skipped, and the target must have a better (lower)
                        // ranking than her to count as beating her.
                        if (!PlayMng.Instance.IsHeroine(player) && player.source.characterId == targetCharId && heroineRank > player.ranking)
                        {
                            foundChar = true;
                            // 타겟의 골인 시간 기억
                            targetTime = player.goalTime;
                            break;
                        }
                    }
                    if (!foundChar)
                    {
                        return;
                    }
                    break;
            }

            // 주인공 골인 시간이 시간 내에 골인하는지 체크
            // 주인공 골인 시간 잡아낸 후 이하 과정 시행
            float heroineGoalTime = PlayMng.Instance.heroinePlayer.goalTime;
            // For Lose the heroine must finish between minGapTime and maxGapTime after the target.
            // The 0.0001 slack keeps float rounding at the bounds from failing an exact match,
            // e.g. target 60, gaps 1..3, heroine 61 to 63 passes.
            if (heroineGoalTime >= targetTime + minGapTime - 0.0001f && heroineGoalTime <= targetTime + maxGapTime + 0.0001f)
            {
                Complete();
            }
        }
    }

	// ---------------------------------------------------
	// name : RegistToObserver
	// desc : 관찰자를 등록하는 함수.
	// ---------------------------------------------------
	protected override void RegistToObserver ()
	{
		base.RegistToObserver ();

		// Only Win missions need every player's goal event. Lose missions are judged from the
		// heroine goal handled in the base class.
		switch (winType)
		{
			case WinType.Win:
				PlayMng.Instance.RegistObserver(this, OnPlayerGoalIn, PlayMng.Event.Goal);
				break;
		}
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
			switch (winType)
			{
				case WinType.Win:
					PlayMng.Instance.DeregistObserver (this, PlayMng.Event.Goal);
					break;
			}
		}
	}

    /// <summary>
    /// [관찰] 플레이어들이 골인
    /// </summary>
    private void OnPlayerGoalIn(object result)
    {
        // 완료 시 바로 쳐내고 리턴.
        if (complete)
            return;
        // The Goal event is expected to carry the Character that finished.
        var player = result as Character;

        if (PlayMng.Instance.IsHeroine(player))
        {
            heroineGoal = true;
            heroineGoalTime = player.goalTime;
            heroineRanking = player.ranking;

            // 주인공이 패배하는걸 맞추는 미션이면
            if(winType == WinType.Lose)
            {
                // This branch only matters for Lose, which never registers Goal, so in practice a
                // Win heroine always starts the wait coroutine.
                didGoalProc = true;
            }
            else
            StartCoroutine("WaitForOtherPlayerGoal");

        }
        else
        {
            switch (target)
            {
                case Target.Rank1:
                case Target.Rank2:
                case Target.Rank3:
                case Target.Rank4:
                    int targetRank = (int)target + 1;
                    // Only the player holding the target rank is remembered. Other finishers are
                    // ignored.
                    if (player.ranking != targetRank)
                    {
                        return;
                    }
                    else
                    {
                        // 찾는 캐릭터가 골인했다
                        foundTarget = true;
                        // 캐릭터의 골인 시간을 기억한다.
                        targetTime = player.goalTime;
                    }

                    break;
                case Target.SpecCharacter:
                    if (player.source.characterId != targetCharId)
                    {
                        return;
                    }
                    else
                    {
                        // 찾는 캐릭터가 골인했다
                        foundTarget = true;
                        // 캐릭터의 골인 시간을 기억한다.
                        targetTime = player.goalTime;
                    }


                    break;
            }
        }
        // Reached on either arrival order: the heroine first, then the target, or the other way
        // round.
        if (heroineGoal && foundTarget)
        {
            // For Win the heroine must finish between minGapTime and maxGapTime before the target,
            // with 0.0001 slack for float rounding. E.g. target 60, gaps 1..3: heroine 57 to 59
            // passes.
            if (heroineGoalTime <= targetTime - minGapTime + 0.0001f &&
                            heroineGoalTime >= targetTime - maxGapTime - 0.0001f)
            {
                // The timeout is no longer needed once the mission has succeeded.
                StopCoroutine("WaitForOtherPlayerGoal");
                didGoalProc = true;
                Complete();
            }
        }

    }//OnPlayerGoalIn


    private IEnumerator WaitForOtherPlayerGoal()
    {
        yield return new WaitForSeconds(maxGapTime);
        didGoalProc = true;
    }
}//클래스
