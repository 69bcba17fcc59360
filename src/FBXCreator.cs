using UnityEngine;

public class FBXCreator
{
    public static GameObject CreateFromText(string Text, bool Colliders)
    {
        return null;
    }

    public static GameObject CreateFromBinaryFile(string Path, bool Colliders)
    {
        return null;
    }
}
