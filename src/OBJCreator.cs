using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>Builds one GameObject from the "v" and "f" lines of an OBJ file.</summary>
public class OBJCreator
{
    public static GameObject CreateFromText(string Text, string Name, bool Colliders)
    {
        List<Vector3> vertices = new List<Vector3>();
        List<int> triangles = new List<int>();
        foreach (string line in Text.Split('\n'))
        {
            string[] p = line.Split(new char[] { ' ', '\t', '\r' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (p.Length >= 4 && p[0] == "v")
            {
                vertices.Add(new Vector3(Number(p[1]), Number(p[2]), Number(p[3])));
            }
            else if (p.Length >= 4 && p[0] == "f")
            {
                // Corners read v, v/vt, v//vn or v/vt/vn; indices count from 1, or back from the
                // latest vertex when negative. The polygon is fanned from its first corner.
                int[] corner = new int[p.Length - 1];
                for (int i = 0; i < corner.Length; i++)
                {
                    int v = int.Parse(p[i + 1].Split('/')[0], CultureInfo.InvariantCulture);
                    corner[i] = v > 0 ? v - 1 : vertices.Count + v;
                }
                for (int k = 1; k < corner.Length - 1; k++)
                {
                    triangles.Add(corner[0]);
                    triangles.Add(corner[k]);
                    triangles.Add(corner[k + 1]);
                }
            }
        }
        Mesh m = new Mesh();
        m.name = Name;
        m.vertices = vertices.ToArray();
        m.triangles = triangles.ToArray();
        m.RecalculateNormals();
        m.RecalculateBounds();
        GameObject G = new GameObject(Name);
        G.AddComponent<MeshFilter>().sharedMesh = m;
        G.AddComponent<MeshRenderer>();
        if (Colliders)
        {
            G.AddComponent<MeshCollider>().sharedMesh = m;
        }
        return G;
    }

    static float Number(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }
}
