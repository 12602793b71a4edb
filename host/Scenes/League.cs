// "League": the league lobby of the server mode (no code names its scene; loaded with `load League`).
// Blank art, only what the scripts use:
//   League (the UI root): the main camera, the camera FSM that all the lobby scripts send their
//     dialog events to, the background (SetupUIBG), my profile header (comGetMyProfile), the ranking
//     (SetupRank on RankList under the scroll view RankScroll, whose collider the intro blocks, with
//     its league labels, Me button, slots, the dialog and effect FSMs and the profile dialog with its
//     toy box list), the toy cards (SetupCharacter) with the toy shop dialog holding the three parts
//     rows (SetupParts, shown when the shop opens) and the slot item shop (SetupSlotItem, shown once
//     the ranking is in).
//   StartRoot: the race start panel (SetupStart, parked and hidden by its Start until the FSM shows
//     it); RaceStart keeps this root across the load of "Game" and destroys League.
// The cards, parts cards and slot shop items are prefabs built here.
using UnityEngine;

public static class LeagueScene
{
    public const string NAME = "League";
    const int SLOTS = 3;

    public static void Build()
    {
        GameObject ui = Make.Root(NAME);
        UICamera cam = Make.Child<UICamera>(ui, "Camera");
        PlayMakerFSM fsmCam = Make.Fsm(ui, "CamControl", "FSM");
        PlayMakerFSM fsmHeart = Make.Fsm(ui, "EffectHeart", "FSM");
        PlayMakerFSM fsmCoinAdd = Make.Fsm(ui, "EffectCoinAdd", "FSM");
        PlayMakerFSM fsmCoinEnd = Make.Fsm(ui, "EffectCoinEnd", "FSM");

        SetupUIBG bg = Make.Child<SetupUIBG>(ui, "UIBG");
        bg.sprite = Make.Child<UISprite>(bg.gameObject, "Sprite");

        GameObject header = Make.Child(ui, "MyProfile");
        comGetMyProfile profile = header.AddComponent<comGetMyProfile>();
        profile.emptyPhotoProfile = Make.Child(header, "EmptyPhoto");
        profile.PhotoProfile = Make.Child(header, "Photo");
        profile.PhotoProfile.AddComponent<MeshRenderer>().material = new Material(null);
        profile.labelNameProfile = Make.Label(header, "LabelName");
        profile.labelLevProfile = Make.Label(header, "LabelLevel");
        profile.labelCoins = Make.Label(header, "LabelCoin");
        profile.labelHearts = Make.Label(header, "LabelHeart");

        SetupRank rank = Rank(ui, cam, fsmCam, bg);
        rank.m_fsmEffectHeart = fsmHeart;
        rank.m_fsmEffectCoinAdd = fsmCoinAdd;
        rank.m_fsmEffectCoinEnd = fsmCoinEnd;

        SetupCharacter character = Character(ui, fsmCam);
        character.m_fsmEffectHeart = fsmHeart;
        character.m_fsmEffectCoinAdd = fsmCoinAdd;
        character.m_fsmEffectCoinEnd = fsmCoinEnd;

        rank.m_seuptSlotItem = SlotItem(ui, fsmCam, rank);

        GameObject startRoot = Make.Root("StartRoot");
        SetupStart start = Make.Child<SetupStart>(startRoot, "SetupStart");
        start.m_setupRank = rank;
        start.m_labelTheme = Make.Label(start.gameObject, "LabelTheme");
        start.m_labelMap = Make.Label(start.gameObject, "LabelMap");
        start.m_labelThemeNum = Make.Label(start.gameObject, "LabelThemeNum");
        start.m_labelMapNum = Make.Label(start.gameObject, "LabelMapNum");
        start.m_labelTip = Make.Label(start.gameObject, "LabelTip");
        start.myRankCard = RankCard(start.gameObject, "MyCard");
        start.upperRankCard = RankCard(start.gameObject, "UpperCard");
        start.lowerRankCard1 = RankCard(start.gameObject, "LowerCard1");
        start.lowerRankCard2 = RankCard(start.gameObject, "LowerCard2");
        start.arOtherCards = new RankCardState[] { start.upperRankCard, start.lowerRankCard1, start.lowerRankCard2 };
        start.arDestroyObjects = new GameObject[] { ui };
        start.m_sprLoadingGauge = Make.Child<UISprite>(start.gameObject, "LoadingGauge");

        Make.Activate(ui, startRoot);
    }

