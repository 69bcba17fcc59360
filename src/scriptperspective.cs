using UnityEngine;

public class scriptperspective : MonoBehaviour
{
    /// <summary>The world bounds of all of G's renderers; with none, an empty box at G.</summary>
    public static Bounds GetAssetBounds(GameObject G)
    {
        Renderer[] rens = G.GetComponentsInChildren<Renderer>();
        if (rens.Length == 0)
        {
            return new Bounds(G.transform.position, Vector3.zero);
        }
        Bounds b = rens[0].bounds;
        foreach (Renderer r in rens)
        {
            b.Encapsulate(r.bounds);
        }
        return b;
    }
}
