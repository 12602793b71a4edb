// Stand-in for the Unity engine (Unity 4.x API as src/ calls it): the engine core behind the object
// model: the registry of live objects (held strongly), lifecycle messages found by name on the
// runtime type, activation, destruction, the frame loop and LoadLevel. Not a Unity type (internal).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        // Every live scene GameObject, in creation order (strong references).
        internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        // Every scene MonoBehaviour, in the order it was added.
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        // Prefab assets built by the host's prefab builders.
        internal static readonly List<GameObject> s_Assets = new List<GameObject>();
        internal static int s_AssetMode;

        private static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_MessageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static string s_PendingLevelName;
        internal static int s_PendingLevelIndex = -1;
        internal static bool s_LevelPending;

        // ---------------------------------------------------------------- registry

        internal static void RegisterGameObject(GameObject go)
        {
            if (s_AssetMode > 0)
            {
                go.m_IsAsset = true;
                s_Assets.Add(go);
            }
            else
            {
                s_GameObjects.Add(go);
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go == null || type == null) return null;
            if (type == typeof(Transform)) return go.m_Transform;
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
                return null;
            }
            Attach(go, c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !go.m_IsAsset)
            {
                s_Behaviours.Add(mb);
                if (go.activeInHierarchy) Activate(mb);
            }
            return c;
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.m_Components.Add(c);
        }

        // ---------------------------------------------------------------- messages

        internal static MethodInfo FindMessage(Type type, string name)
        {
            Dictionary<string, MethodInfo> map;
            if (!s_MessageCache.TryGetValue(type, out map))
            {
                map = new Dictionary<string, MethodInfo>();
                s_MessageCache[type] = map;
            }
            MethodInfo mi;
            if (map.TryGetValue(name, out mi)) return mi;
            mi = null;
            if (name != "Reset")
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                {
                    MethodInfo best = null;
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
                        if (best == null || m.GetParameters().Length > best.GetParameters().Length) best = m;
                    }
                    if (best != null) { mi = best; break; }
                }
            }
            map[name] = mi;
            return mi;
        }

        // Calls the message on one behaviour; returns whether it had the method.
        internal static bool Invoke(MonoBehaviour mb, string name, object arg, out object result)
        {
            result = null;
            MethodInfo mi = FindMessage(mb.GetType(), name);
            if (mi == null) return false;
            object[] args = mi.GetParameters().Length == 1 ? new object[] { arg } : null;
            try
            {
                result = mi.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                LogException(e);
            }
            return true;
        }

        internal static bool Invoke(MonoBehaviour mb, string name, object arg = null)
        {
            object result;
            return Invoke(mb, name, arg, out result);
        }

        internal static void LogException(Exception e)
        {
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        // SendMessage requires a receiver (an error is logged when no behaviour has the method).
        internal static void SendMessage(GameObject go, string methodName, object value)
        {
            if (go == null || !go.activeInHierarchy) return;
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed) continue;
                if (Invoke(mb, methodName, value)) received = true;
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // Sends a message to every behaviour of an active object (also disabled ones), as physics does.
        internal static void SendToBehaviours(GameObject go, string methodName, object value)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed) continue;
                Invoke(mb, methodName, value);
            }
        }

        // ---------------------------------------------------------------- activation

        private static void Activate(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Invoke(mb, "Awake");
                if (mb.m_Destroyed) return;
                if (!mb.m_StartPending && !mb.m_Started)
                {
                    mb.m_StartPending = true;
                    s_PendingStart.Add(mb);
                }
            }
            if (mb.m_Enabled && !mb.m_EnabledCalled && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_EnabledCalled = true;
                Invoke(mb, "OnEnable");
            }
        }

        private static void Deactivate(MonoBehaviour mb)
        {
            if (mb.m_EnabledCalled)
            {
                mb.m_EnabledCalled = false;
                Invoke(mb, "OnDisable");
            }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.m_ActiveSelf == value) return;
            bool was = go.activeInHierarchy;
            go.m_ActiveSelf = value;
            OnHierarchyChanged(go, was);
        }

        internal static void OnHierarchyChanged(GameObject go, bool wasActive)
        {
            if (go.m_IsAsset || go.m_Destroyed) return;
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) ActivateTree(go);
            else DeactivateTree(go);
        }

        private static void ActivateTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed) Activate(mb);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf && child.m_GameObject.activeInHierarchy) ActivateTree(child.m_GameObject);
            }
        }

        private static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed) continue;
                Deactivate(mb);
                Scheduler.StopAll(mb);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf) DeactivateTree(child.m_GameObject);
            }
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.m_Enabled == value) return;
            b.m_Enabled = value;
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || mb.m_GameObject == null || mb.m_GameObject.m_IsAsset || mb.m_Destroyed) return;
            if (!mb.m_GameObject.activeInHierarchy) return;
            if (value) Activate(mb);
            else Deactivate(mb);
        }

        // ---------------------------------------------------------------- destruction

        internal static void DestroyImmediate(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                // Destroying a Transform destroys its whole GameObject here. Unity refuses to
                // destroy a Transform and logs an error instead.
                if (c is Transform) { DestroyGameObject(c.m_GameObject); return; }
                DestroyComponent(c);
                return;
            }
            obj.m_Destroyed = true;
        }

        private struct PendingDestroy
        {
            public Object obj;
            public double at;
        }

        private static readonly List<PendingDestroy> s_PendingDestroy = new List<PendingDestroy>();

        internal static void Destroy(Object obj, float t)
        {
            if (!Object.IsAlive(obj)) return;
            s_PendingDestroy.Add(new PendingDestroy { obj = obj, at = Time.s_Time + t });
        }

        internal static void RunPendingDestroys()
        {
            if (s_PendingDestroy.Count == 0) return;
            foreach (PendingDestroy p in s_PendingDestroy.ToArray())
            {
                if (p.at > Time.s_Time + 1e-9) continue;
                s_PendingDestroy.Remove(p);
                DestroyImmediate(p.obj);
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed) return;
            if (!go.m_IsAsset && go.activeInHierarchy) DeactivateTree(go);
            SendDestroy(go);
            Transform t = go.m_Transform;
            if (t.m_Parent != null)
            {
                t.m_Parent.m_Children.Remove(t);
                t.m_Parent = null;
            }
            MarkDestroyed(go);
        }

        private static void SendDestroy(GameObject go)
        {
            if (!go.m_IsAsset)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.m_Destroyed && mb.m_Awoken)
                    {
                        Invoke(mb, "OnDestroy");
                    }
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                SendDestroy(child.m_GameObject);
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) MarkDestroyed(child.m_GameObject);
            go.m_Destroyed = true;
            foreach (Component c in go.m_Components)
            {
                c.m_Destroyed = true;
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    Scheduler.StopAll(mb);
                    s_Behaviours.Remove(mb);
                }
            }
            s_GameObjects.Remove(go);
            s_Assets.Remove(go);
        }

        private static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && c.m_GameObject != null && !c.m_GameObject.m_IsAsset)
            {
                Deactivate(mb);
                if (mb.m_Awoken) Invoke(mb, "OnDestroy");
                Scheduler.StopAll(mb);
                s_Behaviours.Remove(mb);
            }
            c.m_Destroyed = true;
            if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
        }

        // Destroys every live object like DestroyImmediate (OnDisable, OnDestroy, so the game's singletons
        // let go), then drops everything else; used by EngineHost.Reset.
        internal static void Clear()
        {
            s_LevelPending = false;
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyGameObject(go);
            }
            foreach (GameObject go in s_GameObjects.ToArray()) MarkDestroyed(go);
            foreach (GameObject go in s_Assets.ToArray()) MarkDestroyed(go);
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            s_Assets.Clear();
            s_PendingStart.Clear();
            s_PendingDestroy.Clear();
            s_AssetMode = 0;
            s_LevelPending = false;
            s_PendingLevelName = null;
            s_PendingLevelIndex = -1;
            Scheduler.Clear();
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).m_GameObject;
            if (go == null) return;
            go.m_Transform.root.m_GameObject.m_Kept = true;
        }

        // ---------------------------------------------------------------- finding

        internal static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in s_GameObjects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components)
                {
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
                }
            }
            return null;
        }

        internal static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string trimmed = name.TrimStart('/');
                int slash = trimmed.IndexOf('/');
                string rootName = slash < 0 ? trimmed : trimmed.Substring(0, slash);
                foreach (GameObject go in s_GameObjects)
                {
                    if (go.m_Transform.m_Parent != null || go.name != rootName) continue;
                    Transform t = slash < 0 ? go.m_Transform : go.m_Transform.Find(trimmed.Substring(slash + 1));
                    if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
                }
                return null;
            }
            foreach (GameObject go in s_GameObjects)
            {
                if (go.name == name && go.activeInHierarchy) return go;
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array here, unlike Unity, which throws.
        /// </summary>
        internal static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in s_GameObjects)
            {
                if (go.tag == tag && go.activeInHierarchy) list.Add(go);
            }
            return list.ToArray();
        }

        // ---------------------------------------------------------------- frame loop

        private static bool CanRun(MonoBehaviour mb)
        {
            return !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject.activeInHierarchy;
        }

        internal static void RunPendingStarts()
        {
            if (s_PendingStart.Count == 0) return;
            foreach (MonoBehaviour mb in s_PendingStart.ToArray())
            {
                if (mb.m_Destroyed) { s_PendingStart.Remove(mb); continue; }
                if (!CanRun(mb) || mb.m_Started) continue;
                s_PendingStart.Remove(mb);
                mb.m_StartPending = false;
                mb.m_Started = true;
                object result;
                if (Invoke(mb, "Start", null, out result))
                {
                    IEnumerator routine = result as IEnumerator;
                    if (routine != null && !mb.m_Destroyed) Scheduler.Start(mb, routine, null);
                }
            }
        }

        internal static void CallAll(string message, object arg = null)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Started && CanRun(mb)) Invoke(mb, message, arg);
            }
        }

        internal static void Frame()
        {
            // The time step is fixed at 1/targetFrameRate, or 1/60 s when targetFrameRate is 0 or
            // less. Unity uses the real elapsed time instead, so 30 gives 1/30 s per frame here
            // whatever the wall clock does.
            float dt = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 60f;
            RunPendingDestroys();
            // A level asked for between frames (by a host command, standing for an FSM action of the
            // frame before) loads as that frame would end, before this one's updates.
            if (s_LevelPending) LoadPendingLevel();
            Time.BeginFrame(dt);
            RunPendingStarts();
            while (Time.NextFixedStepDue())
            {
                Time.BeginFixedStep();
                RunPendingStarts();
                CallAll("FixedUpdate");
                Physics2D.Step();
                Scheduler.RunFixed();
                Time.EndFixedStep();
            }
            RunPendingStarts();
            CallAll("Update");
            Scheduler.RunFrame();
            CallAll("LateUpdate");
            // OnGUI runs once per frame here. Unity calls it several times per frame, once per GUI
            // event.
            CallAll("OnGUI");
            GUILayout.s_Pressed = null;
            RunPendingDestroys();
            Input.EndFrame();
            if (s_LevelPending) LoadPendingLevel();
        }

        // ---------------------------------------------------------------- levels

        internal static void RequestLevel(string name, int index)
        {
            s_LevelPending = true;
            s_PendingLevelName = name;
            s_PendingLevelIndex = index;
        }

        internal static void LoadPendingLevel()
        {
            s_LevelPending = false;
            string name = s_PendingLevelName;
            int index = s_PendingLevelIndex;
            EngineHost.SceneEntry entry = EngineHost.FindScene(name, index);
            if (entry == null)
            {
                Debug.LogError("Level '" + (name ?? index.ToString()) + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (go.m_Destroyed || go.m_Transform.m_Parent != null || go.m_Kept) continue;
                DestroyGameObject(go);
            }
            Application.s_LoadedLevelName = entry.name;
            Application.s_LoadedLevel = entry.buildIndex;
            try
            {
                entry.build();
            }
            catch (Exception e)
            {
                LogException(e);
            }
            EngineHost.RaiseSceneLoaded(Application.s_LoadedLevelName);
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) Invoke(mb, "OnLevelWasLoaded", Application.s_LoadedLevel);
            }
        }
    }
}
