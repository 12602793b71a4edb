using UnityEngine;

/// <summary>
/// Settings handed over to start a round.
/// </summary>
public class StartGameInfo
{
    public string theme;
    public string mapfile;
    public int mapId;
    public PlayerData heroineData;
    public EventBinaryRecorderData[] recordEventBinaryData;
    public int[] equipedHeroineParts;
    public CharacterData heroineCharData;
    public long[] otherPlayerUKey;
    public GameMissionInfo missionInfo;
    public long[] facebookIds;
    public bool[] arStar;
}
