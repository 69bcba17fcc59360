using UnityEngine;

public class ShaderHistory
{
    public static GameObject[] FindParts(GameObject G)
    {
        return new GameObject[] { G };
    }

    public static void AssignShader(GameObject G, Shader S, MonoBehaviour Owner)
    {
    }

    public static void Remove(GameObject G, MonoBehaviour Owner, bool Parts)
    {
    }

    public static void Hide(GameObject G, MonoBehaviour Owner, bool Parts, int Priority)
    {
    }

    public static void Show(GameObject G, MonoBehaviour Owner, bool Parts, int Priority)
    {
    }
}
