/// <summary>
/// One league, keyed by m_LevelKey; table order is league order.
/// </summary>
public class DT_Ranking_Level_Info
{
    public int m_LevelKey;
    public string m_LevelName;
    public string m_LevelIconName;
    public int m_MinPoint;
    public int m_MaxPoint;
    public string m_ReplayCategoryName;
}

public class CDT_Ranking_LevelManager : CDT_Manager<DT_Ranking_Level_Info>
{
    public CDT_Ranking_LevelManager() : base("DT_Ranking_Level")
    {
    }
}
