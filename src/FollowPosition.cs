using UnityEngine;

/// <summary>
/// Keeps its object on Target: turned by ROffset (Euler degrees) from Target's rotation, and
/// placed at Offset taken in its own frame.
/// </summary>
public class FollowPosition : MonoBehaviour
{
    public GameObject Target;
    public Vector3 Offset;
    public Vector3 ROffset;

    void Update()
    {
        if (Target == null)
        {
            return;
        }
        transform.rotation = Target.transform.rotation * Quaternion.Euler(ROffset);
        transform.position = Target.transform.position + transform.TransformVector(Offset);
    }
}
