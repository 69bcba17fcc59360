using UnityEngine;
using Xunit;

public class LongwallTests : PlayerTest
{
    // Face A starts at z -20, each relay bar body 1 ahead; 1 world unit is 1000 reading units.
    static Transform Support(string face, int i)
    {
        return GameObject.Find("Roof Support " + face + i).transform;
    }

    static float Z(string face, int i)
    {
        return Support(face, i).position.z;
    }

    static float BodyZ(string face, int i)
    {
        return Support(face, i).Find("Relay Bar").Find("Base").position.z;
    }

    /// <summary>The scene's face A after its first frame, every support set against the roof at a fully retracted ram.</summary>
    static LongWallBehaviour2 SetFaceA(float pressure)
    {
        Scenes.BuildViewer();
        Player.Frame();
        LongWallBehaviour2 lw = Object.FindObjectOfType<LongWallBehaviour2>();
        for (int i = 0; i < 5; i++)
        {
            lw.SetPressure(i, pressure);
            lw.SetExtension(i, 900);
        }
        Player.Frame();
        return lw;
    }

    [Fact]
    public void ShearPassAdvancesTheFaceAndKeepsNeighboursAligned()
    {
        LongWallBehaviour2 lw = SetFaceA(300);
        Assert.Equal(5, lw.GetMaxComponents());
        // Each support in turn extends its ram by 500 (reading 400), then retracts its relay bar.
        for (int i = 0; i < 5; i++)
        {
            lw.SetExtension(i, 400);
            Player.Frame();
            Assert.Equal(Z("A", i + 1) + 0.5f, BodyZ("A", i + 1), 3);
            lw.SetExtension(i, 900);
            Player.Frame();
        }
        // All advanced, relay bars back at rest, neighbours within DistanceThreshold (900 / 10 x 0.001).
        for (int i = 1; i <= 5; i++)
        {
            Assert.True(Z("A", i) > -19.75f, "support " + i + " at " + Z("A", i));
            Assert.Equal(Z("A", i) + 1, BodyZ("A", i), 3);
            if (i > 1)
            {
                Assert.True(Mathf.Abs(Z("A", i) - Z("A", i - 1)) <= 0.0901f);
            }
        }
        Assert.Equal(-19.5f, Z("A", 5), 3);

        // The last support's advance draws its neighbour after it.
        lw.SetExtension(4, 400);
        Player.Frame();
        Assert.True(Z("A", 5) - Z("A", 4) <= 0.0901f, "support 4 at " + Z("A", 4));

        // With the alternate method, an advance is pulled back to within reach of the neighbour.
        lw.AlternateMethod = true;
        lw.SetExtension(0, 400);
        Player.Frame();
        Assert.Equal(Z("A", 2) + 0.09f, Z("A", 1), 3);
    }

    [Fact]
    public void DynamicLongwallPushAdvancesWithoutPressureAndTurnsPanLines()
    {
        Scenes.BuildViewer();
        Player.Frames(2);
        LongWallBehaviour3 lw = Object.FindObjectOfType<LongWallBehaviour3>();
        for (int i = 0; i < 5; i++)
        {
            lw.SetExtension(i, 900);
        }
        Player.Frame();
        // No pressure reading at all: support 3 still advances 150 units.
        lw.SetExtension(2, 750);
        Player.Frame();
        for (int i = 1; i <= 5; i++)
        {
            Assert.Equal(i == 3 ? -31.85f : -32f, Z("B", i), 3);
        }
        // The relay bar body stays where it was in the world while its support goes forward.
        Assert.Equal(-31f, BodyZ("B", 3), 3);
        // Pan lines 1-4 lie along the bisector of the chain at their support (the first one
        // against its mirror image); the last one is never visited.
        for (int i = 1; i <= 4; i++)
        {
            Vector3 p = Support("B", i).position;
            Vector3 before = i == 1 ? p - (Support("B", 2).position - p) : Support("B", i - 1).position;
            Vector3 along = (p - before).normalized + (Support("B", i + 1).position - p).normalized;
            Vector3 pan = Support("B", i).Find("Panline").right;
            Assert.True(Vector3.Cross(pan, along.normalized).magnitude < 1e-3f, "pan line " + i);
        }
    }

