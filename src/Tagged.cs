using System.Collections.Generic;
using UnityEngine;

public class Tagged : MonoBehaviour
{
    public List<string> Tags = new List<string>();

    public bool IsIdentical(Tagged Other)
    {
        return false;
    }

    public int GetComparedStrength(Tagged Other)
    {
        return 0;
    }
}
