/*
 * Gives the editor host its EditorMode and wires every part of it: the materials, the snap and
 * search lines, the adjuster with its grid plane, the edit panel with its mode buttons, per-axis
 * fields and keypad help, and the placement tool on the camera. It needs v.Mouse, v.Rig, v.Site,
 * v.Canvas and v.Camera already set, so BuildViewer calls it last. The small helpers lay controls
 * out in columns and bind them to the editor. Fitting adds three attached assets at the origin
 * with unit scale, each with a different component that ties it to a site asset.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The asset editor and its panels, the adjuster, and the site's attached assets.</summary>
    static void BuildEditor(Viewer v, GameObject host)
    {
        // The signed-in user: an editor on the asset server's data.
        InterScene user = InterScene.Get();
        user.Username = "engineer";
        user.Password = "engineer";

        EditorMode ed = host.AddComponent<EditorMode>();
        // The connection editor is added disabled; nothing here enables it.
        host.AddComponent<ConnectionEditor>().enabled = false;
        v.Editor = ed;
        ed.UserInterface = v.Mouse;
        ed.OrbitalCam = v.Rig;
        // The builder component sits on the site object, not on the editor host.
        ed.Builder = v.Site.AddComponent<OptimisedEnvBuild>();
        // Both are masks: 1 << 9 = 512 for assets and 1 << 10 = 1024 for the adjuster plane.
        ed.ObjectLayer = 1 << AssetLayer;
        ed.PanelLayer = 1 << PanelLayer;
        ed.HighlightMat = Mat("Highlight", new Color(0, 1, 0, 0.5f));
        ed.IndicatorMat = Mat("Indicator", new Color(1, 1, 0, 0.3f));
        ed.Line = Obj("SnapLine", null).AddComponent<LineRenderer>();
        ed.Line2 = Obj("SearchLine", null).AddComponent<LineRenderer>();
        ed.SnapIndicator = Obj("SnapIndicator", null);
        ed.SnapIndicator.AddComponent<MeshFilter>();
        ed.SnapIndicator.AddComponent<MeshRenderer>();
        // The indicator has a filter and a renderer but no mesh assigned, and it starts hidden.
        ed.SnapIndicator.SetActive(false);

        // The adjuster follows the selection; dragging on its plane moves the asset.
        ed.AssetAdjuster = Obj("AssetAdjuster", null);
        // The plane is 0.01 thick and centred at y = -0.005, so its top face is at the adjuster's
        // y = 0. It spans 400 by 400 on the panel layer that ed.PanelLayer masks.
        GameObject plane = Block("AdjusterPlane", ed.AssetAdjuster.transform, new Vector3(0, -0.005f, 0), new Vector3(400, 0.01f, 400), Mat("Grid", new Color(1, 1, 1, 0.1f)), PanelLayer);
        ed.AssetAdjuster.AddComponent<ConnectorGrid>().Panel = plane;
        ed.AssetAdjuster.SetActive(false);

        GameObject ui = UI("EditInterface", v.Canvas.transform, 900, 20, 360, 240);
        ed.EditInterface = ui;
        ed.NameBar = UI("NameBar", ui.transform).AddComponent<UIToggleDisplay>();
        // Six mode buttons sit in a row 60 apart; index 5 puts Relocate at x = 300.
        ed.MoveButton = ModeButton(ed, ui, "MoveButton", "Move", EditorMode.EditingMode.Translate, 0);
        ed.ScaleButton = ModeButton(ed, ui, "ScaleButton", "Scale", EditorMode.EditingMode.Scale, 1);
        ed.RotButton = ModeButton(ed, ui, "RotateButton", "Rotate", EditorMode.EditingMode.Rotate, 2);
        ed.LinkButton = ModeButton(ed, ui, "ConnectButton", "Connect", EditorMode.EditingMode.Connect, 3);
        ed.CopyButton = ModeButton(ed, ui, "CopyButton", "Copy", EditorMode.EditingMode.Copy, 4);
        ed.RelocButton = ModeButton(ed, ui, "RelocateButton", "Relocate", EditorMode.EditingMode.Relocate, 5);
        // Save and Revert sit on their own row at y = 200, 60 apart.
        Btn("SaveButton", ui.transform, "Save", ed.Save, 0, 200);
        Btn("RevertButton", ui.transform, "Revert", ed.Revert, 60, 200);

        // The three transform panels share one rectangle at y = 40, and each has X, Y and Z fields
        // at x = 0, 100 and 200.
        ed.EditorPanelTranslate = UI("TranslatePanel", ui.transform, 0, 40, 360, 30);
        // Each field calls its panel's sync method when editing ends; the entered text is not
        // passed on.
        ed.TranslatePanelX = Field("TranslateX", ed.EditorPanelTranslate, 0, () => ed.SyncTranslateText());
        ed.TranslatePanelY = Field("TranslateY", ed.EditorPanelTranslate, 1, () => ed.SyncTranslateText());
        ed.TranslatePanelZ = Field("TranslateZ", ed.EditorPanelTranslate, 2, () => ed.SyncTranslateText());
        ed.EditorPanelScale = UI("ScalePanel", ui.transform, 0, 40, 360, 30);
        ed.ScalePanelX = Field("ScaleX", ed.EditorPanelScale, 0, () => ed.SyncScaleText());
        ed.ScalePanelY = Field("ScaleY", ed.EditorPanelScale, 1, () => ed.SyncScaleText());
        ed.ScalePanelZ = Field("ScaleZ", ed.EditorPanelScale, 2, () => ed.SyncScaleText());
        // The lock button sits at x = 300, beside the Z field at 200, and the editor keeps its
        // Image.
        ed.ScalePanelLock = Btn("ScaleLock", ed.EditorPanelScale.transform, "Lock", ed.ToggleScaleLock, 300, 0).GetComponent<Image>();
        ed.EditorPanelRotate = UI("RotatePanel", ui.transform, 0, 40, 360, 30);
        ed.RotatePanelX = Field("RotateX", ed.EditorPanelRotate, 0, () => ed.SyncRotateText());
        ed.RotatePanelY = Field("RotateY", ed.EditorPanelRotate, 1, () => ed.SyncRotateText());
        ed.RotatePanelZ = Field("RotateZ", ed.EditorPanelRotate, 2, () => ed.SyncRotateText());

        // The keypad help: the instruction and the keys it lights.
        ed.ControlDisplay = UI("ControlDisplay", ui.transform, 0, 80, 360, 110);
        Instructionator help = ed.ControlDisplay.AddComponent<Instructionator>();
        help.Instruction = Label("Instruction", ed.ControlDisplay.transform, string.Empty);
        // There is one key image per character of this string, six in all, each named after its
        // character and placed 40 apart at 36 by 36.
        string keys = "8462PM";
        help.Keys = new Image[keys.Length];
        for (int i = 0; i < keys.Length; i++)
        {
            help.Keys[i] = UI(keys.Substring(i, 1), ed.ControlDisplay.transform, i * 40, 40, 36, 36).AddComponent<Image>();
        }
        // The whole edit interface is hidden only after all its children are built.
        ui.SetActive(false);

        AssetPlacementUI placement = v.Camera.gameObject.AddComponent<AssetPlacementUI>();
        placement.Editor = ed;
        // The placement tool gets the same ground mask as the rig, 1 << 8; it starts disabled.
        placement.Ground = 1 << GroundLayer;
        placement.enabled = false;

        // Assets placed from what they are attached to; the editor moves them by their offsets.
        Material fitting = Mat("Fitting", new Color(0.7f, 0.5f, 0.2f));
        // IDs 107 to 109 follow on from the site assets' 101 to 106.
        GameObject gauge = Fitting(v, "Pump 2 Gauge", 107, fitting, "Gauge");
        FollowPosition follow = gauge.AddComponent<FollowPosition>();
        // Transform.Find searches by name among the site's direct children, so Pump 2 must already
        // be built under v.Site by BuildSite. A miss returns null, and .gameObject then throws.
        follow.Target = v.Site.transform.Find("Pump 2").gameObject;
        follow.Offset = new Vector3(0, 1.5f, 0);
        GameObject outlet = Fitting(v, "Tank 1 Outlet", 108, fitting, "Outlet");
        // The outlet relates forwards to Tank 1 under "Outlet", the same relationship name its
        // DynamicPath uses.
        RelatedTo from = outlet.AddComponent<RelatedTo>();
        from.Relationship = "Outlet";
        from.Forwards = true;
        from.Target = v.Site.transform.Find("Tank 1").gameObject;
        DynamicPath path = outlet.AddComponent<DynamicPath>();
        path.Relationship = "Outlet";
        path.Offset = new Vector3(3.5f, -2.5f, 0);
        GameObject actuator = Fitting(v, "Valve 1 Actuator", 109, fitting, "Actuator");
        ConnectAssets connect = actuator.AddComponent<ConnectAssets>();
        connect.ConnectedTo = v.Site.transform.Find("Valve 1").gameObject;
        connect.Offset = new Vector3(0, -0.75f, 0);
    }

    static GameObject ModeButton(EditorMode ed, GameObject ui, string name, string label, EditorMode.EditingMode mode, int i)
    {
        // Each lambda captures its own mode value, and i * 60 sets the button's column.
        return Btn(name, ui.transform, label, () => ed.SetMode(mode), i * 60, 0).gameObject;
    }

    static InputField Field(string name, GameObject panel, int i, UnityEngine.Events.UnityAction sync)
    {
        InputField f = UI(name, panel.transform, i * 100, 0).AddComponent<InputField>();
        // The lambda drops the string that onEndEdit passes in.
        f.onEndEdit.AddListener(s => sync());
        return f;
    }

    static GameObject Fitting(Viewer v, string name, int id, Material mat, string tag)
    {
        // Asset records the 2-unit box's scale in OriginalScaling, so both the scale and that
        // record are reset to one here, making each fitting a unit cube.
        GameObject g = Asset(v, name, id, Vector3.zero, mat, tag);
        g.transform.localScale = Vector3.one;
        g.GetComponent<OriginalScaling>().OriginalScale = Vector3.one;
        return g;
    }
}
