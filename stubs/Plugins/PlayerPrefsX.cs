// Stand-in for the PlayerPrefsX (ArrayPrefs) script: string arrays kept in the engine stand-in's
// UnityEngine.PlayerPrefs, each as one JSON array string.
using UnityEngine;

public static class PlayerPrefsX
{
    public static bool SetStringArray(string key, string[] stringArray)
    {
        PlayerPrefs.SetString(key, System.Text.Json.JsonSerializer.Serialize(stringArray));
        return true;
    }

    /// <summary>The stored array, or an empty one when the key is missing.</summary>
    public static string[] GetStringArray(string key)
    {
        string stored = PlayerPrefs.GetString(key);
        if (string.IsNullOrEmpty(stored))
            return new string[0];
        return System.Text.Json.JsonSerializer.Deserialize<string[]>(stored);
    }
}
