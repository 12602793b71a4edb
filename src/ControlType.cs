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
