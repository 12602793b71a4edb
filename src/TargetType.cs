/// <summary>
/// Whom an attribute applies to.
/// </summary>
public enum TargetType {
	Me,
	NotMe,
	Specified,
}
