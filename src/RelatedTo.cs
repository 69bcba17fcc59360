/*
 * One end of a named link: Forwards marks the From end, Target holds the other object.
 */
using UnityEngine;

public class RelatedTo : MonoBehaviour
{
    public string Relationship;
    public bool Forwards;
    public GameObject Target;

    /// <summary>A relationship both ways: forwards on From, backwards on To.</summary>
    public static void Link(GameObject From, string Relationship, GameObject To)
    {
        RelatedTo F = From.AddComponent<RelatedTo>();
        F.Relationship = Relationship;
        F.Forwards = true;
        F.Target = To;
        // Calling Link twice adds a second pair, not a replacement.
        RelatedTo B = To.AddComponent<RelatedTo>();
        B.Relationship = Relationship;
        B.Forwards = false;
        B.Target = From;
    }
}
