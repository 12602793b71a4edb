// Build scene 0, the login scene (GameSceneMng.ChangeScene(PATCH), GameSceneMng.Logout and
// SetupLogin.RePatch load it by index). It holds SetupLogin with what it is wired to, and the
// managers that the login and the later scenes use.
//
// The managers are the game's persistent set: a manager still alive from an earlier load of this
// scene is not made again (GameSceneMng.Logout destroys most of them before it reloads the scene,
// and GameSceneMng survives it). GameSceneMng, FlurryMng, GoogleAnalyticsMng, SNSMng, GoogleAdsMng,
// PrefabsPoolMng and BgmUIPlayer keep themselves across scenes; DataTableManager, TestServerMng,
// PoolManager, EveryPlayManager and CharacterSourceMng are kept here, as the scene does (the code that keeps them is
// not in src).
using System.Collections.Generic;
using UnityEngine;

public static class LoginScene
{
    public const string NAME = "Login";

    public static void Build()
    {
        List<GameObject> roots = new List<GameObject>();

        if (DataTableManager.Instance == null)
            roots.Add(Kept(Make.Root("DataTableManager"), typeof(DataTableManager)));
        if (TestServerMng.Instance == null)
            roots.Add(ReplayServer(Kept(Make.Root("TestServerMng"), typeof(TestServerMng))));
        if (PoolManager.Instance == null)
            roots.Add(Kept(Make.Root("PoolManager"), typeof(PoolManager)));
        if (FileDownloadMng.Instance == null)
            roots.Add(Kept(Make.Root("FileDownloadMng"), typeof(FileDownloadMng)));
        if (GameSceneMng.Instance == null)
            roots.Add(Manager("GameSceneMng", typeof(GameSceneMng)));
        if (FlurryMng.Instance == null)
            roots.Add(Manager("FlurryMng", typeof(FlurryMng)));
        if (GoogleAnalyticsMng.Instance == null)
        {
            GameObject ga = Manager("GoogleAnalyticsMng", typeof(GoogleAnalyticsMng));
            GoogleAnalyticsMng mng = ga.GetComponent<GoogleAnalyticsMng>();
            mng.googleAnalytics = ga.AddComponent<GoogleAnalyticsV4>();
            mng.sceneNames = new string[] { NAME, MainScene.NAME };
            roots.Add(ga);
        }
        if (SNSMng.Instance == null)
            roots.Add(Manager("SNSMng", typeof(SNSMng)));
        if (EveryPlayManager.Instance == null)
        {
            // Its thumbnail pool is on while a recording runs.
            GameObject everyPlay = Kept(Make.Root("EveryPlayManager"), typeof(EveryPlayManager));
            everyPlay.GetComponent<EveryPlayManager>().poolThumbnail = everyPlay.AddComponent<EveryplayThumbnailPool>();
            everyPlay.GetComponent<EveryPlayManager>().poolThumbnail.enabled = false;
            roots.Add(everyPlay);
        }
        if (RequestLocalizePriceInApp.Instance == null)
            roots.Add(Manager("RequestLocalizePriceInApp", typeof(RequestLocalizePriceInApp)));
        if (GoogleAdsMng.Instance == null)
            roots.Add(Manager("GoogleAdsMng", typeof(GoogleAdsMng)));
        // Its Start ends the menu's wait for the cloud load (a static state, so it need not be kept).
        roots.Add(Manager("GoogleplayGameServiceCloudMng", typeof(GoogleplayGameServiceCloudMng)));

        // A second PrefabsPoolMng or BgmUIPlayer destroys itself in Start.
        roots.Add(Manager("PrefabsPoolMng", typeof(PrefabsPoolMng)));
        roots.Add(BgmPlayer());

        roots.Add(SetupLoginUI());

        Make.Activate(roots.ToArray());

        if (CharacterSourceMng.Instance == null)
        {
            Prefabs.RegisterRace();
            GameObject go = Kept(Make.Root("CharacterSourceMng"), typeof(CharacterSourceMng));
            go.GetComponent<CharacterSourceMng>().partsDatas = CharacterSources.PartsDatas();
            Make.Activate(go);
        }
    }

    static GameObject Manager(string name, System.Type type)
    {
        GameObject go = Make.Root(name);
        go.AddComponent(type);
        return go;
    }

    static GameObject Kept(GameObject go, System.Type type)
    {
        go.AddComponent(type);
        Object.DontDestroyOnLoad(go);
        return go;
    }

    // TestServerMng's replay transfers: the download root of the random list is its replay root.
    static GameObject ReplayServer(GameObject go)
    {
        TestServerMng mng = go.GetComponent<TestServerMng>();
        mng.network = go.AddComponent<NetworkBuddy.Networking>();
        mng.network.downUrl = mng.replayUrlroot;
        mng.randNetwork = go.AddComponent<RandomReplayDown>();
        mng.randNetwork.networkingCom = mng.network;
        return go;
    }

    static GameObject BgmPlayer()
    {
        GameObject go = Make.Root("BgmUIPlayer");
        MultiSoundsComponent sound = go.AddComponent<MultiSoundsComponent>();
        sound.m_sounds = new AudioSource[] { Make.Child<AudioSource>(go, "Sound0") };
        sound.m_clip = go.AddComponent<AudioControlComponent>();
        sound.m_clip.m_audios = new AudioControlComponent.AudioClipInfo[] { new AudioControlComponent.AudioClipInfo { loop = true } };
        go.AddComponent<BgmUIPlayer>().multiSound = sound;
        return go;
    }

    static GameObject SetupLoginUI()
    {
        GameObject ui = Make.Root("SetupLogin");
        SetupLogin login = ui.AddComponent<SetupLogin>();
        login.m_fsm = Make.Fsm(ui, "FSM");
        login.m_labelUrl = Make.Label(ui, "LabelUrl");
        login.m_labelPatchUrl = Make.Label(ui, "LabelPatchUrl");
        login.m_inputNickName = Make.Child<UIInput>(ui, "InputNickName");
        login.m_labelInputNick = Make.Label(ui, "LabelInputNick");
        login.m_sprTitle = Make.Child<UISprite>(ui, "Title");
        login.m_fbConnector = Make.Child<FacebookConnector>(ui, "FacebookConnector");
        login.m_mngPatch = Make.Child<PatchManager>(ui, "PatchManager");
        return ui;
    }
}
