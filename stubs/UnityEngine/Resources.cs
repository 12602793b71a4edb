// Stand-in for the Unity engine (Unity 4.x API as src/ calls it): Resources, TextAsset, AssetBundle.
// Resources.Load looks first for a prefab builder the host registered under the path (EngineHost.RegisterPrefab;
// the prefab is built once, as an asset, and cached), then for a file in EngineHost.ResourcesPath named
// path + .xml/.txt/.json/.bytes/.html (a TextAsset), then, when a type is asked for, makes a blank asset of
// that type (Texture2D, Sprite, AudioClip, Material, GameObject, ...; not a TextAsset or a component); else null.
// An AssetBundle is held in its plainest form: a folder of files (StreamingAssets), or a zip of one sent over
// HTTP. Each file is an asset named by the file name without its extension: a TextAsset of its bytes, or,
// when a component type is asked for (an atlas), a blank GameObject carrying that component.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] m_Bytes = new byte[0];

        public string text { get { return new UTF8Encoding(false).GetString(m_Bytes); } }
        public byte[] bytes { get { return m_Bytes; } }

        public override string ToString() { return text; }
    }

    public sealed class AsyncOperation : YieldInstruction
    {
    }

    public sealed class Resources
    {
        private static readonly string[] s_Extensions = { ".xml", ".txt", ".json", ".bytes", ".html", ".htm", ".csv", ".yaml" };

        public static Object Load(string path) { return Load(path, null); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            GameObject prefab = EngineHost.GetPrefab(path);
            if (prefab != null)
            {
                if (systemTypeInstance == null || systemTypeInstance.IsInstanceOfType(prefab)) return prefab;
                if (typeof(Component).IsAssignableFrom(systemTypeInstance)) return prefab.GetComponent(systemTypeInstance);
            }
            if (systemTypeInstance == null || systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                TextAsset asset = LoadText(path);
                if (asset != null) return asset;
            }
            if (systemTypeInstance == null || systemTypeInstance.IsAbstract || !typeof(Object).IsAssignableFrom(systemTypeInstance)) return null;
            return Blank(systemTypeInstance, path);
        }

        public static Object LoadAssetAtPath(string assetPath, Type type)
        {
            string p = assetPath;
            int i = p.IndexOf("Resources/", StringComparison.Ordinal);
            if (i >= 0) p = p.Substring(i + "Resources/".Length);
            string ext = Path.GetExtension(p);
            if (ext.Length > 0) p = p.Substring(0, p.Length - ext.Length);
            return Load(p, type);
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        private static TextAsset LoadText(string path)
        {
            string root = EngineHost.ResourcesPath;
            if (string.IsNullOrEmpty(root)) return null;
            foreach (string ext in s_Extensions)
            {
                string file = Path.Combine(root, path + ext);
                if (!File.Exists(file)) continue;
                TextAsset asset = new TextAsset();
                asset.m_Bytes = File.ReadAllBytes(file);
                asset.name = Path.GetFileName(path);
                return asset;
            }
            return null;
        }

        private static Object Blank(Type type, string path)
        {
            Object o;
            if (type == typeof(GameObject))
            {
                Engine.s_AssetMode++;
                try { o = new GameObject(Path.GetFileName(path)); }
                finally { Engine.s_AssetMode--; }
                return o;
            }
            if (typeof(Component).IsAssignableFrom(type) || type == typeof(TextAsset)) return null;
            if (type == typeof(Texture2D) || type == typeof(Texture)) o = new Texture2D(2, 2);
            else if (type == typeof(Material)) o = new Material((Shader)null);
            else o = (Object)Activator.CreateInstance(type, true);
            o.name = Path.GetFileName(path);
            return o;
        }
    }

    public sealed class AssetBundle : Object
    {
        private readonly Dictionary<string, byte[]> m_Entries = new Dictionary<string, byte[]>();

        internal static AssetBundle FromFolder(string folder)
        {
            AssetBundle ab = new AssetBundle();
            foreach (string file in Directory.GetFiles(folder))
            {
                ab.m_Entries[Path.GetFileNameWithoutExtension(file)] = File.ReadAllBytes(file);
            }
            return ab;
        }

        internal static AssetBundle FromZip(byte[] bytes)
        {
            AssetBundle ab = new AssetBundle();
            try
            {
                using (ZipArchive zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry e in zip.Entries)
                    {
                        MemoryStream ms = new MemoryStream();
                        using (Stream s = e.Open()) s.CopyTo(ms);
                        ab.m_Entries[Path.GetFileNameWithoutExtension(e.Name)] = ms.ToArray();
                    }
                }
            }
            catch (InvalidDataException)
            {
                return null;
            }
            return ab;
        }

        public Object[] LoadAll(Type type)
        {
            List<Object> list = new List<Object>();
            foreach (string name in m_Entries.Keys) list.Add(Make(name, type));
            return list.ToArray();
        }

        public Object[] LoadAll() { return LoadAll(typeof(TextAsset)); }

        public Object Load(string name)
        {
            return m_Entries.ContainsKey(name) ? Make(name, typeof(TextAsset)) : null;
        }

        public void Unload(bool unloadAllLoadedObjects) { }

        private Object Make(string name, Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type))
            {
                TextAsset asset = new TextAsset();
                asset.m_Bytes = m_Entries[name];
                asset.name = name;
                return asset;
            }
            GameObject go;
            Engine.s_AssetMode++;
            try { go = new GameObject(name); }
            finally { Engine.s_AssetMode--; }
            return go.AddComponent(type);
        }
    }
}
