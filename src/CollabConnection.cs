using UnityEngine;

public class CollabConnection : MonoBehaviour
{
    public static CollabConnection Instance;
    public bool IsBroadcasting;

    void Awake()
    {
        Instance = this;
    }

    public void BroadcastToGroup(string Message)
    {
    }
}
