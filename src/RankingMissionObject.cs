using UnityEngine;

/// <summary>
/// 골인 순위 미션.
/// 1. 몇등으로 골인하면 될 경우 몇등으로 골인했는지 체크.
/// </summary>	
public class RankingMissionObject : MissionObject
{
	/// <summary>
	/// 골인 순위
	/// </summary>
	public int		ranking;

    public override float GetCompletePercent ()
	{
		return complete ? 1.0f : 0.0f;
	}

	/// <summary>
	/// 골인지점 관련 프로세스 처리
	/// </summary>
	/// <param name="result">Result.</param>
	protected override void OnHeroineGoal(object result)
	{
		base.OnHeroineGoal (result);

		if (ranking >= PlayMng.Instance.heroinePlayer.ranking)
		{	// 골인 지점에서 미션 처리
			Complete();
		}
	}
}
