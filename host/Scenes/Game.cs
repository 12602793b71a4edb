// "Game" (SCENESTATE.GAME): the race scene. The racers, PlayMng and the loading screen come along from
// "RaceLoading_v2"; the theme, the map and the managers are loaded by GameScene. Blank art, only what the
// scripts use:
//   GameScene: the UI camera, the fade sprite, the HUD it switches on when the race starts.
//   UI (active from the load, as its observers must hear StartReady and GameStart): the ready counter,
//     the racers' name labels (NameCamera), the goal line, the result camera and window (the goal slots),
//     the goal times, the retire countdown and popup, the error popup, the pause popup (ExitPopup with
//     its back and give-up buttons) and the reward window with its step FSMs, retry and exit buttons.
//   HUD (off until GameScene.ActiveUI): time, coins, booster gauge and label, rank, mission labels and
//     icon, pause button.
// The tutorial's scene (TutorialGame, TutorialGame.cs) has the same UI with isTutorial set where the scripts have it.
using UnityEngine;

public static class GameSceneBuilder
{
    public const string NAME = "Game";

    public static void Build()
    {
        GameObject root = Make.Root("GameScene");
        GameScene scene = root.AddComponent<GameScene>();
        Make.Activate(UI(scene, false));
    }

    /// <summary>The scene's UI wired to scene; returns the inactive roots to activate.</summary>
    public static GameObject[] UI(GameScene scene, bool tutorial)
    {
        GameObject ui = Make.Root("UI");
        // NGUI's root scale, 2 / the screen height (GameResultWindow.uirootPixel): the result slots stand past the goal.
        ui.transform.localScale = Vector3.one * 2f / 1080f;
        GameObject hud = Make.Child(ui, "HUD");
        hud.SetActive(false);

        scene.cameraUI = Make.Child<Camera>(ui, "UICamera");
        scene.fadeoutSprite = Make.Child<UISprite>(ui, "Fadeout");
        scene.fadeoutSprite.gameObject.SetActive(false);
        scene.arActiveObject = new GameObject[] { hud };
        scene.arDeactiveObject = new GameObject[0];
        scene.everyPlayPreviewTexture = Make.Child<UITexture>(ui, "EveryPlayPreview");

        Make.Child<ReadyTimer>(ui, "ReadyTimer").arTimerObject = Animated(ui, "Ready", 4);

        NameCamera names = Make.Child<NameCamera>(ui, "NameCamera");
        names.uiRoot = Make.Child(names.gameObject, "Names").transform;
        names.arFontColor = new Color[] { Color.red, Color.green, Color.gray };
        Make.Child<NameLabel>(names.gameObject, "NameLabel").cam = scene.cameraUI;

        GoalInLineObject goalLine = Make.Child<GoalInLineObject>(ui, "GoalInLine");
        GameObject[] lines = Animated(goalLine.gameObject, "Line", 3);
        goalLine.finishLineObj = Make.Child(goalLine.gameObject, "FinishLine");
        goalLine.curLineObj = lines[0];
        goalLine.paperObj = lines[1];
        goalLine.goalLineShowObj = lines[2];

        GameResultUICamera resultCamera = Make.Child<Camera>(ui, "GameResultUICamera").gameObject.AddComponent<GameResultUICamera>();
        resultCamera.uiEffectCamera = Make.Child<Camera>(resultCamera.gameObject, "UIEffectCamera");
        GameResultWindow result = Make.Fsm(ui, "GameResult", "FSM").gameObject.AddComponent<GameResultWindow>();
        result.resultCamera = resultCamera.camera;
        result.arDummy = new Transform[RaceLoadingScene.MAX_RACERS];
        result.arProfile = new UITexture[RaceLoadingScene.MAX_RACERS];
        for (int i = 0; i < result.arDummy.Length; i++)
        {
            result.arDummy[i] = Make.Child(result.gameObject, "Slot" + i).transform;
            result.arDummy[i].localPosition = new Vector3(0f, -10f * i, 0f);
            result.arProfile[i] = Make.Child<UITexture>(result.arDummy[i].gameObject, "Profile");
        }

        Make.Child<UILabel>(ui, "GoalTime").gameObject.AddComponent<GoalTimeLabel>();

        RetireTimerUI retire = Make.Fsm(ui, "RetireTimer", "FSM").gameObject.AddComponent<RetireTimerUI>();
        retire.gameObject.AddComponent<Animation>();
        retire.counterLabels = new UILabel[] { Make.Label(retire.gameObject, "LabelCount") };
        retire.goSecLeft = Make.Child(retire.gameObject, "SecLeft");
        retire.goSecLeft.SetActive(false);

        RetiredPopup retired = Make.Child<RetiredPopup>(ui, "RetiredPopup");
        retired.root = Make.Child(retired.gameObject, "Root");
        retired.quitButton = Make.Child<Retrybutton>(retired.root, "QuitButton").gameObject;
        retired.quitButton.GetComponent<Retrybutton>().isExitButton = true;
        retired.root.SetActive(false);

        ErrorMessagePopup error = Make.Child<ErrorMessagePopup>(ui, "ErrorPopup");
        error.root = Make.Child(error.gameObject, "Root");
        error.label = Make.Label(error.root, "LabelMessage");
        error.root.SetActive(false);

        ExitPopup exit = Make.Child<ExitPopup>(ui, "ExitPopup");
        exit.isTutorial = tutorial;
        exit.root = Make.Child(exit.gameObject, "Root");
        MissionGroups(exit.root, out exit.oneMissionGroup, out exit.missionLabel, out exit.progressLabel, out exit.twoMissionGroup,
            out exit.missionLabel_2_1, out exit.progressLabel_2_1, out exit.missionLabel_2_2, out exit.progressLabel_2_2);
        exit.completeObject = Make.Child(exit.root, "Complete");
        exit.failedObject = Make.Child(exit.root, "Failed");
        exit.missionSprite = Make.Child<UISprite>(exit.root, "SprMission");
        exit.starRewardSprite = Make.Child<UISprite>(exit.root, "SprStarReward");
        exit.stars = Make.Objects(exit.root, "Star", 3);
        foreach (GameObject star in exit.stars) star.SetActive(false);
        exit.heartNumObj = Make.Child(exit.root, "HeartNum");
        exit.heartNumLabel = Make.Label(exit.heartNumObj, "LabelHeartNum");
        Make.Child<BackButton>(exit.root, "BackButton").exitPopup = exit;
        Make.Child<Retrybutton>(exit.root, "GiveUpButton").isExitButton = true;
        exit.root.SetActive(false);

        GameRewardWindow reward = Make.Fsm(ui, "RewardWindow", "FSM").gameObject.AddComponent<GameRewardWindow>();
        GameObject window = reward.gameObject;
        reward.isTutorial = tutorial;
        reward.fsm = window.GetComponent<PlayMakerFSM>();
        MissionGroups(window, out reward.oneMissionGroup, out reward.missionLabel, out reward.missionProgressLabel, out reward.twoMissionGroup,
            out reward.missionLabel_2_1, out reward.missionProgressLabel_2_1, out reward.missionLabel_2_2, out reward.missionProgressLabel_2_2);
        reward.missionSprite = Make.Child<UISprite>(window, "SprMission");
        reward.starRewardSprite = Make.Child<UISprite>(window, "SprStarReward");
        reward.missionFsm = Make.Fsm(window, "Mission", "FSM");
        reward.starFsm = Make.Fsm(window, "Star", "FSM");
        reward.coinFsm = Make.Fsm(window, "Coin", "FSM");
        reward.retryFsm = Make.Fsm(window, "Retry", "FSM");
        reward.retryFsm.gameObject.AddComponent<Retrybutton>();
        reward.retryFsm.gameObject.SetActive(false);
        reward.okFsm = Make.Fsm(window, "Ok", "FSM");
        reward.okFsm.gameObject.AddComponent<Retrybutton>().isExitButton = true;
        reward.okFsm.gameObject.SetActive(false);
        reward.camUIDialog = Make.Child<UICamera>(window, "UIDialogCamera");
        reward.adButton = Make.Child<UIButton>(window, "AdButton");
        reward.disabledAdBtn = Make.Child(window, "DisabledAdButton");
        reward.disabledAdBtn.SetActive(false);
        reward.doubleCoinEffect = Make.Child(window, "DoubleCoinEffect");
        reward.doubleCoinEffect.SetActive(false);
        reward.heartNumObj = Make.Child(window, "HeartNum");
        reward.heartNumLabel = Make.Label(reward.heartNumObj, "LabelHeartNum");

        // The HUD.
        Make.Child<TimeLabel>(hud, "Time").labels = new UILabel[] { Make.Label(hud, "LabelTime") };
        Make.Child<CoinLabel>(hud, "Coin").labels = new UILabel[] { Make.Label(hud, "LabelCoin") };
        Make.Child<CountingCoin>(hud, "CountingCoin");
        BoosterGauge booster = Make.Child<BoosterGauge>(hud, "BoosterGauge");
        booster.gameObject.AddComponent<Animation>();
        booster.spriteGauge = Make.Child<UISprite>(booster.gameObject, "SprGauge");
        booster.arDeactive = Make.Objects(booster.gameObject, "BoosterEffect", 1);
        Make.Label(hud, "BoosterLabel").gameObject.AddComponent<BoosterLabel>();
        RankingLabel rank = Make.Child<RankingLabel>(hud, "Ranking");
        rank.uiCamera = scene.cameraUI;
        rank.arRank = Make.Objects(rank.gameObject, "Rank", RaceLoadingScene.MAX_RACERS);
        Make.Child<MissionLabel>(hud, "MissionLabel").label = Make.Label(hud, "LabelMissionDebug");
        MissionIconSprite icon = Make.Child<MissionIconSprite>(hud, "MissionIcon");
        icon.isTutorial = tutorial;
        icon.missionSprite = Make.Child<UISprite>(icon.gameObject, "SprMission");
        icon.root = Make.Child(icon.gameObject, "Root");
        icon.missionLabel = Make.Label(icon.root, "LabelMission");
        icon.missionLabel_1 = Make.Label(icon.root, "LabelMission1");
        icon.missionLabel_2 = Make.Label(icon.root, "LabelMission2");
        Make.Child<PauseButton>(hud, "PauseButton").exitPopup = exit;

        return new GameObject[] { scene.gameObject, ui };
    }

    static GameObject[] Animated(GameObject parent, string name, int count)
    {
        GameObject[] list = Make.Objects(parent, name, count);
        foreach (GameObject go in list)
        {
            go.AddComponent<Animation>();
            go.SetActive(false);
        }
        return list;
    }

    // The one-line and two-line mission groups of the pause popup and the reward window.
    static void MissionGroups(GameObject parent, out GameObject one, out UILabel mission, out UILabel progress, out GameObject two,
        out UILabel mission1, out UILabel progress1, out UILabel mission2, out UILabel progress2)
    {
        one = Make.Child(parent, "OneMission");
        mission = Make.Label(one, "LabelMission");
        progress = Make.Label(one, "LabelProgress");
        two = Make.Child(parent, "TwoMission");
        mission1 = Make.Label(two, "LabelMission1");
        progress1 = Make.Label(two, "LabelProgress1");
        mission2 = Make.Label(two, "LabelMission2");
        progress2 = Make.Label(two, "LabelProgress2");
    }
}
