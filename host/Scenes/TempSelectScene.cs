// "TempSelectScene" (SCENESTATE.LOBBY): the test lobby. TempSelectSceneUI with its preview
// character (a copy of character 0 from CharacterSourceMng), the theme list and map id (the first
// stage of the map table), the character toggles (Colette on), the name and culling inputs and the Go
// button; its StartGame (`call TempSelectSceneUI.TempSelectSceneUI.StartGame`) asks the server
// for the race, takes its replays and starts the race in "Game" through PlayMng (made here when no
// login made it). The parts group is parked below the screen (SetupPositionDownTemp), the option
// panel left of it (SetupPositionLeftTemp) and the help panel above it (SetupPositionUpTemp); PartsMng
// and GameCenterMng are the scene's managers.
using UnityEngine;

public static class TempSelectScene
{
    public const string NAME = "TempSelectScene";

    public static void Build()
    {
        if (PlayMng.Instance == null)
            Object.DontDestroyOnLoad(Object.Instantiate(Resources.Load("PlayMng/PlayMng")));

        GameObject managers = Make.Root("Managers");
        managers.AddComponent<PartsMng>();
        managers.AddComponent<GameCenterMng>();

        GameObject root = Make.Root("TempSelectSceneUI");
        TempSelectSceneUI ui = root.AddComponent<TempSelectSceneUI>();
        DT_MapData_Info stage = DataTableManager.Instance.GetMapData(0);
        ui.themeList = Make.Child<UIPopupList>(root, "ThemeList");
        ui.themeList.items.Add(stage.m_ThemeFile);
        ui.themeList.value = stage.m_ThemeFile;
        ui.inputMapID = Make.Child<UIInput>(root, "InputMapID");
        ui.inputMapID.value = stage.m_ID.ToString();
        ui.toggleColette = Make.Child<UIToggle>(root, "ToggleColette");
        ui.toggleColette.value = true;
        ui.toggleWalter = Make.Child<UIToggle>(root, "ToggleWalter");
        ui.togglePierre = Make.Child<UIToggle>(root, "TogglePierre");
        ui.charToggle = new UIToggle[] { ui.toggleColette, ui.toggleWalter, ui.togglePierre };
        ui.inputMyName = Make.Child<UIInput>(root, "InputMyName");
        ui.inputCulling = Make.Child<UIInput>(root, "InputCulling");
        ui.buttonGo = Make.Child<UIButton>(root, "ButtonGo");
        ui.buttonGo.gameObject.AddComponent<BoxCollider>();

        ui.groupParts = Make.Child(root, "GroupParts");
        ui.groupParts.AddComponent<SetupPositionDownTemp>();
        ui.costumeToggle = new UIToggle[] { Make.Child<UIToggle>(ui.groupParts, "ToggleCostume0") };
        ui.hairToggle = new UIToggle[] { Make.Child<UIToggle>(ui.groupParts, "ToggleHair0") };
        Make.Child<SetupPositionLeftTemp>(root, "OptionPanel");
        Make.Child<SetupPositionUpTemp>(root, "HelpPanel");

        ui.heroineCharacter = CharacterSourceMng.Instance.CopyCharacter(0);
        ui.heroineCharacter.rootObj.transform.parent = root.transform;

        Make.Activate(managers, root);
    }
}
