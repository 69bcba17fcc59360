using System.Collections.Generic;
using UnityEngine;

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

    protected float ParseFloat(string S)
    {
        return 0;
    }

    protected bool ParseBool(string S)
    {
        return false;
    }
}
