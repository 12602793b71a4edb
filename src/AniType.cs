/// <summary>
/// Character animations; each name is the clip name played through ToString. A later member has a
/// higher priority under the default animation order. Size is the count and stays last.
/// </summary>
public enum AniType {
	None,
	MoveDown,
	MoveUp,
	MoveUp_UI,
	Standing,
	Stun,
	GoalIn,
	Size,
}
