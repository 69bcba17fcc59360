using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds camera, tracking-point and material references for an orbital view, along with fade state.
/// Start records the fade start time with FadingOut false.
/// </summary>
public class OrbitalUI : MonoBehaviour
{
	public CamTransition TransitioningCamera;

	public Transform U1Start;

	public Transform InductionStart;

	public PeopleList TrackerList;

	public Material Highlight;

	public Material Subtle;

	public GameObject TrackingObjects;

	public Transform GovenorPoint;

	public Transform HydraulicPoint;

	private int Mode;

	private float FadeTimer = -1f;

	private bool FadingOut = true;

	private void Start()
	{
		Fade(false);
	}

	private void Fade(bool Direction)
	{
		FadingOut = Direction;
		FadeTimer = Time.time;
	}

	private void OnGUI()
	{
	}

	/// <summary>
	/// Sets the active flag on G and then on each descendant in turn, so every child's own flag
	/// changes, not only the root's.
	/// </summary>
	private void Activate(GameObject G, bool Mode)
	{
		G.active = Mode;
		for (int i = 0; i < G.transform.childCount; i++)
		{
			GameObject child = G.transform.GetChild(i).gameObject;
			Activate(child, Mode);
		}
	}
}
