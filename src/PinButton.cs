using UnityEngine;

/// <summary>Pins a value's label over its object.</summary>
public class PinButton : MonoBehaviour
{
    public SharedVariable Var;

    public void Click()
    {
        if (Var != null)
        {
            PointerOverlayUI.RegisterData(Var.gameObject, Var.Name, Var.AsString());
        }
    }
}
