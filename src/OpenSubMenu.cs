/*
 * OpenMenu creates a new SubMenuPrefab instance under InfoParent on every call, resets its local
 * position, rotation and scale, and activates it.
 */
using UnityEngine;

public class OpenSubMenu : MonoBehaviour
{
	public GameObject SubMenuPrefab;
	public GameObject InfoParent;

	public void OpenMenu()
	{
		Debug.Log("Attempting To Open Sub Menu!");

		GameObject subMenuInstance = GameObject.Instantiate(this.SubMenuPrefab);

		subMenuInstance.transform.SetParent(this.InfoParent.transform);

		subMenuInstance.transform.localPosition = Vector3.zero;
		subMenuInstance.transform.localRotation = Quaternion.identity;
		subMenuInstance.transform.localScale = Vector3.one;

		subMenuInstance.SetActive(true);
	}
}
