// The character sources (CharacterSourceMng loads "CharacterSources" + "/CharacterSource_" + id) and
// the parts data that the manager carries in the inspector, one entry per character of the data
// table: its three parts types as slots, holding the table's parts of each type (the default part
// marked). Blank art: parts have no objects to hang (pares null) and the UI image bundles are empty.
using DefineBuddy;
using UnityEngine;

public static class CharacterSources
{
    public const string UI_IMAGE_PREFIX = "CharacterUI_";

    public static CharacterParts[] PartsDatas()
    {
        DataTableManager tables = DataTableManager.Instance;
        CharacterParts[] list = new CharacterParts[tables.GetCharacterCount()];
        for (int i = 0; i < list.Length; i++)
        {
            DT_Shop_Character_Info info = tables.GetCharacter(i);
            int[] defaults = { info.m_DefaultPartsID1, info.m_DefaultPartsID2, info.m_DefaultPartsID3 };
            CharacterState character = DefineCharacter.m_listCharacter[i];

            CharacterParts parts = new CharacterParts(info.m_ID);
            parts.uiImageAssetbundle = UI_IMAGE_PREFIX + info.m_ID;
            parts.arSlot = new PartsSlot[character.listPartsTypes.Count];
            for (int k = 0; k < parts.arSlot.Length; k++)
            {
                PartsTypeInfo type = character.listPartsTypes[k];
                PartsSlot slot = new PartsSlot(type.id, type.name);
                slot.arParts = new PartsData[type.listParts.Count];
                for (int j = 0; j < slot.arParts.Length; j++)
                {
                    PartsInfo p = type.listParts[j];
                    slot.arParts[j] = new PartsData(p.id, p.name, k < defaults.Length && p.id == defaults[k]);
                }
                parts.arSlot[k] = slot;
            }
            list[i] = parts;
        }
        return list;
    }

    /// <summary>Registers a source prefab for each character of the table.</summary>
    public static void Register()
    {
        DataTableManager tables = DataTableManager.Instance;
        for (int i = 0; i < tables.GetCharacterCount(); i++)
        {
            string name = CharacterSourceMng.PREFIX + tables.GetCharacterID(i);
            int index = i;
            EngineHost.RegisterPrefab(CharacterSourceMng.PATH_SOURCES + "/" + name, () => Source(name, index));
        }
    }

    // The stats in the inspector are the toy's level 1 row of DT_CharacterLevel.
    static GameObject Source(string name, int index)
    {
        GameObject go = new GameObject(name);
        CharacterSource source = go.AddComponent<CharacterSource>();
        source.rootObj = go;
        source.rotateDummy = Make.Child(go, "rotate").transform;
        source.itemGaugeDummy = Make.Child<CharItemGaugeObject>(go, "itemGauge");
        source.uiRootDummy = Make.Child(go, "uiRoot").transform;
        source.data = TestPlayMng.ParsingCharacterLevelData(index, 1);
        return go;
    }
}
