/*
 * Locates a shared core GameObject and loads default prefabs and materials from Resources. GetCore
 * tries the static cache first, then a scene object named DataCore, then the main camera's object,
 * and caches whichever it finds.
 */
using UnityEngine;

public class DataCore : MonoBehaviour
{
	public static GameObject Core;

	public static bool LoadedBaseScene;

	public bool KeepAlive;

	public static GameObject LoadDefaultPrefab(string Pth)
	{
		return Resources.Load<GameObject>("Ixvolix/Default/" + Pth);
	}

	public static Material LoadDefaultMaterial(string Pth)
	{
		return Resources.Load<Material>("Ixvolix/Default/" + Pth);
	}

	public static GameObject GetCore()
	{
		if (Core != null)
		{
			return Core;
		}
		GameObject found = GameObject.Find("DataCore");
		if (found != null)
		{
			Core = found;
			return Core;
		}
		// Camera.main is null when no camera is tagged MainCamera, so the property access throws;
		// the catch then returns null and leaves Core unset.
		try
		{
			Core = Camera.main.gameObject;
		}
		catch
		{
			return null;
		}
		return Core;
	}

	private void Start()
	{
		if (KeepAlive)
		{
			Object.DontDestroyOnLoad(this);
		}
	}
}
