using UnityEngine;

public class ColorPicker : MonoBehaviour
{
    public Color CurrentColor = Color.white;
}
