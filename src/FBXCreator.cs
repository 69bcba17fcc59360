/*
 * Turns a parsed FBX node tree into a Unity object hierarchy. Both entry points parse with
 * FBXImporter and hand the root node to Create, which indexes every Objects child by id and makes
 * one object per Model under a new root. It then walks Connections twice: the first pass parents
 * models and attaches meshes and curve nodes, and the second keys curves into the Laminators the
 * first pass made. The root finally gets a bounds-only mesh covering every child vertex.
 */
using System.Collections.Generic;
using UnityEngine;
using Node = FBXImporter.Node;

/// <summary>
/// Builds a GameObject from an FBX 7 file: a child for each Model node, with its transform and
/// the mesh of its Geometry, and a Laminator on each node whose transform is animated.
/// </summary>
public class FBXCreator
{
    /// <summary>FBX key times count 46186158000 ticks a second.</summary>
    const double TicksPerSecond = 46186158000.0;

    /// <summary>
    /// Channel groups in Laminator order, three channels each: translation 0-2, rotation 3-5,
    /// scaling 6-8; typed object so Array.IndexOf compares directly with entries of a Props list.
    /// </summary>
    static readonly object[] Channels = new object[] { "Lcl Translation", "Lcl Rotation", "Lcl Scaling" };
    /// <summary>
    /// Axis properties of a curve link, giving the offset within a group: a curve on the Lcl
    /// Rotation curve node with property d|Y lands in channel 3 + 1 = 4.
    /// </summary>
    static readonly object[] Axes = new object[] { "d|X", "d|Y", "d|Z" };

    public static GameObject CreateFromText(string Text, bool Colliders)
    {
        return Create(FBXImporter.ReadText(Text), Colliders);
    }

    public static GameObject CreateFromBinaryFile(string Path, bool Colliders)
    {
        return Create(FBXImporter.ReadBinary(Path), Colliders);
    }

    static GameObject Create(Node file, bool Colliders)
    {
        Node objects = file.Find("Objects");
        Node connections = file.Find("Connections");
        if (objects == null || connections == null)
        {
            return null;
        }
        GameObject G = new GameObject("Model");
        Dictionary<long, Node> nodes = new Dictionary<long, Node>();
        Dictionary<Node, GameObject> models = new Dictionary<Node, GameObject>();
        foreach (Node n in objects.Nodes)
        {
            // Props[0] is the object's id; if an id appears twice, the later node wins.
            nodes[System.Convert.ToInt64(n.Props[0])] = n;
            if (n.Name == "Model")
            {
                GameObject g = new GameObject(ObjectName((string)n.Props[1]));
                g.transform.SetParent(G.transform, false);
                float[] c = Lcl(n);
                g.transform.localPosition = new Vector3(c[0], c[1], c[2]);
                g.transform.localRotation = Laminator.Rotation(c[3], c[4], c[5]);
                g.transform.localScale = new Vector3(c[6], c[7], c[8]);
                models[n] = g;
            }
        }

        // Connections: "OO", child, parent; "OP", child, parent, the parent's property. Id 0 is
        // the scene's root, which is G. Curves come after the curve nodes that they key.
        Dictionary<Node, Laminator> lams = new Dictionary<Node, Laminator>();
        Dictionary<Node, int> channels = new Dictionary<Node, int>();
        foreach (bool curves in new bool[] { false, true })
        {
            foreach (Node link in connections.Nodes)
            {
                Node child, parent;
                nodes.TryGetValue(System.Convert.ToInt64(link.Props[1]), out child);
                nodes.TryGetValue(System.Convert.ToInt64(link.Props[2]), out parent);
                object property = link.Props.Count > 3 ? link.Props[3] : null;
                // The first pass skips curves and the second skips everything else; links whose
                // ids are not objects are skipped too, including every link to id 0, so top-level
                // models stay under G.
                if (child == null || parent == null || (child.Name == "AnimationCurve") != curves)
                {
                    continue;
                }
                // After keying, the check below skips on, since a curve's parent is a curve node
                // rather than a model.
                if (curves && lams.ContainsKey(parent) && System.Array.IndexOf(Axes, property) >= 0)
                {
                    Key(lams[parent], channels[parent] + System.Array.IndexOf(Axes, property), child);
                }
                if (parent.Name != "Model")
                {
                    continue;
                }
                GameObject g = models[parent];
                if (child.Name == "Model")
                {
                    // Passing false keeps the child's local transform, so its Lcl values stay
                    // relative to its FBX parent.
                    models[child].transform.SetParent(g.transform, false);
                }
                else if (child.Name == "Geometry" && child.Find("Vertices") != null)
                {
                    Mesh m = MakeMesh(child);
                    g.AddComponent<MeshFilter>().sharedMesh = m;
                    g.AddComponent<MeshRenderer>();
                    if (Colliders)
                    {
                        g.AddComponent<MeshCollider>().sharedMesh = m;
                    }
                }
                else if (child.Name == "AnimationCurveNode" && System.Array.IndexOf(Channels, property) >= 0)
                {
                    channels[child] = System.Array.IndexOf(Channels, property) * 3;
                    // A model's translation, rotation and scaling curve nodes share one Laminator,
                    // whose Base takes the model's static Lcl values when first added.
                    lams[child] = g.GetComponent<Laminator>();
                    if (lams[child] == null)
                    {
                        lams[child] = g.AddComponent<Laminator>();
                        lams[child].Base = Lcl(parent);
                    }
                }
            }
        }

        // The root's mesh holds every node's vertices and no triangles: it draws nothing, but
        // its renderer gives the whole model's bounds to the callers that measure the root.
        List<Vector3> all = new List<Vector3>();
        // G has no MeshFilter yet and is untransformed, so only child vertices are gathered and
        // their world points equal points in G's space.
        foreach (MeshFilter mf in G.GetComponentsInChildren<MeshFilter>())
        {
            foreach (Vector3 v in mf.sharedMesh.vertices)
            {
                all.Add(mf.transform.TransformPoint(v));
            }
        }
        Mesh bounds = new Mesh();
        bounds.name = G.name;
        bounds.vertices = all.ToArray();
        bounds.RecalculateBounds();
        G.AddComponent<MeshFilter>().sharedMesh = bounds;
        G.AddComponent<MeshRenderer>();
        return G;
    }

