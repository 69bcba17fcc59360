using UnityEngine;

/// <summary>
/// Keeps its object connected to ConnectedTo: Offset is the way from this object to it, in
/// ConnectedTo's frame; ROffset (Euler degrees) turns it from ConnectedTo's rotation.
/// </summary>
public class ConnectAssets : MonoBehaviour
{
    public GameObject ConnectedTo;
    public Vector3 Offset;
    public Vector3 ROffset;

    void Update()
    {
        if (ConnectedTo == null)
        {
            return;
        }
        transform.rotation = ConnectedTo.transform.rotation * Quaternion.Euler(ROffset);
        transform.position = ConnectedTo.transform.position - ConnectedTo.transform.TransformVector(Offset);
    }
}
