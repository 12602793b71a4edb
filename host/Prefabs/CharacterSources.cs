// The character sources (CharacterSourceMng loads "CharacterSources" + "/CharacterSource_" + id) and
// the parts data that the manager carries in the inspector, one entry per character of the data
// table: its three parts types as slots, holding the table's parts of each type (the default part
// marked). Blank art: the UI image bundles are empty.
// A source: its name (the table's English name, which the minimap icons carry), its level-1 stats
// (DT_CharacterLevel, read by TestPlayMng.ParsingCharacterLevelData), under "rotate" the box collider
// the race moves and hits with (CharacterCollider), the part dummies "head", "body", "back" (without a
// CharacterRocketDummy, which CharacterSource says is attached only where it is used: the menus' copies
// wear the rocket too and have no racer for it), the fire/effect/tail/name dummies, the shield and
// the booster (BoosterObject, FrameSpeed x1.5 for 2 s), and under "uiRoot" the dummy "ui" for the UI
// parts. Each part hangs two objects by name from the same bundle ("CharacterSources/<part>" and
// "CharacterSources/<part>_UI"): a CharacterPartsObject on its race dummy and a
// CharacterUIPartsObject on "ui". The third slot's parts are rockets: a CharacterRocket (or a
// BlastObject) whose flame UVAnimator plays while rising, a RocketObject with the rise sound and the
// rocket's abilities (RocketAbilityAttrObject, RocketAbilityBoosterObject).
using DefineBuddy;
using UnityEngine;

public static class CharacterSources
{
    public const string UI_IMAGE_PREFIX = "CharacterUI_";
    const string ROTATE = "rotate";
    const string UI_ROOT = "uiRoot";
    const string UI_DUMMY = "ui";
    static readonly string[] DUMMIES = { "head", "body", "back" };
    // The second character's rockets blast (BlastObject); the third may turn the thief into the
    // special thief (specialItemRate) and shows it with LucySpecialEffect.
    const int BLAST_CHARACTER = 1;
    const int THIEF_CHARACTER = 2;

