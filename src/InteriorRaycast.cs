using UnityEngine;

public class InteriorRaycast
{
    public static GameObject Cast(Ray R, float Distance = Mathf.Infinity)
    {
        return null;
    }
}
