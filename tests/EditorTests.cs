/*
 * Drives the viewer's asset editor end to end through Player commands and checks the resulting
 * transforms, panel text and UI state. Each test builds the scene viewer, clicks an asset and
 * toggles editing with KeypadDivide, then uses keys, panel fields, drags and mode buttons. Tests
 * that check persistence first call Serve, which starts a local asset server over a temp copy of
 * the example data file. They then poll that file through Until, Record and Read until the
 * expected tab-separated line appears. Front and At turn assets and world points into the screen
 * coordinates that click and mouse commands take. Dispose stops the server, deletes the copy and
 * puts back every static setting these tests change.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class EditorTests : PlayerTest, IDisposable
{
    /// <summary>
    /// Set by Serve to the started server's Stop; stays null in tests that never serve, so Dispose
    /// skips it.
    /// </summary>
    Action StopServer;
    /// <summary>
    /// Path of the temp data copy made by Serve; null otherwise, so there is nothing to delete.
    /// </summary>
    string Data;

    /// <summary>
    /// Hides the base Dispose. The server is stopped before its data file is deleted, and the
    /// static settings are reset because they outlive the test object and would carry into the next
    /// test.
    /// </summary>
    public new void Dispose()
    {
        if (StopServer != null)
        {
            StopServer();
        }
        if (Data != null)
        {
            File.Delete(Data);
        }
        VEMouseUI.DisableSelection = false;
        EnvironmentConstraints.OffsetX = 0;
        EnvironmentConstraints.OffsetY = 0;
        OptimisedEnvBuild.InvertY = false;
        // Restores the address that Serve replaces with the free port it picked.
        Scenes.AssetServer = "127.0.0.1:8086";
        base.Dispose();
    }

    [Fact]
    public void SigningInMovingByKeysAndSavingStoresTheLocationOnTheServer()
    {
        string data = Serve();
        Viewer v = Scenes.BuildViewer();
        Player.Frame();
        GameObject pump = Site(v, "Pump 1");
        Player.Execute("click " + Front(v, pump));
        // The viewer is not yet an editor here, so this first press only starts signing in;
        // editing itself stays off.
        Player.Execute("key KeypadDivide");
        Until(() => v.Server.IsEditor);
        Assert.True(v.Server.IsEditor);
        Assert.False(v.Editor.EditInterface.activeSelf);

        // Now that the server grants editor rights, the same key opens the editing interface.
        Player.Execute("key KeypadDivide");
        Assert.True(v.Editor.EditInterface.activeSelf);
        Player.Execute("hold Keypad6");
        Player.Execute("wait 0.5");
        Player.Execute("release Keypad6");
        // The pump starts at x 10, so half a second of Keypad6 moves it about 0.5 along +x.
        Assert.InRange(pump.transform.position.x, 10.4f, 10.6f);
        Assert.Equal(pump.transform.position.x.ToString(), v.Editor.TranslatePanelX.text);

        // Sent to four decimal places.
        Player.Execute("press TranslateX 10.25");
        Player.Execute("key KeypadEnter");
        // The pump is at (10.25, 1, 0), so Saved expects "10.2500, 0.0000, 1.0000" with zero
        // offsets.
        Saved(data, 101, pump.transform.position);
    }

    [Fact]
    public void PanelFieldsMoveScaleAndTurnTheAsset()
    {
        Viewer v = Edit("Tank 1");
        GameObject tank = Site(v, "Tank 1");
        Text help = v.Editor.ControlDisplay.GetComponent<Instructionator>().Instruction;
        // Move is the mode editing starts in.
        Assert.Equal("Move", help.text);
        Assert.Equal(Color.yellow, Key(v, "4").color);
        Assert.Equal(Color.white, Key(v, "8").color);
        Player.Execute("wait 2");
        // After two seconds the highlight has reached key 8 as well.
        Assert.Equal(Color.yellow, Key(v, "8").color);

        // Typing in a field does not toggle editing.
        EventSystem.current.SetSelectedGameObject(v.Editor.TranslatePanelX.gameObject);
        v.Editor.TranslatePanelX.isFocused = true;
        // With the field focused, KeypadDivide is treated as typing, so the interface stays open.
        Player.Execute("key KeypadDivide");
        Assert.True(v.Editor.EditInterface.activeSelf);
        v.Editor.TranslatePanelX.isFocused = false;

        Assert.Equal("-10", v.Editor.TranslatePanelX.text);
        Player.Execute("press TranslateX -12");
        Player.Execute("press TranslateY 4");
        Player.Execute("press TranslateZ 5");
        // TranslateY sets Unity z and TranslateZ sets Unity y, since server y and z are Unity z
        // and y; so 4 and 5 give (-12, 5, 4).
        Assert.True(tank.transform.position == new Vector3(-12, 5, 4));

        // Scale is shown against the original scale (6 for the tank).
        Player.Execute("press Scale");
        Assert.Equal("1", v.Editor.ScalePanelX.text);
        Player.Execute("press ScaleX 2");
        // Panel value 2 times the original scale 6 gives 12 on x alone.
        Assert.True(tank.transform.localScale == new Vector3(12, 6, 6));

        Player.Execute("press Rotate");
        Assert.Equal("Adjust Angle", help.text);
        Player.Execute("press RotateY 90");
        Assert.Equal(90f, tank.transform.localEulerAngles.y, 3);
    }

    [Fact]
    public void ScaleKeysStretchAndGrowAndTheLockEvensTheAxes()
    {
        Viewer v = Edit("Pump 1");
        GameObject pump = Site(v, "Pump 1");
        Player.Execute("press Scale");
        Player.Execute("hold LeftShift");
        Player.Execute("hold Keypad6");
        Player.Execute("wait 1");
        Player.Execute("release Keypad6");
        Player.Execute("release LeftShift");
        Vector3 s = pump.transform.localScale;
        // Shift with Keypad6 stretches only x, from the pump's starting scale of 2; y and z stay
        // at 2.
        Assert.True(s.x > 2.05f);
        Assert.Equal(2f, s.y, 4);
        Assert.Equal(2f, s.z, 4);

        Player.Execute("hold KeypadPlus");
        Player.Execute("release KeypadPlus");
        Assert.True(pump.transform.localScale.y > 2f);
        // The panel shows scale against the original 2, so it reads half of the x scale.
        Assert.Equal(pump.transform.localScale.x / 2f, float.Parse(v.Editor.ScalePanelX.text), 4);

        // The smallest axis (y here) is taken for all three, mirroring kept.
        pump.transform.localScale = new Vector3(2, -1, 3);
        Player.Execute("press Lock");
        // Magnitudes 2, 1 and 3 give 1, so x and z become 1 and y keeps its sign as -1.
        Assert.True(pump.transform.localScale == new Vector3(1, -1, 1));
    }

    [Fact]
    public void RotateByControlStepAndByDraggingOnTheAdjuster()
    {
        Viewer v = Edit("Pump 1");
        GameObject pump = Site(v, "Pump 1");
        Player.Execute("press Rotate");
        Player.Execute("hold LeftControl");
        Player.Execute("key Keypad4");
        Player.Execute("release LeftControl");
        // One Control step turns 45 degrees the other way from 0, which reads as 315.
        Assert.Equal(315f, pump.transform.eulerAngles.y, 3);
        Assert.Equal("315", v.Editor.RotatePanelY.text);

        // The pump turns with the pointer about its centre: a quarter turn to face +X.
        Player.Execute("mouse " + Front(v, pump));
        Player.Execute("down 0");
        Player.Execute("mouse " + At(v, new Vector3(14, 1, 0)));
        Player.Execute("up 0");
        // A quarter turn from 315 gives 405, which reads as 45.
        Assert.Equal(45f, pump.transform.eulerAngles.y, 1);
        // Turning by drag leaves the position and the parent as they were.
        Assert.True(pump.transform.position == new Vector3(10, 1, 0));
        Assert.Same(v.Site.transform, pump.transform.parent);
    }

    [Fact]
    public void DraggingOnTheAdjusterSnapsToTheNextPlaceInARow()
    {
        Viewer v = Scenes.BuildViewer();
        // Granting editor rights directly skips signing in.
        v.Server.IsEditor = true;
        GameObject pump = Scenes.Asset(v, "Pump 3", 110, new Vector3(0, 1, -10), Scenes.Mat("Steel", Color.gray), "Pump", "Water");
        Player.Frame();
        Player.Execute("click " + Front(v, pump));
        Player.Execute("key KeypadDivide");

        // Pumps 1 and 2 stand 6 apart at x 10 and 16: the next place is x 22.
        Player.Execute("mouse " + Front(v, pump));
        Player.Execute("down 0");
        Player.Execute("mouse " + At(v, new Vector3(28, 1, 0)));
        // While the button is held, the pump follows the pointer to x 28 and the indicator shows
        // the snap place instead.
        Assert.Equal(28f, pump.transform.position.x, 1);
        Assert.True(v.Editor.SnapIndicator.activeSelf);
        Assert.True(v.Editor.SnapIndicator.transform.position == new Vector3(22, 1, 0));

        Player.Execute("mouse " + At(v, new Vector3(21, 1, 0)));
        Player.Execute("up 0");
        // The release is near x 22, so the pump takes the snap place and the indicator hides.
        Assert.True(pump.transform.position == new Vector3(22, 1, 0));
        Assert.False(v.Editor.SnapIndicator.activeSelf);

        // The rig took no part in the drag: moving the pointer leaves the view, a drag on the
        // ground still turns it.
        Assert.True(v.Rig.enabled);
        Quaternion view = v.Rig.transform.rotation;
        Player.Execute("mouse 100 100");
        Player.Frame();
        // Moving the pointer without a button leaves the view as it was.
        Assert.True(v.Rig.transform.rotation == view);
        Player.Execute("down 0");
        Player.Execute("mouse 300 100");
        Player.Execute("up 0");
        Assert.False(v.Rig.transform.rotation == view);
    }

    [Fact]
    public void CopyAlignsTheAssetToTheSourceAndCopiesItsBehavioursOnTheServer()
    {
        string data = Serve();
        Viewer v = Edit("Switchboard", true);
        GameObject source = Site(v, "Pump 1");
        GameObject copy = Site(v, "Switchboard");
        source.transform.rotation = Quaternion.Euler(0, 30, 0);
        source.transform.localScale = new Vector3(3, 3, 3);
        // With zero offsets, server x 10.5 is Unity x 10.5, half a unit from the source's x 10.
        Player.Execute("press TranslateX 10.5");

        // Clicks do not select while editing: the source is reached by the relationship walker.
        Player.Execute("press Copy");
        Player.Execute("press Relationships");
        Player.Execute("gui Power to Pump 1");
        Player.Frame();
        // Reaching Pump 1 through the walker makes it the copy source but leaves the switchboard
        // selected.
        Assert.Same(copy, v.Mouse.GetSelection());
        Assert.True(v.Editor.EditorPanelTranslate.activeSelf);
        // The near axis (x, half a unit off) is aligned; the far one (z, 12 away) is kept.
        Assert.True(copy.transform.position == new Vector3(10, 1, 12));
        Assert.Equal(30f, copy.transform.eulerAngles.y, 3);
        Assert.True(copy.transform.localScale == new Vector3(3, 3, 3));

        // Record 105 is the switchboard (see the relationship line below), so this waits for the
        // server to store the behaviours copied from Pump 1.
        Until(() => Record(data, 105).EndsWith("\tOpenChildren;DigitalAlarmResponse"));
        Assert.EndsWith("\tOpenChildren;DigitalAlarmResponse", Record(data, 105));
    }

    [Fact]
    public void ConnectLinksTheNextAssetClickedAndStoresTheLink()
    {
        string data = Serve();
        Viewer v = Edit("Pump 1", true);
        GameObject pump = Site(v, "Pump 1");
        GameObject board = Site(v, "Switchboard");
        Player.Execute("press Connect");
        // Connect hides the adjuster until an asset is clicked.
        Assert.False(v.Editor.AssetAdjuster.activeSelf);
        Player.Execute("click " + Front(v, board));

        RelatedTo link = Array.Find(pump.GetComponents<RelatedTo>(), r => r.Relationship == "Int_Connected");
        Assert.Same(board, link.Target);
        Assert.True(link.Forwards);
        RelatedTo back = Array.Find(board.GetComponents<RelatedTo>(), r => r.Relationship == "Int_Connected");
        Assert.Same(pump, back.Target);
        // The link is stored on both assets: forwards on the pump, backwards on the board.
        Assert.False(back.Forwards);
        Assert.Same(pump, v.Mouse.GetSelection());

        // A second click links nothing more, nor does a shift-click (an extra item) after Connect
        // is left for Move.
        Player.Execute("click " + Front(v, Site(v, "Valve 1")));
        Player.Execute("press Connect");
        Player.Execute("press Move");
        Player.Execute("hold LeftShift");
        // The point is 0.7 up and 1 in front of the board's centre, so the shift-click lands on
        // the board and makes it an extra item under the pump.
        Player.Execute("click " + At(v, board.transform.position + new Vector3(0, 0.7f, -1)));
        Player.Execute("release LeftShift");
        Assert.Same(pump.transform, board.transform.parent);
        Assert.Single(Array.FindAll(pump.GetComponents<RelatedTo>(), r => r.Relationship == "Int_Connected"));

        // Pump 1 is asset 101 and the switchboard 105.
        Until(() => Read(data).Contains("relationship\t101\tInt_Connected\t105"));
        Assert.Contains("relationship\t101\tInt_Connected\t105", Read(data));
    }

    [Fact]
    public void RelocatePlacesTheAssetWithThePointerAndSavesIt()
    {
        string data = Serve();
        Viewer v = Edit("Pump 1");
        GameObject pump = Site(v, "Pump 1");
        Player.Execute("press Relocate");
        Player.Execute("mouse " + At(v, new Vector3(-5, 0, -8)));
        // The pointer is over ground at y 0, and the pump keeps its height of 1.
        Assert.True(pump.transform.position == new Vector3(-5, 1, -8));
        Player.Execute("click " + At(v, new Vector3(-4, 0, -6)));
        Assert.True(pump.transform.position == new Vector3(-4, 1, -6));
        // The click ends placement by disabling the placement UI.
        Assert.False(v.Camera.GetComponent<AssetPlacementUI>().enabled);

        // Saved, so leaving editing keeps it where it was placed.
        Player.Execute("key KeypadDivide");
        Assert.False(v.Editor.EditInterface.activeSelf);
        Assert.True(pump.transform.position == new Vector3(-4, 1, -6));

        Saved(data, 101, pump.transform.position);
    }

    [Fact]
    public void RevertPutsTheAssetBackAndLetsShiftClickedItemsGo()
    {
        Viewer v = Edit("Pump 1");
        GameObject pump = Site(v, "Pump 1");
        GameObject valve = Site(v, "Valve 1");
        Player.Execute("hold LeftShift");
        Player.Execute("click " + Front(v, valve));
        Player.Execute("release LeftShift");
        // A shift-click while editing parents the valve under the edited pump.
        Assert.Same(pump.transform, valve.transform.parent);

        Player.Execute("hold Keypad2");
        Player.Execute("wait 0.5");
        Player.Execute("release Keypad2");
        // Keypad2 moves along +z, about 0.5 in half a second, and the child valve moves with it.
        Assert.True(pump.transform.position.z > 0.4f);
        Assert.Equal(pump.transform.position.z, valve.transform.position.z, 4);

        // The extra item comes back with the asset and goes back to its own parent.
        Player.Execute("press Revert");
        Assert.True(pump.transform.position == new Vector3(10, 1, 0));
        Assert.Same(v.Site.transform, valve.transform.parent);
        Assert.True(valve.transform.position == new Vector3(-20, 0.5f, 0));

        // An asset in a plain group is edited as the group, which has no Identity: editing still
        // turns off.
        Player.Execute("key KeypadDivide");
        GameObject tank = Site(v, "Tank 1");
        // Passing true keeps the tank's world position while it moves into the new group.
        tank.transform.SetParent(Scenes.Obj("Group", v.Site.transform).transform, true);
        Player.Execute("click " + Front(v, tank));
        Player.Execute("key KeypadDivide");
        Assert.True(v.Editor.EditInterface.activeSelf);
        Player.Execute("key KeypadDivide");
        Assert.False(v.Editor.EditInterface.activeSelf);
    }

    [Fact]
    public void AttachedAssetsArePlacedFromWhatTheyFollowPlusTheirOffsets()
    {
        string data = Serve();
        Viewer v = Edit("Pump 2 Gauge", true);
        GameObject gauge = Site(v, "Pump 2 Gauge");
        GameObject actuator = Site(v, "Valve 1 Actuator");
        Site(v, "Tank 1").transform.position = new Vector3(-10, 3, 5);
        Player.Frame();
        Assert.True(gauge.transform.position == new Vector3(16, 2.5f, 0));
        // Both followers are placed from what they follow plus offsets: the outlet sits 3.5 along
        // x and 2.5 below the moved tank.
        Assert.True(Site(v, "Tank 1 Outlet").transform.position == new Vector3(-6.5f, 0.5f, 5));
        Assert.True(actuator.transform.position == new Vector3(-20, 2, 0));

        FollowPosition follow = gauge.GetComponent<FollowPosition>();
        Player.Execute("press Rotate");
        Player.Execute("hold LeftControl");
        Player.Execute("key Keypad6");
        Player.Execute("key Keypad6");
        Player.Execute("release LeftControl");
        // Two 45-degree steps are stored in the follower's rotation offset rather than only set on
        // the transform.
        Assert.Equal(90f, follow.ROffset.y, 3);
        Assert.Equal(90f, gauge.transform.eulerAngles.y, 3);

        // Keys move a follower, turned or not, by its offset, which places it anew each frame.
        Player.Execute("press Move");
        Player.Execute("hold Keypad6");
        Player.Execute("wait 0.5");
        Player.Execute("release Keypad6");
        Assert.InRange(gauge.transform.position.x, 16.4f, 16.6f);
        Assert.Equal(2.5f, gauge.transform.position.y, 4);
        Assert.Equal(0f, gauge.transform.position.z, 4);

        Player.Execute("key KeypadDivide");
        Player.Execute("click " + Front(v, actuator));
        Player.Execute("key KeypadDivide");
        Player.Execute("hold Keypad6");
        Player.Execute("wait 0.5");
        Player.Execute("release Keypad6");
        // Connected to a valve of scale 2, it still moves by the keys' step.
        Assert.InRange(actuator.transform.position.x, -19.6f, -19.4f);
        Assert.Equal(2f, actuator.transform.position.y, 4);

        // An extra item is saved without the actuator's offsets, the actuator with them.
        GameObject pump = Site(v, "Pump 1");
        Player.Execute("hold LeftShift");
        Player.Execute("click " + Front(v, pump));
        Player.Execute("release LeftShift");
        Player.Execute("key KeypadEnter");
        // Waits until both records are rewritten: the pump's in the four-decimal form the editor
        // sends, and the actuator's with a '|' in it.
        Until(() => Record(data, 101).Contains("0000") && Record(data, 109).Contains("|"));
        // Field 5 of the tab-split record holds the offsets, empty for the plain extra item.
        Assert.Equal(string.Empty, Record(data, 101).Split('\t')[5]);
        Assert.Contains("|", Record(data, 109).Split('\t')[5]);
    }

    [Fact]
    public void ServerCoordinatesMapBothWaysWithTheOffsetsAndInvertY()
    {
        EnvironmentConstraints.OffsetX = 1000;
        EnvironmentConstraints.OffsetY = 2000;
        Vector3 unity = new Vector3(5, 2, 3);
        // Unity (x, y, z) maps to (x + OffsetX, z + OffsetY, y): (5, 2, 3) gives (1005, 2003, 2).
        Assert.True(EnvironmentConstraints.UnityToARDI(unity) == new Vector3(1005, 2003, 2));
        Assert.True(EnvironmentConstraints.ARDIToUnity(new Vector3(1005, 2003, 2)) == unity);
        OptimisedEnvBuild.InvertY = true;
        // With InvertY the second value becomes OffsetY minus z: 2000 - 3 = 1997.
        Assert.True(EnvironmentConstraints.UnityToARDI(unity) == new Vector3(1005, 1997, 2));
        Assert.True(EnvironmentConstraints.ARDIToUnity(new Vector3(1005, 1997, 2)) == unity);

        // The panel shows and takes server coordinates.
        Viewer v = Edit("Pump 1");
        GameObject pump = Site(v, "Pump 1");
        // The pump at (10, 1, 0) with InvertY still on shows as 1010, 2000 - 0 = 2000, and 1.
        Assert.Equal("1010", v.Editor.TranslatePanelX.text);
        Assert.Equal("2000", v.Editor.TranslatePanelY.text);
        Assert.Equal("1", v.Editor.TranslatePanelZ.text);
        Player.Execute("press TranslateY 1990");
        // With InvertY, server y 1990 gives z = 2000 - 1990 = 10.
        Assert.True(pump.transform.position == new Vector3(10, 1, 10));
    }

    [Fact]
    public void BadPanelInputShowsTheCurrentValuesAgain()
    {
        Viewer v = Edit("Pump 1");
        GameObject pump = Site(v, "Pump 1");
        Player.Execute("press TranslateX ten");
        Assert.Equal("10", v.Editor.TranslatePanelX.text);
        // Text that does not parse moves nothing and refills the field with the current value.
        Assert.True(pump.transform.position == new Vector3(10, 1, 0));

        Player.Execute("press Scale");
        Player.Execute("press ScaleY one");
        Assert.Equal("1", v.Editor.ScalePanelY.text);
        Assert.True(pump.transform.localScale == new Vector3(2, 2, 2));

        Player.Execute("press Rotate");
        Player.Execute("press RotateZ -");
        Assert.Equal("0", v.Editor.RotatePanelZ.text);
        Assert.True(pump.transform.rotation == Quaternion.identity);
    }

    /// <summary>
    /// The viewer with the asset of that name selected by a click and editing started: by an editor,
    /// or after signing in to the asset server.
    /// </summary>
    static Viewer Edit(string asset, bool signIn = false)
    {
        Viewer v = Scenes.BuildViewer();
        // Without sign-in the viewer is made an editor directly; with it, the first press requests
        // editor rights and the wait covers the server's reply.
        v.Server.IsEditor = !signIn;
        Player.Frame();
        Player.Execute("click " + Front(v, Site(v, asset)));
        if (signIn)
        {
            Player.Execute("key KeypadDivide");
            Until(() => v.Server.IsEditor);
        }
        // This press opens editing on the asset selected by the click above.
        Player.Execute("key KeypadDivide");
        Assert.True(v.Editor.EditInterface.activeSelf);
        return v;
    }

    static GameObject Site(Viewer v, string name)
    {
        // Finds only a direct child of the site by that name; an unknown name fails with a null
        // reference.
        return v.Site.transform.Find(name).gameObject;
    }

    static Image Key(Viewer v, string name)
    {
        // The control display's child image for that key, whose colour shows the highlight.
        return v.Editor.ControlDisplay.transform.Find(name).GetComponent<Image>();
    }

    /// <summary>A point low on the asset's front face, clear of what stands before it.</summary>
    static string Front(Viewer v, GameObject g)
    {
        Bounds b = g.GetComponent<Collider>().bounds;
        // Bounds from y 0 to 2 put the point at y 0.3, at the centre x, on the bounds' least z.
        return At(v, new Vector3(b.center.x, b.min.y + b.size.y * 0.15f, b.min.z));
    }

    static string At(Viewer v, Vector3 world)
    {
        Vector3 p = v.Camera.WorldToScreenPoint(world);
        // Invariant culture keeps '.' as the decimal point whatever the locale; the screen depth
        // is dropped.
        return p.x.ToString(CultureInfo.InvariantCulture) + " " + p.y.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Starts the asset server stand-in on a free port over a copy of the example's data file, and
    /// points the viewer at it; returns the copy.
    /// </summary>
    string Serve()
    {
        // GetTempFileName already creates the file, which is why the copy below overwrites it.
        string data = Data = Path.GetTempFileName();
        // Port 0 lets the system choose a free port; the listener is stopped so the server can
        // bind that port.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        string root = AppDomain.CurrentDomain.BaseDirectory;
        // Walks up from the test binaries' folder to the first folder that holds stubs.
        while (!Directory.Exists(Path.Combine(root, "stubs")))
        {
            root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
        }
        File.Copy(Path.Combine(root, "stubs/AssetServer/AssetData.txt"), data, true);
        // Stored before the address changes so Dispose can stop the server.
        StopServer = AssetServer.Start(port, data).Stop;
        Scenes.AssetServer = "127.0.0.1:" + port;
        return data;
    }

    /// <summary>A position as the editor sends it: server coordinates, four decimals.</summary>
    static string Server(Vector3 position)
    {
        // F4 formats each part to four decimals, and the trim drops Vector3's brackets, leaving
        // "x, y, z".
        return EnvironmentConstraints.UnityToARDI(position).ToString("F4").Trim('(', ')');
    }

    /// <summary>Waits until the server's data holds that asset at that position, as the editor sends it.</summary>
    static void Saved(string data, int id, Vector3 position)
    {
        // The trailing tab makes the whole position field match, so a longer value that only
        // begins the same does not count.
        string sent = "asset\t" + id + "\t" + Server(position) + "\t";
        Until(() => Record(data, id).StartsWith(sent));
        Assert.StartsWith(sent, Record(data, id));
    }

    /// <summary>The data file's record of that asset.</summary>
    static string Record(string data, int id)
    {
        foreach (string line in Read(data).Split('\n'))
        {
            // The tab after the id keeps 101 from matching a record for 1010.
            if (line.StartsWith("asset\t" + id + "\t"))
            {
                // Drops the carriage return left by CRLF line ends so EndsWith checks still match.
                return line.TrimEnd('\r');
            }
        }
        // Empty when there is no such record, so callers' StartsWith and EndsWith checks fail and
        // Until keeps polling.
        return string.Empty;
    }

    static string Read(string path)
    {
        try
        {
            // Shared for writing, so the server is never kept from saving while a test reads.
            using (StreamReader r = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return r.ReadToEnd();
            }
        }
        catch (IOException)
        {
            // A read that meets a write returns empty, which Until treats as not yet saved.
            return string.Empty;
        }
    }

    /// <summary>Runs frames, as time passes, until the condition holds or five seconds are up.</summary>
    static void Until(Func<bool> condition)
    {
        // At most 500 rounds of 10 ms sleep and one frame; it returns quietly on timeout, so the
        // caller's following assert reports the failure.
        for (int i = 0; i < 500 && !condition(); i++)
        {
            Thread.Sleep(10);
            Player.Frame();
        }
    }
}
