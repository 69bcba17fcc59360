using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Tagged : MonoBehaviour
{
    public List<string> Tags = new List<string>();

    /// <summary>True when both carry the same set of tags; false against no Tagged at all.</summary>
    public bool IsIdentical(Tagged Other)
    {
        return Other != null && new HashSet<string>(Tags).SetEquals(Other.Tags);
    }

    /// <summary>How many tags the two share.</summary>
    public int GetComparedStrength(Tagged Other)
    {
        return Other == null ? 0 : Tags.Intersect(Other.Tags).Count();
    }
}
