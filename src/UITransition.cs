using UnityEngine;

public class UITransition : MonoBehaviour
{
    bool Built = false;

    /// <summary>
    /// The panel button's entry: the first call builds the panel through UIIn, later calls bring it
    /// back through UIRestore.
    /// </summary>
    public void Toggle()
    {
        if (!Built)
        {
            Built = true;
            UIIn();
        }
        else
        {
            UIRestore();
        }
    }

    protected virtual void UIIn()
    {
    }

    protected virtual void UIRestore()
    {
    }
}
