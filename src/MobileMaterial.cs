/*
 * Walks a GameObject hierarchy depth-first and replaces each renderer material whose name matches
 * a Desktop entry in Swap with that entry's Mobile material.
 */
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

	private void SwapMaterials(GameObject GO)
	{
		if (GO.GetComponent<Renderer>() != null)
		{
			Material[] materials = GO.GetComponent<Renderer>().materials;
			for (int i = 0; i < materials.Length; i++)
			{
				// Instanced materials carry the " (Instance)" suffix, so it is stripped before
				// names are compared with the Desktop assets.
				string materialName = materials[i].name.Replace(" (Instance)", string.Empty);
				foreach (SwapMat swapMat in Swap)
				{
					if (materialName == swapMat.Desktop.name)
					{
						materials[i] = swapMat.Mobile;
					}
				}
			}
			// The materials getter returns an array copy, so it must be assigned back for the
			// swaps to apply.
			GO.GetComponent<Renderer>().materials = materials;
		}
		for (int i = 0; i < GO.transform.childCount; i++)
		{
			GameObject child = GO.transform.GetChild(i).gameObject;
			SwapMaterials(child);
		}
	}

	private void Start()
	{
	}
}