    static SetupRank Rank(GameObject ui, UICamera cam, PlayMakerFSM fsmCam, SetupUIBG bg)
    {
        GameObject scroll = Make.Child(ui, "RankScroll");
        scroll.AddComponent<BoxCollider>();
        GameObject list = Make.Child(scroll, "RankList");
        SetupRank rank = list.AddComponent<SetupRank>();
        rank.m_camMain = cam;
        rank.m_comSetupUIBG = bg;
        rank.m_panel = scroll.AddComponent<UIPanel>();
        rank.m_scrollView = scroll.AddComponent<UIScrollView>();
        rank.m_fsmCam = fsmCam;
        rank.m_interval = 20;

        rank.m_labelLeague = Make.Label(ui, "LabelLeague");
        rank.m_spriteLeague = Make.Child<UISprite>(ui, "SprLeague");
        rank.m_labelLeagueEndTime = Make.Label(ui, "LabelLeagueEndTime");
        rank.m_labelLeagueLevelName = Make.Label(ui, "LabelLeagueLevelName");
        rank.m_labelLeagueLevelPoint = Make.Label(ui, "LabelLeagueLevelPoint");
        rank.m_labelMapID = Make.Label(ui, "LabelMapID");
        rank.m_labelTheme = Make.Label(ui, "LabelTheme");
        rank.m_goSetNoti = Make.Child(ui, "SetNoti");
        rank.m_btMe = Make.Child<UIButton>(ui, "BtMe");
        rank.m_btMe.gameObject.AddComponent<BoxCollider>();
        Make.Fsm(rank.m_btMe.gameObject, "FSM");

        rank.m_fsmDialogGameCenter = Dialog(ui, "DialogGameCenter");
        rank.m_fsmDialogMapInfo = Dialog(ui, "DialogMapInfo");
        rank.m_fsmDialogDivision = Dialog(ui, "DialogDivision");
        rank.m_fsmTutorialFinger = Dialog(ui, "TutorialFinger");
        rank.m_fsmTutorialToyBox = Dialog(ui, "TutorialToyBox");
        PlayMakerFSM season = Dialog(ui, "DialogSeasonReward");
        rank.m_labelRewardCoins = Make.Label(season.gameObject, "LabelRewardCoins");
        rank.m_labelLeagueLevel = Make.Label(season.gameObject, "LabelLeagueLevel");
        rank.m_spriteLeagueLevel = Make.Child<UISprite>(season.gameObject, "SprLeagueLevel");

        // The profile dialog: its start position, the photo, the exp gauge and the toy box list.
        rank.m_fsmDialogProfile = Dialog(ui, "DialogProfile");
        GameObject dlg = rank.m_fsmDialogProfile.gameObject;
        rank.m_fsmDialogProfile.FsmVariables.GetFsmVector3("startPos");
        rank.m_texProfilePhoto = Make.Child<UITexture>(dlg, "Photo");
        rank.m_sprProfileXPGuage = Make.Child<UISprite>(dlg, "XPGauge");
        GameObject toyBox = Make.Child(dlg, "ToyBoxScroll");
        rank.m_panelScrollProfileToyBox = toyBox.AddComponent<UIPanel>();
        rank.m_scrollViewProfileToyBox = toyBox.AddComponent<UIScrollView>();

        rank.m_resRankCard = EngineHost.BuildPrefab(() => RankCard(null, "RankCard").gameObject);
        rank.m_resMyrankCard = EngineHost.BuildPrefab(() => RankCard(null, "MyRankCard").gameObject);
        rank.m_resProfileToyBox = EngineHost.BuildPrefab(() => CharacterCard("ProfileToyBox"));

        GameObject slots = Make.Child(ui, "RankSlots");
        rank.m_arSlots = Slots(slots);
        return rank;
    }

    static PlayMakerFSM Dialog(GameObject parent, string name)
    {
        PlayMakerFSM fsm = Make.Fsm(parent, name, "FSM");
        fsm.gameObject.SetActive(false);
        return fsm;
    }

    // A ranking card (RankCardState): its sprite, labels, photo and FSM. With a parent it is one of
    // SetupStart's racer cards in the scene, else a prefab.
    static RankCardState RankCard(GameObject parent, string name)
    {
        GameObject go = parent != null ? Make.Child(parent, name) : new GameObject(name);
        RankCardState card = go.AddComponent<RankCardState>();
        card.m_spriteRoot = go.AddComponent<UISprite>();
        card.m_fsm = Make.Fsm(go, "FSM");
        card.m_ranking = Make.Label(go, "LabelRanking");
        card.m_textRanking = Make.Label(go, "LabelRankingTh");
        card.m_point = Make.Label(go, "LabelPoint");
        card.m_userName = Make.Label(go, "LabelName");
        card.m_userLevel = Make.Label(go, "LabelLevel");
        card.m_texPhoto = Make.Child<UITexture>(go, "Photo");
        card.m_selCharacter = Make.Child<UISprite>(go, "SprCharacter");
        card.m_poinImage = Make.Child<UISprite>(go, "SprPoint");
        card.m_backImage = Make.Child<UITexture>(go, "BackImage");
        return card;
    }

