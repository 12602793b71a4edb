// Stand-in for the Unity engine (Unity 4.x API as src/ calls it): immediate-mode GUI used by the
// OnGUI debug panels. Nothing is drawn; OnGUI runs once a frame after LateUpdate. A GUILayout.Button is
// pressed in the frame after the host's EngineHost.PressButton(text) with its text; a window's contents
// are laid out by calling its function.
namespace UnityEngine
{
    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3
    }

    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        MouseMove = 2,
        MouseDrag = 3,
        KeyDown = 4,
        KeyUp = 5,
        ScrollWheel = 6,
        Repaint = 7,
        Layout = 8
    }

    /// <summary>
    /// Event.current resets type to Layout on every read, so code that checks for Repaint or input
    /// events never sees them here. In Unity the current event's type changes through the frame.
    /// </summary>
    public sealed class Event
    {
        private static readonly Event s_Current = new Event();

        public EventType type { get; set; }
        public int button { get; set; }
        public Vector2 mousePosition { get; set; }

        public static Event current { get { s_Current.type = EventType.Layout; return s_Current; } }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        private readonly GUIStyleState m_Normal = new GUIStyleState();

        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public GUIStyleState normal { get { return m_Normal; } }
    }

    public sealed class GUILayoutOption { }

    public class GUI
    {
        public delegate void WindowFunction(int id);

        public static Color color { get; set; }

        public static void Box(Rect position, string text) { }
        public static void Box(Rect position, string text, GUIStyle style) { }
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void DrawTexture(Rect position, Texture image) { }
        public static int Toolbar(Rect position, int selected, string[] texts) { return selected; }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
        public static void EndScrollView() { }
    }

    public class GUILayout
    {
        public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(); }
        public static void Label(string text, params GUILayoutOption[] options) { }
        internal static string s_Pressed;

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            if (text != s_Pressed) return false;
            s_Pressed = null;
            return true;
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginArea(Rect screenRect) { }
        public static void BeginArea(Rect screenRect, string text) { }
        public static void EndArea() { }
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            func(id);
            return screenRect;
        }
        public static void Space(float pixels) { }
    }
}
