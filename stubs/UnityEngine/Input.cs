// Stand-in for the Unity engine (UnityEngine.dll): input state, set between frames by the
// player's input feed (Player.Execute) and read by the scripts during a frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        /// <summary>
        /// Only some of Unity's keys, numbered from zero in this order, whereas Unity numbers
        /// KeyCode by character code (Space is 32 there), so casting a key to int gives other
        /// values.
        /// </summary>
        None, Backspace, Tab, Return, Escape, Space, Delete,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static readonly bool[] mouseHeld = new bool[3];
        private static readonly bool[] mouseDown = new bool[3];
        private static readonly bool[] mouseUp = new bool[3];
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static Vector2 mouseDelta;
        private static float scroll;
        private static Vector3 m_MousePosition;

        internal static bool pointerOverUI;

        public static Vector3 mousePosition { get { return m_MousePosition; } }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return mouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }

        private static float Pair(KeyCode plus, KeyCode plus2, KeyCode minus, KeyCode minus2)
        {
            float v = 0f;
            if (held.Contains(plus) || held.Contains(plus2))
            {
                v += 1f;
            }
            if (held.Contains(minus) || held.Contains(minus2))
            {
                v -= 1f;
            }
            return v;
        }

        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse X":
                    return mouseDelta.x * 0.1f;
                case "Mouse Y":
                    return mouseDelta.y * 0.1f;
                case "Mouse ScrollWheel":
                    return scroll;
                // Horizontal and Vertical jump straight to -1, 0 or 1 here; Unity's default axes
                // ease toward these values over several frames unless read with GetAxisRaw.
                case "Horizontal":
                    return Pair(KeyCode.RightArrow, KeyCode.D, KeyCode.LeftArrow, KeyCode.A);
                case "Vertical":
                    return Pair(KeyCode.UpArrow, KeyCode.W, KeyCode.DownArrow, KeyCode.S);
            }
            // An axis name not listed and never set gives 0 here, while Unity throws an
            // ArgumentException for an axis the project has not set up.
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }


        /// <summary>The stand-in's own: sets a named axis (a controller stick or trigger) until changed.</summary>
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

        public static void Press(KeyCode key)
        {
            if (held.Add(key))
            {
                down.Add(key);
            }
        }

        public static void Release(KeyCode key)
        {
            if (held.Remove(key))
            {
                up.Add(key);
            }
        }

        public static void MoveMouse(Vector3 position)
        {
            mouseDelta += new Vector2(position.x - m_MousePosition.x, position.y - m_MousePosition.y);
            m_MousePosition = position;
        }

        public static void MouseButton(int button, bool pressed)
        {
            if (pressed && !mouseHeld[button])
            {
                mouseDown[button] = true;
            }
            if (!pressed && mouseHeld[button])
            {
                mouseUp[button] = true;
            }
            mouseHeld[button] = pressed;
        }

        public static void Scroll(float notches) { scroll += notches * 0.1f; }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            for (int i = 0; i < 3; i++)
            {
                mouseDown[i] = false;
                mouseUp[i] = false;
            }
            mouseDelta = Vector2.zero;
            scroll = 0f;
        }

        internal static void Reset()
        {
            EndFrame();
            held.Clear();
            axes.Clear();
            for (int i = 0; i < 3; i++)
            {
                mouseHeld[i] = false;
            }
            m_MousePosition = Vector3.zero;
            pointerOverUI = false;
        }
    }
}
