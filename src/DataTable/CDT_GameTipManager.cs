/// <summary>
/// One game tip.
/// </summary>
public class DT_GameTip_Info
{
}

public class CDT_GameTipManager : CDT_Manager<DT_GameTip_Info>
{
    public CDT_GameTipManager() : base("DT_GameTip")
    {
    }
}
