/*
 * Forwards switch and erase requests for one stored camera to the assigned PerspectiveUI, passing
 * its Detail.
 */
using UnityEngine;
using UnityEngine.UI;

public class PerspectiveCamera : MonoBehaviour
{
    public PerspectiveUI.CameraDetails Detail;
    public PerspectiveUI UI;

    public void SwitchToCamera()
    {
        UI.ActivateCamera(Detail, false);
    }

    public void EraseCamera()
    {
        UI.DeleteCamera(Detail, gameObject);
    }
}
