using UnityEngine;

public class CollabConnection : MonoBehaviour
{
    public static CollabConnection Instance;
    public bool IsBroadcasting;

    public void BroadcastToGroup(string Message)
    {
    }
}
