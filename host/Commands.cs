// The player's commands, and those of the absent FSM graphs (they call the scripts' methods and send
// events). One command a line; blank lines and lines starting with # are skipped; each command is
// echoed as "> command".
//
//   frames N                       run N frames (1/60 s each); 0: only load a level asked for (its
//                                  Awakes run, not its first frame)
//   seconds S                      run S seconds of game time
//   tree [OBJ]                     the objects (all roots, or OBJ and its children): name, [i] when the
//                                  name repeats, (inactive), components, label/input texts, sprites, the
//                                  FSM with its string variables that are set
//   set OBJ.Component.field VALUE  set a field or property (e.g. InputNickName.UIInput.value Tommy);
//                                  Component "GameObject" is the object itself
//   call OBJ.Component.Method [ARG ...] [> FILE]
//                                  call a method (public or not) by name; one that returns IEnumerator
//                                  runs as a coroutine on that component, as an FSM action would; with
//                                  "> FILE" a byte[] result is written to FILE (e.g. a race's replay);
//                                  a field or property without ARG shows its value; a GameObject
//                                  argument is given as OBJ, a Vector3 as x,y,z, a string held in an
//                                  FSM variable as fsm:OBJ.var
//   event OBJ EVENT [FSM]          send an FSM event to OBJ's FSM (the one named FSM, else the first)
//   action OBJ ACTION [field=VALUE ...]
//                                  run the game's PlayMaker action ACTION (src/HutongGames/PlayMaker/
//                                  Actions) on OBJ's FSM as a state would: Reset's defaults, then the
//                                  fields given, OnEnter, then frames (OnUpdate/OnFixedUpdate) until it
//                                  finishes or sends an event, at most seconds=S (default 10; 0: OnEnter
//                                  only); fsm=NAME picks the FSM (else the first, or a new "FSM"). VALUE:
//                                  $var (the FSM's variable), @OBJ (an object, or its component of the
//                                  field's type; @A,@B for an array), owner, x,y,z / r,g,b,a, or a literal
//                                  (an FsmEvent field takes the event's name). Prints the variables it
//                                  set and the events it sent.
//   touch X Y / release            press / lift finger 0
//   key KEY                        press and release a key (KeyCode name, e.g. Escape) over two frames
//   pause true|false               the app goes to the background / comes back (OnApplicationPause)
//   button TEXT                    press the OnGUI button labelled TEXT (over one frame)
//   prefs [KEY [VALUE]]            show the PlayerPrefs (all or one); with VALUE set it (an integer is
//                                  stored as int, a number with '.' as float, else as string)
//   load NAME                      load a scene by name, as an FSM's Load Level action would
//   repeat N CMD; CMD; ...         run the commands N times (e.g. the steering: repeat 40 touch 0 0;
//                                  seconds 0.3; release; seconds 0.3)
//   quit                           stop (also when the game calls Application.Quit)
// OBJ is an object's name or the end of its path (A/B/C); NAME[i] picks the i-th object of that name.
// Arguments and values may be "quoted"; null passes null, a byte[] argument is the bytes of the named file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;
using HutongGames.PlayMaker;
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
            case "action":
                RunAction(words, o);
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
            case "button":
                EngineHost.PressButton(words[1]);
                EngineHost.Frame();
                break;
            case "prefs":
                Prefs(words, o);
                break;
            case "load":
                EngineHost.LoadLevel(words[1]);
                break;
            case "repeat":
                string[] body = string.Join(" ", words.GetRange(2, words.Count - 2)).Split(';');
                for (int i = int.Parse(words[1], CultureInfo.InvariantCulture); i > 0; i--)
                {
                    foreach (string part in body)
                    {
                        if (part.Trim().Length > 0 && !Execute(Split(part.Trim()), o)) return false;
                    }
                }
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
        if (fsm != null)
        {
            sb.Append(" fsm=").Append(fsm.FsmName);
            foreach (FsmString v in fsm.FsmVariables.StringVariables)
                if (!string.IsNullOrEmpty(v.Value)) sb.Append(' ').Append(v.Name).Append("=\"").Append(v.Value.Replace("\n", "\\n")).Append('"');
        }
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
        // fsm:OBJ.var passes the string variable var of OBJ's FSM, as an FSM's Send Message does.
        if (type == typeof(string) && text.StartsWith("fsm:"))
        {
            int dot = text.LastIndexOf('.');
            return Find(text.Substring(4, dot - 4)).GetComponent<PlayMakerFSM>().FsmVariables.GetFsmString(text.Substring(dot + 1)).Value;
        }
        if (type == typeof(string)) return text;
        if (text == "null" && !type.IsValueType) return null;
        if (type.IsEnum) return Enum.Parse(type, text, true);
        if (type == typeof(bool)) return bool.Parse(text);
        if (type == typeof(GameObject)) return Find(text);
        if (type == typeof(Vector3) || type == typeof(Color))
        {
            float[] f = Array.ConvertAll(text.Split(','), x => float.Parse(x, CultureInfo.InvariantCulture));
            return type == typeof(Vector3) ? (object)new Vector3(f[0], f[1], f[2]) : new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1f);
        }
        if (type == typeof(byte[])) return File.ReadAllBytes(text);
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    static void Set(string spec, string value, TextWriter o)
    {
        string member;
        object c = Target(spec, out member);
        MemberInfo m = Field(c, member, true);
        if (m is FieldInfo) ((FieldInfo)m).SetValue(c, Convert(value, ((FieldInfo)m).FieldType));
        else ((PropertyInfo)m).SetValue(c, Convert(value, ((PropertyInfo)m).PropertyType));
    }

    // A field, or a property (writable when set), of c's type or a base type.
    static MemberInfo Field(object c, string member, bool set)
    {
        for (Type t = c.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(member, MEMBERS | BindingFlags.DeclaredOnly);
            if (f != null) return f;
            PropertyInfo p = t.GetProperty(member, MEMBERS | BindingFlags.DeclaredOnly);
            if (p != null && (p.CanWrite || !set)) return p;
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
                    o.WriteLine("= " + (result is ICollection ? ((ICollection)result).Count + " items" : result ?? "null"));
                return;
            }
        }
        if (args.Count > 0) throw new ArgumentException("no method " + member + " with " + args.Count + " arguments on " + c.GetType().Name);
        MemberInfo field = Field(c, member, false);
        object value = field is FieldInfo ? ((FieldInfo)field).GetValue(c) : ((PropertyInfo)field).GetValue(c);
        o.WriteLine("= " + (value ?? "null"));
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

    // ---------------------------------------------------------------- FSM actions

    static void RunAction(List<string> words, TextWriter o)
    {
        GameObject go = Find(words[1]);
        Type type = typeof(SetupLogin).Assembly.GetType("HutongGames.PlayMaker.Actions." + words[2]);
        if (type == null || !type.IsSubclassOf(typeof(FsmStateAction))) throw new ArgumentException("no action " + words[2]);
        Dictionary<string, string> values = new Dictionary<string, string>();
        foreach (string word in words.GetRange(3, words.Count - 3))
        {
            int eq = word.IndexOf('=');
            if (eq <= 0) throw new ArgumentException("expected field=VALUE: " + word);
            values[word.Substring(0, eq)] = word.Substring(eq + 1);
        }
        string fsmName = Option(values, type, "fsm");
        string seconds = Option(values, type, "seconds");
        PlayMakerFSM fsm = null;
        foreach (PlayMakerFSM f in go.GetComponents<PlayMakerFSM>())
        {
            if (fsm == null && (fsmName == null || f.FsmName == fsmName)) fsm = f;
        }
        if (fsm == null) fsm = Make.Fsm(go, fsmName ?? "FSM");

        // The action as the FSM's asset holds it: Reset's defaults, variables PlayMaker's loader
        // never leaves null, then the fields given.
        FsmStateAction action = (FsmStateAction)Activator.CreateInstance(type);
        action.Reset();
        FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
        Dictionary<FieldInfo, string> before = new Dictionary<FieldInfo, string>();
        foreach (FieldInfo f in fields)
        {
            string text;
            if (values.TryGetValue(f.Name, out text)) f.SetValue(action, FieldValue(text, f.FieldType, fsm));
            else if (f.GetValue(action) == null && (f.FieldType.IsSubclassOf(typeof(NamedVariable)) || f.FieldType == typeof(FsmOwnerDefault)))
                f.SetValue(action, Activator.CreateInstance(f.FieldType));
            values.Remove(f.Name);
            if (f.GetValue(action) is NamedVariable) before[f] = VariableText((NamedVariable)f.GetValue(action));
        }
        if (values.Count > 0) throw new ArgumentException("no field " + string.Join(", ", values.Keys) + " on " + type.Name);

        int sent = fsm.EventsSent.Count, frames = 0;
        int max = (int)Math.Ceiling(float.Parse(seconds ?? "10", CultureInfo.InvariantCulture) * 60);
        fsm.RunAction(action);
        for (; !action.Finished && frames < max && fsm != null; frames++) EngineHost.Frame();

        foreach (FieldInfo f in before.Keys)
        {
            NamedVariable v = (NamedVariable)f.GetValue(action);
            string text = VariableText(v);
            bool bound = v.UseVariable && !v.IsNone;
            UIHintAttribute hint = (UIHintAttribute)f.GetCustomAttribute(typeof(UIHintAttribute));
            if (bound || text != before[f] || (hint != null && hint.Hint == UIHint.Variable))
                o.WriteLine("= " + f.Name + (bound ? " $" + v.Name : "") + " " + text);
        }
        string events = string.Join(", ", fsm.EventsSent.GetRange(sent, fsm.EventsSent.Count - sent));
        o.WriteLine("= " + (action.Finished ? "finished" : "running") + " after " + frames + " frames" + (events.Length > 0 ? ", events: " + events : ""));
    }

    // fsm= and seconds= are the command's own unless the action has a field of that name.
    static string Option(Dictionary<string, string> values, Type type, string key)
    {
        string value;
        if (type.GetField(key) != null || !values.TryGetValue(key, out value)) return null;
        values.Remove(key);
        return value;
    }

    static object FieldValue(string text, Type type, PlayMakerFSM fsm)
    {
        if (type == typeof(FsmOwnerDefault))
        {
            FsmOwnerDefault owner = new FsmOwnerDefault();
            if (text == "owner") return owner;
            owner.OwnerOption = OwnerDefaultOption.SpecifyGameObject;
            owner.GameObject = (FsmGameObject)FieldValue(text, typeof(FsmGameObject), fsm);
            return owner;
        }
        if (type.IsSubclassOf(typeof(NamedVariable)))
        {
            if (text.StartsWith("$"))
            {
                MethodInfo get = typeof(FsmVariables).GetMethod("Get" + type.Name);
                if (get == null) throw new ArgumentException("no FSM variables of type " + type.Name);
                return get.Invoke(fsm.FsmVariables, new object[] { text.Substring(1) });
            }
            object variable = Activator.CreateInstance(type);
            PropertyInfo value = type.GetProperty("Value");
            value.SetValue(variable, FieldValue(text, value.PropertyType, fsm));
            return variable;
        }
        if (type == typeof(FsmEvent)) return new FsmEvent(text);
        if (type.IsArray)
        {
            string[] parts = text.Split(',');
            Array array = Array.CreateInstance(type.GetElementType(), parts.Length);
            for (int i = 0; i < parts.Length; i++) array.SetValue(FieldValue(parts[i], type.GetElementType(), fsm), i);
            return array;
        }
        if (text.StartsWith("@"))
        {
            GameObject go = Find(text.Substring(1));
            return type == typeof(GameObject) ? go : (object)go.GetComponent(type);
        }
        return Convert(text, type);
    }

    static string VariableText(NamedVariable v)
    {
        object value = v.GetType().GetProperty("Value").GetValue(v);
        if (value == null || (value is UnityEngine.Object && (UnityEngine.Object)value == null)) return "null";
        if (value is GameObject) return PathOf((GameObject)value);
        return string.Format(CultureInfo.InvariantCulture, "{0}", value);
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
