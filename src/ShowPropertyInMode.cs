/*
 * Holds a GameObject and a SharedVariable reference; no methods act on them.
 */
using UnityEngine;

public class ShowPropertyInMode : MonoBehaviour
{
    public GameObject Obj;
    public SharedVariable Property;
}
