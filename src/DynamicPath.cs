using UnityEngine;

public class DynamicPath : MonoBehaviour
{
    public Vector3 Offset;
    public Vector3 ROffset;
}
