/// <summary>
/// One story mode dialog line.
/// </summary>
public class DT_StoryDialog_Info
{
    public string m_DialogText;
}

public class CDT_StoryDialogManager : CDT_Manager<DT_StoryDialog_Info>
{
    public CDT_StoryDialogManager() : base("DT_StoryDialog")
    {
    }
}
