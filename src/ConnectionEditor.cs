using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Links the asset being edited to the next asset clicked: a RelatedTo pair (forwards on the
/// edited one) that the server is asked to store.
/// </summary>
public class ConnectionEditor : MonoBehaviour
{
    public string Relationship = "Int_Connected";

    GameObject From;

    public void StartConnecting(GameObject G)
    {
        From = G;
    }

    void Update()
    {
        // Leaving editing ends a connection still waiting for its click.
        if (!VEMouseUI.DisableSelection)
        {
            From = null;
        }
        if (From == null || !Input.GetMouseButtonDown(0) || EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }
        GameObject To = VEMouseUI.AssetUnderPointer();
        if (To != null && To != From)
        {
            Connect(From, To);
        }
    }

    void Connect(GameObject G, GameObject To)
    {
        RelatedTo.Link(G, Relationship, To);
        From = null;
        ARDIServer Srv = DataCore.GetCore().GetComponent<ARDIServer>();
        Srv.CallAPI("asset/connect?from=" + G.GetComponent<Identity>().ARDIID + "&to=" + To.GetComponent<Identity>().ARDIID + "&relationship=" + System.Uri.EscapeDataString(Relationship), Connected);
    }

    void Connected(string Reply)
    {
        Debug.Log("Connected assets - " + Reply);
    }
}
