using UnityEngine;

public class ConnectionEditor : MonoBehaviour
{
    public void StartConnecting(GameObject G)
    {
    }
}
