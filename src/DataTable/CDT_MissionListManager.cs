/// <summary>
/// One stage mission.
/// </summary>
public class DT_MissionList_Info
{
    public string m_MissionDescription;
    public string m_MissionDescription_ENG;
    public string m_MissionIconFileName;
}

public class CDT_MissionListManager : CDT_Manager<DT_MissionList_Info>
{
    /// <summary>
    /// Reads table "DT_MissionList"; its rows carry no m_ID field.
    /// </summary>
    public CDT_MissionListManager() : base("DT_MissionList")
    {
    }
}
