/// <summary>
/// One round record grade. Ids start at 220000 (id - 220000 is the grade's index).
/// </summary>
public class DT_Record_Info
{
    public int m_PlayerLeagueID;
    public int m_RewardRank;
    public int m_RewardItemID;
    public int m_RewardValue;
    public string m_RankIconFileName;
}

public class CDT_RecordManager : CDT_Manager<DT_Record_Info>
{
    public CDT_RecordManager() : base("DT_Record")
    {
    }
}
