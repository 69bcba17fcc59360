using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The saved viewpoints: a button each (a copy of ButtonTemplate, whose PerspectiveCamera switches
/// to it or erases it), and the picture-in-picture panel.
/// </summary>
public class PerspectiveUI : MonoBehaviour
{
    /// <summary>A viewpoint: the rig's pivot and rotation, and the camera's distance from the pivot.</summary>
    public class CameraDetails
    {
        public string Name;
        public Vector3 Position;
        public Quaternion Rotation = Quaternion.identity;
        public float Distance;
    }

    public GameObject PIP;
    public List<CameraDetails> Cameras = new List<CameraDetails>();
    public GameObject ButtonTemplate;

    /// <summary>Seconds a switch takes when not immediate.</summary>
    public float TransitionTime = 1f;

    void Start()
    {
        foreach (CameraDetails Detail in Cameras)
        {
            GameObject B = Instantiate(ButtonTemplate);
            B.transform.SetParent(ButtonTemplate.transform.parent, false);
            B.name = Detail.Name;
            B.SetActive(true);
            B.GetComponentInChildren<Text>().text = Detail.Name;
            PerspectiveCamera PC = B.GetComponent<PerspectiveCamera>();
            PC.Detail = Detail;
            PC.UI = this;
        }
    }

    /// <summary>Moves the rig in charge of the view to the viewpoint, at once or over TransitionTime.</summary>
    public void ActivateCamera(CameraDetails Detail, bool Immediate)
    {
        IControlMethod Rig = ControlSystem.Active;
        if (Rig == null)
        {
            return;
        }
        UnlockCameraFromAsset();
        Transform T = Rig.GetObject().transform;
        if (Immediate)
        {
            T.position = Detail.Position;
        }
        else
        {
            Rig.MoveTo(Detail.Position, TransitionTime);
        }
        T.rotation = Detail.Rotation;
        Camera C = Rig.GetObject().GetComponentInChildren<Camera>();
        C.transform.localPosition = new Vector3(0, 0, -Detail.Distance);
        Rig.Sync();
    }

    public void DeleteCamera(CameraDetails Detail, GameObject Button)
    {
        Cameras.Remove(Detail);
        Destroy(Button);
    }

    /// <summary>A rig locked to an asset hangs under it; this frees it where it is.</summary>
    public void UnlockCameraFromAsset()
    {
        IControlMethod Rig = ControlSystem.Active;
        if (Rig != null)
        {
            Rig.GetObject().transform.SetParent(null, true);
        }
    }
}
