using UnityEngine;

public class InteriorRaycast
{
    /// <summary>
    /// The object a ray hits first, or null.
    /// </summary>
    public static GameObject Cast(Ray R, float Distance = Mathf.Infinity)
    {
        RaycastHit Hit;
        if (Physics.Raycast(R, out Hit, Distance))
        {
            return Hit.collider.gameObject;
        }
        return null;
    }
}
