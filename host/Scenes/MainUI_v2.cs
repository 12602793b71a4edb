// "MainUI_v2", build scene 1: the main menu (DefineNetwork.LoadLevelMainOrTutorial loads level 1,
// GameSceneMng.ChangeScene(MAIN) loads it by name). Blank art, only what the scripts use:
//   MainUI (active at load): the starter FSM, comGetMyInfo with its coin/heart labels and the root
//     of the shown character, the dialog FSMs (Blur, OpenDialog, ChangerDialog with comChangerDialog),
//     the dialog camera, comGetInApp with the shop dialog's cells (comGetPrice on each in-app cell),
//     the star reward and quit dialogs, UtilAndroidBackButton.
//   Lobby (inactive until the starter FSM, on Event_In / Event_ClearedIn, shows it; comGetMyInfo
//     sends that once the saved data is loaded, which the character list and the stage map read in
//     their Start): comGetCharacter with the figure list and the toy shop dialog (parts lists),
//     comStageScroller with a theme of stage pads per theme of the map table, and the stage dialog
//     with comGetStageInfo and its friends' records (a comFriendRecordState row per friend).
// Dialogs start hidden, as the open-dialog FSM shows them.
using System.Collections.Generic;
using UnityEngine;

public static class MainScene
{
    public const string NAME = "MainUI_v2";

