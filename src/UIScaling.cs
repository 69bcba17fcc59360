/*
 * Computes GUI scale factors from screen DPI and a zoom level loaded from PlayerPrefs. Scale also
 * sets GUI.matrix and ScaleDetail does not; both return the factor and the screen size in scaled
 * units.
 */
using UnityEngine;

public class ScaleDetails
{
	public float Scaling = 1f;

	/// <summary>
	/// These defaults take the raw screen size when an instance is constructed.
	/// </summary>
	public float ScreenWidth = Screen.width;

	public float ScreenHeight = Screen.height;

	public float Offset(float Off)
	{
		return Off / Scaling;
	}
}
public class UIScaling
{
	public static float ZoomLevel;

	static UIScaling()
	{
		ZoomLevel = 1f;
		if (PlayerPrefs.HasKey("ZoomLevel"))
		{
			ZoomLevel = PlayerPrefs.GetFloat("ZoomLevel");
		}
	}

	public static ScaleDetails Scale(float xbase, float ybase)
	{
		ScaleDetails scaleDetails = new ScaleDetails();
		// 96 dpi counts as scale 1, so 144 dpi with ZoomLevel 1 gives 1.5. A dpi of 0 falls back
		// to 1.
		float scale = Screen.dpi / 96f;
		if (Screen.dpi == 0f)
		{
			scale = 1f;
		}
		scale *= ZoomLevel;
		// Translating to the pivot, scaling and translating back makes the GUI grow around (xbase,
		// ybase), which stays fixed on screen.
		GUI.matrix = Matrix4x4.TRS(new Vector3(xbase, ybase, 0f), Quaternion.identity, Vector3.one);
		GUI.matrix *= Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scale, scale, 1f));
		GUI.matrix *= Matrix4x4.TRS(new Vector3(-xbase, -ybase, 0f), Quaternion.identity, Vector3.one);
		scaleDetails.Scaling = scale;
		scaleDetails.ScreenWidth = Screen.width / scale;
		scaleDetails.ScreenHeight = Screen.height / scale;
		return scaleDetails;
	}

	public static ScaleDetails ScaleDetail()
	{
		ScaleDetails scaleDetails = new ScaleDetails();
		// Baseline is 160 dpi here, so 320 dpi gives 2.
		float scale = Screen.dpi / 160f;
		if (Screen.dpi == 0f)
		{
			scale = 1f;
		}
		scale *= ZoomLevel;
		scaleDetails.Scaling = scale;
		scaleDetails.ScreenWidth = Screen.width / scale;
		scaleDetails.ScreenHeight = Screen.height / scale;
		return scaleDetails;
	}

	public static float SliderBarPercentage(ScaleDetails SD, float xoffset, float width, float pointer)
	{
		// Turns a pointer x into a fraction of the bar without clamping; with scale 2, xoffset 10,
		// width 100 and pointer 120 it gives (120-20)/200 = 0.5.
		return (pointer - xoffset * SD.Scaling) / (width * SD.Scaling);
	}
}
