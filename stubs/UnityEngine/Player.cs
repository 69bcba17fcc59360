// Stand-in for the Unity engine (UnityEngine.dll): the player's frame loop and its input feed.
// Player is the stand-in's own API: a host (the example, a test) builds a scene and drives frames
// with it, directly or through the typed commands that Execute reads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Player
    {
        public const float FrameTime = 0.02f;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();

        internal static GameObject[] AllObjects() { return objects.ToArray(); }

        internal static void Register(GameObject g) { objects.Add(g); }

        private static MethodInfo Message(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo m;
            lock (messages)
            {
                if (!messages.TryGetValue(key, out m))
                {
                    for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    {
                        m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    }
                    messages[key] = m;
                }
            }
            return m;
        }

        private static object Call(Component c, string name)
        {
            MethodInfo m = Message(c.GetType(), name);
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace);
            }
            return null;
        }

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && c.gameObject.activeInHierarchy)
            {
                Wake(b);
            }
        }

        private static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabledFlag && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                Call(b, "OnEnable");
            }
        }

        private static List<MonoBehaviour> Behaviours(GameObject root)
        {
            List<MonoBehaviour> found = new List<MonoBehaviour>();
            foreach (Component c in root.components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed)
                {
                    found.Add((MonoBehaviour)c);
                }
            }
            foreach (Transform child in root.transform)
            {
                found.AddRange(Behaviours(child.gameObject));
            }
            return found;
        }

        internal static void Activated(GameObject g)
        {
            foreach (MonoBehaviour b in Behaviours(g))
            {
                if (b.gameObject.activeInHierarchy)
                {
                    Wake(b);
                }
            }
        }

        internal static void Deactivated(GameObject g)
        {
            foreach (MonoBehaviour b in Behaviours(g))
            {
                if (b.awoken && b.enabledFlag)
                {
                    Call(b, "OnDisable");
                }
                StopCoroutines(b);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || !b.gameObject.activeInHierarchy || !mb.awoken)
            {
                return;
            }
            Call(b, b.enabledFlag ? "OnEnable" : "OnDisable");
        }

        internal static void StartCoroutine(Coroutine c)
        {
            coroutines.Add(c);
            Step(c);
        }

        internal static void StopCoroutines(MonoBehaviour b)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner == b)
                {
                    c.done = true;
                }
            }
        }

        private static void Step(Coroutine c)
        {
            c.waiting = null;
            while (c.stack.Count > 0)
            {
                IEnumerator e = c.stack.Peek();
                bool more;
                try
                {
                    more = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace);
                    c.done = true;
                    return;
                }
                if (!more)
                {
                    c.stack.Pop();
                    continue;
                }
                if (e.Current is IEnumerator)
                {
                    c.stack.Push((IEnumerator)e.Current);
                    continue;
                }
                c.waiting = e.Current;
                return;
            }
            c.done = true;
        }

        private static bool Ready(object waiting)
        {
            if (waiting is WWW)
            {
                return ((WWW)waiting).isDone;
            }
            if (waiting is Coroutine)
            {
                return ((Coroutine)waiting).done;
            }
            // Any other yielded value, such as a WaitForSeconds, resumes the coroutine on the next
            // frame, unlike Unity, which holds it for the delay the instruction names.
            return true;
        }

        internal static void QueueDestroy(Object o)
        {
            if (!o.destroyPending)
            {
                o.destroyPending = true;
                destroyQueue.Add(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed)
            {
                return;
            }
            GameObject g = o as GameObject;
            if (g != null)
            {
                foreach (Transform child in g.transform)
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in g.components.ToArray())
                {
                    DestroyNow(c);
                }
                if (g.transform.m_Parent != null)
                {
                    g.transform.m_Parent.children.Remove(g.transform);
                }
                g.destroyed = true;
                objects.Remove(g);
                return;
            }
            Component comp = o as Component;
            if (comp != null)
            {
                MonoBehaviour b = comp as MonoBehaviour;
                if (b != null && b.awoken)
                {
                    if (b.enabledFlag && b.gameObject.activeInHierarchy)
                    {
                        Call(b, "OnDisable");
                    }
                    Call(b, "OnDestroy");
                    StopCoroutines(b);
                }
                comp.destroyed = true;
                if (!(comp is Transform))
                {
                    comp.gameObject.components.Remove(comp);
                }
                return;
            }
            o.destroyed = true;
        }

        private static List<MonoBehaviour> Live()
        {
            List<MonoBehaviour> found = new List<MonoBehaviour>();
            foreach (GameObject g in objects.ToArray())
            {
                if (!g.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b != null && b.awoken && b.enabledFlag && !b.destroyed)
                    {
                        found.Add(b);
                    }
                }
            }
            return found;
        }

        private static bool Alive(MonoBehaviour b) { return !b.destroyed && b.enabledFlag && b.gameObject.activeInHierarchy; }

        /// <summary>Runs one frame: Start, Update, coroutines, OnGUI, destroys, then time moves on.</summary>
        public static void Frame()
        {
            // Each frame sends only Start, Update and OnGUI and steps coroutines; unlike Unity, no
            // FixedUpdate or LateUpdate message is ever sent.
            foreach (MonoBehaviour b in Live())
            {
                if (!b.started && Alive(b))
                {
                    b.started = true;
                    object r = Call(b, "Start");
                    if (r is IEnumerator)
                    {
                        b.StartCoroutine((IEnumerator)r);
                    }
                }
            }
            foreach (MonoBehaviour b in Live())
            {
                if (b.started && Alive(b))
                {
                    Call(b, "Update");
                }
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && !c.owner.destroyed && c.owner.gameObject.activeInHierarchy && Ready(c.waiting))
                {
                    Step(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
            GUI.BeginFrame();
            // OnGUI runs once a frame here, while Unity calls it once per GUI event, layout and
            // repaint included, so several times a frame.
            foreach (MonoBehaviour b in Live())
            {
                if (Alive(b))
                {
                    Call(b, "OnGUI");
                }
            }
            GUI.EndFrame();
            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            Input.EndFrame();
            Time.time += FrameTime;
            Time.frameCount++;
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        /// <summary>Runs frames until the given number of seconds of game time have passed.</summary>
        public static void Wait(float seconds)
        {
            float end = Time.time + seconds - FrameTime / 2f;
            do
            {
                Frame();
            }
            while (Time.time < end);
        }

        /// <summary>Destroys every object, as when a Unity player quits.</summary>
        public static void Quit()
        {
            // Quitting here only destroys root objects, which sends OnDisable and OnDestroy; no
            // OnApplicationQuit message is sent, unlike Unity, which sends it before tearing down
            // the scene.
            foreach (GameObject g in objects.ToArray())
            {
                if (g.transform.parent == null)
                {
                    DestroyNow(g);
                }
            }
            objects.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
        }

        /// <summary>Quits and clears the player's state, ready for a new scene.</summary>
        public static void Reset()
        {
            Quit();
            Time.time = 0f;
            Time.frameCount = 0;
            Input.Reset();
            GUI.Reset();
            PlayerPrefs.DeleteAll();
            Resources.Clear();
            Screen.width = 1280;
            Screen.height = 720;
        }

        /// <summary>Applies one typed command and runs its frames; false once the command is quit.</summary>
        public static bool Execute(string line)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return true;
            }
            string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            switch (parts[0].ToLowerInvariant())
            {
                case "quit":
                    return false;
                case "key":
                    Input.Press(ParseKey(arg));
                    Frame();
                    Input.Release(ParseKey(arg));
                    Frame();
                    break;
                case "hold":
                    Input.Press(ParseKey(arg));
                    Frame();
                    break;
                case "release":
                    Input.Release(ParseKey(arg));
                    Frame();
                    break;
                case "mouse":
                    Input.MoveMouse(ParseVector(arg));
                    Frame();
                    break;
                case "down":
                    Input.MouseButton(ParseInt(arg), true);
                    Frame();
                    break;
                case "up":
                    Input.MouseButton(ParseInt(arg), false);
                    Frame();
                    break;
                case "click":
                    Input.MoveMouse(ParseVector(arg));
                    Frame();
                    Input.MouseButton(0, true);
                    Frame();
                    Input.MouseButton(0, false);
                    Frame();
                    break;
                case "scroll":
                    Input.Scroll(float.Parse(arg, CultureInfo.InvariantCulture));
                    Frame();
                    break;
                case "press":
                    try
                    {
                        Press(arg);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
                    }
                    Frame();
                    break;
                case "gui":
                    GUI.Click(arg);
                    Frame();
                    break;
                case "ui":
                    Input.pointerOverUI = arg.ToLowerInvariant() == "on";
                    Frame();
                    break;
                case "wait":
                    Wait(float.Parse(arg, CultureInfo.InvariantCulture));
                    break;
                default:
                    Debug.LogWarning("Unknown command: " + line.Trim());
                    break;
            }
            return true;
        }

        /// <summary>Reads commands, one a line, until quit or the end of input, then quits.</summary>
        public static void Run(TextReader input)
        {
            Frame();
            string line;
            while ((line = input.ReadLine()) != null)
            {
                try
                {
                    if (!Execute(line))
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Bad command \"" + line.Trim() + "\": " + e.Message);
                }
            }
            Quit();
        }

        private static KeyCode ParseKey(string s) { return (KeyCode)Enum.Parse(typeof(KeyCode), s, true); }
        private static int ParseInt(string s) { return int.Parse(s, CultureInfo.InvariantCulture); }

        private static Vector3 ParseVector(string s)
        {
            string[] p = s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return new Vector3(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture), 0f);
        }

        /// <summary>
        /// Invokes the Button on the active UI object of that name (or whose label reads so). With a
        /// value after the name ("press Red 0.5"), sets the Slider or InputField found there instead.
        /// </summary>
        public static void Press(string arg)
        {
            GameObject target = FindUI(arg);
            string value = null;
            int split = arg.LastIndexOf(' ');
            if (target == null && split > 0)
            {
                target = FindUI(arg.Substring(0, split));
                value = arg.Substring(split + 1);
            }
            if (target == null)
            {
                Debug.LogWarning("press: no UI object named " + arg);
                return;
            }
            if (value == null)
            {
                Button b = target.GetComponent<Button>();
                if (b != null && b.interactable)
                {
                    b.onClick.Invoke();
                }
                return;
            }
            Slider s = target.GetComponent<Slider>();
            if (s != null)
            {
                s.value = float.Parse(value, CultureInfo.InvariantCulture);
            }
            InputField f = target.GetComponent<InputField>();
            if (f != null)
            {
                f.text = value;
                f.onEndEdit.Invoke(value);
            }
        }

        private static GameObject FindUI(string name)
        {
            foreach (GameObject g in objects.ToArray())
            {
                if (g.activeInHierarchy && g.name == name && (g.GetComponent<Selectable>() != null))
                {
                    return g;
                }
            }
            foreach (GameObject g in objects.ToArray())
            {
                if (g.activeInHierarchy && g.GetComponent<Button>() != null)
                {
                    Text label = g.GetComponentInChildren<Text>();
                    if (label != null && label.text == name)
                    {
                        return g;
                    }
                }
            }
            return null;
        }
    }

    public static class Time
    {
        public static float time;
        public static int frameCount;
        /// <summary>
        /// Every frame lasts exactly FrameTime here, unlike Unity, where deltaTime is the measured
        /// length of the last frame.
        /// </summary>
        public static float deltaTime { get { return Player.FrameTime; } }
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height are plain fields a host may set, unlike Unity's read-only properties
        /// that report the real window or display size.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
        public static float dpi = 96f;
    }

    public static class Debug
    {
        private static readonly object Gate = new object();

        private static void Write(string prefix, object message)
        {
            lock (Gate)
            {
                Console.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
                Console.Out.Flush();
            }
        }

        public static void Log(object message) { Write(string.Empty, message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory and vanish when the process ends or Player.Reset runs, unlike
        /// Unity, which saves them to platform storage.
        /// </summary>
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { object v; return values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        /// <summary>The stand-in's own: the host registers what a Unity build would hold under Resources.</summary>
        public static void Register(string path, Object asset) { registered[path] = asset; }

        internal static void Clear() { registered.Clear(); }

        /// <summary>
        /// Only assets handed to Register can load here; Unity finds assets placed in the project's
        /// Resources folders.
        /// </summary>
        public static Object Load(string path) { Object o; return registered.TryGetValue(path, out o) ? o : null; }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
    }

    public static class Application
    {
        /// <summary>
        /// The URL is only logged; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        /// <summary>The player runs on a desktop; a test may set this to play a mobile device.</summary>
        public static bool isMobilePlatform;
    }
}
