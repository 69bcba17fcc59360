/*
 * Names an asset; a Secondary identity still counts as its parent's part.
 */
using UnityEngine;

public class Identity : MonoBehaviour
{
    public string Name;
    public int ARDIID;
    public bool Secondary;
}