    // A toy card (CharacterCardState) on a button: frames, the shop and buy buttons (children of the
    // card), the info button two levels down, the buy effect.
    static GameObject CharacterCard(string name)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<UIButton>();
        UISprite back = go.AddComponent<UISprite>();
        back.width = 300;
        CharacterCardState card = go.AddComponent<CharacterCardState>();
        card.m_fsm = Make.Fsm(go, "FSM");
        card.m_background = Make.Child(go, "CharacterRoot").transform;
        card.m_name = Make.Label(go, "LabelName");
        card.m_character = Make.Child<UISprite>(go, "SprCharacter");
        card.m_type = Make.Child<UISprite>(go, "SprType");
        card.m_special = Make.Child<UISprite>(go, "SprSpecial");
        card.m_selCard = Make.Child<UISprite>(go, "SelCard");
        card.m_buyCard = Make.Child<UISprite>(go, "BuyCard");
        card.m_earnCard = Make.Child<UISprite>(go, "EarnCard");
        card.m_lockCard = Make.Child<UISprite>(go, "LockCard");
        card.m_lockCharacter = Make.Child<UISprite>(card.m_lockCard.gameObject, "SprLockCharacter");
        card.m_tutorialFinger = Make.Child<UISprite>(go, "TutorialFinger");
        card.m_tutorialFinger.gameObject.SetActive(false);
        card.m_btShop = Make.Child<UIButton>(go, "BtShop");
        card.m_btBuy = Make.Child<UIButton>(go, "BtBuy");
        card.m_labelPurchase = Make.Label(card.m_btBuy.gameObject, "LabelPurchase");
        card.m_fsmBtInfo = Make.Fsm(Make.Child(go, "Info"), "BtInfo", "FSM");
        card.m_fsmEffectBuy = Make.Fsm(go, "EffectBuy", "FSM");
        return go;
    }

    static SetupCharacter Character(GameObject ui, PlayMakerFSM fsmCam)
    {
        GameObject panel = Make.Child(ui, "CharacterPanel");
        SetupCharacter character = Make.Child<SetupCharacter>(panel, "CharacterList");
        Make.Fsm(character.gameObject, "FSM");
        character.m_fsmCam = fsmCam;
        character.m_panel = panel.AddComponent<UIPanel>();
        character.m_interval = 20;
        character.m_resCard = EngineHost.BuildPrefab(() => CharacterCard("CharacterCard"));
        character.m_fsmScriptHelper = Make.Fsm(ui, "ScriptHelper", "FSM");
        character.m_fsmDialogCharacterInfo = Dialog(ui, "DialogCharacterInfo");
        character.m_fsmDialogSlot = Make.Fsm(ui, "DialogSlot", "FSM");

        // The toy shop: the selected card, and one parts row per parts type (shown when it opens).
        PlayMakerFSM shop = Make.Fsm(ui, "DialogToyShop", "FSM");
        character.m_fsmDialogToyShop = shop;
        shop.FsmVariables.GetFsmGameObject("selectCard");
        PlayMakerFSM effectBuy = Make.Fsm(shop.gameObject, "EffectBuyParts", "FSM");
        GameObject resCard = EngineHost.BuildPrefab(PartsCard);
        GameObject resEmpty = EngineHost.BuildPrefab(() => new GameObject("PartsEmpty").AddComponent<UISprite>().gameObject);
        character.m_arrSetParts = new SetupParts[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject row = Make.Child(shop.gameObject, "Parts" + i);
            SetupParts parts = row.AddComponent<SetupParts>();
            parts.m_indexPartsSlot = i;
            parts.m_fsmCam = fsmCam;
            parts.m_fsmToyShopPanel = shop;
            parts.m_fsmEffectBuy = effectBuy;
            parts.m_setupChar = character;
            parts.m_labelTypeName = Make.Label(row, "LabelTypeName");
            parts.m_background = Make.Child<UISprite>(row, "Background");
            GameObject scroll = Make.Child(row, "PartsScroll");
            parts.m_scrollView = scroll.AddComponent<UIScrollView>();
            parts.m_panel = Make.Child<UIPanel>(scroll, "PartsPanel");
            parts.m_resCard = resCard;
            parts.m_resEmpty = resEmpty;
            parts.m_interval = 10;
            row.SetActive(false);
            character.m_arrSetParts[i] = parts;
        }
        return character;
    }

    // A parts card (PartsCardState) on a button: the earned / equipped / buy / buy panel looks, and
    // the coin label inside its own widget (hidden for owned parts).
    static GameObject PartsCard()
    {
        GameObject go = new GameObject("PartsCard");
        go.AddComponent<UIButton>();
        go.AddComponent<UISprite>();
        Make.Fsm(go, "FSM");
        PartsCardState card = go.AddComponent<PartsCardState>();
        card.m_name = Make.Label(go, "LabelName");
        card.m_pointParts = Make.Child(go, "PointParts").transform;
        card.m_spriteParts = Make.Child<UISprite>(go, "SprParts");
        card.m_spriteEarnCard = Make.Child<UISprite>(go, "EarnCard");
        card.m_spriteBuyCard = Make.Child<UISprite>(go, "BuyCard");
        card.m_spriteEquipCard = Make.Child<UISprite>(go, "EquipCard");
        card.m_spriteBuyPanel = Make.Child<UISprite>(go, "BuyPanel");
        card.m_spriteBuyPanel.width = 200;
        card.m_spriteBuyPanel.gameObject.SetActive(false);
        card.m_spriteBuy = Make.Child<UISprite>(card.m_spriteBuyPanel.gameObject, "SprBuy");
        card.m_labelBuyCoins = Make.Label(card.m_spriteBuyPanel.gameObject, "LabelBuyCoins");
        GameObject coin = Make.Child(go, "Coin");
        coin.AddComponent<UIWidget>();
        card.m_spriteCoin = Make.Child<UISprite>(coin, "SprCoin");
        card.m_labelCoins = Make.Label(coin, "LabelCoins");
        card.m_spriteBack = Make.Child<UISprite>(go, "SprBack");
        return go;
    }

    static SlotActives[] Slots(GameObject parent)
    {
        SlotActives[] slots = new SlotActives[SLOTS];
        for (int i = 0; i < SLOTS; i++)
        {
            SlotActives slot = new SlotActives();
            slot.Slot = Make.Child(parent, "Slot" + i);
            slot.unlocked = Make.Child(slot.Slot, "Locked");
            slot.unlockedLev = Make.Label(slot.unlocked, "LabelLevel");
            slot.item = Make.Child<UISprite>(slot.Slot, "SprItem");
            slot.count = Make.Label(slot.Slot, "LabelCount");
            slots[i] = slot;
        }
        return slots;
    }

    static SetupSlotItem SlotItem(GameObject ui, PlayMakerFSM fsmCam, SetupRank rank)
    {
        SetupSlotItem slot = Make.Child<SetupSlotItem>(ui, "SlotItem");
        slot.m_fsmCam = fsmCam;
        slot.m_setupRank = rank;
        slot.m_fsm = Make.Fsm(ui, "DialogSlotShop", "FSM");
        slot.m_fsmDialogInfoSlotUnlock = Dialog(ui, "DialogInfoSlotUnlock");
        slot.arSlots = Slots(slot.m_fsm.gameObject);
        slot.slotScrollView = Make.Child<UIScrollView>(slot.m_fsm.gameObject, "SlotShopScroll");
        slot.resSlotItemShop = EngineHost.BuildPrefab(SlotShopItem);
        // Its Start reads the player's level, known once the ranking is in: the camera FSM shows it.
        slot.gameObject.SetActive(false);
        return slot;
    }

    // One item of the slot shop (StateSlotItem): texts, icon, and a button per state.
    static GameObject SlotShopItem()
    {
        GameObject go = new GameObject("SlotShopItem");
        StateSlotItem item = go.AddComponent<StateSlotItem>();
        item.slotContainer = go.AddComponent<UIWidget>();
        item.spriteIcon = Make.Child<UISprite>(go, "SprIcon");
        item.labelName = Make.Label(go, "LabelName");
        item.labelDesc = Make.Label(go, "LabelDesc");
        item.labelCount = Make.Label(go, "LabelCount");
        item.labelPrice = Make.Label(go, "LabelPrice");
        item.arButton = new GameObject[4];
        string[] names = System.Enum.GetNames(typeof(StateSlotItem.SlotItemState));
        for (int i = 0; i < names.Length; i++) item.arButton[i] = Make.Child(go, "Bt" + names[i]);
        return go;
    }
}
