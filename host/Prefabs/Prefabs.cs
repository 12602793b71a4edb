// The prefabs that the code loads by name (Resources.Load through PoolManager: Download(path, name)
// loads "path/name", DownloadAll(path, ...) then Load(name) loads "path/name"), built with blank art.
using UnityEngine;

public static class Prefabs
{
    public static void Register()
    {
        // SetupLogin.Login downloads ("PlayMng", "PlayMng") and instantiates it once the tutorial was
        // played; comGetMyInfo instantiates it after the tutorial.
        EngineHost.RegisterPrefab("PlayMng/PlayMng", PlayMngPrefab);
        StoryModeScenes.Register();
    }

    /// <summary>
    /// What the race loads by name: the character sources, themes and maps, mission objects and
    /// managers. Built from the data tables, so it runs once DataTableManager has loaded them.
    /// </summary>
    public static void RegisterRace()
    {
        CharacterSources.Register();
        RaceMaps.Register();
        Missions.Register();
        RaceManagers.Register();
    }

    static GameObject PlayMngPrefab()
    {
        GameObject go = new GameObject("PlayMng");
        PlayMngSettings(go.AddComponent<PlayMng>());
        return go;
    }

    /// <summary>The PlayMng prefab's inspector values (also those of the tutorial scene's TutorialPlayMng and the story scene's StoryModeMng).</summary>
    public static void PlayMngSettings(PlayMng mng)
    {
        // The animation priorities in AniType order (a later member plays over an earlier one).
        mng.animationOrder = new int[(int)AniType.Size];
        for (int i = 0; i < mng.animationOrder.Length; i++)
            mng.animationOrder[i] = i;
    }
}
