/*
 * Lays out the site: a ground slab, then boxes for the assets, and a few named relationships at
 * the end. Each asset gets an Identity, tags and an OriginalScaling through Asset, and its live
 * values through Var. Pump 1 also carries a trip property watched by a digital alarm, a child
 * motor with a secondary identity, and a ShowPropertyInMode. Later builders look assets up by name
 * under v.Site, so the names "Pump 2", "Tank 1" and "Valve 1" must stay as they are.
 */
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The site: the ground and a few assets with identities, tags, relationships and live values.</summary>
    static void BuildSite(Viewer v)
    {
        v.Site = Obj("Site", null);
        Material concrete = Mat("Concrete", new Color(0.6f, 0.6f, 0.6f));
        Material steel = Mat("Steel", new Color(0.4f, 0.45f, 0.5f));
        // The slab is 1 thick and centred at y = -0.5, so its top is at y = 0. It is on the ground
        // layer that the rig and placement masks select.
        Block("Ground", v.Site.transform, new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200), concrete, GroundLayer);

        // IDs 101 to 106 are the assets' identities; Pump 2 takes 104, out of build order.
        GameObject pump = Asset(v, "Pump 1", 101, new Vector3(10, 1, 0), steel, "Pump", "Water");
        Var(pump, "Pump 1 - Flow", "12.5");
        Var(pump, "Pump 1 - Speed", "1450");
        Var(pump, "Pump 1 - Running", "1");
        Var(pump, "Pump 1 - Vibration", "0.2");
        Var(pump, "Pump 1 - Pressure", "3.1");
        SharedProperty trip = pump.AddComponent<SharedProperty>();
        trip.Name = "Trip";
        trip.Value = "0";
        DigitalAlarmResponse alarm = pump.AddComponent<DigitalAlarmResponse>();
        alarm.AlarmName = "Pump Trip";
        alarm.ARDIID = 9001;
        alarm.Property = "Trip";
        pump.AddComponent<OpenChildren>().Name = "Look Inside";
        // The motor is a child of the pump, so its position and size are in the pump's local
        // space, which is scaled by 2. Its size of 0.5 becomes 1 world unit, and its 0.75 up
        // becomes 1.5.
        GameObject motor = Block("Pump 1 Motor", pump.transform, new Vector3(0, 0.75f, 0), new Vector3(0.5f, 0.5f, 0.5f), steel, AssetLayer);
        Identity motorId = motor.AddComponent<Identity>();
        motorId.Name = "Pump 1 Motor";
        motorId.Secondary = true;
        ShowPropertyInMode show = pump.AddComponent<ShowPropertyInMode>();
        show.Obj = pump;
        // GetComponent returns the first SharedVariable on the pump.
        show.Property = pump.GetComponent<SharedVariable>();

        GameObject pump2 = Asset(v, "Pump 2", 104, new Vector3(16, 1, 0), steel, "Pump", "Water");
        Var(pump2, "Pump 2 - Flow", "0");
        Var(pump2, "Pump 2 - Running", "0");
        Var(pump2, "Pump 2 - Vibration", "0");
        Var(pump2, "Pump 2 - Speed", "0");
        GameObject tank = Asset(v, "Tank 1", 102, new Vector3(-10, 3, 0), steel, "Tank", "Water");
        // The tank is scaled to 6 after Asset recorded 2, so its original scale is set again.
        tank.transform.localScale = new Vector3(6, 6, 6);
        tank.GetComponent<OriginalScaling>().OriginalScale = tank.transform.localScale;
        Var(tank, "Tank 1 - Level", "73");
        GameObject valve = Asset(v, "Valve 1", 103, new Vector3(-20, 0.5f, 0), steel, "Valve", "Water");
        Var(valve, "Valve 1 - Position", "Open");
        GameObject board = Asset(v, "Switchboard", 105, new Vector3(10, 1, 12), steel, "Electrical");
        GameObject meter = Asset(v, "Flow Meter", 106, new Vector3(10, 2.5f, -2), steel, "Instrument");
        // Not on the asset server (no ID), with no values of its own.
        Asset(v, "Site Office", 0, new Vector3(-40, 1.5f, 30), concrete, "Building");

        // Link takes a source, a relationship name and a target. Pipe links pump to tank and tank
        // to valve, Power links board to pump, and Location links meter to pump.
        RelatedTo.Link(pump, "Pipe", tank);
        RelatedTo.Link(tank, "Pipe", valve);
        RelatedTo.Link(board, "Power", pump);
        RelatedTo.Link(meter, "Location", pump);
    }

    /// <summary>An asset under the site: a box with its Identity, tags and original scale.</summary>
    public static GameObject Asset(Viewer v, string name, int id, Vector3 pos, Material mat, params string[] tags)
    {
        // Every asset is a 2 by 2 by 2 box on the asset layer, placed in the site's space.
        GameObject g = Block(name, v.Site.transform, pos, new Vector3(2, 2, 2), mat, AssetLayer);
        Identity ident = g.AddComponent<Identity>();
        ident.Name = name;
        ident.ARDIID = id;
        // The tags may be empty when none are passed; duplicates are added as given.
        g.AddComponent<Tagged>().Tags.AddRange(tags);
        g.AddComponent<OriginalScaling>().OriginalScale = g.transform.localScale;
        return g;
    }

    public static SharedVariable Var(GameObject g, string name, string value)
    {
        // Each call adds another component, so one object can hold many variables, told apart by
        // name.
        SharedVariable s = g.AddComponent<SharedVariable>();
        s.Name = name;
        s.Value = value;
        return s;
    }
}
