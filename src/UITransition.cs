using UnityEngine;

/// <summary>
/// Base of a panel that its button opens and closes. Only Panel is switched on and off: the
/// component's own object stays active, so a panel's Update keeps running while it is closed.
/// </summary>
public class UITransition : MonoBehaviour
{
    public GameObject Panel;
    bool Built = false;

    /// <summary>
    /// The panel button's entry: closes an open panel; otherwise the first call builds the panel
    /// through UIIn and later calls bring it back through UIRestore.
    /// </summary>
    public void Toggle()
    {
        if (Panel.activeSelf)
        {
            Panel.SetActive(false);
        }
        else if (!Built)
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
        Panel.SetActive(true);
    }

    protected virtual void UIRestore()
    {
        Panel.SetActive(true);
    }
}
