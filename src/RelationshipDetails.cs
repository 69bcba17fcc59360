using UnityEngine;

public class RelationshipDetails : MonoBehaviour
{
    public GameObject Target;

    public void LoadDetail()
    {
    }

    public void Close(bool Immediate)
    {
    }
}
