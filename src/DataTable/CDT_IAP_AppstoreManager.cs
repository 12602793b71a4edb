/// <summary>
/// One in-app product. Ids start at 70000 (id - 70000 is the product's index).
/// </summary>
public class DT_IAP_Appstore_Info
{
    public int m_ID;
    public string m_ProductID;
    public string m_ProductName;
    public int m_ItemValue;
    public float m_PirceUS;
    public string m_IconImageName;
}

public class CDT_IAP_AppstoreManager : CDT_Manager<DT_IAP_Appstore_Info>
{
    public CDT_IAP_AppstoreManager() : base("DT_IAP_Appstore")
    {
    }
}
