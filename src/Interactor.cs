using System.Collections.Generic;
using UnityEngine;

public class Interactor
{
    public List<Interaction> IList = new List<Interaction>();

    public Interactor(GameObject G)
    {
    }
}
