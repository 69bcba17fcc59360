using System;
using UnityEngine;

[Serializable]
public class SwapMat
{
	public Material Desktop;

	public Material Mobile;
}

public class MobileMaterial : MonoBehaviour
{
	public SwapMat[] Swap;

	/// <summary>
	/// Recurses through all children and swaps by name, ignoring Unity's " (Instance)" suffix; a
	/// null Desktop entry throws.
	/// </summary>
	private void SwapMaterials(GameObject GO)
	{
		if (GO.GetComponent<Renderer>() != null)
		{
			// Reading materials creates per-renderer copies, so the array must be assigned back.
			Material[] materials = GO.GetComponent<Renderer>().materials;
			for (int i = 0; i < materials.Length; i++)
			{
				string materialName = materials[i].name.Replace(" (Instance)", string.Empty);
				SwapMat[] swap = Swap;
				foreach (SwapMat swapMat in swap)
				{
					if (materialName == swapMat.Desktop.name)
					{
						materials[i] = swapMat.Mobile;
					}
				}
			}
			GO.GetComponent<Renderer>().materials = materials;
		}
		for (int k = 0; k < GO.transform.childCount; k++)
		{
			GameObject child = GO.transform.GetChild(k).gameObject;
			SwapMaterials(child);
		}
	}

	private void Start()
	{
	}
}
