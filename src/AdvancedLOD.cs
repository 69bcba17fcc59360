using UnityEngine;

/// <summary>Keeps the base material that a renderer's detail levels are made from.</summary>
public class AdvancedLOD : MonoBehaviour
{
    public Material BaseMaterial;

    /// <summary>Copies the renderer's texture for Property into its base material, where it has one.</summary>
    public static void UpdateBaseMaterial(string Property, Renderer R)
    {
        AdvancedLOD lod = R.GetComponent<AdvancedLOD>();
        if (lod != null && lod.BaseMaterial != null)
        {
            lod.BaseMaterial.SetTexture(Property, R.material.GetTexture(Property));
        }
    }
}
