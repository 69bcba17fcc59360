using UnityEngine;

public static partial class Scenes
{
    /// <summary>The asset editor and its panels.</summary>
    static void BuildEditor(Viewer v)
    {
    }
}
