using UnityEngine;

public class FollowPosition : MonoBehaviour
{
    public Vector3 Offset;
    public Vector3 ROffset;
}
