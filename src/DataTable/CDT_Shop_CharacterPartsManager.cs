/// <summary>
/// One part of the toy shop. Ids start at 50000 (id - 50000 is the part's index); m_IDPartsType
/// is one of a toy's part type ids.
/// </summary>
public class DT_Shop_CharacterParts_Info
{
    public int m_ID;
    public int m_IDPartsType;
    public string m_Name;
    public int m_Coin;
    public string m_Description;
    public string m_PartsIconFileName;
    public int m_GetConditionType;
    public int m_GetConditionValue;
}

public class CDT_Shop_CharacterPartsManager : CDT_Manager<DT_Shop_CharacterParts_Info>
{
    public CDT_Shop_CharacterPartsManager() : base("DT_Shop_CharacterParts")
    {
    }
}
