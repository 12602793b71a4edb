/// <summary>
/// One feed post.
/// </summary>
public class DT_FacebookFeed_Info
{
    public int m_FeedRewardValue;
    public string m_FacebookTitle;
    public string m_FaceBookDescription;
    public string m_FacebookPicture;
}

public class CDT_FacebookFeedManager : CDT_Manager<DT_FacebookFeed_Info>
{
    /// <summary>
    /// Reads table "DT_FacebookFeed"; one info object per row.
    /// </summary>
    public CDT_FacebookFeedManager() : base("DT_FacebookFeed")
    {
    }
}
