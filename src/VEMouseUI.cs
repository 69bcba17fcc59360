using UnityEngine;

public class VEMouseUI : MonoBehaviour
{
    public enum SpecialModes
    {
        none,
        walker
    }

    public static VEMouseUI Instance;
    public static bool DisableSelection;
    public SpecialModes CurrentMode;

    public GameObject GetSelection()
    {
        return null;
    }

    public void Select(GameObject G, string Mode, bool Force)
    {
    }

    public void Deselect()
    {
    }

    public void HideControls()
    {
    }

    public void ShowControls()
    {
    }
}
