using UnityEngine;

public class SharedProperty : MonoBehaviour
{
    public string Name;
    public string Value;

    public float AsFloat
    {
        get { return float.NaN; }
    }

    public void SetValue(float V)
    {
    }

    public void ForceNotify()
    {
    }
}
