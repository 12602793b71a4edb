/// <summary>
/// A recorded control of the heroine.
/// </summary>
public enum ControlType {
	MoveUp,
	MoveDown,
	UseSkill,
	Impact,
	EnterEnvObstacle,
	LeftEnvObstacle,
	Goal,
}

/// <summary>
/// A recorded control of the heroine at a frame (HeroinePlayer records it, RecordedPlayer replays it).
/// </summary>
[System.Serializable]
public class ControlRecordKey : RecordKey
{
	public ControlType type;

	public ControlRecordKey(float _frame, ControlType _type)
		: base(_frame)
	{
		type = _type;
	}
}
