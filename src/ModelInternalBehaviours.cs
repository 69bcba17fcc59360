using UnityEngine;

/// <summary>Sets a loaded model's own behaviours going: its animations play, looping.</summary>
public class ModelInternalBehaviours
{
    public void Apply(GameObject G)
    {
        foreach (Laminator l in G.GetComponentsInChildren<Laminator>())
        {
            l.Speed = 1;
            l.Loop = true;
            l.enabled = true;
        }
    }
}
