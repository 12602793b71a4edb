// "MapTest": the map test scene (no code loads it; `load MapTest` from the start, before a login makes
// PlayMng). As the editor's scene holds them: the first stage's map (its theme in PoolManager for the
// backgrounds), the race managers (EffectMng, RandomItemMng, MinimapMng, SoundMng), the race scene's
// UI (GameScene; its mission icon off, as it reads the menu's stage list), TestCharacterSourceMng in place of the login's CharacterSourceMng, TestInputMng and
// TestPlayMng, which starts the race by itself: character 0 with its slots' first parts, the map's
// three shipped bot replays (StreamingAssets, read from beside Resources), the stage's mission, the
// obstacle preview and the record label. Debug labels: FpsLabel, TempPathLabel (Application.dataPath),
// TempTestLabel (the root folders), PartsEditorWarningLabel; EditorObject marks the editor's objects.
using UnityEngine;

public static class MapTestScene
{
    public const string NAME = "MapTest";
    const string REPLAYS = "../StreamingAssets/assetbundles/Android/Datas/BotReplays.assetbundle/";

    public static void Build()
    {
        DT_MapData_Info stage = Course();

        Object.DestroyImmediate(CharacterSourceMng.Instance.gameObject);
        GameObject managers = Make.Root("TestManagers");
        managers.AddComponent<TestCharacterSourceMng>().partsDatas = CharacterSources.PartsDatas();
        managers.AddComponent<TestInputMng>();

        GameObject root = Make.Root("GameScene");
        GameScene scene = root.AddComponent<GameScene>();
        GameObject[] ui = GameSceneBuilder.UI(scene, false);
        scene.arActiveObject[0].transform.Find("MissionIcon").gameObject.SetActive(false);
        GameObject labels = Make.Child(ui[1], "DebugLabels");
        Make.Child<FpsLabel>(labels, "Fps").fpsLabel = Make.Label(labels, "LabelFps");
        Make.Child<TempPathLabel>(labels, "Path").label = Make.Label(labels, "LabelPath");
        Make.Label(labels, "LabelDirs").gameObject.AddComponent<TempTestLabel>();
        Make.Child<PartsEditorWarningLabel>(labels, "Warning").label = Make.Label(labels, "LabelWarning");

        GameObject go = Make.Root("TestPlayMng");
        TestPlayMng mng = go.AddComponent<TestPlayMng>();
        mng.animationOrder = ((GameObject)Resources.Load("PlayMng/PlayMng")).GetComponent<PlayMng>().animationOrder;
        mng.playCharacterId = 0;
        PartsSlot[] slots = CharacterSources.PartsDatas()[0].arSlot;
        mng.arSlot = new int[slots.Length];
        mng.arParts = new int[slots.Length];
        for (int i = 0; i < slots.Length; i++)
        {
            mng.arSlot[i] = slots[i].id;
            mng.arParts[i] = slots[i].arParts[0].id;
        }
        mng.recordFileName = NAME;
        mng.replayFiles = new string[3];
        mng.replayNames = new string[3];
        for (int i = 0; i < 3; i++)
        {
            mng.replayFiles[i] = REPLAYS + stage.m_MapFile + "_" + i + ".bytes";
            mng.replayNames[i] = "Bot" + i;
        }
        mng.missionId = stage.m_StageMissionID;
        mng.showObsPreview = true;
        mng.showRecordLabel = true;

        Make.Activate(managers, root, ui[1], go);
    }

    /// <summary>The first stage's map with its theme in PoolManager, and the race managers.</summary>
    public static DT_MapData_Info Course()
    {
        DT_MapData_Info stage = DataTableManager.Instance.GetMapData(0);
        DefineBuddy.DefineNetwork.m_mapID = stage.m_ID;
        PoolManager.Instance.DownloadAll("Themes/" + stage.m_ThemeFile, stage.m_ThemeFile, AssetbundleType.Data, null);
        GameObject map = (GameObject)Object.Instantiate(Resources.Load("Maps/" + stage.m_MapFile + "/Map"));
        map.AddComponent<EditorObject>();
        foreach (string name in new string[] { "EffectMng", "RandomItemMng", "MinimapMng", "SoundMng" })
            Object.Instantiate(Resources.Load(name + "/" + name));
        return stage;
    }
}
