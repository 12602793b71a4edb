/// <summary>
/// One three-star stage reward. Type 1000 gives m_RewardValue hearts, a type from 10000 to
/// 19999 is the toy of that id, and a type from 50000 to 99999 the part of that id.
/// </summary>
public class DT_Reward_ThreeStar_Info
{
    public int m_RewardTypeID;
    public int m_RewardValue;
    public string m_ImageFileName;
    public string m_ItemNameKor;
    public string m_ItemNameEng;
}

public class CDT_Reward_ThreeStarManager : CDT_Manager<DT_Reward_ThreeStar_Info>
{
    public CDT_Reward_ThreeStarManager() : base("DT_Reward_ThreeStar")
    {
    }
}
