using UnityEngine;

public class RelatedTo : MonoBehaviour
{
    public string Relationship;
    public bool Forwards;
    public GameObject Target;
}
