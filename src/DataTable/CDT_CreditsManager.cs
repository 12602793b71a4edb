/// <summary>
/// One credits line.
/// </summary>
public class DT_Credits_Info
{
    public string m_Name;
    public string m_Name_ENG;
    public string m_Job;
    public string m_Job_ENG;
}

public class CDT_CreditsManager : CDT_Manager<DT_Credits_Info>
{
    /// <summary>
    /// The string passed to base names the table this manager reads.
    /// </summary>
    public CDT_CreditsManager() : base("DT_Credits")
    {
    }
}
