// "StoryMode" (SCENESTATE.STORY_MODE): a story stage, loaded by StoryTest_StartButton. StoryModeSceneMng
// reads its entry of "StoryModeInfo", downloads the stage's "StoryModeScene" prefab, its replays and
// cut scenes, and hands the race to StoryModeMng; StoryTest_LoadingUI (kept from the launcher) starts
// it once loaded. Blank art, only what the scripts use:
//   StoryModeMng: the scene's PlayMng (awake before StoryModeSceneMng, which hands it the stage).
//   StoryUI: the me tag and the hide-map camera StoryModeSceneMng switches, the cut scene viewer (one
//     texture a cut scene, hidden until shown), the alert label, the story result window (its root
//     with the exp, coin and mission labels and the home and retry buttons, hidden until opened), the
//     script bubble manager with the left and right bubbles (portrait and line) and the board behind.
//   GameScene, UI: the race's UI (GameSceneBuilder.UI); StoryModeSceneMng switches its HUD's parts
//     one by one, so the HUD is on from the load; a story stage has no mission, so no mission icon.
using UnityEngine;

public static class StoryModeSceneBuilder
{
    public const string NAME = "StoryMode";
    public const int CUT_SCENES = 3;

    public static void Build()
    {
        GameObject mngRoot = Make.Root("StoryModeMng");
        Prefabs.PlayMngSettings(mngRoot.AddComponent<StoryModeMng>());

        GameObject story = Make.Root("StoryUI");
        GameObject root = Make.Root("GameScene");
        StoryModeSceneMng scene = root.AddComponent<StoryModeSceneMng>();
        GameObject[] ui = GameSceneBuilder.UI(scene, false);
        GameObject hud = scene.arActiveObject[0];
        hud.SetActive(true);
        hud.transform.Find("MissionIcon").gameObject.SetActive(false);

        scene.meTag = Make.Child(story, "MeTag");
        scene.hideMapCamera = Make.Child<Camera>(story, "HideMapCamera").gameObject;
        scene.pauseButton = hud.transform.Find("PauseButton").gameObject;
        scene.coinLabel = hud.transform.Find("Coin").gameObject;
        scene.boosterGauge = hud.transform.Find("BoosterGauge").gameObject;
        scene.rankingLabel = hud.transform.Find("Ranking").gameObject;
        scene.timeLabel = hud.transform.Find("Time").gameObject;
        scene.readyTimer = ui[1].transform.Find("ReadyTimer").gameObject;
        scene.retireTimer = ui[1].transform.Find("RetireTimer").gameObject;
        scene.resultWindow = ui[1].transform.Find("GameResult").gameObject;

        scene.cutSceneViewer = Make.Child<CutSceneViewer>(story, "CutSceneViewer");
        scene.cutSceneViewer.gameObject.AddComponent<BoxCollider>();
        scene.cutSceneViewer.viewerMtrl = new Material((Shader)null);
        scene.cutSceneViewer.cutScenes = new Texture2D[CUT_SCENES];
        for (int i = 0; i < CUT_SCENES; i++)
        {
            scene.cutSceneViewer.cutScenes[i] = new Texture2D(2, 2);
            scene.cutSceneViewer.cutScenes[i].name = "CutScene_" + i;
        }
        scene.cutSceneViewer.gameObject.SetActive(false);

        scene.alertLabelObj = Make.Child<StoryModeAlertLabelObj>(story, "AlertLabel");
        scene.alertLabelObj.label = Make.Label(scene.alertLabelObj.gameObject, "LabelAlert");
        scene.alertLabelObj.label.gameObject.SetActive(false);

        StoryModeResultWindow result = Make.Child<StoryModeResultWindow>(story, "StoryResultWindow");
        result.gameObject.AddComponent<BoxCollider>().enabled = false;
        result.rootObj = Make.Child(result.gameObject, "Root");
        result.expLabel = Make.Label(result.rootObj, "LabelExp");
        result.coinLabel = Make.Label(result.rootObj, "LabelCoin");
        result.missionLabel = Make.Label(result.rootObj, "LabelMission");
        result.homeButton = Make.Child<UIButton>(result.rootObj, "HomeButton").gameObject;
        result.retryButton = Make.Child<UIButton>(result.rootObj, "RetryButton").gameObject;
        result.rootObj.SetActive(false);
        scene.storyResultWnd = result;

        StoryModeScriptBubbleMng bubbles = Make.Child<StoryModeScriptBubbleMng>(story, "ScriptBubbleMng");
        bubbles.leftScriptObject = Bubble(bubbles.gameObject, "BubbleLeft");
        bubbles.rightScriptObject = Bubble(bubbles.gameObject, "BubbleRight");
        bubbles.bubbleBoard = Make.Child<StoryModeBubbleBoard>(bubbles.gameObject, "BubbleBoard");
        bubbles.bubbleBoard.gameObject.AddComponent<BoxCollider>();

        Make.Activate(mngRoot, story, ui[0], ui[1]);
    }

    static StoryModeScriptBubbleObject Bubble(GameObject parent, string name)
    {
        StoryModeScriptBubbleObject bubble = Make.Child<StoryModeScriptBubbleObject>(parent, name);
        bubble.spritePortrait = Make.Child<UISprite>(bubble.gameObject, "Portrait");
        bubble.labelScript = Make.Label(bubble.gameObject, "LabelScript");
        bubble.gameObject.SetActive(false);
        return bubble;
    }
}
