using UnityEngine;

public class EnvironmentConstraints : MonoBehaviour
{
    public static double OffsetX;
    public static double OffsetY;

    public static Vector3 UnityToARDI(Vector3 V)
    {
        return V;
    }

    public static Vector3 ARDIToUnity(Vector3 V)
    {
        return V;
    }
}
