using UnityEngine;

public class PerspectiveUI : MonoBehaviour
{
    public class CameraDetails
    {
    }

    public GameObject PIP;

    public void ActivateCamera(CameraDetails Detail, bool Immediate)
    {
    }

    public void DeleteCamera(CameraDetails Detail, GameObject Button)
    {
    }

    public void UnlockCameraFromAsset()
    {
    }
}
