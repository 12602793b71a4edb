/// <summary>
/// One player level, ordered by ascending m_MinExp.
/// </summary>
public class DT_PlayerLevel_Info
{
    public int m_PlayerLevel;
    public int m_MinExp;
    public int m_SlotCount;
}

public class CDT_PlayerLevelManager : CDT_Manager<DT_PlayerLevel_Info>
{
    public CDT_PlayerLevelManager() : base("DT_PlayerLevel")
    {
    }
}
