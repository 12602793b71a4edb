// Stand-in for CustomUtils.PlayerPrefs (an outside PlayerPrefs wrapper): it keeps its values in the
// engine stand-in's UnityEngine.PlayerPrefs.
namespace CustomUtils
{
    public static class PlayerPrefs
    {
        public static void SetString(string key, string value) { UnityEngine.PlayerPrefs.SetString(key, value); }
        public static string GetString(string key) { return UnityEngine.PlayerPrefs.GetString(key); }
        public static bool HasKey(string key) { return UnityEngine.PlayerPrefs.HasKey(key); }
        public static void Flush() { UnityEngine.PlayerPrefs.Save(); }
    }
}
