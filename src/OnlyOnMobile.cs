using UnityEngine;

public class OnlyOnMobile : MonoBehaviour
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
		// Away from mobile, removes this object and all descendants immediately after start.
		if (!Application.isMobilePlatform)
		{
			DestroyAllChildren(gameObject);
		}
	}
}
