/// <summary>
/// One heart-to-coin exchange.
/// </summary>
public class DT_HeartToCoin_Info
{
    public int m_ID;
    public int m_CoinValue;
    public int m_HeartValue;
    public string m_ProductName;
    public string m_IconFileName;
}

public class CDT_HeartToCoinManager : CDT_Manager<DT_HeartToCoin_Info>
{
    /// <summary>
    /// Reads table "DT_HeartToCoin"; m_ID identifies each exchange row.
    /// </summary>
    public CDT_HeartToCoinManager() : base("DT_HeartToCoin")
    {
    }
}
