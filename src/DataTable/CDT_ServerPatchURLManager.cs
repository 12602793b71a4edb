/// <summary>
/// The server, patch and store addresses; row 0 is used.
/// </summary>
public class DT_ServerPatchURL_Info
{
    public string m_ServerURL;
    public string m_PatchURL;
    public string m_AppstoreURL;
}

public class CDT_ServerPatchURLManager : CDT_Manager<DT_ServerPatchURL_Info>
{
    public CDT_ServerPatchURLManager() : base("DT_ServerPatchURL")
    {
    }
}
