/*
 * Keeps a named value as invariant-culture text: SetValue writes a float in "R" format and raises
 * Changed only when that text differs, so setting 0.5 twice notifies once; AsFloat parses it back,
 * giving NaN for non-numeric text.
 */
using System;
using System.Globalization;
using UnityEngine;

public class SharedProperty : MonoBehaviour
{
    public string Name;
    public string Value;

    /// <summary>Listeners of the value: told when SetValue changes it, or on ForceNotify.</summary>
    public event Action<SharedProperty> Changed;

    public float AsFloat
    {
        get
        {
            float F;
            return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out F) ? F : float.NaN;
        }
    }

    public void SetValue(float V)
    {
        string S = V.ToString("R", CultureInfo.InvariantCulture);
        if (S != Value)
        {
            Value = S;
            ForceNotify();
        }
    }

    public void ForceNotify()
    {
        if (Changed != null)
        {
            Changed(this);
        }
    }
}