    public static void Build()
    {
        GameObject main = Make.Root("MainUI");
        GameObject lobby = Make.Root("Lobby");

        UICamera camDialog = Make.Child<UICamera>(main, "UIDialogCamera");
        PlayMakerFSM fsmStarter = Make.Fsm(main, "Starter", "FSM");
        PlayMakerFSM fsmBlur = Make.Fsm(main, "Blur", "FSM");
        PlayMakerFSM fsmOpenDialog = Make.Fsm(main, "OpenDialog", "FSM");
        PlayMakerFSM fsmChanger = Make.Fsm(main, "ChangerDialog", "FSM");
        fsmChanger.gameObject.AddComponent<comChangerDialog>().fsm = fsmChanger;

        // comGetMyInfo
        GameObject goMyInfo = Make.Child(main, "MyInfo");
        comGetMyInfo myInfo = goMyInfo.AddComponent<comGetMyInfo>();
        PlayMakerFSM fsmStarReward = Make.Fsm(main, "StarRewardDialog", "FSM");
        fsmStarReward.gameObject.SetActive(false);
        myInfo.fsmStarter = fsmStarter;
        myInfo.fsmBlur = fsmBlur;
        myInfo.fsmOpenDialog = fsmOpenDialog;
        myInfo.fsmStarRewardDialog = fsmStarReward;
        myInfo.labelCoin = new UILabel[] { Make.Label(goMyInfo, "LabelCoin") };
        myInfo.labelHeart = new UILabel[] { Make.Label(goMyInfo, "LabelHeart") };
        myInfo.trsRootMyCharacter = Make.Child(goMyInfo, "RootMyCharacter").transform;
        myInfo.emptyPhotoProfile = new GameObject[] { Make.Child(goMyInfo, "EmptyPhoto") };
        myInfo.PhotoProfile = new UITexture[] { Make.Child<UITexture>(goMyInfo, "Photo") };

        // comGetInApp and the shop dialog
        PlayMakerFSM fsmShop = Make.Fsm(main, "ShopDialog", "FSM");
        comGetInApp inApp = Make.Child<comGetInApp>(main, "InApp");
        inApp.fsmShopDialog = fsmShop;
        inApp.camUIDialog = camDialog;
        inApp.getMyInfo = myInfo;
        inApp.goBtMainWatchAd = Make.Child(main, "BtWatchAd");
        int iapCount = DataTableManager.Instance.GetIAPCount();
        inApp.arFsmInApp = new PlayMakerFSM[iapCount];
        for (int i = 0; i < iapCount; i++)
        {
            inApp.arFsmInApp[i] = Make.Fsm(fsmShop.gameObject, "InApp" + i, "FSM");
            inApp.arFsmInApp[i].gameObject.AddComponent<comGetPrice>().label = Make.Label(inApp.arFsmInApp[i].gameObject, "LabelPrice");
        }
        int coinCount = DataTableManager.Instance.GetHeartToCoinCount();
        inApp.arFsmHeartToCoin = new PlayMakerFSM[coinCount];
        for (int i = 0; i < coinCount; i++)
            inApp.arFsmHeartToCoin[i] = Make.Fsm(fsmShop.gameObject, "HeartToCoin" + i, "FSM");
        inApp.fsmAdReward = Make.Fsm(fsmShop.gameObject, "AdReward", "FSM");
        inApp.fsmAdReward.FsmVariables.GetFsmGameObject("goTimeCount").Value = Make.Label(inApp.fsmAdReward.gameObject, "TimeCount").gameObject;
        fsmShop.gameObject.SetActive(false);

        // UtilAndroidBackButton
        UtilAndroidBackButton back = Make.Child<UtilAndroidBackButton>(main, "BackButton");
        back.fsmOpenDialog = fsmOpenDialog;
        back.fsmChangerDialog = fsmChanger;
        back.fsmBlur = fsmBlur;
        back.goDialogQuit = Make.Child(main, "QuitDialog");
        back.goDialogQuit.SetActive(false);

        // comGetCharacter and the toy shop dialog
        comGetCharacter character = Make.Child<comGetCharacter>(lobby, "Character");
        myInfo.mngCharacter = character;
        character.mngMyInfo = myInfo;
        character.camUIDialog = camDialog;
        character.fsmBlur = fsmBlur;
        character.fsmOpenDialog = fsmOpenDialog;
        character.fsmChangerDialog = fsmChanger;
        character.fsmShopDialog = fsmShop;
        GameObject scroll = Make.Child(lobby, "CharacterScroll");
        scroll.AddComponent<UIPanel>();
        scroll.AddComponent<UIScrollView>();
        character.scrollViewTrs = scroll.transform;
        character.rootCharacterList = Make.Child<UIGrid>(scroll, "CharacterGrid");
        character.resFigure = EngineHost.BuildPrefab(Figure);
        character.resPartsBox = EngineHost.BuildPrefab(PartsBox);

        PlayMakerFSM fsmToyShop = Make.Fsm(lobby, "ToyShopDialog", "FSM");
        character.fsmToyShopDialog = fsmToyShop;
        fsmToyShop.FsmVariables.GetFsmGameObject("sourceRoot").Value = Make.Child(fsmToyShop.gameObject, "SourceRoot");
        PartsLists(fsmToyShop.gameObject, out character.rootParts, out character.arScollViewParts);
        fsmToyShop.gameObject.SetActive(false);

        // comStageScroller, the stage dialog and comGetStageInfo
        GameObject stageDialog = Make.Child(lobby, "StageDialog");
        PlayMakerFSM fsmStageInfo = Make.Fsm(stageDialog, "StageInfo", "FSM");
        StageInfo(fsmStageInfo.gameObject.AddComponent<comGetStageInfo>());
        stageDialog.SetActive(false);

        comStageScroller scroller = Make.Child<comStageScroller>(lobby, "StageScroller");
        scroller.fsmOpenDialog = fsmOpenDialog;
        scroller.fsmBlur = fsmBlur;
        scroller.fsmStageInfo = fsmStageInfo;
        scroller.goStageDialog = stageDialog;
        GameObject mapScroll = Make.Child(lobby, "MapScroll");
        mapScroll.AddComponent<UIPanel>();
        scroller.scrollViewMap = mapScroll.AddComponent<UIScrollView>();
        GameObject themes = Make.Child(mapScroll, "Themes");
        scroller.listTheme = Themes(themes);
        scroller.trsMyFlag = Make.Child(themes, "MyFlag").transform;
        Make.Fsm(scroller.trsMyFlag.gameObject, "FSM");
        scroller.trsMyLastFlag = Make.Child(themes, "MyLastFlag").transform;
        scroller.trsLeftMyFlag = Make.Child(lobby, "LeftMyFlag").transform;
        scroller.trsRightMyFlag = Make.Child(lobby, "RightMyFlag").transform;

        Options(main);
        // InAppPurchaseManager, the iOS shop: the cameras it blocks while buying, the shop dialog and
        // the add-coin boards of the main board and of the toy shop.
        InAppPurchaseManager iap = Make.Child<InAppPurchaseManager>(main, "InAppPurchaseManager");
        iap.m_uiCam = Make.Child<UICamera>(main, "UICamera");
        iap.m_dialogCam = camDialog;
        iap.m_fsmDialogShop = fsmShop;
        iap.m_fsmAddCoinMainBoard = Make.Fsm(goMyInfo, "AddCoinMainBoard", "FSM");
        iap.m_fsmAddCoinToyBoxBoard = Make.Fsm(fsmToyShop.gameObject, "AddCoinToyBoxBoard", "FSM");
        iap.m_fsmAddCoinMainBoard.gameObject.SetActive(false);
        iap.m_fsmAddCoinToyBoxBoard.gameObject.SetActive(false);

        Make.Activate(main);
    }

