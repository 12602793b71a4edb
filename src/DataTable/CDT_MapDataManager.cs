/// <summary>
/// One stage. Ids start at 60000 (id - 60000 is the stage's index); m_ReplayLogic is the bot
/// logic as JSON.
/// </summary>
public class DT_MapData_Info
{
    public int m_ID;
    public short m_MapFile;
    public string m_ThemeFile;
    public string m_ThemeName;
    public string m_ThemeNumber;
    public string m_StageName;
    public string m_StageNumber;
    public int m_Fuel;
    public int m_StageMissionID;
    public int m_StageRewardID;
    public string m_ReplayLogic;
}

public class CDT_MapDataManager : CDT_Manager<DT_MapData_Info>
{
    public CDT_MapDataManager() : base("DT_MapData")
    {
    }
}
