// The player's commands, and those of the absent FSM graphs (they call the scripts' methods and send
// events). One command a line; blank lines and lines starting with # are skipped; each command is
// echoed as "> command".
//
//   frames N                       run N frames (1/60 s each)
//   seconds S                      run S seconds of game time
//   tree [OBJ]                     the objects (all roots, or OBJ and its children): name, [i] when the
//                                  name repeats, (inactive), components, label/input texts, sprites
//   set OBJ.Component.field VALUE  set a field or property (e.g. InputNickName.UIInput.value Tommy);
//                                  Component "GameObject" is the object itself
//   call OBJ.Component.Method [ARG ...] [> FILE]
//                                  call a method (public or not) by name; one that returns IEnumerator
//                                  runs as a coroutine on that component, as an FSM action would; with
//                                  "> FILE" a byte[] result is written to FILE (e.g. a race's replay)
//   event OBJ EVENT [FSM]          send an FSM event to OBJ's FSM (the one named FSM, else the first)
//   touch X Y / release            press / lift finger 0
//   key KEY                        press and release a key (KeyCode name, e.g. Escape) over two frames
//   pause true|false               the app goes to the background / comes back (OnApplicationPause)
//   prefs [KEY [VALUE]]            show the PlayerPrefs (all or one); with VALUE set it (an integer is
//                                  stored as int, a number with '.' as float, else as string)
//   quit                           stop (also when the game calls Application.Quit)
// OBJ is an object's name or the end of its path (A/B/C); NAME[i] picks the i-th object of that name.
// Arguments and values may be "quoted".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;
using UnityEngine;