    // The options dialog (opened by its FSM, which reads the sound toggles and the language list and
    // runs ToyRaceUIBgmMode / ToyRaceUISoundMode or comGetMyInfo.SetLanguage), the credits it shows
    // (GetCreditsList fills the grid of an AutoScrollingPanel with rows: job label, name label), and
    // the web view that OpenHtmlWebView shows (UniWebViewInstance: the view and its close button).
    static void Options(GameObject main)
    {
        GameObject options = Make.Fsm(main, "OptionDialog", "FSM").gameObject;
        Make.Child<UIToggle>(options, "BgmToggle");
        Make.Child<UIToggle>(options, "SoundToggle");
        UIPopupList language = Make.Child<UIPopupList>(options, "LanguagePopup");
        language.items.AddRange(System.Enum.GetNames(typeof(DefineBuddy.ToyRaceLanguage)));
        language.value = DefineBuddy.DefineNetwork.m_Language.ToString();
        Make.Child<UIButton>(options, "BtCredits");
        GameObject credits = Make.Child(options, "Credits");
        GameObject panel = Make.Child(credits, "CreditsPanel");
        panel.AddComponent<UIPanel>().baseClipRegion = new Vector4(0, 0, 1280, 600);
        GetCreditsList list = credits.AddComponent<GetCreditsList>();
        list.autoScollPanel = panel.AddComponent<AutoScrollingPanel>();
        list.listRoot = Make.Child<UIGrid>(panel, "CreditsGrid");
        list.resList = EngineHost.BuildPrefab(CreditRow);
        credits.SetActive(false);
        options.SetActive(false);

        UniWebViewInstance web = Make.Child<UniWebViewInstance>(main, "WebView");
        web.webView = Make.Child(web.gameObject, "View");
        web.closeButton = Make.Child(web.gameObject, "BtCloseWebView");
        web.webView.SetActive(false);
        web.closeButton.SetActive(false);
    }

    static GameObject CreditRow()
    {
        GameObject go = new GameObject("CreditRow");
        Make.Label(go, "LabelJob");
        Make.Label(go, "LabelName");
        return go;
    }

    // A toy shop dialog's three parts lists (one a parts type): a scroll view holding a grid.
    public static void PartsLists(GameObject dialog, out UIGrid[] grids, out ScrollingEquipParts[] lists)
    {
        grids = new UIGrid[3];
        lists = new ScrollingEquipParts[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject partsScroll = Make.Child(dialog, "PartsScroll" + i);
            partsScroll.AddComponent<UIPanel>();
            UIScrollView view = partsScroll.AddComponent<UIScrollView>();
            GameObject grid = Make.Child(partsScroll, "PartsGrid" + i);
            grids[i] = grid.AddComponent<UIGrid>();
            lists[i] = grid.AddComponent<ScrollingEquipParts>();
            lists[i].scrollView = view;
        }
    }

    // comStateFigure's card: its FSM, a name label and a figure sprite.
    static GameObject Figure()
    {
        GameObject go = new GameObject("Figure");
        comStateFigure fig = go.AddComponent<comStateFigure>();
        fig.fsm = Make.Fsm(go, "FSM");
        fig.arLabelToyName = new UILabel[] { Make.Label(go, "LabelName") };
        fig.arSprToy = new UISprite[] { Make.Child<UISprite>(go, "SprToy") };
        return go;
    }

    // comPartsBoxState's box: labels, the part sprite, the two widths and the owned / not owned
    // (coin or mission) looks.
    public static GameObject PartsBox()
    {
        GameObject go = new GameObject("PartsBox");
        comPartsBoxState box = go.AddComponent<comPartsBoxState>();
        box.labelName = new UILabel[] { Make.Label(go, "LabelName") };
        box.sprPart = new UISprite[] { Make.Child<UISprite>(go, "SprPart") };
        box.labelPrice = new UILabel[] { Make.Label(go, "LabelPrice") };
        box.widgetDefault = Make.Child<UIWidget>(go, "WidgetDefault");
        box.widgetWide = Make.Child<UIWidget>(go, "WidgetWide");
        box.goHave = Make.Child(go, "Have");
        box.goHaveDefault = Make.Child(box.goHave, "HaveDefault");
        box.goHaveOnTap = Make.Child(box.goHave, "HaveOnTap");
        box.goDontHave = Make.Child(go, "DontHave");
        box.goDontHaveCoin = Make.Child(box.goDontHave, "Coin");
        box.goDontHaveCoinDefault = Make.Child(box.goDontHaveCoin, "CoinDefault");
        box.goDontHaveCoinOnTap = Make.Child(box.goDontHaveCoin, "CoinOnTap");
        box.goDontHaveMission = Make.Child(box.goDontHave, "Mission");
        box.goDontHaveMissionDefault = Make.Child(box.goDontHaveMission, "MissionDefault");
        box.goDontHaveMissionOnTap = Make.Child(box.goDontHaveMission, "MissionOnTap");
        box.arLabelStageNum = new UILabel[] { Make.Label(box.goDontHaveMission, "LabelStageNum") };
        return go;
    }

