using UnityEngine;

public static partial class Scenes
{
    /// <summary>The model preview tool and a ModelConfig.</summary>
    public static void BuildPreview()
    {
        Player.Reset();
        Shaders();
    }
}
