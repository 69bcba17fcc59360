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
        GameObject Hit = InteriorRaycast.Cast(Camera.main.ScreenPointToRay(Input.mousePosition));
        for (Transform T = Hit != null ? Hit.transform : null; T != null; T = T.parent)
        {
            Identity To = T.GetComponent<Identity>();
            if (To != null && !To.Secondary)
            {
                if (T.gameObject != From)
                {
                    Connect(From, To);
                }
                return;
            }
        }
    }

    void Connect(GameObject G, Identity To)
    {
        RelatedTo F = G.AddComponent<RelatedTo>();
        F.Relationship = Relationship;
        F.Forwards = true;
        F.Target = To.gameObject;
        RelatedTo B = To.gameObject.AddComponent<RelatedTo>();
        B.Relationship = Relationship;
        B.Forwards = false;
        B.Target = G;
        From = null;
        ARDIServer Srv = DataCore.GetCore().GetComponent<ARDIServer>();
        Srv.CallAPI("asset/connect?from=" + G.GetComponent<Identity>().ARDIID + "&to=" + To.ARDIID + "&relationship=" + System.Uri.EscapeDataString(Relationship), Connected);
    }

    void Connected(string Reply)
    {
        Debug.Log("Connected assets - " + Reply);
    }
}
