using UnityEngine;

public class OBJCreator
{
    public static GameObject CreateFromText(string Text, string Name, bool Colliders)
    {
        return null;
    }
}
