using UnityEngine;

public static partial class Scenes
{
    /// <summary>The longwall: a chain of roof supports.</summary>
    static void BuildLongwall(Viewer v)
    {
    }
}
