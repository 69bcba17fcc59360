using UnityEngine;

public class scriptperspective : MonoBehaviour
{
    public static Bounds GetAssetBounds(GameObject G)
    {
        return new Bounds(G.transform.position, Vector3.zero);
    }
}
