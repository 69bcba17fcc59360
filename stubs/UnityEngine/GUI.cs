// Stand-in for the Unity engine (UnityEngine.dll): immediate-mode GUI with no drawing. Buttons
// answer the pending click that the input feed's `gui LABEL` sets, by label; labels, boxes and
// fields keep their values, and what a frame showed can be read back from GUI.Shown.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyle { }

    public class GUIContent
    {
        public string text;
        public Texture image;

        public GUIContent() : this(string.Empty) { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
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
            // Only the first button drawn with the clicked label in a frame answers, wherever it
            // is; Unity decides by pointer position and answers on release.
            if (active != null && active == label)
            {
                active = null;
                return true;
            }
            return false;
        }

        public static void Label(Rect position, string text) { Show(text); }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            Show(text);
            // The window function runs at once and the rect returns as given, so a window never
            // moves; in Unity the returned rect follows dragging.
            func(id);
            return clientRect;
        }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(height); }

        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Answer(text); }
        public static bool Button(GUIContent content, params GUILayoutOption[] options) { return GUI.Answer(content.text); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Answer(text); }
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Answer(content.text); }
        public static void Label(string text, params GUILayoutOption[] options) { GUI.Show(text); }
        public static void Label(GUIContent content, params GUILayoutOption[] options) { GUI.Show(content.text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Show(text); }
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.Show(content.text); }
        public static void Space(float pixels) { }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        /// <summary>
        /// Scrolling is ignored and the position returns unchanged; Unity returns the new position
        /// after the user scrolls.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
    }
}
