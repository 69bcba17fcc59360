using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Selection by mouse: a left click on an asset opens the asset panel for it.
/// </summary>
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

    /// <summary>The asset panel (a NewUIMode) that is copied for each selection.</summary>
    public GameObject PanelTemplate;

    /// <summary>Hidden while the editor has the view.</summary>
    public GameObject Controls;

    GameObject Selection;
    NewUIMode Panel;

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        if (DisableSelection || !Input.GetMouseButtonDown(0) || EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }
        // While walking relationships, the walk goes on from the clicked asset.
        GameObject Asset = AssetUnderPointer();
        if (Asset != null)
        {
            Select(Asset, CurrentMode == SpecialModes.walker ? "Relationships" : "Values", false);
        }
    }

    /// <summary>
    /// The asset under the pointer: the object hit, or the asset that a part with a secondary
    /// Identity belongs to; null when no asset is there.
    /// </summary>
    public static GameObject AssetUnderPointer()
    {
        GameObject Hit = InteriorRaycast.Cast(Camera.main.ScreenPointToRay(Input.mousePosition));
        for (Transform T = Hit != null ? Hit.transform : null; T != null; T = T.parent)
        {
            Identity ID = T.GetComponent<Identity>();
            if (ID != null && !ID.Secondary)
            {
                return T.gameObject;
            }
        }
        return null;
    }

    public GameObject GetSelection()
    {
        return Selection;
    }

    /// <summary>
    /// Opens a fresh panel for G in the given mode; selecting the current asset again does nothing
    /// unless forced.
    /// </summary>
    public void Select(GameObject G, string Mode, bool Force)
    {
        if (G == Selection && !Force)
        {
            return;
        }
        Deselect();
        Selection = G;
        GameObject P = Object.Instantiate(PanelTemplate);
        P.transform.SetParent(PanelTemplate.transform.parent, false);
        P.SetActive(true);
        Panel = P.GetComponent<NewUIMode>();
        Panel.Ident = G.GetComponent<Identity>();
        Panel.ChangeUIMode(Mode);
    }

    public void Deselect()
    {
        if (Panel != null)
        {
            Destroy(Panel.gameObject);
        }
        Panel = null;
        Selection = null;
        CurrentMode = SpecialModes.none;
    }

    public void HideControls()
    {
        if (Controls != null)
        {
            Controls.SetActive(false);
        }
    }

    public void ShowControls()
    {
        if (Controls != null)
        {
            Controls.SetActive(true);
        }
    }
}
