/*
 * Component that exposes an inspector-editable array of behaviour names.
 */
using UnityEngine;

public class DisableForMobile : MonoBehaviour
{
	public string[] Behaviours;

	private void Start()
	{
	}
}
