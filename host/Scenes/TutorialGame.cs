// "TutorialGame" (SCENESTATE.TUTORIAL): the first offline login's race (DefineNetwork.LoadLevelMainOrTutorial
// loads it while the key ToyRaceFirstPlay is missing). No PlayMng comes along from the login then, so the
// scene holds its own: TutorialPlayMng, which builds the race (Theme001, map "0", character 0) in its Start
// and starts it once the screen was touched. Blank art, only what the scripts use:
//   PlayMng: TutorialPlayMng with the PlayMng prefab's inspector values.
//   TutorialGameScene: the race UI of "Game" with isTutorial set, and the loading board (the gauge filled by
//     TutorialLoadingGauge and the touch label, shown when loading is complete). The board's touch area
//     calls TutorialGameScene.OnTouchedScreen.
using UnityEngine;

public static class TutorialGameSceneBuilder
{
    public const string NAME = "TutorialGame";

    public static void Build()
    {
        GameObject playMng = Make.Root("PlayMng");
        Prefabs.PlayMngSettings(playMng.AddComponent<TutorialPlayMng>());

        GameObject root = Make.Root("GameScene");
        TutorialGameScene scene = root.AddComponent<TutorialGameScene>();
        GameObject[] ui = GameSceneBuilder.UI(scene, true);

        scene.loadingBoard = Make.Child(ui[1], "LoadingBoard");
        TutorialLoadingGauge gauge = Make.Child<TutorialLoadingGauge>(scene.loadingBoard, "LoadingGauge");
        gauge.gauge = Make.Child<UISprite>(gauge.gameObject, "SprLoadingGauge");
        scene.touchLabel = Make.Label(scene.loadingBoard, "LabelTouch").gameObject;
        scene.touchLabel.SetActive(false);

        Make.Activate(playMng);
        Make.Activate(ui);
    }
}
