// Stand-in for the Unity engine (UnityEngine.dll): immediate-mode GUI with no drawing. Buttons
// answer the pending click that the input feed's `gui LABEL` sets, by label; labels, boxes and
// fields keep their values, and what a frame showed can be read back from GUI.Shown.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIContent
    {
        public string text;
        public Texture image;
        public string tooltip = string.Empty;

        public GUIContent() : this(string.Empty) { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public int fontSize;
        public bool wordWrap;
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            wordWrap = other.wordWrap;
            alignment = other.alignment;
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
        }
    }

    public class GUISkin
    {
        public GUIStyle box = new GUIStyle();
        public GUIStyle button = new GUIStyle();
        public GUIStyle label = new GUIStyle();
        public GUIStyle textField = new GUIStyle();
        public GUIStyle window = new GUIStyle();
    }

    public class GUILayoutOption
    {
        internal readonly float value;

        internal GUILayoutOption(float value) { this.value = value; }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        private static string pending;
        private static string active;

        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static Color color = Color.white;
        public static Color backgroundColor = Color.white;
        public static Color contentColor = Color.white;
        public static bool enabled = true;
        public static int depth;
        public static GUISkin skin = new GUISkin();

        /// <summary>The stand-in's own: every label and text that the last GUI pass showed, in order.</summary>
        public static readonly List<string> Shown = new List<string>();

        private static readonly List<string> showing = new List<string>();

        internal static void Click(string label) { pending = label; }

        internal static void BeginFrame()
        {
            active = pending;
            pending = null;
            showing.Clear();
        }

        internal static void EndFrame()
        {
            if (active != null)
            {
                Debug.LogWarning("gui: no button labelled " + active);
            }
            active = null;
            Shown.Clear();
            Shown.AddRange(showing);
        }

        internal static void Reset()
        {
            pending = null;
            active = null;
            Shown.Clear();
            matrix = Matrix4x4.identity;
        }

        internal static void Show(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                showing.Add(text);
            }
        }

        internal static bool Answer(string label)
        {
            Show(label);
            if (enabled && active != null && active == label)
            {
                active = null;
                return true;
            }
            return false;
        }

        public static bool Button(Rect position, string text) { return Answer(text); }
        public static bool Button(Rect position, GUIContent content) { return Answer(content.text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Answer(text); }
        public static void Label(Rect position, string text) { Show(text); }
        public static void Label(Rect position, GUIContent content) { Show(content.text); }
        public static void Label(Rect position, string text, GUIStyle style) { Show(text); }
        public static void Box(Rect position, string text) { Show(text); }
        public static void Box(Rect position, string text, GUIStyle style) { Show(text); }
        public static bool Toggle(Rect position, bool value, string text) { return Answer(text) ? !value : value; }
        public static string TextField(Rect position, string text) { Show(text); return text; }
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
        public static void DragWindow() { }
        public static void DragWindow(Rect position) { }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            Show(text);
            func(id);
            return clientRect;
        }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(height); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(0f); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(0f); }

        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Answer(text); }
        public static bool Button(GUIContent content, params GUILayoutOption[] options) { return GUI.Answer(content.text); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Answer(text); }
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Answer(content.text); }
        public static void Label(string text, params GUILayoutOption[] options) { GUI.Show(text); }
        public static void Label(GUIContent content, params GUILayoutOption[] options) { GUI.Show(content.text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Show(text); }
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.Show(content.text); }
        public static void Box(string text, params GUILayoutOption[] options) { GUI.Show(text); }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Answer(text) ? !value : value; }
        public static string TextField(string text, params GUILayoutOption[] options) { GUI.Show(text); return text; }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) { return GUI.Window(id, screenRect, func, text); }
    }
}
