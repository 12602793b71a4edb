/// <summary>
/// 정해진 시간내 골인 미션.
/// 4 Min Problem - #008. 미션 연구.
/// </summary>	
public class GoalTimeMissionObject : MissionObject
{
	/// <summary>
	/// 골인 가능한 최단 시간 
	/// </summary>
    public float        minGoalTime;
	/// <summary>
	/// 골인 가능한 최장 시간
	/// </summary>
    public float        maxGoalTime;

	// ---------------------------------------------------
	// name : GetCompletePercent
	// desc : 
	// ---------------------------------------------------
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

        float heroineGoalTime = PlayMng.Instance.heroinePlayer.goalTime;
        // Both bounds are inclusive, in the same units as goalTime.
        if (heroineGoalTime >= minGoalTime && heroineGoalTime <= maxGoalTime)
        {
            Complete();
        }
    }
}
