using UnityEngine;
using UnityEngine.UI;

/// <summary>A colour set with red, green and blue sliders (0 to 1).</summary>
public class ColorPicker : MonoBehaviour
{
    public Color CurrentColor = Color.white;
    public Slider Red;
    public Slider Green;
    public Slider Blue;

    void Start()
    {
        Red.onValueChanged.AddListener(Changed);
        Green.onValueChanged.AddListener(Changed);
        Blue.onValueChanged.AddListener(Changed);
    }

    void Changed(float value)
    {
        CurrentColor = new Color(Red.value, Green.value, Blue.value, 1);
    }
}
