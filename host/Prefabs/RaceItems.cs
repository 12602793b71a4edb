// The random items that RandomItemMng holds (one per index of the rate tables, NUM_ITEM of them),
// the special items and the spawn pools, all blank art. A held item fills its gauge for waitTime
// seconds, then its attribute groups go to its owner (ItemObject.UseItem):
//   0 coin (nothing), 1 speed-up (CurrentMoveSpeed +), 2 jump (CurrentRiseSpeed +), 3 shield
//   (Shield + and Shielding for a while), 4 slow-down of the owner's fall (FallMaxSpeed *), 5 booster
//   (FrameSpeed *), 6..10 as 0..4 (7 without attributes).
// Item 7 is the mine layer: its FSM answers "UseItem" as its graph would, with the game's map grid
// actions (GetMapGridIndex, ClearMapGridSelection, SelectMapGrid, GenerateRandomMapGridPos) and
// CreateSpawnObjectByPositions, which drops spawn pool 0's mines on the grid ahead of the owner.
// A mine (ObstacleObject in item mode, NotMe) stuns the racer that hits it and reports the hit
// with SendItemCollidedCharList.
// Item 9 and the special item 0 (which a character's specialItemRate may swap in for it) are the
// thief: "UseItem" runs GetOwnerFromItem, FindFrontPlayer and SpawnItemThief, which sends spawn pool
// 1's CharItemThief to the racer ahead to take its next item back to the owner.
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;

public static class RaceItems
{
    public const int ITEM_MINE = 7;
    public const int ITEM_THIEF = 9;
    public const int SPAWN_MINE = 0;
    public const int SPAWN_THIEF = 1;

    public static AttrData Attr(Controller.AttrType type, int calcType, float value, float time)
    {
        AttrData a = new AttrData();
        a.attrType = type;
        a.calcType = calcType;
        a.fValue = value;
        a.nValue = (int)value;
        a.bValue = true;
        a.permanence = false;
        a.time = time;
        a.applyTenacity = false;
        a.attrName = type.ToString();
        return a;
    }

    public static AttrGroup Group(AniType ani, params AttrData[] attrs)
    {
        AttrGroup g = new AttrGroup();
        g.animationType = ani;
        g.attrs = attrs;
        return g;
    }

    static AttrGroup[] ItemEffect(int idx)
    {
        switch (idx % 6)
        {
            case 1: return new[] { Group(AniType.None, Attr(Controller.AttrType.CurrentMoveSpeed, 1, 5f, 2f)) };
            case 2: return new[] { Group(AniType.MoveUp, Attr(Controller.AttrType.CurrentRiseSpeed, 1, 5f, 0.5f)) };
            case 3: return new[] { Group(AniType.None, Attr(Controller.AttrType.Shield, 1, 1f, 5f), Attr(Controller.AttrType.Shielding, 5, 1f, 5f)) };
            case 4: return new[] { Group(AniType.None, Attr(Controller.AttrType.FallMaxSpeed, 3, 0.5f, 2f)) };
            case 5: return new[] { Group(AniType.None, Attr(Controller.AttrType.FrameSpeed, 3, 1.5f, 2f)) };
        }
        return null;
    }

    public static ItemObject[] Items(GameObject parent)
    {
        ItemObject[] items = new ItemObject[DefineUtils.ToyRaceUtil.NUM_ITEM];
        for (int i = 0; i < items.Length; i++)
        {
            items[i] = Item("Item" + i, ItemEffect(i));
            items[i].targetType = TargetType.Me;
        }
        items[ITEM_MINE].attrGroups = null;
        MineLayer(items[ITEM_MINE].GetComponent<PlayMakerFSM>());
        items[ITEM_THIEF].attrGroups = null;
        Thief(items[ITEM_THIEF].GetComponent<PlayMakerFSM>());
        return items;
    }

