using UnityEngine;

public class PinButton : MonoBehaviour
{
    public SharedVariable Var;

    public void Click()
    {
    }
}
