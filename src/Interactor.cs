/*
 * Snapshots the Interaction components on one object, not its children, when constructed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>The interactions an asset offers.</summary>
public class Interactor
{
    public List<Interaction> IList = new List<Interaction>();

    public Interactor(GameObject G)
    {
        IList.AddRange(G.GetComponents<Interaction>());
    }
}
