/// <summary>
/// One slot item. Ids start at 240000 (id - 240000 is the item's index).
/// </summary>
public class DT_Shop_SlotItem_Info
{
    public int m_ID;
    public string m_UiName;
    public string m_UiDescription;
    public string m_IconImageFileName;
    public int m_PriceValue;
    public int m_RocketGearMaxCount;
}

public class CDT_Shop_SlotItemManager : CDT_Manager<DT_Shop_SlotItem_Info>
{
    public CDT_Shop_SlotItemManager() : base("DT_Shop_SlotItem")
    {
    }
}
