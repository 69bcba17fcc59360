using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps, for each object, the shaders that scripts assigned to it and the hide/show requests they
/// made, each on an owner's behalf, so that one owner letting go puts back what the others want.
/// </summary>
public class ShaderHistory
{
    class Assignment
    {
        public MonoBehaviour Owner;
        public Shader Shader;
    }

    class Request
    {
        public MonoBehaviour Owner;
        public bool Hidden;
        public int Priority;
    }

    class Record
    {
        public Shader[] Originals;
        public List<Assignment> Shaders = new List<Assignment>();
        public bool OriginallyEnabled;
        public List<Request> Requests = new List<Request>();
    }

    static Dictionary<GameObject, Record> Records = new Dictionary<GameObject, Record>();

    /// <summary>
    /// G and its descendants that belong to the same asset: a descendant with its own non-Secondary
    /// Identity is another asset, and neither it nor anything below it is a part.
    /// </summary>
    public static GameObject[] FindParts(GameObject G)
    {
        List<GameObject> Parts = new List<GameObject>();
        AddParts(G, Parts);
        return Parts.ToArray();
    }

    static void AddParts(GameObject G, List<GameObject> Parts)
    {
        Parts.Add(G);
        foreach (Transform Child in G.transform)
        {
            Identity ID = Child.GetComponent<Identity>();
            if (ID == null || ID.Secondary)
            {
                AddParts(Child.gameObject, Parts);
            }
        }
    }

    static Record Get(GameObject G)
    {
        Record R;
        if (!Records.TryGetValue(G, out R))
        {
            R = new Record();
            Records[G] = R;
        }
        return R;
    }

    static GameObject[] Targets(GameObject G, bool Parts)
    {
        return Parts ? FindParts(G) : new GameObject[] { G };
    }

    /// <summary>
    /// Sets S on all of G's materials for Owner, replacing what Owner assigned before; G's own
    /// shaders are remembered the first time anyone assigns one.
    /// </summary>
    public static void AssignShader(GameObject G, Shader S, MonoBehaviour Owner)
    {
        Renderer Ren = G.GetComponent<Renderer>();
        if (Ren == null)
        {
            return;
        }
        Record Rec = Get(G);
        Material[] Mats = Ren.materials;
        if (Rec.Originals == null)
        {
            Rec.Originals = new Shader[Mats.Length];
            for (int i = 0; i < Mats.Length; i++)
            {
                Rec.Originals[i] = Mats[i].shader;
            }
        }
        Rec.Shaders.RemoveAll(A => A.Owner == Owner);
        Rec.Shaders.Add(new Assignment { Owner = Owner, Shader = S });
        foreach (Material M in Mats)
        {
            M.shader = S;
        }
    }

    /// <summary>
    /// Drops Owner's shader and its hide/show request. The latest remaining assignment is shown,
    /// or G's own shaders when none is left.
    /// </summary>
    public static void Remove(GameObject G, MonoBehaviour Owner, bool Parts)
    {
        foreach (GameObject P in Targets(G, Parts))
        {
            Record Rec;
            if (!Records.TryGetValue(P, out Rec))
            {
                continue;
            }
            if (Rec.Shaders.RemoveAll(A => A.Owner == Owner) > 0)
            {
                Material[] Mats = P.GetComponent<Renderer>().materials;
                for (int i = 0; i < Mats.Length; i++)
                {
                    if (Rec.Shaders.Count > 0)
                    {
                        Mats[i].shader = Rec.Shaders[Rec.Shaders.Count - 1].Shader;
                    }
                    else if (i < Rec.Originals.Length)
                    {
                        Mats[i].shader = Rec.Originals[i];
                    }
                }
                if (Rec.Shaders.Count == 0)
                {
                    Rec.Originals = null;
                }
            }
            if (Rec.Requests.RemoveAll(Q => Q.Owner == Owner) > 0)
            {
                ApplyVisibility(P, Rec);
            }
            if (Rec.Originals == null && Rec.Requests.Count == 0)
            {
                Records.Remove(P);
            }
        }
    }

    public static void Hide(GameObject G, MonoBehaviour Owner, bool Parts, int Priority)
    {
        SetVisibility(G, Owner, Parts, Priority, true);
    }

    public static void Show(GameObject G, MonoBehaviour Owner, bool Parts, int Priority)
    {
        SetVisibility(G, Owner, Parts, Priority, false);
    }

    static void SetVisibility(GameObject G, MonoBehaviour Owner, bool Parts, int Priority, bool Hidden)
    {
        foreach (GameObject P in Targets(G, Parts))
        {
            Renderer Ren = P.GetComponent<Renderer>();
            if (Ren == null)
            {
                continue;
            }
            Record Rec = Get(P);
            if (Rec.Requests.Count == 0)
            {
                Rec.OriginallyEnabled = Ren.enabled;
            }
            Rec.Requests.RemoveAll(Q => Q.Owner == Owner);
            Rec.Requests.Add(new Request { Owner = Owner, Hidden = Hidden, Priority = Priority });
            ApplyVisibility(P, Rec);
        }
    }

    /// <summary>
    /// The request with the highest priority decides, a hide winning a tie; with no requests left
    /// the renderer goes back to how it was before the first one.
    /// </summary>
    static void ApplyVisibility(GameObject P, Record Rec)
    {
        Request Top = null;
        foreach (Request Q in Rec.Requests)
        {
            if (Top == null || Q.Priority > Top.Priority || (Q.Priority == Top.Priority && Q.Hidden))
            {
                Top = Q;
            }
        }
        P.GetComponent<Renderer>().enabled = Top == null ? Rec.OriginallyEnabled : !Top.Hidden;
    }
}
