/// <summary>
/// One bot name.
/// </summary>
public class DT_BotName_Info
{
    public int m_ID;
    public string m_BotName;
}

public class CDT_BotNameManager : CDT_Manager<DT_BotName_Info>
{
    public CDT_BotNameManager() : base("DT_BotName")
    {
    }
}
