// Stand-in for the Unity engine (Unity 4.x API as src/ calls it): Object.Instantiate. Makes a copy the way
// Unity's serialization does: new GameObjects and components of the same runtime types; game-script fields
// that Unity serializes (public or [SerializeField], not [NonSerialized]/static/readonly; primitives,
// strings, enums, structs, Unity objects, arrays and List<T> element-wise, [Serializable] classes deeply)
// are copied, other fields keep their initializer values. Engine types of this stand-in copy all their
// instance fields. References to objects inside the cloned hierarchy point to the clones. The clone is
// then woken (Awake/OnEnable) if active.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Clone
    {
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;

        internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (!Object.IsAlive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp != null) go = comp.m_GameObject;
            if (go == null)
            {
                Dictionary<object, object> m = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                Object copy = (Object)NewInstance(original.GetType());
                m[original] = copy;
                CopyFields(original, copy, m, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(go, null, map);
            foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
            {
                if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, map, 0);
            }
            root.name = go.name + "(Clone)";
            Transform t = root.m_Transform;
            if (place)
            {
                t.localPosition = position;
                t.localRotation = rotation;
            }
            Engine.OnHierarchyChanged(root, false);
            return comp != null ? (Object)map[comp] : root;
        }

        private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            GameObject dst = new GameObject(src.name);
            bool asset = dst.m_IsAsset;
            dst.m_IsAsset = true;
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.hideFlags = src.hideFlags;
            map[src] = dst;
            Transform st = src.m_Transform;
            Transform dt = dst.m_Transform;
            map[st] = dt;
            if (parent != null)
            {
                dt.m_Parent = parent;
                parent.m_Children.Add(dt);
            }
            dt.localPosition = st.localPosition;
            dt.localRotation = st.localRotation;
            dt.localScale = st.localScale;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component nc = (Component)NewInstance(c.GetType());
                Engine.Attach(dst, nc);
                Behaviour sb = c as Behaviour;
                if (sb != null) ((Behaviour)nc).m_Enabled = sb.m_Enabled;
                if (!asset && nc is MonoBehaviour) Engine.s_Behaviours.Add((MonoBehaviour)nc);
                map[c] = nc;
            }
            foreach (Transform child in st.m_Children)
            {
                CloneTree(child.m_GameObject, dt, map);
            }
            dst.m_IsAsset = asset;
            return dst;
        }

        private static object NewInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                object o = RuntimeHelpers.GetUninitializedObject(type);
                if (o is Object) ((Object)o).InitInstance();
                return o;
            }
        }

        private static FieldInfo[] FieldsOf(Type type)
        {
            FieldInfo[] fields;
            if (s_Fields.TryGetValue(type, out fields)) return fields;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                    || t == typeof(ScriptableObject) || t == typeof(GameObject) || t == typeof(Transform)) break;
                bool engine = t.Assembly == s_EngineAssembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine)
                    {
                        if (f.IsInitOnly || f.IsLiteral) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                        if (!Serializable(f.FieldType)) continue;
                    }
                    list.Add(f);
                }
            }
            fields = list.ToArray();
            s_Fields[type] = fields;
            return fields;
        }

        private static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type e = t.GetGenericArguments()[0];
                return !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && Serializable(e);
            }
            if (t.IsInterface || t.IsAbstract || t.IsGenericType || t == typeof(object)) return false;
            if (t.Assembly == s_EngineAssembly) return true;
            if (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal)) return false;
            return t.IsSerializable;
        }

        private static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in FieldsOf(src.GetType()))
            {
                object v = f.GetValue(src);
                f.SetValue(dst, CopyValue(v, map, depth));
            }
        }

        // Plain objects copied once are kept in map too, so shared and cyclic references stay so in the copy.
        private static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate) return v;
            object mapped;
            // Unity inlines each reference to a plain serializable class, so shared references
            // become separate copies there. Here they stay shared.
            if (!t.IsValueType && map.TryGetValue(v, out mapped)) return mapped;
            if (v is Object) return v;
            if (depth > 10) return v;
            if (t.IsArray)
            {
                Array a = (Array)v;
                if (a.Rank != 1) return v;
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList l = (IList)v;
                IList nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (object e in l) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (v is IDictionary)
            {
                if (t.Assembly != s_EngineAssembly && !(t.IsGenericType && t.Namespace == "System.Collections.Generic")) return v;
                IDictionary d = (IDictionary)v;
                IDictionary nd = (IDictionary)NewInstance(t);
                map[v] = nd;
                foreach (DictionaryEntry e in d) nd[CopyValue(e.Key, map, depth + 1)] = CopyValue(e.Value, map, depth + 1);
                return nd;
            }
            if (t.IsValueType)
            {
                if (t.Assembly == s_EngineAssembly) return v;
                object boxed = NewInstance(t);
                CopyFields(v, boxed, map, depth + 1);
                return boxed;
            }
            if (t.Assembly == s_EngineAssembly || (t.IsSerializable && (t.Namespace == null || !t.Namespace.StartsWith("System", StringComparison.Ordinal))))
            {
                object n = NewInstance(t);
                map[v] = n;
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return v;
        }
    }
}
