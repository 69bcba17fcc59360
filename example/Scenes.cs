using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// What a viewer scene holds, for the parts of the scene that refer to each other and for tests.
/// </summary>
public class Viewer
{
    public GameObject Core;
    public ARDIServer Server;
    public FaderSystem Fader;
    public OrbitalCamera Rig;
    public Camera Camera;
    public PerspectiveUI Perspective;
    public GameObject Canvas;
    public GameObject Site;
    public IconToolbar Toolbar;
    public LevelUI Levels;
    public VEMouseUI Mouse;
    public NewUIMode PanelTemplate;
    public EditorMode Editor;
}

/// <summary>
/// Builds the two scenes in code, as Unity scenes would hold them: the objects, the inspector
/// fields and the UI bindings (onClick / onValueChanged listeners).
/// </summary>
public static partial class Scenes
{
    public const int UILayer = 5;
    public const int GroundLayer = 8;
    public const int AssetLayer = 9;
    public const int PanelLayer = 10;

    public static Shader StandardShader;
    public static Shader FadeShader;

    /// <summary>The asset server's "host:port"; the viewer's every server address is on this machine.</summary>
    public static string AssetServer = "127.0.0.1:8086";
    public static string CollabAddress = "127.0.0.1";

    public static Viewer BuildViewer()
    {
        Player.Reset();
        Shaders();
        Viewer v = new Viewer();
        new GameObject("EventSystem", typeof(EventSystem));
        new GameObject("Sun", typeof(Light));
        BuildCore(v);
        BuildCanvas(v);
        // Built before the camera rig, so the editor runs first in each frame: a drag it starts
        // turns the rig off before the rig can take the same click.
        GameObject editor = Obj("Editor", null);
        BuildCamera(v);
        BuildSite(v);
        BuildLongwall(v);
        BuildToolbar(v);
        BuildPanel(v);
        BuildEditor(v, editor);
        return v;
    }

    static void Shaders()
    {
        StandardShader = new Shader("Standard", "_Color", "_MainTex");
        FadeShader = new Shader("Legacy Shaders/Transparent/Diffuse", "_Color", "_MainTex");
    }

    /// <summary>The UI root, with the info panel's sub-menu and the mobile-only controls.</summary>
    static void BuildCanvas(Viewer v)
    {
        v.Canvas = UI("Canvas", null);
        GameObject info = UI("InfoPanel", v.Canvas.transform, 900, 400, 300, 200);
        GameObject subMenu = UI("SubMenu", v.Canvas.transform, 0, 0, 280, 150);
        Label("Title", subMenu.transform, "Details");
        subMenu.SetActive(false);
        OpenSubMenu opener = info.AddComponent<OpenSubMenu>();
        opener.SubMenuPrefab = subMenu;
        opener.InfoParent = info;
        Btn("MoreInfoButton", info.transform, "More Info", opener.OpenMenu);
        GameObject mobile = UI("MobileControls", v.Canvas.transform);
        mobile.AddComponent<OnlyOnMobile>();
        UI("Joystick", mobile.transform).AddComponent<Image>();
    }

    public static Material Mat(string name, Color c)
    {
        Material m = new Material(StandardShader);
        m.name = name;
        m.color = c;
        return m;
    }

    public static GameObject Obj(string name, Transform parent)
    {
        GameObject g = new GameObject(name);
        if (parent != null)
        {
            g.transform.SetParent(parent, false);
        }
        return g;
    }

    /// <summary>A UI object: a RectTransform on the UI layer.</summary>
    public static GameObject UI(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 30)
    {
        GameObject g = new GameObject(name, typeof(RectTransform));
        g.layer = UILayer;
        if (parent != null)
        {
            g.transform.SetParent(parent, false);
        }
        RectTransform rt = (RectTransform)g.transform;
        rt.anchoredPosition = new Vector2(x, y);
        rt.sizeDelta = new Vector2(w, h);
        return g;
    }

    public static Text Label(string name, Transform parent, string text)
    {
        Text t = UI(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>A button with an Image and a child "Label" Text, bound to the given listener.</summary>
    public static Button Btn(string name, Transform parent, string label, UnityAction onClick, float x = 0, float y = 0)
    {
        GameObject g = UI(name, parent, x, y);
        g.AddComponent<Image>();
        Button b = g.AddComponent<Button>();
        Label("Label", g.transform, label);
        if (onClick != null)
        {
            b.onClick.AddListener(onClick);
        }
        return b;
    }

    static Mesh cube;

    /// <summary>A unit cube mesh centred on the origin.</summary>
    public static Mesh Cube()
    {
        if (cube == null)
        {
            cube = new Mesh();
            cube.name = "Cube";
            Vector3[] v = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                v[i] = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
            }
            cube.vertices = v;
            cube.triangles = new int[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
        }
        return cube;
    }

    /// <summary>A box: cube mesh, renderer and collider, scaled to size, on a layer.</summary>
    public static GameObject Block(string name, Transform parent, Vector3 pos, Vector3 size, Material mat, int layer)
    {
        GameObject g = Obj(name, parent);
        g.layer = layer;
        g.transform.localPosition = pos;
        g.transform.localScale = size;
        g.AddComponent<MeshFilter>().sharedMesh = Cube();
        g.AddComponent<MeshRenderer>().sharedMaterial = mat;
        g.AddComponent<BoxCollider>();
        return g;
    }
}
