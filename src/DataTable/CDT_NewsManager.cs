/// <summary>
/// One news item.
/// </summary>
public class DT_News_Info
{
}

public class CDT_NewsManager : CDT_Manager<DT_News_Info>
{
    public CDT_NewsManager() : base("DT_News")
    {
    }
}
