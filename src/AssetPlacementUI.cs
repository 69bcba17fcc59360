using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Relocation: while enabled, ToRelocate stands on the ground under the pointer; a click leaves it
/// there and saves its location through the editor.
/// </summary>
public class AssetPlacementUI : MonoBehaviour
{
    public int ARDIID;
    public GameObject ToRelocate;
    public EditorMode Editor;
    public LayerMask Ground;

    void Update()
    {
        // Leaving editing ends the relocation.
        if (ToRelocate == null || !VEMouseUI.DisableSelection)
        {
            enabled = false;
            return;
        }
        RaycastHit Hit;
        if (!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out Hit, Mathf.Infinity, Ground))
        {
            return;
        }
        Renderer R = ToRelocate.GetComponentInChildren<Renderer>();
        float Lift = R != null ? ToRelocate.transform.position.y - R.bounds.min.y : 0f;
        ToRelocate.transform.position = Hit.point + Vector3.up * Lift;
        if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
        {
            Editor.Save();
            enabled = false;
        }
    }
}