    /// <summary>"Model::Cube" (ASCII) or "Cube\0\x01Model" (binary) give "Cube".</summary>
    static string ObjectName(string s)
    {
        int binary = s.IndexOf("\0\x01", System.StringComparison.Ordinal);
        if (binary >= 0)
        {
            return s.Substring(0, binary);
        }
        int ascii = s.IndexOf("::", System.StringComparison.Ordinal);
        return ascii >= 0 ? s.Substring(ascii + 2) : s;
    }

    /// <summary>The model's Lcl Translation, Lcl Rotation and Lcl Scaling from its Properties70.</summary>
    static float[] Lcl(Node model)
    {
        // Identity defaults: no translation or rotation and unit scale, kept for any channel
        // Properties70 does not set.
        float[] c = new float[] { 0, 0, 0, 0, 0, 0, 1, 1, 1 };
        Node props = model.Find("Properties70");
        if (props == null)
        {
            return c;
        }
        foreach (Node p in props.Nodes)
        {
            // A P entry holds its name at Props[0] and its three values at Props[4] to Props[6].
            int channel = System.Array.IndexOf(Channels, p.Props[0]);
            if (channel >= 0)
            {
                for (int k = 0; k < 3; k++)
                {
                    c[channel * 3 + k] = (float)System.Convert.ToDouble(p.Props[4 + k]);
                }
            }
        }
        return c;
    }

    /// <summary>A curve's keys, in seconds, for one channel of the laminator.</summary>
    static void Key(Laminator lam, int channel, Node curve)
    {
        // Ticks become seconds: a key at 92372316000 ticks plays at 2 seconds.
        double[] times = curve.Find("KeyTime").Array();
        double[] values = curve.Find("KeyValueFloat").Array();
        lam.Times[channel] = new float[times.Length];
        lam.Values[channel] = new float[times.Length];
        for (int k = 0; k < times.Length; k++)
        {
            lam.Times[channel][k] = (float)(times[k] / TicksPerSecond);
            lam.Values[channel][k] = (float)values[k];
        }
    }

    static Mesh MakeMesh(Node geometry)
    {
        double[] v = geometry.Find("Vertices").Array();
        double[] index = geometry.Find("PolygonVertexIndex").Array();
        // Three doubles per vertex; a remainder that does not fill one is dropped.
        Vector3[] vertices = new Vector3[v.Length / 3];
        for (int i = 0; i < vertices.Length; i++)
        {
            vertices[i] = new Vector3((float)v[i * 3], (float)v[i * 3 + 1], (float)v[i * 3 + 2]);
        }
        // A negative index ends its polygon and stands for -index-1; each polygon is fanned.
        List<int> triangles = new List<int>();
        int start = 0;
        // Example: indices 0, 1, 2, -4 form the polygon 0, 1, 2, 3 and give triangles 0, 1, 2 and
        // 0, 2, 3, the closing -4 decoding to 3.
        for (int i = 0; i < index.Length; i++)
        {
            if (index[i] < 0)
            {
                for (int k = start + 1; k < i; k++)
                {
                    triangles.Add((int)index[start]);
                    triangles.Add((int)index[k]);
                    triangles.Add(k + 1 == i ? -(int)index[i] - 1 : (int)index[k + 1]);
                }
                // Indices after the last negative one close no polygon and are dropped.
                start = i + 1;
            }
        }
        Mesh m = new Mesh();
        m.name = ObjectName((string)geometry.Props[1]);
        m.vertices = vertices;
        m.triangles = triangles.ToArray();
        m.RecalculateNormals();
        m.RecalculateBounds();
        return m;
    }
}