    static string PartObjectName(int partsId)
    {
        return "Parts_" + partsId;
    }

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
                    slot.arParts[j].pares = new PartsPare[]
                    {
                        new PartsPare(ROTATE, DUMMIES[k % DUMMIES.Length], PartObjectName(p.id), CharacterSourceMng.PATH_SOURCES),
                        new PartsPare(UI_ROOT, UI_DUMMY, PartObjectName(p.id) + "_UI", CharacterSourceMng.PATH_SOURCES),
                    };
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
            CharacterState character = DefineCharacter.m_listCharacter[i];
            for (int k = 0; k < character.listPartsTypes.Count; k++)
            {
                foreach (PartsInfo p in character.listPartsTypes[k].listParts)
                {
                    string obj = PartObjectName(p.id);
                    bool rocket = k == DUMMIES.Length - 1;
                    bool blast = rocket && i == BLAST_CHARACTER;
                    EngineHost.RegisterPrefab(CharacterSourceMng.PATH_SOURCES + "/" + obj, () => PartObject(obj, rocket, blast));
                    EngineHost.RegisterPrefab(CharacterSourceMng.PATH_SOURCES + "/" + obj + "_UI", () => UIPartObject(obj + "_UI"));
                }
            }
        }
    }

    static GameObject Source(string name, int index)
    {
        DT_Shop_Character_Info info = DataTableManager.Instance.GetCharacter(index);
        GameObject go = new GameObject(name);
        CharacterSource source = go.AddComponent<CharacterSource>();
        source.characterName = info.m_Name_ENG;
        source.data = TestPlayMng.ParsingCharacterLevelData(info.m_ID - 10000, 1);
        source.rootObj = go;
        GameObject rotate = Make.Child(go, ROTATE);
        source.rotateDummy = rotate.transform;
        source.arCollider = new CharacterCollider[] { Make.Child<CharacterCollider>(rotate, "collider") };
        BoxCollider2D box = source.arCollider[0].gameObject.AddComponent<BoxCollider2D>();
        box.size = new Vector2(3f, 3f);
        source.arCollider[0].gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
        Make.Child<SpriteRenderer>(rotate, "body_sprite");
        Make.Child(rotate, DUMMIES[0]);
        Make.Child(rotate, DUMMIES[1]);
        Make.Child(rotate, DUMMIES[2]);
        source.fireDummy = Make.Child(rotate, "fire").transform;
        source.rocketFireDummy = Make.Child(rotate, "rocketFire").transform;
        source.effectDummy = Make.Child(rotate, "effect").transform;
        source.tailDummy = Make.Child(rotate, "tail").transform;
        source.nameDummy = Make.Child(go, "name").transform;
        source.itemGaugeDummy = Make.Child<CharItemGaugeObject>(go, "itemGauge");
        source.uiRootDummy = Make.Child(go, UI_ROOT).transform;
        Make.Child(source.uiRootDummy.gameObject, UI_DUMMY);

        source.shieldObject = Make.Child<ShieldObject>(go, "shield");
        source.shieldObject.aniObj = source.shieldObject.gameObject.AddComponent<Animation>();
        ShieldSlotObject slot = Make.Child<ShieldSlotObject>(source.shieldObject.gameObject, "slot1");
        slot.gameObject.AddComponent<SpriteRenderer>();
        if (index == THIEF_CHARACTER)
        {
            source.specialItemRate = new[] { new SpecialItemRate(RaceItems.ITEM_THIEF, 0, 50) };
            LucySpecialEffect effect = Make.Child<LucySpecialEffect>(go, "special");
            effect.characterObject = go;
            effect.particles = new[] { effect.gameObject.AddComponent<ParticleSystem>() };
        }

        source.boosterObject = Make.Child<BoosterObject>(go, "booster");
        source.boosterObject.obj = Make.Child(source.boosterObject.gameObject, "booster_fx");
        source.boosterObject.obj.SetActive(false);
        source.boosterObject.soundIndex = 0;
        source.boosterObject.attrGroups = new[] { RaceItems.Group(AniType.None, new AttrData { attrType = Controller.AttrType.FrameSpeed, calcType = 3, fValue = 1.5f, permanence = false, time = 2f, applyTenacity = false, attrName = "booster" }) };
        return go;
    }

    /// <summary>A part as the race wears it; the back part is the rocket.</summary>
    static GameObject PartObject(string name, bool rocket, bool blast)
    {
        GameObject go = new GameObject(name);
        CharacterPartsObject parts = go.AddComponent<CharacterPartsObject>();
        SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
        sr.sprite = (Sprite)Resources.Load(name, typeof(Sprite));
        parts.arSprite = new[] { new CharacterPartsObject.PartsSprite(sr) };
        if (rocket)
        {
            UVAnimator flame = RaceManagers.SpriteAnimator(Make.Child(go, "flame"), 2);
            for (int i = 0; i < flame.arSprite.Length; i++)
                flame.arSprite[i] = (Sprite)Resources.Load(name + "_flame" + i, typeof(Sprite));
            parts.arUVA = new[] { new CharacterPartsObject.PartsUVAnimator(flame) };
            if (blast)
            {
                BlastObject b = go.AddComponent<BlastObject>();
                go.AddComponent<Animation>();
                b.objects = new[] { Make.Child(go, "blast") };
                b.uvAnimators = new[] { flame };
            }
            else
                go.AddComponent<CharacterRocket>().uvAnimators = new[] { flame };
            go.AddComponent<RocketObject>().moveupSoundIdx = 0;
            go.AddComponent<RocketAbilityAttrObject>().attrs = new[] { new AttrData { attrType = Controller.AttrType.MaxSpeed, calcType = 0, fValue = 0.5f } };
            RocketAbilityBoosterObject booster = go.AddComponent<RocketAbilityBoosterObject>();
            booster.abilType = RocketAbilityBoosterObject.BoosterAbilityType.AddChargeAmount;
            booster.fValue = 0.5f;
        }
        return go;
    }

    static GameObject UIPartObject(string name)
    {
        GameObject go = new GameObject(name);
        CharacterUIPartsObject parts = go.AddComponent<CharacterUIPartsObject>();
        UI2DSprite sprite = go.AddComponent<UI2DSprite>();
        sprite.sprite2D = (Sprite)Resources.Load(name, typeof(Sprite));
        parts.arUISprite = new[] { new CharacterUIPartsObject.PartsUISprite(sprite) };
        return go;
    }
}