    static void StageInfo(comGetStageInfo info)
    {
        GameObject go = info.gameObject;
        info.goMissionSingle = Make.Child(go, "MissionSingle");
        info.labelMission = Make.Label(info.goMissionSingle, "LabelMission");
        info.goMissionMulti = Make.Child(go, "MissionMulti");
        info.labelMission1 = Make.Label(info.goMissionMulti, "LabelMission1");
        info.labelMission2 = Make.Label(info.goMissionMulti, "LabelMission2");
        info.sprMission = Make.Child<UISprite>(go, "SprMission");
        info.sprReward = Make.Child<UISprite>(go, "SprReward");
        info.goHeartsNum = Make.Child(go, "HeartsNum");
        info.labelHeartsNum = Make.Label(info.goHeartsNum, "LabelHeartsNum");
        info.goCompleted = Make.Child(go, "Completed");
        info.goIncomplete = Make.Child(go, "Incomplete");
        info.arActiveStars = Make.Objects(go, "StarOn", 3);
        info.arDeactiveStars = Make.Objects(go, "StarOff", 3);
        info.goDisconnected = Make.Child(go, "Disconnected");
        info.goConnected = Make.Child(go, "Connected");
        info.scrollViewFriends = Make.Child<UIScrollView>(info.goConnected, "Friends");
        info.gridFriendRoot = Make.Child<UIGrid>(info.scrollViewFriends.gameObject, "FriendGrid");
        info.resFriendRecord = EngineHost.BuildPrefab(FriendRecord);
    }

    // comFriendRecordState's row: the crowns, the photo or its placeholder, the best time.
    static GameObject FriendRecord()
    {
        GameObject go = new GameObject("FriendRecord");
        comFriendRecordState state = go.AddComponent<comFriendRecordState>();
        state.goCrownGold = Make.Child(go, "CrownGold");
        state.goCrownSilver = Make.Child(go, "CrownSilver");
        state.goCrownBronze = Make.Child(go, "CrownBronze");
        state.goEmptyPhoto = Make.Child(go, "EmptyPhoto");
        state.texPhoto = Make.Child<UITexture>(go, "Photo");
        state.labelRecordTime = Make.Label(go, "LabelRecordTime");
        return go;
    }

    // One theme per theme of the map table, three cells wide, with a stage pad per map row.
    static List<comThemeStageList> Themes(GameObject parent)
    {
        List<comThemeStageList> list = new List<comThemeStageList>();
        comThemeStageList theme = null;
        string themeFile = null;
        for (int i = 0; i < DataTableManager.Instance.GetMapDataCount(); i++)
        {
            DT_MapData_Info map = DataTableManager.Instance.GetMapData(i);
            if (theme == null || map.m_ThemeFile != themeFile)
            {
                themeFile = map.m_ThemeFile;
                theme = Make.Child<comThemeStageList>(parent, "Theme" + list.Count);
                theme.transform.localPosition = new Vector3(1920 * 3 * list.Count, 0, 0);
                theme.nStartStageNum = i + 1;
                theme.trsBezierRoot = Make.Child(theme.gameObject, "Bezier").transform;
                list.Add(theme);
            }
            int n = theme.listStageState.Count;
            theme.listStagePosition.Add(new Vector3(n, 0, 0));
            GameObject pad = Make.Child(theme.gameObject, "Pad" + i);
            comStageInfoState state = Make.Child<comStageInfoState>(pad, "Stage" + i);
            state.fsm = Make.Fsm(state.gameObject, "FSM");
            state.goActive = Make.Child(state.gameObject, "Active");
            state.goDeactive = Make.Child(state.gameObject, "Deactive");
            state.goFriends = Make.Child(state.gameObject, "Friends");
            state.texFriendPhoto = Make.Child<UITexture>(state.goFriends, "FriendPhoto");
            state.arActiveStars = Make.Objects(state.gameObject, "StarOn", 3);
            state.arDeactiveStars = Make.Objects(state.gameObject, "StarOff", 3);
            theme.listStageState.Add(state);
        }
        return list;
    }
}
