using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Base of the behaviours built from text settings: Apply builds the real components when this
/// one starts, after the scene has set the settings.
/// </summary>
public abstract class DynamicBehaviour : MonoBehaviour
{
    public class Created
    {
        public Component[] Internals;
        public GameObject[] Objects;

        public Created(Component[] Internals, GameObject[] Objects)
        {
            this.Internals = Internals;
            this.Objects = Objects;
        }
    }

    public List<Component> Internals = new List<Component>();

    public abstract Created Apply();

    void Start()
    {
        Apply();
    }

    protected float ParseFloat(string S)
    {
        return float.Parse(S, CultureInfo.InvariantCulture);
    }

    protected bool ParseBool(string S)
    {
        string L = S.ToLowerInvariant();
        return L == "1" || L == "yes" || L == "true";
    }
}
