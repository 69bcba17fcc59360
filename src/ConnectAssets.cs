using UnityEngine;

public class ConnectAssets : MonoBehaviour
{
    public GameObject ConnectedTo;
    public Vector3 Offset;
    public Vector3 ROffset;
}
