/// <summary>
/// The playable characters; the value plus 10000 is the character id.
/// </summary>
public enum CHARACTERS {
	Colette,
	Walter,
	Pierre,
}
