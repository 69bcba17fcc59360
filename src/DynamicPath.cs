using UnityEngine;

/// <summary>
/// Keeps its object on the asset that its relationship of that name reaches: Offset in world
/// space, ROffset (Euler degrees) from that asset's rotation.
/// </summary>
public class DynamicPath : MonoBehaviour
{
    public string Relationship;
    public Vector3 Offset;
    public Vector3 ROffset;

    void Update()
    {
        foreach (RelatedTo R in GetComponents<RelatedTo>())
        {
            if (R.Relationship == Relationship && R.Target != null)
            {
                transform.rotation = R.Target.transform.rotation * Quaternion.Euler(ROffset);
                transform.position = R.Target.transform.position + Offset;
                return;
            }
        }
    }
}
