// Stand-in for the Unity engine (Unity 4.x API as src/ calls it): PlayerPrefs, kept in the JSON file
// PlayerPrefs.json under Application.persistentDataPath and written on every change. Missing keys give
// 0 and "".
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class PlayerPrefs
    {
        // Values are int, float or string; the file keeps each with its kind.
        private static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        internal static void Load()
        {
            s_Values.Clear();
            string file = FilePath;
            if (!File.Exists(file)) return;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
            {
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    JsonElement kind = p.Value.GetProperty("t");
                    JsonElement v = p.Value.GetProperty("v");
                    switch (kind.GetString())
                    {
                        case "int": s_Values[p.Name] = v.GetInt32(); break;
                        case "float": s_Values[p.Name] = v.GetSingle(); break;
                        default: s_Values[p.Name] = v.GetString(); break;
                    }
                }
            }
        }

        public static void Save()
        {
            if (string.IsNullOrEmpty(Application.persistentDataPath)) return;
            Directory.CreateDirectory(Application.persistentDataPath);
            using (FileStream fs = File.Create(FilePath))
            using (Utf8JsonWriter w = new Utf8JsonWriter(fs, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (KeyValuePair<string, object> kv in s_Values)
                {
                    w.WriteStartObject(kv.Key);
                    if (kv.Value is int) { w.WriteString("t", "int"); w.WriteNumber("v", (int)kv.Value); }
                    else if (kv.Value is float) { w.WriteString("t", "float"); w.WriteNumber("v", (float)kv.Value); }
                    else { w.WriteString("t", "string"); w.WriteString("v", (string)kv.Value); }
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
        }

        /// <summary>
        /// Each setter writes the file at once, and so do DeleteKey and DeleteAll; Unity keeps
        /// changes in memory until Save or quit.
        /// </summary>
        public static void SetInt(string key, int value) { s_Values[key] = value; Save(); }
        public static void SetFloat(string key, float value) { s_Values[key] = value; Save(); }
        public static void SetString(string key, string value) { s_Values[key] = value ?? ""; Save(); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return s_Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            object v;
            return s_Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static bool HasKey(string key) { return s_Values.ContainsKey(key); }

        public static void DeleteKey(string key) { if (s_Values.Remove(key)) Save(); }

        public static void DeleteAll() { s_Values.Clear(); Save(); }
    }
}
