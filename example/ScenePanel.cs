using UnityEngine;

public static partial class Scenes
{
    /// <summary>The asset panel template that VEMouseUI instantiates, and the selection.</summary>
    static void BuildPanel(Viewer v)
    {
        v.Mouse = v.Canvas.AddComponent<VEMouseUI>();
    }
}
