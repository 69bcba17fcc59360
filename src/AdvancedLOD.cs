using UnityEngine;

public class AdvancedLOD : MonoBehaviour
{
    public static void UpdateBaseMaterial(string Property, Renderer R)
    {
    }
}
