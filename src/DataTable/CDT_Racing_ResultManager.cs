/// <summary>
/// One race result remark.
/// </summary>
public class DT_Racing_Result_Info
{
}

public class CDT_Racing_ResultManager : CDT_Manager<DT_Racing_Result_Info>
{
    public CDT_Racing_ResultManager() : base("DT_Racing_Result")
    {
    }
}
