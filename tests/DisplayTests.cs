/*
 * Exercises the viewer's display tools on a fresh test scene in each test: the toolbar's icon
 * strip with its tutorial and help text, the overlay toggles and the setoption scripts that set
 * them, and the layers panel. It also covers FaderSystem, highlight and show-only scripts, and
 * ShaderHistory with its FindParts walk. Each test drives the scene through Player commands or
 * direct calls, lets frames or seconds pass, and then checks renderers, materials, colliders and
 * UI. Faded judges an object by its shader alone, so an object still fading counts as faded.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DisplayTests : PlayerTest
{
    static GameObject Find(string name)
    {
        return GameObject.Find(name);
    }

    static bool Faded(string name)
    {
        return Find(name).GetComponent<Renderer>().material.shader == Scenes.FadeShader;
    }

    static Viewer Build()
    {
        Viewer v = Scenes.BuildViewer();
        Player.Frame();
        return v;
    }

    [Fact]
    public void ToolbarOpensAndClosesTheIconStripAndShowsHelp()
    {
        Viewer v = Build();
        GameObject strip = v.Toolbar.ToggleVoxel.transform.parent.gameObject;
        Text tutorial = v.Canvas.transform.Find("TutorialText").GetComponent<Text>();
        Assert.Equal("Click Visual Options to open the display toggles.", tutorial.text);

        Player.Execute("press ToolbarButton");
        Assert.True(strip.activeSelf);
        // When the strip is open, the toolbar is turned 180 degrees about z; when it is closed,
        // the toolbar is back at 0.
        Assert.Equal(180f, v.Toolbar.transform.localEulerAngles.z, 3);
        Assert.Equal("Click an asset, then close its panel.", tutorial.text);
        Player.Execute("press ToolbarButton");
        Assert.False(strip.activeSelf);
        Assert.Equal(0f, v.Toolbar.transform.localEulerAngles.z, 3);
        // Another action than the one the step waits for leaves the tutorial where it is.
        Assert.Equal("Click an asset, then close its panel.", tutorial.text);
        // Only the action the current step waits for finishes it, and finishing this step hides
        // the tutorial text.
        Scenario.ActionComplete("ClosePressed");
        Assert.False(tutorial.gameObject.activeSelf);

        // While the UI is locked, the press changes nothing, so the strip stays closed. The lock
        // is lifted at once so later presses work.
        Scenario.LockUI = true;
        Player.Execute("press ToolbarButton");
        Scenario.LockUI = false;
        Assert.False(strip.activeSelf);

        v.Toolbar.ShowHelpText("Voxel");
        v.Toolbar.ShowHelpText("Alarms");
        // Each ShowHelpText needs its own release. After two shows and one release, the latest
        // text, Alarms, is still shown, and the second release clears it.
        v.Toolbar.ReleaseHelpText();
        Assert.Equal("Alarms", v.Toolbar.HelpText.text);
        v.Toolbar.ReleaseHelpText();
        Assert.Equal(string.Empty, v.Toolbar.HelpText.text);
    }

    [Fact]
    public void OverlayTogglesSwitchStateAndIconColourAndSetOptionAppliesThem()
    {
        Viewer v = Build();
        IconToolbar bar = v.Toolbar;
        Player.Execute("press ToolbarButton");
        // One press of each toggle from the starting state turns four overlays on, shown green,
        // while alarms go to never and show red.
        foreach (string b in new[] { "VoxelButton", "BarChartButton", "ChangesButton", "PIPButton", "AlarmsButton" })
        {
            Player.Execute("press " + b);
        }
        Assert.True(bar.DMB.Voxelise);
        Assert.True(bar.DMB.BarchartMode);
        Assert.True(bar.Changes.enabled);
        Assert.True(v.Perspective.PIP.activeSelf);
        Assert.Equal(PointerOverlayUI.AlarmMode.never, bar.Pointers.Alarms);
        Assert.Equal(new[] { Color.green, Color.green, Color.green, Color.green, Color.red },
            new[] { bar.ToggleVoxel.color, bar.ToggleBarChart.color, bar.ToggleChanceNotice.color, bar.TogglePictureInPicture.color, bar.ToggleAlarms.color });

        // A received option runs as a setoption script; names in any case, "alert" for "alarm".
        ScriptSystem2.Run(v.Core, "<script><setoption Option=\"Voxel\" Mode=\"False\" /><setoption Option=\"alert\" Mode=\"True\" />" +
            "<setoption Option=\"pip\" Mode=\"False\" /></script>");
        Assert.False(bar.DMB.Voxelise);
        Assert.Equal(Color.red, bar.ToggleVoxel.color);
        Assert.Equal(PointerOverlayUI.AlarmMode.always, bar.Pointers.Alarms);
        Assert.Equal(Color.green, bar.ToggleAlarms.color);
        Assert.False(v.Perspective.PIP.activeSelf);

        // normalonly counts as on: one click turns alarms off.
        bar.Pointers.Alarms = PointerOverlayUI.AlarmMode.normalonly;
        Player.Execute("press AlarmsButton");
        Assert.Equal(PointerOverlayUI.AlarmMode.never, bar.Pointers.Alarms);

        // The labels over objects: the same object and name again replaces the value.
        PointerOverlayUI.RegisterData(Find("Pump 1"), "Flow", "12.5");
        // Only Flow: 13 is expected to be drawn, not 12.5.
        PointerOverlayUI.RegisterData(Find("Pump 1"), "Flow", "13");
        PointerOverlayUI.RegisterData(Find("Tank 1"), "Level", "73");
        Player.Frame();
        Assert.Equal(new[] { "Flow: 13", "Level: 73" }, GUI.Shown.Where(s => s.Contains(": ")).ToArray());
        // Once all data is unregistered, the next frame no longer draws the label.
        PointerOverlayUI.UnregisterAllData();
        Player.Frame();
        Assert.DoesNotContain("Level: 73", GUI.Shown);
    }

    [Fact]
    public void LayersPanelSolosMutesAndSlidesEachLayerOverOneSecond()
    {
        Viewer v = Build();
        LevelUI ui = v.Levels;
        Transform ground = Find("Ground Floor").transform, level1 = Find("Level 1").transform, roof = Find("Roof").transform;
        Player.Execute("press LevelsButton");
        Assert.True(ui.Panel.activeSelf);
        string[] rows = ui.Panel.GetComponentsInChildren<LevelUIButton>().Select(b => b.GetComponentInChildren<Text>().text).ToArray();
        // Each level has a row followed by its < mute button, then comes one All Levels row.
        Assert.Equal(new[] { "Ground Floor", "<", "Level 1", "<", "Roof", "<", "All Levels" }, rows);

        // Pressing a level solos it: the others slide 200 units down over a second while fading.
        // Halfway through, the roof is near 100 below its height of 8 and near half alpha, while
        // level 1 stays at 4.
        Player.Execute("press Level 1");
        Player.Wait(0.5f);
        Assert.InRange(roof.localPosition.y, 8 - 110f, 8 - 90f);
        Assert.InRange(roof.GetComponent<Renderer>().material.color.a, 0.4f, 0.6f);
        Assert.Equal(4f, level1.localPosition.y);
        Player.Wait(0.6f);
        Assert.Equal(8 - 200f, roof.localPosition.y);
        Assert.False(roof.GetComponent<Renderer>().enabled);
        Assert.False(ground.GetComponent<Renderer>().enabled);
        Assert.True(level1.GetComponent<Renderer>().enabled);

        // Muting the only layer shown would leave nothing: every layer comes back instead, seen
        // as it slides in.
        ui.GetLevel(1).MuteButton.GetComponent<Button>().onClick.Invoke();
        Player.Frame();
        // The roof's renderer is back on within a frame, before its slide in ends.
        Assert.True(roof.GetComponent<Renderer>().enabled);
        Player.Wait(1.1f);
        Assert.Equal(new[] { 0.1f, 4f, 8f }, new[] { ground.localPosition.y, level1.localPosition.y, roof.localPosition.y });
        Assert.Equal(1f, roof.GetComponent<Renderer>().material.color.a);
        // After the slide in, heights are back to 0.1, 4 and 8, the roof is opaque and its
        // collider is on again.
        Assert.True(roof.GetComponent<Collider>().enabled);

        // "All Levels" sends them all out; a closed panel leaves the layers moving.
        Player.Execute("press All Levels");
        Player.Execute("press LevelsButton");
        Assert.False(ui.Panel.activeSelf);
        Player.Wait(1.1f);
        // With every level shown, All Levels sends them all out, and closing the panel straight
        // away does not stop that.
        Assert.Equal(4 - 200f, level1.localPosition.y);
        Assert.False(level1.GetComponent<Renderer>().enabled);
        Player.Execute("press LevelsButton");
        Player.Execute("press All Levels");
        Assert.True(level1.GetComponent<Renderer>().enabled);
        Player.Wait(1.1f);
        Assert.Equal(4f, level1.localPosition.y);
    }

    [Fact]
    public void FaderFadesAnAssetWithItsPartsAllButExceptionsAndCancels()
    {
        Viewer v = Build();
        FaderSystem f = v.Fader;
        GameObject pump = Find("Pump 1");
        Skybox sky = v.Camera.GetComponent<Skybox>();
        // Fading the pump fades its motor part too, to alpha 0.1 after about a second, and turns
        // the pump's collider off. Unfading puts both the shader and the collider back.
        f.FadeItem(pump, 0.1f);
        Player.Wait(1.1f);
        Assert.True(Faded("Pump 1") && Faded("Pump 1 Motor"));
        Assert.Equal(0.1f, Find("Pump 1 Motor").GetComponent<Renderer>().material.color.a, 3);
        Assert.False(pump.GetComponent<Collider>().enabled);
        f.UnFadeItem(pump);
        Player.Wait(1.1f);
        Assert.False(Faded("Pump 1") || Faded("Pump 1 Motor"));
        Assert.True(pump.GetComponent<Collider>().enabled);

        f.AddException(Find("Tank 1"));
        f.AllBut();
        // With Tank 1 excepted, AllBut fades everything else once committed, and the ground is at
        // 0.1 after a single frame. The skybox is off meanwhile.
        f.Commit();
        Player.Frame();
        Assert.True(Faded("Pump 1") && Faded("Ground") && Faded("Roof"));
        Assert.Equal(0.1f, Find("Ground").GetComponent<Renderer>().material.color.a, 3);
        Assert.False(Faded("Tank 1"));
        Assert.False(sky.enabled);
        // Cancel turns the skybox back on at once, while shaders return over about a second. When
        // done, Cancelling is false and the exceptions are cleared.
        f.Cancel();
        Assert.True(sky.enabled);
        Player.Wait(1.1f);
        Assert.False(Faded("Pump 1") || Faded("Ground") || Faded("Roof"));
        Assert.False(f.Cancelling);
        Assert.Empty(f.Exceptions);

        // Fading again starts from the alpha reached.
        f.FadeItem(pump, 0.1f);
        Player.Wait(1.1f);
        f.FadeItem(pump, 0.5f);
        // At 0.3 seconds into fading toward 0.5, the alpha lies between 0.1 and 0.5, not back at
        // full.
        Player.Wait(0.3f);
        Assert.InRange(pump.GetComponent<Renderer>().material.color.a, 0.1f, 0.5f);

        // Hidden objects never faded come back and collide, parts without a renderer too.
        GameObject tank = Find("Tank 1"), bracket = Scenes.Obj("Bracket", Find("Pump 1 Motor").transform);
        tank.GetComponent<Renderer>().enabled = false;
        bracket.SetActive(false);
        f.UnFadeItem(tank);
        f.UnFadeItem(pump);
        Player.Wait(1.1f);
        Assert.True(tank.GetComponent<Renderer>().enabled && tank.GetComponent<Collider>().enabled);
        Assert.True(bracket.activeSelf);
    }

    [Fact]
    public void ScriptsHighlightAndShowOnlyTaggedOrRelatedAssets()
    {
        Viewer v = Build();
        Material pump = Find("Pump 1").GetComponent<Renderer>().material, motor = Find("Pump 1 Motor").GetComponent<Renderer>().material;
        Color steel = pump.color;
        // A highlight on #101 colours Pump 1 and its motor part, and unhighlight returns both to
        // their colour before.
        ScriptSystem2.Run(v.Core, "<script><highlight Target=\"#101\" Color=\"0,255,0\" /></script>");
        Assert.Equal(Color.green, pump.color);
        Assert.Equal(Color.green, motor.color);
        ScriptSystem2.Run(v.Core, "<script><unhighlight Target=\"#101\" /></script>");
        Assert.Equal(steel, pump.color);
        Assert.Equal(steel, motor.color);

        string[] assets = { "Pump 1", "Pump 2", "Tank 1", "Valve 1", "Switchboard" };
        // Runs a script with no core, commits the fader and lets a frame pass. It then reports
        // which assets are not faded, in the order of the assets array.
        System.Func<string, bool[]> show = script =>
        {
            ScriptSystem2.Run(null, "<script>" + script + "</script>");
            v.Fader.Commit();
            Player.Frame();
            return assets.Select(a => !Faded(a)).ToArray();
        };
        // Tag Pump keeps both pumps, the motor part stays with Pump 1, and the ground is faded.
        Assert.Equal(new[] { true, true, false, false, false }, show("<showonlytagged tag=\"Pump\" mode=\"fade\"/>"));
        Assert.False(Faded("Pump 1 Motor"));
        Assert.True(Faded("Ground"));
        // Links are followed as far as they go, each direction on its own; a faded asset that is
        // now kept comes back.
        Assert.Equal(new[] { true, false, true, true, false }, show("<showonlyrelated asset=\"103\" rel=\"Pipe\" dir=\"up\"/>"));
        Assert.Equal(new[] { false, false, true, true, false }, show("<showonlyrelated asset=\"102\" rel=\"Pipe\" dir=\"down\"/>"));
        Assert.Equal(new[] { true, false, true, true, false }, show("<showonlyrelated asset=\"102\" rel=\"Pipe\" dir=\"both\"/>"));
        Assert.Equal(new[] { true, false, false, false, true }, show("<showonlyrelated asset=\"105\" rel=\"Power\" dir=\"down\"/>"));
    }

    [Fact]
    public void ScriptTargetsThatNameNoAssetChangeNothing()
    {
        Viewer v = Build();
        Material motor = Find("Pump 1 Motor").GetComponent<Renderer>().material;
        Color steel = motor.color;
        // The motor's Identity is a secondary one with ARDIID 0: not an asset of its own.
        ScriptSystem2.Run(v.Core, "<script><highlight Target=\"#999\" /><highlight Target=\"#0\" /><highlight Target=\"#Pump\" />" +
            "<showonlyrelated asset=\"999\" rel=\"Pipe\" dir=\"up\"/><unhighlight Target=\"#998\" /></script>");
        Player.Frame();
        Assert.Equal(steel, motor.color);
        Assert.False(Faded("Ground"));
        Assert.True(v.Camera.GetComponent<Skybox>().enabled);
    }

    [Fact]
    public void ShaderHistoryPutsBackTheLatestRemainingAssignmentThenTheOriginal()
    {
        Viewer v = Build();
        GameObject tank = Find("Tank 1");
        Renderer r = tank.GetComponent<Renderer>();
        Shader a = new Shader("A"), b = new Shader("B");
        MonoBehaviour first = v.Fader, second = v.Levels;
        ShaderHistory.AssignShader(tank, a, first);
        ShaderHistory.AssignShader(tank, b, second);
        // Removing the first requester leaves the second's shader B on. Assigning A again from the
        // first and removing it still leaves B. Removing the second restores the standard shader
        // the tank started with.
        ShaderHistory.Remove(tank, first, false);
        Assert.Same(b, r.material.shader);
        ShaderHistory.AssignShader(tank, a, first);
        ShaderHistory.Remove(tank, first, false);
        Assert.Same(b, r.material.shader);
        ShaderHistory.Remove(tank, second, false);
        Assert.Same(Scenes.StandardShader, r.material.shader);

        // The highest priority decides, a hide wins a tie; with no request left it is as before.
        ShaderHistory.Show(tank, second, false, 800);
        ShaderHistory.Hide(tank, first, false, 100);
        Assert.True(r.enabled);
        ShaderHistory.Hide(tank, first, false, 800);
        Assert.False(r.enabled);
        // Removing the show leaves the hide at 800 in force. Only once the hide is also removed is
        // the renderer on again.
        ShaderHistory.Remove(tank, second, false);
        Assert.False(r.enabled);
        ShaderHistory.Remove(tank, first, false);
        Assert.True(r.enabled);
    }

    [Fact]
    public void FindPartsStopsAtAnotherAsset()
    {
        Viewer v = Build();
        GameObject pump = Find("Pump 1"), motor = Find("Pump 1 Motor");
        GameObject inner = Scenes.Asset(v, "Gauge", 201, Vector3.zero, Scenes.Mat("Brass", Color.yellow));
        inner.transform.SetParent(motor.transform, false);
        GameObject dial = Scenes.Block("Dial", inner.transform, Vector3.zero, Vector3.one, Scenes.Mat("Glass", Color.white), Scenes.AssetLayer);
        GameObject plain = Scenes.Obj("Bracket", motor.transform);
        // The parts are the pump, the motor and the plain bracket, in that order. The Gauge asset
        // under the motor, and its Dial, are left out, and fading the pump likewise leaves them
        // unfaded.
        Assert.Equal(new[] { pump, motor, plain }, ShaderHistory.FindParts(pump));
        v.Fader.FadeItem(pump, 0.1f);
        Assert.True(Faded("Pump 1 Motor"));
        Assert.False(Faded("Gauge") || Faded("Dial"));
    }
}