public static class Commands
{
    const BindingFlags MEMBERS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static void Run(TextReader input, TextWriter output)
    {
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            output.WriteLine("> " + line);
            try
            {
                if (!Execute(Split(line), output)) break;
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                output.WriteLine("! " + e.GetType().Name + ": " + e.Message);
            }
            if (EngineHost.QuitRequested)
            {
                output.WriteLine("[Quit] the game called Application.Quit");
                break;
            }
        }
    }

    static bool Execute(List<string> words, TextWriter o)
    {
        string cmd = words[0];
        switch (cmd)
        {
            case "frames":
                EngineHost.RunFrames(int.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "seconds":
                EngineHost.RunSeconds(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "tree":
                if (words.Count > 1) Tree(Find(words[1]), 0, o);
                else foreach (GameObject go in EngineHost.RootObjects()) Tree(go, 0, o);
                break;
            case "set":
                Set(words[1], words[2], o);
                break;
            case "call":
                Call(words[1], words.GetRange(2, words.Count - 2), o);
                break;
            case "event":
                Event(words, o);
                break;
            case "touch":
                EngineHost.TouchBegin(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                break;
            case "release":
                EngineHost.TouchEnd();
                break;
            case "key":
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
                EngineHost.KeyDown(key);
                EngineHost.Frame();
                EngineHost.KeyUp(key);
                EngineHost.Frame();
                break;
            case "pause":
                EngineHost.ApplicationPause(bool.Parse(words[1]));
                break;
            case "prefs":
                Prefs(words, o);
                break;
            case "quit":
                return false;
            default:
                o.WriteLine("! unknown command: " + cmd);
                break;
        }
        return true;
    }

    // ---------------------------------------------------------------- objects

    static string PathOf(GameObject go)
    {
        string path = go.name;
        for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
        return path;
    }

    static List<GameObject> Matches(string spec)
    {
        List<GameObject> list = new List<GameObject>();
        foreach (GameObject go in EngineHost.AllObjects())
        {
            string path = PathOf(go);
            if (path == spec || path.EndsWith("/" + spec)) list.Add(go);
        }
        return list;
    }

    static GameObject Find(string spec)
    {
        int index = 0;
        bool indexed = false;
        if (spec.EndsWith("]") && spec.LastIndexOf('[') > 0)
        {
            int open = spec.LastIndexOf('[');
            indexed = int.TryParse(spec.Substring(open + 1, spec.Length - open - 2), out index);
            if (indexed) spec = spec.Substring(0, open);
        }
        List<GameObject> list = Matches(spec);
        if (list.Count == 0) throw new ArgumentException("no object " + spec);
        if (index >= list.Count) throw new ArgumentException("only " + list.Count + " objects " + spec);
        return list[index];
    }

    // "GameObject" names the object itself (e.g. call Lobby.GameObject.SetActive true).
    static object FindComponent(GameObject go, string typeName)
    {
        if (typeName == "GameObject") return go;
        foreach (Component c in go.GetComponents<Component>())
        {
            if (c.GetType().Name == typeName) return c;
        }
        throw new ArgumentException("no component " + typeName + " on " + go.name);
    }

    // OBJ.Component.member: the object part may itself hold dots.
    static object Target(string spec, out string member)
    {
        int last = spec.LastIndexOf('.');
        int comp = last > 0 ? spec.LastIndexOf('.', last - 1) : -1;
        if (comp <= 0) throw new ArgumentException("expected OBJ.Component.member: " + spec);
        member = spec.Substring(last + 1);
        return FindComponent(Find(spec.Substring(0, comp)), spec.Substring(comp + 1, last - comp - 1));
    }

    static void Tree(GameObject go, int depth, TextWriter o)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(' ', depth * 2).Append(go.name);
        List<GameObject> same = Matches(go.name);
        if (same.Count > 1) sb.Append('[').Append(same.IndexOf(go)).Append(']');
        if (!go.activeSelf) sb.Append(" (inactive)");
        List<string> comps = new List<string>();
        foreach (Component c in go.GetComponents<Component>())
        {
            if (c is Transform) continue;
            comps.Add(c.GetType().Name);
        }
        if (comps.Count > 0) sb.Append(" {").Append(string.Join(", ", comps)).Append('}');
        UILabel label = go.GetComponent<UILabel>();
        if (label != null)
        {
            sb.Append(" text=\"").Append(label.text.Replace("\n", "\\n")).Append('"');
            if (label.color != Color.white) sb.Append(" color=").Append(ColorName(label.color));
        }
        UIInput input = go.GetComponent<UIInput>();
        if (input != null) sb.Append(" value=\"").Append(input.value).Append('"');
        UISprite sprite = go.GetComponent<UISprite>();
        if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName)) sb.Append(" sprite=").Append(sprite.spriteName);
        PlayMakerFSM fsm = go.GetComponent<PlayMakerFSM>();
        if (fsm != null) sb.Append(" fsm=").Append(fsm.FsmName);
        o.WriteLine(sb.ToString());
        for (int i = 0; i < go.transform.childCount; i++) Tree(go.transform.GetChild(i).gameObject, depth + 1, o);
    }

    static string ColorName(Color c)
    {
        if (c == Color.red) return "red";
        return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2}, {3})", c.r, c.g, c.b, c.a);
    }

    // ---------------------------------------------------------------- set, call, event

    static object Convert(string text, Type type)
    {
        if (type == typeof(string)) return text;
        if (type.IsEnum) return Enum.Parse(type, text, true);
        if (type == typeof(bool)) return bool.Parse(text);
        if (type == typeof(byte[]) && text.StartsWith("@")) return File.ReadAllBytes(text.Substring(1));
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    static void Set(string spec, string value, TextWriter o)
    {
        string member;
        object c = Target(spec, out member);
        for (Type t = c.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(member, MEMBERS | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                f.SetValue(c, Convert(value, f.FieldType));
                return;
            }
            PropertyInfo p = t.GetProperty(member, MEMBERS | BindingFlags.DeclaredOnly);
            if (p != null && p.CanWrite)
            {
                p.SetValue(c, Convert(value, p.PropertyType));
                return;
            }
        }
        throw new ArgumentException("no field " + member + " on " + c.GetType().Name);
    }

    static void Call(string spec, List<string> args, TextWriter o)
    {
        string file = null;
        if (args.Count >= 2 && args[args.Count - 2] == ">")
        {
            file = args[args.Count - 1];
            args = args.GetRange(0, args.Count - 2);
        }
        string member;
        object c = Target(spec, out member);
        for (Type t = c.GetType(); t != null; t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(MEMBERS | BindingFlags.DeclaredOnly))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (m.Name != member || ps.Length < args.Count) continue;
                bool fits = true;
                for (int i = args.Count; i < ps.Length; i++) fits &= ps[i].HasDefaultValue;
                if (!fits) continue;

                object[] values = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                    values[i] = i < args.Count ? Convert(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
                object result = m.Invoke(c, values);
                if (result is IEnumerator)
                    ((MonoBehaviour)c).StartCoroutine((IEnumerator)result);
                else if (file != null && result is byte[])
                    File.WriteAllBytes(file, (byte[])result);
                else if (m.ReturnType != typeof(void))
                    o.WriteLine("= " + (result ?? "null"));
                return;
            }
        }
        throw new ArgumentException("no method " + member + " with " + args.Count + " arguments on " + c.GetType().Name);
    }

    static void Event(List<string> words, TextWriter o)
    {
        GameObject go = Find(words[1]);
        foreach (PlayMakerFSM fsm in go.GetComponents<PlayMakerFSM>())
        {
            if (words.Count > 3 && fsm.FsmName != words[3]) continue;
            fsm.SendEvent(words[2]);
            return;
        }
        throw new ArgumentException("no FSM on " + go.name);
    }

    // ---------------------------------------------------------------- prefs

    static void Prefs(List<string> words, TextWriter o)
    {
        if (words.Count > 2)
        {
            int i;
            float f;
            if (int.TryParse(words[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) PlayerPrefs.SetInt(words[1], i);
            else if (words[2].Contains(".") && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out f)) PlayerPrefs.SetFloat(words[1], f);
            else PlayerPrefs.SetString(words[1], words[2]);
            return;
        }

        string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        if (!File.Exists(file)) return;
        using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
        {
            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
            {
                if (words.Count > 1 && p.Name != words[1]) continue;
                o.WriteLine(p.Name + " = " + p.Value.GetProperty("v").ToString());
            }
        }
    }

    // ---------------------------------------------------------------- words

    static List<string> Split(string line)
    {
        List<string> words = new List<string>();
        StringBuilder sb = new StringBuilder();
        bool quoted = false, any = false;
        foreach (char ch in line)
        {
            if (ch == '"')
            {
                quoted = !quoted;
                any = true;
            }
            else if (char.IsWhiteSpace(ch) && !quoted)
            {
                if (any) words.Add(sb.ToString());
                sb.Length = 0;
                any = false;
            }
            else
            {
                sb.Append(ch);
                any = true;
            }
        }
        if (any) words.Add(sb.ToString());
        return words;
    }
}
