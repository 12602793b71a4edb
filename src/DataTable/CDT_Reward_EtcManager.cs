/// <summary>
/// One other reward. Ids start at 270000.
/// </summary>
public class DT_Reward_Etc_Info
{
    public int m_RewardItemValue;
}

public class CDT_Reward_EtcManager : CDT_Manager<DT_Reward_Etc_Info>
{
    public CDT_Reward_EtcManager() : base("DT_Reward_Etc")
    {
    }
}
