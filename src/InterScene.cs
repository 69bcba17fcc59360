/*
 * Lazily creates one InterScene object that survives scene loads and carries asset numbers and
 * string settings between scenes.
 */
using UnityEngine;

public class InterScene : MonoBehaviour
{
	public static InterScene Core;

	public int AssetNumber;

	public int FocusAsset;

	public string ServerURL = string.Empty;

	public string Username = string.Empty;

	public string Password = string.Empty;

	public string AuthKey = string.Empty;

	public static InterScene Get()
	{
		if (Core == null)
		{
			// Get builds the object on its first call and marks it persistent.
			Core = new GameObject("InterScene").AddComponent<InterScene>();
			Object.DontDestroyOnLoad(Core);
		}
		return Core;
	}

	private void Start()
	{
		Object.DontDestroyOnLoad(this);
	}
}
