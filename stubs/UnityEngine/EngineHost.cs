// Stand-in for the Unity engine: EngineHost is NOT a Unity type. It is the host's and the tests' handle on
// this stand-in (the part the Unity player itself plays). It knows nothing of the game.
//
//   Reset(resourcesPath = null, persistentDataPath = null)
//       A fresh world. Every live object is destroyed as by DestroyImmediate (OnDisable, then OnDestroy, so
//       the game's singletons let go) and prefab assets are dropped. Cleared: clock, frame count, timeScale,
//       targetFrameRate, pending Destroy/LoadLevel, coroutines, input, Random seed (0), registered scenes
//       and prefabs, SceneLoaded, the Quit flag; loadedLevelName "" (loadedLevel -1). Resources.Load reads
//       TextAssets from resourcesPath ?? the folder "Resources" beside this assembly;
//       Application.streamingAssetsPath is the folder "StreamingAssets" beside that one. persistentDataPath =
//       the given folder or a fresh temp folder (the previous fresh one is deleted unless passed again);
//       dataPath = the folder holding the Resources folder (as the editor's Assets). PlayerPrefs are read back from
//       persistentDataPath/PlayerPrefs.json (so a second Reset on the same folder is a "restart").
//   RegisterScene(name, buildIndex, build)
//                                  Application.LoadLevel(name or index) runs build() at the end of the
//                                  frame, after destroying every root not kept by DontDestroyOnLoad, then
//                                  sends OnLevelWasLoaded(level) to every behaviour on an active object.
//                                  An unregistered level only logs an error; nothing changes.
//   RegisterPrefab(name, build)    Resources.Load(name) returns build()'s GameObject, built once as an
//                                  asset (no lifecycle, not in the scene); Instantiate makes live copies.
//   BuildPrefab(build)             builds a GameObject in asset mode without registering it.
//   LoadLevel(name) / LoadLevel(index)
//                                  = Application.LoadLevel then one Frame(): the new scene's first frame.
//   Frame()                        runs one frame (1/60 s of game time, or 1/Application.targetFrameRate;
//                                  timeScale scales it): a LoadLevel asked for between frames, pending Starts, each fixed step due (0.02 s: FixedUpdate,
//                                  2D physics, WaitForFixedUpdate), Update, coroutines (null, WaitForSeconds),
//                                  LateUpdate, pending Destroy, input edges cleared, then a pending LoadLevel.
//   RunFrames(n), RunSeconds(seconds) (frames until that much unscaled time passed; RunFrames(0) loads a
//                                  level asked for and runs no frame: its Awakes have run, its Starts not),
//   RunUntil(cond, maxFrames) -> whether cond became true (checked before each frame).
//   TouchBegin(x, y, fingerId = 0), TouchEnd(fingerId = 0)
//   KeyDown(key), KeyUp(key)       input seen by the next frame(s), see Input.cs.
//   ApplicationPause(pause)        the app goes to the background (true) or comes back (false):
//                                  OnApplicationPause(pause) to every running behaviour.
//   PressButton(text)              the next frame's OnGUI GUILayout.Button with that text returns true.
//   QuitRequested                  true once the game called Application.Quit().
//   Debug.Log/LogWarning/LogError write to Console.Out with "[Log] " / "[Warning] " / "[Error] ".
//                                  Exceptions thrown by game messages and coroutines are logged as errors
//                                  (like Unity) and do not stop the frame.
//   SceneLoaded                    Action<string name>, called after a level's builder ran.
//   RootObjects(), AllObjects()    live scene GameObjects (roots / all, in creation order).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal sealed class SceneEntry
        {
            public string name;
            public int buildIndex;
            public Action build;
        }

        private static readonly List<SceneEntry> s_Scenes = new List<SceneEntry>();
        private static readonly Dictionary<string, Func<GameObject>> s_PrefabBuilders = new Dictionary<string, Func<GameObject>>();
        private static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
        private static string s_TempDir;

        internal static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static Action<string> SceneLoaded;

        public static void Reset(string resourcesPath = null, string persistentDataPath = null)
        {
            Engine.Clear();
            Time.Reset();
            Input.Reset();
            Physics2D.Clear();
            Random.seed = 0;
            s_Scenes.Clear();
            s_PrefabBuilders.Clear();
            s_Prefabs.Clear();
            SceneLoaded = null;
            WWW.s_ServerMap.Clear();
            ResourcesPath = resourcesPath ?? Path.Combine(AppContext.BaseDirectory, "Resources");
            if (persistentDataPath == null)
            {
                persistentDataPath = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));
            }
            // The temp folder of the last Reset goes, unless it is kept on purpose (a "restart").
            if (s_TempDir != null && s_TempDir != persistentDataPath && Directory.Exists(s_TempDir))
            {
                Directory.Delete(s_TempDir, true);
            }
            s_TempDir = persistentDataPath.StartsWith(Path.Combine(Path.GetTempPath(), "engine-"), StringComparison.Ordinal) ? persistentDataPath : null;
            Directory.CreateDirectory(persistentDataPath);
            Application.s_PersistentDataPath = persistentDataPath;
            Application.s_DataPath = Path.GetDirectoryName(ResourcesPath);
            Application.s_LoadedLevelName = "";
            Application.s_LoadedLevel = -1;
            Application.s_QuitRequested = false;
            Application.targetFrameRate = 0;
            PlayerPrefs.Load();
        }

        /// <summary>WWW sends what the code addresses to FROM (a host, or host:port) to TO (host:port).</summary>
        public static void MapServer(string from, string to)
        {
            WWW.s_ServerMap[from] = to;
        }

        public static void RegisterScene(string name, int buildIndex, Action build)
        {
            s_Scenes.RemoveAll(s => s.name == name || s.buildIndex == buildIndex);
            s_Scenes.Add(new SceneEntry { name = name, buildIndex = buildIndex, build = build });
        }

        public static void RegisterPrefab(string name, Func<GameObject> build)
        {
            s_PrefabBuilders[name] = build;
            s_Prefabs.Remove(name);
        }

        public static GameObject BuildPrefab(Func<GameObject> build)
        {
            Engine.s_AssetMode++;
            try
            {
                return build();
            }
            finally
            {
                Engine.s_AssetMode--;
            }
        }

        public static void LoadLevel(string name)
        {
            Application.LoadLevel(name);
            Frame();
        }

        public static void LoadLevel(int index)
        {
            Application.LoadLevel(index);
            Frame();
        }

        public static void Frame() { Engine.Frame(); }

        public static void PressButton(string text) { GUILayout.s_Pressed = text; }

        public static void RunFrames(int n)
        {
            if (n == 0 && Engine.s_LevelPending) Engine.LoadPendingLevel();
            for (int i = 0; i < n; i++) Engine.Frame();
        }

        public static void RunSeconds(float seconds)
        {
            double end = Time.s_Realtime + seconds - 1e-6;
            while (Time.s_Realtime < end) Engine.Frame();
        }

        public static bool RunUntil(Func<bool> cond, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (cond()) return true;
                Engine.Frame();
            }
            return cond();
        }

        public static void TouchBegin(float x, float y, int fingerId = 0) { Input.SetTouch(fingerId, new Vector2(x, y), TouchPhase.Began); }
        public static void TouchEnd(int fingerId = 0) { Input.EndTouch(fingerId); }
        public static void KeyDown(KeyCode key) { Input.KeyDown(key); }
        public static void KeyUp(KeyCode key) { Input.KeyUp(key); }

        public static void ApplicationPause(bool pause) { Engine.CallAll("OnApplicationPause", pause); }

        public static bool QuitRequested { get { return Application.s_QuitRequested; } }

        public static GameObject[] RootObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Engine.s_GameObjects)
            {
                if (go.m_Transform.m_Parent == null) list.Add(go);
            }
            return list.ToArray();
        }

        public static GameObject[] AllObjects() { return Engine.s_GameObjects.ToArray(); }

        // ---------------------------------------------------------------- used by the stand-in

        internal static SceneEntry FindScene(string name, int index)
        {
            foreach (SceneEntry s in s_Scenes)
            {
                if (name != null ? s.name == name : s.buildIndex == index) return s;
            }
            return null;
        }

        internal static void RaiseSceneLoaded(string name)
        {
            Action<string> h = SceneLoaded;
            if (h != null) h(name);
        }

        internal static GameObject GetPrefab(string name)
        {
            GameObject go;
            if (s_Prefabs.TryGetValue(name, out go) && go != null) return go;
            Func<GameObject> build;
            if (!s_PrefabBuilders.TryGetValue(name, out build)) return null;
            go = BuildPrefab(build);
            if (go != null) s_Prefabs[name] = go;
            return go;
        }
    }
}
