using UnityEngine;

/// <summary>
/// A virtual property for the asset panel: where an asset the server knows (a non-zero ARDIID)
/// stands in site coordinates.
/// </summary>
public class SitePosition : MonoBehaviour, IVirtualProperty
{
    public VProp[] GetVProperty(GameObject G, int ARDIID)
    {
        if (ARDIID == 0)
        {
            return new VProp[0];
        }
        Vector3 Site = EnvironmentConstraints.UnityToARDI(G.transform.position);
        return new VProp[] { new VProp { Name = "Site Position", Value = Site.ToString() } };
    }
}
