/// <summary>
/// One UI text.
/// </summary>
public class DT_UIText_Info
{
}

public class CDT_UITextManager : CDT_Manager<DT_UIText_Info>
{
    public CDT_UITextManager() : base("DT_UIText")
    {
    }
}
