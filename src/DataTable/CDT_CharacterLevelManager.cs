/// <summary>
/// One level of one toy. The file's rows also carry the racing stats that
/// TestPlayMng.ParsingCharacterLevelData reads.
/// </summary>
public class DT_CharacterLevel_Info
{
    public int m_CharacterID;
    public int m_Level;
    public int m_LevelUpCostValue;
}

public class CDT_CharacterLevelManager : CDT_Manager<DT_CharacterLevel_Info>
{
    public CDT_CharacterLevelManager() : base("DT_CharacterLevel")
    {
    }
}
