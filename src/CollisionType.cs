/// <summary>
/// What a character collided with.
/// </summary>
public enum CollisionType {
	Coin,
	Star,
	Item,
	RandomItem,
	Environment,
	Obstruction,
	Obstruct_SurfNormal,
	Obstruct_Reflection,
	CrashObstruction,
	Ghost,
	SpiderCut,
	SpiderDrop,
}