    [Fact]
    public void PressureGateAndBacktrackRefusal()
    {
        LongWallBehaviour2 lw = SetFaceA(199.9f);
        // Below the threshold the rams extend but no support moves, and the reading is kept.
        for (int i = 0; i < 5; i++)
        {
            lw.SetExtension(i, 400);
        }
        Player.Frame();
        for (int i = 0; i < 5; i++)
        {
            lw.SetPressure(i, 200);
            lw.SetExtension(i, 300);
        }
        Player.Frame();
        for (int i = 1; i <= 5; i++)
        {
            Assert.Equal(-19.9f, Z("A", i), 3);
        }

        // Support 1 moved back by hand (not the middle one, so no reset): the next advance would
        // leave it behind where it settled, so it is refused, then made on the next frame.
        Support("A", 1).position += new Vector3(0, 0, -1);
        lw.SetExtension(0, 200);
        Player.Frame();
        Assert.Equal(-20.9f, Z("A", 1), 3);
        Player.Frame();
        Assert.True(Z("A", 1) > -20.9f);
    }

    [Fact]
    public void FirstReadingIsTheBaselineAndOutsideMovementResets()
    {
        Scenes.BuildViewer();
        Player.Frames(3);
        LongWallBehaviour2 lw = Object.FindObjectOfType<LongWallBehaviour2>();
        Assert.Equal(-19f, BodyZ("A", 1), 3);
        for (int i = 0; i < 5; i++)
        {
            lw.SetPressure(i, 300);
            lw.SetExtension(i, 400);
        }
        Player.Frame();
        Assert.Equal(-20f, Z("A", 1), 3);
        Assert.Equal(-19.5f, BodyZ("A", 1), 3);

        // The middle support is dragged 1 ahead while support 1 reads a further 100: the chain
        // resets, taking the new reading as it stands, and nothing is replayed afterwards.
        Support("A", 3).position += new Vector3(0, 0, 1);
        lw.SetExtension(0, 300);
        Player.Frames(2);
        Assert.Equal(-20f, Z("A", 1), 3);
        Assert.Equal(-19.6f, BodyZ("A", 1), 3);
        Assert.Equal(-19f, Z("A", 3), 3);

        // With a deadband, readings unchanged since a reset move nothing.
        lw.Deadband = 50;
        Support("A", 3).position += new Vector3(0, 0, 1);
        Player.Frames(2);
        Assert.Equal(-20f, Z("A", 1), 3);
    }

    [Fact]
    public void PropertiesAndPaths()
    {
        Scenes.BuildViewer();
        SharedProperty ext = InteractionSystem.GetProp("/Roof Support A2/Relay Bar.Extension");
        Assert.Same(Support("A", 2).Find("Relay Bar").GetComponent<SharedProperty>(), ext);
        Assert.Equal("Pressure", InteractionSystem.GetProp("/Roof Support A2/Relay Bar/Base.Pressure").Name);
        Assert.Equal("Trip", InteractionSystem.GetProp("Pump 1.Trip").Name);
        Assert.Equal("Pump 1 - Flow", InteractionSystem.GetProp("/Pump 1.Pump 1 - Flow").Name);
        Assert.Null(InteractionSystem.GetProp("/Roof Support A2/Relay Bar.Pressure"));
        Assert.Null(InteractionSystem.GetProp("/Roof Support A2/Nothing/Base.Pressure"));
        Assert.Null(InteractionSystem.GetProp("/No Such Support.Extension"));

        int told = 0;
        ext.Changed += p => told++;
        Assert.True(float.IsNaN(ext.AsFloat));
        ext.SetValue(12.5f);
        ext.SetValue(12.5f);
        Assert.Equal(1, told);
        ext.ForceNotify();
        Assert.Equal(2, told);
        Assert.Equal(12.5f, ext.AsFloat);
        ext.Value = "Open";
        Assert.True(float.IsNaN(ext.AsFloat));

        Tagged pump = GameObject.Find("Pump 1").GetComponent<Tagged>();
        Tagged pump2 = GameObject.Find("Pump 2").GetComponent<Tagged>();
        pump2.Tags.Reverse();
        Assert.True(pump.IsIdentical(pump2));
        Assert.False(pump.IsIdentical(GameObject.Find("Tank 1").GetComponent<Tagged>()));
        Assert.Equal(1, pump.GetComparedStrength(GameObject.Find("Tank 1").GetComponent<Tagged>()));
    }
}
