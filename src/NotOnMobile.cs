/*
 * Calls Destroy on every descendant and then on the object itself; Unity carries out the
 * destruction at frame end.
 */
using UnityEngine;

public class NotOnMobile : MonoBehaviour
{
	private void DestroyAllChildren(GameObject GO)
	{
		for (int i = 0; i < GO.transform.childCount; i++)
		{
			GameObject child = GO.transform.GetChild(i).gameObject;
			DestroyAllChildren(child);
		}
		Object.Destroy(GO);
	}

	private void Start()
	{
	}
}