    /// <summary>
    /// The mine layer's answer to "UseItem": the owner's grid column (the graph's GetPosition of the
    /// owner into "ownerX"), the two columns after it selected, positions made in them and a mine
    /// spawned on each.
    /// </summary>
    static void MineLayer(PlayMakerFSM fsm)
    {
        fsm.OnEvent("UseItem", f =>
        {
            f.FsmVariables.GetFsmFloat("ownerX").Value = f.GetComponent<ItemObject>().ownerCharacter.trs.position.x;
            return new GetMapGridIndex { xPosition = f.FsmVariables.GetFsmFloat("ownerX"), index = f.FsmVariables.GetFsmInt("casterIdx") };
        });
        fsm.OnEvent("UseItem", f => new IntAddSet { intVariable = f.FsmVariables.GetFsmInt("casterIdx"), add = new FsmInt { Value = 1 }, intSetVariable = f.FsmVariables.GetFsmInt("areaLeft") });
        fsm.OnEvent("UseItem", f => new ClearMapGridSelection());
        fsm.OnEvent("UseItem", f => new SelectMapGrid
        {
            selectionAreaLeft = f.FsmVariables.GetFsmInt("areaLeft"),
            selectionAreaWidth = new FsmInt { Value = 1 },
            minimumRate = new FsmFloat { Value = 0.5f },
            abledProtectCaster = new FsmBool { Value = true },
            casterLeft = f.FsmVariables.GetFsmInt("casterIdx"),
            casterRight = f.FsmVariables.GetFsmInt("casterIdx"),
        });
        fsm.OnEvent("UseItem", f => new GenerateRandomMapGridPos { xPadding = new FsmFloat { Value = 5f }, yPadding = new FsmFloat { Value = 3f } });
        fsm.OnEvent("UseItem", f => new CreateSpawnObjectByPositions { spawnObjectIndex = new FsmInt { Value = 0 }, itemObject = new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.UseOwner } });
    }

    static void Thief(PlayMakerFSM fsm)
    {
        fsm.OnEvent("UseItem", f => new GetOwnerFromItem { gameObject = new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.UseOwner }, store = f.FsmVariables.GetFsmGameObject("owner") });
        fsm.OnEvent("UseItem", f => new FindFrontPlayer { gameObject = new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.UseOwner }, store = f.FsmVariables.GetFsmGameObject("front") });
        fsm.OnEvent("UseItem", f => new SpawnItemThief
        {
            ownerChar = new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = f.FsmVariables.GetFsmGameObject("owner") },
            targetChar = f.FsmVariables.GetFsmGameObject("front"),
            spawnObjIdx = SPAWN_THIEF,
        });
    }

    public static ItemObject[] SpecialItems(GameObject parent)
    {
        ItemObject special = Item("ItemSpecial0", null);
        Thief(special.GetComponent<PlayMakerFSM>());
        return new[] { special };
    }

    /// <summary>An item is an active prefab asset of its own, so each copy the pools make runs Awake.</summary>
    static ItemObject Item(string name, AttrGroup[] groups)
    {
        GameObject go = new GameObject(name);
        ItemObject item = go.AddComponent<ItemObject>();
        item.spriteRenderer = go.AddComponent<SpriteRenderer>();
        item.waitTime = 1.5f;
        item.soundIndex = 0;
        item.otherPlayerSoundIndex = 1;
        item.waitEffectIndex = RaceManagers.EFFECT_WAIT;
        item.attrGroups = groups;
        Make.Child<SpriteRenderer>(go, "gauge");
        Make.Fsm(go, "Item");
        return item;
    }

    /// <summary>The pools' templates are prefab assets of their own, which the pools copy.</summary>
    public static RandomItemMng.SpawnObj[] SpawnObjects(GameObject parent)
    {
        RandomItemMng.SpawnObj mines = new RandomItemMng.SpawnObj(8);
        mines.obj = EngineHost.BuildPrefab(Mine);
        mines.checkEnable = true;
        mines.objName = mines.obj.name;
        RandomItemMng.SpawnObj thieves = new RandomItemMng.SpawnObj(4);
        thieves.obj = EngineHost.BuildPrefab(ItemThief);
        thieves.objName = thieves.obj.name;
        return new[] { mines, thieves };
    }

    static GameObject ItemThief()
    {
        GameObject go = new GameObject("Thief");
        CharItemThief thief = go.AddComponent<CharItemThief>();
        thief.fsm = Make.Fsm(go, "Thief");
        thief.waitItemTime = 5f;
        Make.Child<SpriteRenderer>(go, "sprite");
        return go;
    }

    static GameObject Mine()
    {
        GameObject go = new GameObject("Mine");
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<CircleCollider2D>().radius = 2f;
        go.GetComponent<CircleCollider2D>().isTrigger = true;
        ObstacleObject mine = go.AddComponent<ObstacleObject>();
        mine.collisionType = CollisionType.Obstruction;
        mine.targetType = TargetType.NotMe;
        mine.destroyWhenCollision = true;
        mine.impactEffectIdx = RaceManagers.EFFECT_IMPACT;
        mine.attrGroups = new[] { Group(AniType.Stun, Attr(Controller.AttrType.Stun, 5, 1f, 1f)) };
        // The graph reports whom the mine hit to the item missions.
        Make.Fsm(go, "Mine").OnEvent("OnCollision", f => new SendItemCollidedCharList
        {
            obstacle = new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.UseOwner },
            itemType = SuccessItemMissionObject.SUCCESS_ITEM_TYPE.MISSILE,
        });
        return go;
    }
}
