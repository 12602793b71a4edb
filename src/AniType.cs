/// <summary>
/// Character animations; each name is the clip name played through ToString. PlayMng.animationOrder
/// gives each its priority; the PlayMng prefab keeps AniType order, so a later member plays over an
/// earlier one. Size is the count and stays last.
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
