using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The longwall: two faces of roof supports, each a chain of "Profile" links from its first
    /// support. Face A is driven by a LongWallBehaviour2 set up in the scene, face B by a
    /// DynamicLongwallPush from its text settings.
    /// </summary>
    static void BuildLongwall(Viewer v)
    {
        GameObject wall = Obj("Longwall", v.Site.transform);
        wall.transform.localPosition = new Vector3(30, 0, -20);
        Material steel = Mat("Support Steel", new Color(0.8f, 0.6f, 0.1f));
        Material pan = Mat("Pan", new Color(0.3f, 0.3f, 0.3f));

        GameObject a = Face(wall.transform, "Roof Support A", 0, steel, pan);
        LongWallBehaviour2 lw = a.AddComponent<LongWallBehaviour2>();
        lw.Relationship = "Profile";
        lw.RelativeExtension = "Relay Bar.Extension";
        lw.RelativePressure = "Relay Bar/Base.Pressure";
        lw.WorldMultiplier = 0.001f;

        GameObject b = Face(wall.transform, "Roof Support B", -12, steel, pan);
        DynamicLongwallPush push = b.AddComponent<DynamicLongwallPush>();
        push.ExtensionPath = "Relay Bar.Extension";
    }

    /// <summary>
    /// Five supports along X facing +Z, 1.5 apart, linked forwards in order. Each holds a
    /// "Relay Bar" with the Extension reading, whose first child "Base" (the moving body) holds
    /// the Pressure reading, and a "Panline" pan section in front.
    /// </summary>
    static GameObject Face(Transform wall, string name, float z, Material steel, Material pan)
    {
        GameObject previous = null;
        GameObject first = null;
        for (int i = 1; i <= 5; i++)
        {
            GameObject s = Obj(name + i, wall);
            s.transform.localPosition = new Vector3(i * 1.5f, 0, z);
            Block("Canopy", s.transform, new Vector3(0, 2, 0), new Vector3(1.4f, 0.2f, 3), steel, AssetLayer);
            GameObject relay = Obj("Relay Bar", s.transform);
            relay.transform.localPosition = new Vector3(0, 0.2f, 1);
            GameObject body = Block("Base", relay.transform, Vector3.zero, new Vector3(0.3f, 0.3f, 1.5f), steel, AssetLayer);
            Block("Panline", s.transform, new Vector3(0, 0.4f, 2.5f), new Vector3(1.5f, 0.8f, 0.8f), pan, AssetLayer);
            Prop(relay, "Extension");
            Prop(body, "Pressure");
            if (previous != null)
            {
                RelatedTo.Link(previous, "Profile", s);
            }
            else
            {
                first = s;
            }
            previous = s;
        }
        return first;
    }

    static void Prop(GameObject g, string name)
    {
        g.AddComponent<SharedProperty>().Name = name;
    }
}
