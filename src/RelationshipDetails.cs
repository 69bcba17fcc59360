using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The relationship walker: a list of Target's relationships. A click on one walks to the asset at
/// its other end; "Close Relationship Walker" ends the walk.
/// </summary>
public class RelationshipDetails : MonoBehaviour
{
    public GameObject Target;

    List<RelatedTo> Rels = new List<RelatedTo>();

    public void LoadDetail()
    {
        Rels.Clear();
        Rels.AddRange(Target.GetComponents<RelatedTo>());
    }

    public void Close(bool Immediate)
    {
        Target = null;
    }

    void OnGUI()
    {
        if (Target != null)
        {
            Rect Area = new Rect(40, 100, 240, 60 + 25 * Rels.Count);
            ControlSystem.Blockout(Area);
            GUI.Window(GetInstanceID(), Area, List, Label(Target) + " Relationships");
        }
    }

    void List(int ID)
    {
        foreach (RelatedTo R in Rels)
        {
            if (R.Target != null && GUILayout.Button(R.Relationship + (R.Forwards ? " to " : " from ") + Label(R.Target)))
            {
                VEMouseUI.Instance.Select(R.Target, "Relationships", false);
                return;
            }
        }
        if (GUILayout.Button("Close Relationship Walker"))
        {
            Close(false);
            VEMouseUI.Instance.Deselect();
        }
    }

    static string Label(GameObject G)
    {
        Identity ID = G.GetComponent<Identity>();
        return ID != null ? ID.Name : G.name;
    }
}
