/// <summary>
/// One weekly reset time, as an offset from Monday 00:00.
/// </summary>
public class DT_SeasonUTC_Info
{
    public int m_ResetDay;
    public int m_ResetHour;
    public int m_ResetMin;
    public int m_ResetSec;
}

public class CDT_SeasonUTCManager : CDT_Manager<DT_SeasonUTC_Info>
{
    public CDT_SeasonUTCManager() : base("DT_SeasonUTC")
    {
    }

    public DT_SeasonUTC_Info GetInfo(int _id)
    {
        return GetInfo(_id.ToString());
    }
}

public enum EN_SeasonTimeType
{
    en_SeasonTime_WeekMission,
}
