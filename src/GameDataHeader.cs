/// <summary>
/// Header of a game data entry; GameEntry returns none by default.
/// </summary>
public class GameDataHeader
{
}
