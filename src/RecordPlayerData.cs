/// <summary>
/// One recorded run: the player and its keys in ascending frame order. A struct, so a holder's
/// field can be filled member by member without constructing it first.
/// </summary>
public struct RecordPlayerData
{
    public PlayerData player;
    public RecordKey[] keys;
}
