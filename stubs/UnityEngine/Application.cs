// Stand-in for the Unity engine (Unity 4.x API as src/ calls it): Application, Screen, SystemInfo, Debug.
// A desktop player (RuntimePlatform.LinuxPlayer), so the game's Android/iOS branches stay off.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        French = 14,
        German = 15,
        Japanese = 22,
        Korean = 23,
        Spanish = 34,
        Unknown = 42
    }

    public sealed class Application
    {
        internal static string s_LoadedLevelName = "";
        internal static int s_LoadedLevel = -1;
        internal static string s_DataPath = "";
        internal static string s_PersistentDataPath = "";
        internal static SystemLanguage s_SystemLanguage = SystemLanguage.English;
        internal static bool s_QuitRequested;

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isPlaying { get { return true; } }
        public static string loadedLevelName { get { return s_LoadedLevelName; } }
        public static int loadedLevel { get { return s_LoadedLevel; } }
        public static string dataPath { get { return s_DataPath; } }
        public static string persistentDataPath { get { return s_PersistentDataPath; } }
        public static string streamingAssetsPath { get { return Path.Combine(Path.GetDirectoryName(EngineHost.ResourcesPath), "StreamingAssets"); } }
        /// <summary>
        /// Defaults to 0 here. Unity defaults it to -1.
        /// </summary>
        public static int targetFrameRate { get; set; }
        public static SystemLanguage systemLanguage { get { return s_SystemLanguage; } }

        public static void LoadLevel(string name) { Engine.RequestLevel(name, -1); }
        public static void LoadLevel(int index) { Engine.RequestLevel(null, index); }

        /// <summary>
        /// This only logs the URL, where Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        /// <summary>
        /// This only sets a flag, where the Unity player quits.
        /// </summary>
        public static void Quit() { s_QuitRequested = true; }
    }

    public sealed class Screen
    {
        internal static int s_Width = 1280;
        internal static int s_Height = 720;

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
    }

    public sealed class SystemInfo
    {
        internal static string s_DeviceUniqueIdentifier = "0123456789abcdef0123456789abcdef";

        public static string deviceUniqueIdentifier { get { return s_DeviceUniqueIdentifier; } }
        public static string deviceModel { get { return "Headless PC"; } }
        public static string operatingSystem { get { return "Linux"; } }
    }

    public sealed class Debug
    {
        public static void Log(object message) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }

        private static void Write(string level, object message)
        {
            Console.Out.WriteLine("[" + level + "] " + (message == null ? "Null" : message.ToString()));
        }
    }
}
