/*
 * Builds the visual options toolbar and the levels panel on the canvas, then three level slabs and
 * a two-step tutorial. The toolbar's overlay components share one Overlays object and are handed
 * to the IconToolbar along with v.Perspective, so BuildCamera must run first. The toolbar is
 * stored on v.Toolbar, which BuildPanel reads later. The level panel's solo and mute buttons are
 * hidden templates bound to LevelUIButton methods.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The icon toolbar with its overlay toggles, and the layers panel with the site's levels.</summary>
    static void BuildToolbar(Viewer v)
    {
        Transform canvas = v.Canvas.transform;
        GameObject overlays = Obj("Overlays", canvas);
        DisplayModeBase modes = overlays.AddComponent<DisplayModeBase>();
        PointerOverlayUI pointers = overlays.AddComponent<PointerOverlayUI>();
        ChangeOverlay changes = overlays.AddComponent<ChangeOverlay>();
        // The change overlay starts disabled, matching the red colour its icon is given below.
        changes.enabled = false;

        // The button is built with no listener, because the toolbar component its click binds to
        // is added to this same button afterwards.
        Button toggle = Btn("ToolbarButton", canvas, "Visual Options", null, 20, 20);
        v.Toolbar = toggle.gameObject.AddComponent<IconToolbar>();
        toggle.onClick.AddListener(v.Toolbar.Toggle);
        IconToolbar bar = v.Toolbar;
        GameObject strip = UI("Icons", canvas, 20, 60, 300, 50);
        // Each icon button calls a toolbar method, and the toolbar keeps the button's Image for
        // recolouring.
        bar.ToggleVoxel = Btn("VoxelButton", strip.transform, "Voxel", bar.Voxel).GetComponent<Image>();
        bar.ToggleBarChart = Btn("BarChartButton", strip.transform, "Bar Chart", bar.BarChart).GetComponent<Image>();
        bar.ToggleChanceNotice = Btn("ChangesButton", strip.transform, "Change Notices", bar.ChangeMonitor).GetComponent<Image>();
        bar.TogglePictureInPicture = Btn("PIPButton", strip.transform, "Picture In Picture", bar.PictureInPicture).GetComponent<Image>();
        bar.ToggleAlarms = Btn("AlarmsButton", strip.transform, "Alarms", bar.Alarms).GetComponent<Image>();
        bar.HelpText = Label("HelpText", canvas, string.Empty);
        bar.Perspective = v.Perspective;
        bar.DMB = modes;
        bar.Pointers = pointers;
        bar.Changes = changes;
        // The icons start in the colours of the states above: alarms on, the rest off.
        foreach (Image icon in new[] { bar.ToggleVoxel, bar.ToggleBarChart, bar.ToggleChanceNotice, bar.TogglePictureInPicture })
        {
            icon.color = Color.red;
        }
        bar.ToggleAlarms.color = Color.green;
        // The icon strip starts hidden; only the Visual Options button is bound to Toggle.
        strip.SetActive(false);

        GameObject levelPanel = UI("LevelPanel", canvas, 400, 20, 200, 300);
        v.Levels = levelPanel.AddComponent<LevelUI>();
        GameObject list = UI("LevelList", levelPanel.transform, 0, 0, 200, 40);
        // The same list object serves as both the scroll panel and the panel.
        v.Levels.ScrollPanel = list;
        v.Levels.Panel = list;
        LevelUIButton solo = Btn("SoloButton", list.transform, "Level", null, 0, 0).gameObject.AddComponent<LevelUIButton>();
        solo.UI = v.Levels;
        solo.GetComponent<Button>().onClick.AddListener(solo.SoloLevel);
        // The mute button sits at x = 150 on the same row as the solo button.
        LevelUIButton mute = Btn("MuteButton", list.transform, "<", null, 150, 0).gameObject.AddComponent<LevelUIButton>();
        mute.UI = v.Levels;
        mute.GetComponent<Button>().onClick.AddListener(mute.MuteLevel);
        solo.gameObject.SetActive(false);
        mute.gameObject.SetActive(false);
        v.Levels.SoloButton = solo.gameObject;
        v.Levels.MuteButton = mute.gameObject;
        list.SetActive(false);
        Btn("LevelsButton", canvas, "Layers", v.Levels.Toggle, 400, 0);

        // The site's builder registers each level with the panel as it loads them.
        GameObject levels = Obj("Levels", v.Site.transform);
        Material floor = Mat("Floor", new Color(0.8f, 0.8f, 0.7f, 1f));
        // The slabs are 4 apart, at y = 0.1, 4 and 8, each 20 by 20 and centred on z = 30; the
        // Levels viewpoint pivots at (0, 4, 30), on Level 1.
        v.Levels.AddLevel(Block("Ground Floor", levels.transform, new Vector3(0, 0.1f, 30), new Vector3(20, 0.2f, 20), floor, AssetLayer), "Ground Floor");
        v.Levels.AddLevel(Block("Level 1", levels.transform, new Vector3(0, 4, 30), new Vector3(20, 0.2f, 20), floor, AssetLayer), "Level 1");
        v.Levels.AddLevel(Block("Roof", levels.transform, new Vector3(0, 8, 30), new Vector3(20, 0.2f, 20), floor, AssetLayer), "Roof");

        // The tutorial: its steps wait for the actions that the toolbar and the asset panel report.
        Scenario tutorial = Obj("Tutorial", canvas).AddComponent<Scenario>();
        tutorial.Display = Label("TutorialText", canvas, string.Empty);
        tutorial.Steps = new[]
        {
            new Scenario.Step { Instruction = "Click Visual Options to open the display toggles.", WaitFor = "VisualOptionsClicked" },
            new Scenario.Step { Instruction = "Click an asset, then close its panel.", WaitFor = "ClosePressed" },
        };
    }
}
