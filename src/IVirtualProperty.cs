/*
 * Gives an object's VProp entries, from the object and its ARDIID.
 */
using UnityEngine;

public interface IVirtualProperty
{
    VProp[] GetVProperty(GameObject G, int ARDIID);
}
