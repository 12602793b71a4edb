/// <summary>
/// The shop position m_ID of part m_PartsID.
/// </summary>
public class DT_Shop_Sorting_Info
{
    public int m_ID;
    public int m_PartsID;
}

public class CDT_Shop_SortingManager : CDT_Manager<DT_Shop_Sorting_Info>
{
    public CDT_Shop_SortingManager() : base("DT_Shop_Sorting")
    {
    }
}
