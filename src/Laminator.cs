using UnityEngine;

/// <summary>
/// Plays a model node's keyed transform, or holds the pose at Perc (0 at the first key, 1 at the
/// last) when Speed is 0.
/// </summary>
public class Laminator : MonoBehaviour
{
    public float Speed = 1;
    public bool Loop = true;
    public float Perc;

    /// <summary>
    /// Nine channels: translation x, y, z, rotation x, y, z (degrees) and scale x, y, z. A channel
    /// without keys stays at its Base value; keyed ones have their Times (seconds) and Values.
    /// </summary>
    public float[] Base = new float[] { 0, 0, 0, 0, 0, 0, 1, 1, 1 };
    public float[][] Times = new float[9][];
    public float[][] Values = new float[9][];

    /// <summary>An FBX rotation: about x, then y, then z.</summary>
    public static Quaternion Rotation(float x, float y, float z)
    {
        return Quaternion.AngleAxis(z, Vector3.forward) * Quaternion.AngleAxis(y, Vector3.up) * Quaternion.AngleAxis(x, Vector3.right);
    }

    void Update()
    {
        float first = float.MaxValue, last = float.MinValue;
        foreach (float[] t in Times)
        {
            if (t != null && t.Length > 0)
            {
                first = Mathf.Min(first, t[0]);
                last = Mathf.Max(last, t[t.Length - 1]);
            }
        }
        if (first > last)
        {
            return;
        }
        float length = last - first;
        if (length > 0)
        {
            Perc += Speed * Time.deltaTime / length;
        }
        Perc = Loop ? Perc - Mathf.Floor(Perc) : Mathf.Clamp01(Perc);

        float[] c = new float[9];
        for (int i = 0; i < 9; i++)
        {
            c[i] = Times[i] == null || Times[i].Length == 0 ? Base[i] : Sample(Times[i], Values[i], first + Perc * length);
        }
        transform.localPosition = new Vector3(c[0], c[1], c[2]);
        transform.localRotation = Rotation(c[3], c[4], c[5]);
        transform.localScale = new Vector3(c[6], c[7], c[8]);
    }

    /// <summary>The value at time t, straight between keys and held beyond the first and last.</summary>
    static float Sample(float[] times, float[] values, float t)
    {
        if (t <= times[0])
        {
            return values[0];
        }
        for (int k = 1; k < times.Length; k++)
        {
            if (t <= times[k])
            {
                return Mathf.Lerp(values[k - 1], values[k], (t - times[k - 1]) / (times[k] - times[k - 1]));
            }
        }
        return values[values.Length - 1];
    }
}
