/// <summary>
/// One toy of the character shop. Ids start at 10000 (id - 10000 is the toy's index); each toy
/// has three part types and a default part of each.
/// </summary>
public class DT_Shop_Character_Info
{
    public int m_ID;
    public string m_Name;
    public string m_Name_ENG;
    public string m_Description;
    public string m_Description_ENG;
    public string m_DescriptionType;
    public string m_DescriptionType_ENG;
    public string m_DescriptionSpecial;
    public string m_DescriptionSpecial_ENG;
    public int m_Coin;
    public int m_Heart;
    public int m_Locked;
    public int m_MaxFuel;
    public double m_FuelChargeDelay;
    public int m_CharacterGetConditionType;
    public int m_CharacterGetConditionValue;
    public int m_DefaultPartsID1;
    public int m_DefaultPartsID2;
    public int m_DefaultPartsID3;
    public int m_IDPartType1;
    public int m_IDPartType2;
    public int m_IDPartType3;
    public string m_NamePartType1;
    public string m_NamePartType2;
    public string m_NamePartType3;
    public string m_NamePartType1_ENG;
    public string m_NamePartType2_ENG;
    public string m_NamePartType3_ENG;
    public string m_IconFileName;
    public string m_FigureImageFileName;
    public string m_DimmedImageFileName;
    public string m_SpecialIconName;
    public string m_TypeIconName;
}

public class CDT_Shop_CharacterManager : CDT_Manager<DT_Shop_Character_Info>
{
    public CDT_Shop_CharacterManager() : base("DT_Shop_Character")
    {
    }
}
