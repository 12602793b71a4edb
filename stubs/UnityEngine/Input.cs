// Stand-in for the Unity engine (Unity 4.x API as src/ calls it): Input. Nothing is read from a device;
// the host sets touches and keys through EngineHost (TouchBegin/TouchEnd, KeyDown/KeyUp).
// A began touch reads Began for one frame, then Stationary until it ends;
// an ended touch reads Ended for one frame. GetKeyDown/GetKeyUp are true for the one frame after the call.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        A = 97,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323
    }

    public struct Touch
    {
        internal int m_FingerId;
        internal Vector2 m_Position;
        internal TouchPhase m_Phase;

        public Vector2 position { get { return m_Position; } }
        public TouchPhase phase { get { return m_Phase; } }
    }

    public sealed class Input
    {
        private static readonly List<Touch> s_Touches = new List<Touch>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();

        public static int touchCount { get { return s_Touches.Count; } }

        public static Touch GetTouch(int index) { return s_Touches[index]; }

        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }

        private static int IndexOf(int fingerId)
        {
            for (int i = 0; i < s_Touches.Count; i++)
            {
                if (s_Touches[i].m_FingerId == fingerId) return i;
            }
            return -1;
        }

        internal static void SetTouch(int fingerId, Vector2 position, TouchPhase phase)
        {
            int i = IndexOf(fingerId);
            Touch t = i >= 0 ? s_Touches[i] : new Touch();
            t.m_FingerId = fingerId;
            t.m_Position = position;
            t.m_Phase = phase;
            if (i >= 0) s_Touches[i] = t;
            else s_Touches.Add(t);
        }

        internal static void EndTouch(int fingerId)
        {
            int i = IndexOf(fingerId);
            if (i < 0) return;
            Touch t = s_Touches[i];
            t.m_Phase = TouchPhase.Ended;
            s_Touches[i] = t;
        }

        internal static void KeyDown(KeyCode key)
        {
            s_Down.Add(key);
        }

        internal static void KeyUp(KeyCode key)
        {
            s_Up.Add(key);
        }

        // After each frame: began touches become stationary, ended ones go; key edges clear.
        internal static void EndFrame()
        {
            for (int i = s_Touches.Count - 1; i >= 0; i--)
            {
                Touch t = s_Touches[i];
                if (t.m_Phase == TouchPhase.Ended || t.m_Phase == TouchPhase.Canceled)
                {
                    s_Touches.RemoveAt(i);
                    continue;
                }
                t.m_Phase = TouchPhase.Stationary;
                    s_Touches[i] = t;
            }
            s_Down.Clear();
            s_Up.Clear();
        }

        internal static void Reset()
        {
            s_Touches.Clear();
            s_Down.Clear();
            s_Up.Clear();
        }
    }
}
