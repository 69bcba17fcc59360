using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The asset panel and the server class, against the asset server stand-in run in-process.</summary>
public class AssetPanelTests : PlayerTest, IDisposable
{
    static string Address;
    static readonly TextWriter Out = Console.Out;
    static readonly string Setting = Scenes.AssetServer;
    StringWriter Log;

    void IDisposable.Dispose()
    {
        Console.SetOut(Out);
        Scenes.AssetServer = Setting;
        Dispose();
    }

    /// <summary>The viewer on a running asset server (its own copy of the data), once the property list has loaded.</summary>
    Viewer Open()
    {
        if (Address == null)
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string data = Path.Combine(Path.GetTempPath(), "AssetPanelTests.txt");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AssetData.txt"), data, true);
            AssetServer.Start(port, data);
            Address = "127.0.0.1:" + port;
        }
        Scenes.AssetServer = Address;
        Viewer v = Scenes.BuildViewer();
        Log = new StringWriter();
        Console.SetOut(Log);
        Until(() => v.Server.GetPropertyFromName("Pump 2 - Flow") != null);
        return v;
    }

    /// <summary>Runs frames until a reply from the server has come in.</summary>
    static void Until(Func<bool> done)
    {
        DateTime end = DateTime.Now.AddSeconds(10);
        while (!done() && DateTime.Now < end)
        {
            Player.Frame();
            Thread.Sleep(5);
        }
        Assert.True(done());
    }

    /// <summary>Clicks an asset, at its centre or that far below it (Pump 1's centre is behind the Flow Meter).</summary>
    static GameObject Click(Viewer v, string asset, float below = 0)
    {
        GameObject g = GameObject.Find(asset);
        Vector3 p = v.Camera.WorldToScreenPoint(g.transform.position + Vector3.down * below);
        Player.Execute(string.Format(CultureInfo.InvariantCulture, "click {0} {1}", p.x, p.y));
        return g;
    }

    static NewUIMode Panel()
    {
        return UnityEngine.Object.FindObjectOfType<NewUIMode>();
    }

    /// <summary>The page's shown rows, top to bottom, as "name = value".</summary>
    static List<string> Rows(GameObject page)
    {
        Transform region = NewUIMode.FindAssetNamed("ScrollRegion", page).transform;
        List<string> rows = new List<string>();
        foreach (Transform row in region.Cast<Transform>().Where(r => r.gameObject.activeSelf).OrderByDescending(r => r.localPosition.y))
        {
            GameObject value = NewUIMode.FindAssetNamed("PointValue", row.gameObject);
            rows.Add(NewUIMode.FindAssetNamed("PointName", row.gameObject).GetComponent<Text>().text
                + (value != null ? " = " + value.GetComponent<Text>().text : string.Empty));
        }
        return rows;
    }

    static string Site(GameObject g)
    {
        return "Site Position = " + EnvironmentConstraints.UnityToARDI(g.transform.position);
    }

    /// <summary>What the last GUI pass showed from one label to another (a pop-up window's lines).</summary>
    static List<string> Shown(string first, string last)
    {
        int from = GUI.Shown.IndexOf(first);
        return from < 0 ? new List<string>() : GUI.Shown.GetRange(from, GUI.Shown.IndexOf(last, from) - from + 1);
    }

    static float Alpha(GameObject g)
    {
        return g.GetComponent<Renderer>().material.color.a;
    }

    [Fact]
    public void ClickingAnAssetOpensItsPanelInValuesMode()
    {
        Viewer v = Open();
        GameObject pump = Click(v, "Pump 2");
        Assert.Same(pump, v.Mouse.GetSelection());
        Assert.Equal("Pump 2", Panel().Ident.Name);
        Assert.True(Panel().Values.activeSelf);
        Assert.False(Panel().Actions.activeSelf);

        // Another asset replaces the panel.
        GameObject tank = Click(v, "Tank 1");
        Assert.Single(UnityEngine.Object.FindObjectsOfType<NewUIMode>());
        Assert.Same(tank, Panel().Ident.gameObject);
    }

    [Fact]
    public void ValuesAreTheServersPropertiesByKindThenNameAndLive()
    {
        Viewer v = Open();
        Scenes.Var(GameObject.Find("Pump 2"), null, "7");
        GameObject pump = Click(v, "Pump 2");
        SharedVariable[] vars = pump.GetComponents<SharedVariable>();
        // Flow, Running, Vibration, Speed and one with no name on the asset; the server knows no
        // Vibration, the nameless one is skipped, and Running is a status, listed after the
        // measurements.
        Assert.Equal(new[] { "Flow Pump 2 = " + vars[0].AsString(), "Speed Pump 2 = " + vars[3].AsString(), "Running Pump 2 = " + vars[1].AsString(), Site(pump) }, Rows(Panel().Values));
        Assert.False(NewUIMode.FindAssetNamed("Scrollbar", Panel().Values).activeSelf);

        vars[3].Value = "1480";
        Player.Frame();
        Assert.Equal("Speed Pump 2 = " + vars[3].AsString(), Rows(Panel().Values)[1]);

        Player.Execute("press Speed Pump 2");
        Assert.Contains("OpenURL: http://" + Address + "/chart/trend/live/104/6", Log.ToString());
        Player.Execute("press 1480");
        Player.Frame();
        Assert.Contains("Pump 2 - Speed: 1480", GUI.Shown);
    }

    [Fact]
    public void AnAssetWithoutValuesBorrowsItsLocationsOrHasNone()
    {
        Viewer v = Open();
        GameObject pump = GameObject.Find("Pump 1");
        GameObject meter = Click(v, "Flow Meter");
        // Borrowed as they stand on the asset it is located at, known to the server or not.
        List<string> expected = pump.GetComponents<SharedVariable>().Select(s => s.Name.Substring(9) + " Pump 1 = " + s.AsString()).ToList();
        expected.Add(Site(meter));
        Assert.Equal(expected, Rows(Panel().Values));
        // Six rows of 25 and 20 of margins pass 150 pixels: the scrollbar shows.
        Assert.True(NewUIMode.FindAssetNamed("Scrollbar", Panel().Values).activeSelf);
        Assert.Equal(150f, ((RectTransform)NewUIMode.FindAssetNamed("Background", Panel().Values).transform).sizeDelta.y);

        // Not on the server: no site position either.
        Click(v, "Site Office");
        Assert.Equal(new[] { "No Values Found = " }, Rows(Panel().Values));
        Assert.False(NewUIMode.FindAssetNamed("Scrollbar", Panel().Values).activeSelf);
    }

    // Waits for the data part: the alarm row finds its property through InteractionSystem.GetProp.
    [Fact]
    public void AlarmRowsFollowTheirProperty()
    {
        Viewer v = Open();
        GameObject pump = Click(v, "Pump 1", 0.7f);
        SharedProperty trip = pump.GetComponents<SharedProperty>().First(p => p.Name == "Trip");
        Assert.DoesNotContain("Pump Trip", Rows(Panel().Values));
        Assert.Equal("Look Inside = ", Rows(Panel().Values)[0]);

        trip.Value = "1";
        Player.Frame();
        Assert.Equal("Pump Trip", Rows(Panel().Values)[1]);
        Player.Execute("press Pump Trip");
        Assert.Contains("OpenURL: http://" + Address + "/alert/9001", Log.ToString());

        trip.Value = "0";
        Player.Frame();
        Assert.DoesNotContain("Pump Trip", Rows(Panel().Values));

        // The row still follows after another view and back.
        Player.Execute("press Actions");
        Player.Execute("press Values");
        trip.Value = "1";
        Player.Frame();
        Assert.Equal("Pump Trip", Rows(Panel().Values)[1]);
    }

    [Fact]
    public void ActionsLookInsideAndListRelationshipsByDirection()
    {
        Viewer v = Open();
        GameObject pump = Click(v, "Pump 1", 0.7f);
        Player.Execute("press Actions");
        Assert.True(Panel().Actions.activeSelf);
        Assert.Equal(new[] { "Look Inside", "Filter By Type", "Connected Via...", "Upstream Via...", "Downstream Via..." }, Rows(Panel().Actions));

        Player.Execute("press Look Inside");
        Player.Wait(1.1f);
        Assert.Equal(v.Fader.DefaultAlpha, Alpha(pump), 3);
        GameObject motor = pump.transform.GetChild(0).gameObject;
        Assert.True(motor.activeInHierarchy);
        Assert.Equal(1f, Alpha(motor));

        // Upstream: the links that point at the pump.
        Player.Execute("press Upstream Via...");
        Player.Frame();
        Assert.Equal(new[] { "Select A Relationship", "Power", "Location", "Cancel" }, Shown("Select A Relationship", "Cancel"));
        Player.Execute("gui Cancel");
        Player.Frame();
        Assert.DoesNotContain("Select A Relationship", GUI.Shown);
    }

    // Waits for the display part: the filter's end effect comes from ScriptSystem2 and the fader.
    [Fact]
    public void FilterByTypeFadesAssetsWithoutThatTag()
    {
        Viewer v = Open();
        Click(v, "Tank 1");
        Player.Execute("press Actions");
        Player.Execute("press Filter By Type");
        Player.Frame();
        Assert.Equal(new[] { "Select A Type", "Tank", "Water", "Cancel" }, Shown("Select A Type", "Cancel"));
        Player.Execute("gui Water");
        Player.Wait(1.2f);
        Assert.Equal(v.Fader.DefaultAlpha, Alpha(GameObject.Find("Switchboard")), 3);
        Assert.Equal(1f, Alpha(GameObject.Find("Pump 2")));
    }

    static List<string> Walker(string asset)
    {
        return Shown(asset + " Relationships", "Close Relationship Walker");
    }

    [Fact]
    public void RelationshipWalkerDashboardAndClose()
    {
        Viewer v = Open();
        InterScene.Get().Username = "operator";
        InterScene.Get().Password = "operator";
        Administration.Login();
        Until(() => InterScene.Get().AuthKey != string.Empty);
        Assert.False(v.Server.IsEditor);

        Click(v, "Tank 1");
        Player.Execute("press Dashboard");
        Assert.Contains("OpenURL: http://" + Address + "/dashboard/102?key=" + InterScene.Get().AuthKey, Log.ToString());

        // The panel gives way to the walker, which goes on from a link or a clicked asset.
        Player.Execute("press Relationships");
        Assert.Null(Panel());
        Assert.Equal(VEMouseUI.SpecialModes.walker, v.Mouse.CurrentMode);
        Assert.Equal(new[] { "Tank 1 Relationships", "Pipe from Pump 1", "Pipe to Valve 1", "Close Relationship Walker" }, Walker("Tank 1"));
        Player.Execute("gui Pipe to Valve 1");
        Player.Frame();
        Assert.Equal(new[] { "Valve 1 Relationships", "Pipe from Tank 1", "Close Relationship Walker" }, Walker("Valve 1"));
        Click(v, "Switchboard");
        Assert.Equal(new[] { "Switchboard Relationships", "Power to Pump 1", "Close Relationship Walker" }, Walker("Switchboard"));
        Player.Execute("gui Close Relationship Walker");
        Player.Frame();
        Assert.DoesNotContain("Close Relationship Walker", GUI.Shown);
        Assert.Equal(VEMouseUI.SpecialModes.none, v.Mouse.CurrentMode);
        Assert.Null(v.Mouse.GetSelection());

        Click(v, "Tank 1");
        Player.Execute("press Close");
        Assert.Null(Panel());
        Assert.Null(v.Mouse.GetSelection());
    }

    [Fact]
    public void SignInSetsTheKeyAndEditorFlagThatSignedCallsCarry()
    {
        Viewer v = Open();
        string reply = null;
        v.Server.CallAPI("asset/copybehaviours?to=104&from=101", r => reply = r);
        Until(() => reply != null);
        Assert.Equal("FAIL", reply);

        InterScene.Get().Username = "engineer";
        InterScene.Get().Password = "operator";
        Administration.Login();
        Until(() => Log.ToString().Contains("Sign-in failed for engineer"));
        Assert.Equal(string.Empty, InterScene.Get().AuthKey);
        Assert.False(v.Server.IsEditor);

        InterScene.Get().Password = "engineer";
        Administration.Login();
        Until(() => v.Server.IsEditor);
        reply = null;
        v.Server.CallAPI("asset/copybehaviours?to=104&from=101", r => reply = r);
        Until(() => reply != null);
        Assert.Equal("OK", reply);
    }
}
