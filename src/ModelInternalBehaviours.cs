using UnityEngine;

public class ModelInternalBehaviours
{
    public void Apply(GameObject G)
    {
    }
}
