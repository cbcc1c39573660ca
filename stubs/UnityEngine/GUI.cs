// Stand-in for the Unity engine: the immediate-mode GUI (GUI, GUILayout, skins and styles) and
// Gizmos. Nothing is drawn and no click reaches it: buttons answer false, fields and toggles
// hand back the value they were given; colours, depth, skins and scroll positions are kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public string name { get; set; } = "";
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public RectOffset margin { get; set; } = new RectOffset();
        public FontStyle fontStyle { get; set; }
        public int fontSize { get; set; }
        public float fixedWidth { get; set; }
    }

    public class GUISkin : Object
    {
        readonly Dictionary<string, GUIStyle> m_custom = new Dictionary<string, GUIStyle>();
        public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
        public GUIStyle button { get; set; } = new GUIStyle { name = "button" };
        public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
        public GUIStyle verticalScrollbar { get; set; } = new GUIStyle { name = "verticalscrollbar", fixedWidth = 15f };
        public GUIStyle verticalScrollbarThumb { get; set; } = new GUIStyle { name = "verticalscrollbarthumb", fixedWidth = 15f };
        // A named style; an unknown name gets a new plain style, kept for the next call.
        public GUIStyle GetStyle(string styleName) { return FindStyle(styleName) ?? (m_custom[styleName.ToLowerInvariant()] = new GUIStyle { name = styleName }); }
        GUIStyle FindStyle(string styleName)
        {
            string n = styleName.ToLowerInvariant();
            foreach (GUIStyle s in new[] { box, button, label, verticalScrollbar, verticalScrollbarThumb })
                if (s.name == n) return s;
            return m_custom.TryGetValue(n, out GUIStyle c) ? c : null;
        }
    }

    public sealed class GUILayoutOption { }

    public static class GUI
    {
        static GUISkin s_skin;
        public static GUISkin skin { get { return s_skin ?? (s_skin = new GUISkin()); } set { s_skin = value; } }
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static int depth { get; set; }

        public static void Label(Rect position, string text) { }
        public static void Box(Rect position, string text) { }
        public static void Box(Rect position, string text, GUIStyle style) { }
        public static bool Button(Rect position, string text) { return false; }
        public static bool Button(Rect position, string text, GUIStyle style) { return false; }
        public static string TextField(Rect position, string text) { return text; }
        public static bool Toggle(Rect position, bool value, string text) { return value; }
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical) { return scrollPosition; }
        public static void EndScrollView() { }
        public static string GetNameOfFocusedControl() { return ""; } // no control has the keyboard
    }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static string TextField(string text, params GUILayoutOption[] options) { return text; }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void FlexibleSpace() { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
