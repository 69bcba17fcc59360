using UnityEngine;

public class AssetPlacementUI : MonoBehaviour
{
    public int ARDIID;
    public GameObject ToRelocate;
}
