/*
 * Fills in the viewer's core object and its camera rig. Each builder adds components, sets their
 * inspector fields and stores the references on the shared Viewer so later builders can link to
 * them. BuildCamera reads v.Canvas, so BuildCanvas must have run first. It makes the viewpoint
 * list UI, the focus panel and the reticle, then the rig, and hands all of them to the
 * OrbitalCamera. Viewpoint packs a name, pivot, Euler angles and distance into a
 * PerspectiveUI.CameraDetails.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The data core: the server class, fading, site coordinates, relationships, collaboration.</summary>
    static void BuildCore(Viewer v)
    {
        v.Core = Obj("DataCore", null);
        v.Core.AddComponent<DataCore>();
        v.Server = v.Core.AddComponent<ARDIServer>();
        v.Server.WebURL = AssetServer;
        v.Fader = v.Core.AddComponent<FaderSystem>();
        // An empty array, so no shader swaps are configured.
        v.Fader.Swapping = new ShaderSwap[0];
        v.Fader.DefaultShader = FadeShader;
        v.Fader.DefaultAlphaColour = "_Color";
        v.Fader.DefaultAlpha = 0.1f;
        v.Core.AddComponent<EnvironmentConstraints>();
        v.Core.AddComponent<RelationshipDetails>();
        v.Core.AddComponent<SitePosition>();
        // Both collaboration components get the one CollabAddress; only the connection is set to
        // broadcast.
        CollabConnection group = v.Core.AddComponent<CollabConnection>();
        group.Address = CollabAddress;
        group.IsBroadcasting = true;
        v.Core.AddComponent<Collaboration>().Address = CollabAddress;
    }

    /// <summary>The camera rig (an OrbitalCamera with the main camera as its child) and the saved viewpoints.</summary>
    static void BuildCamera(Viewer v)
    {
        // v.Canvas must already be set by BuildCanvas, or this dereference fails.
        GameObject viewpoints = UI("Viewpoints", v.Canvas.transform);
        v.Perspective = viewpoints.AddComponent<PerspectiveUI>();
        v.Perspective.PIP = UI("PIP", viewpoints.transform);
        v.Perspective.PIP.SetActive(false);
        // The button copied for each saved viewpoint: switch to it, or erase it with its child button.
        Button view = Btn("ViewpointButton", viewpoints.transform, "Viewpoint", null);
        PerspectiveCamera pc = view.gameObject.AddComponent<PerspectiveCamera>();
        view.onClick.AddListener(pc.SwitchToCamera);
        Btn("EraseViewpoint", view.transform, "X", pc.EraseCamera, 110, 0);
        // The template is hidden after its listeners are bound, so the template itself never shows
        // among the viewpoints.
        view.gameObject.SetActive(false);
        v.Perspective.ButtonTemplate = view.gameObject;
        // The Pump Station entry, for example, has pivot (10, 1, 0), pitch 15 and yaw 90 degrees,
        // and a distance of 12; that pivot matches Pump 1's position in BuildSite.
        v.Perspective.Cameras.Add(Viewpoint("Overview", new Vector3(0, 0, 0), new Vector3(45, 0, 0), 80));
        v.Perspective.Cameras.Add(Viewpoint("Pump Station", new Vector3(10, 1, 0), new Vector3(15, 90, 0), 12));
        v.Perspective.Cameras.Add(Viewpoint("Levels", new Vector3(0, 4, 30), new Vector3(-10, 180, 0), 10));

        GameObject focus = UI("FocusPanel", v.Canvas.transform);
        Text heading = Label("Heading", focus.transform, string.Empty);
        Text content = Label("Content", focus.transform, string.Empty);
        focus.SetActive(false);
        Image reticle = UI("FlightReticle", v.Canvas.transform).AddComponent<Image>();

        GameObject rig = Obj("CameraRig", null);
        // The rig is tilted 20 degrees down and the camera sits 40 units back along the rig's
        // local -Z, so it faces the rig's pivot from 40 units away.
        rig.transform.localEulerAngles = new Vector3(20, 0, 0);
        GameObject cam = Obj("Main Camera", rig.transform);
        cam.tag = "MainCamera";
        cam.transform.localPosition = new Vector3(0, 0, -40);
        v.Camera = cam.AddComponent<Camera>();
        cam.AddComponent<Skybox>();
        v.Rig = rig.AddComponent<OrbitalCamera>();
        v.Rig.Movement = OrbitalCamera.OrbitMovement.Free;
        // This is a layer mask, not a layer index: 1 << 8 = 256 selects only the ground layer.
        v.Rig.Layer = 1 << GroundLayer;
        v.Rig.FlightReticle = reticle;
        v.Rig.FocusUI = focus;
        v.Rig.ObjectHeading = heading;
        v.Rig.ObjectContent = content;
        v.Rig.PerspUI = v.Perspective;
    }

    static PerspectiveUI.CameraDetails Viewpoint(string name, Vector3 pivot, Vector3 angles, float distance)
    {
        PerspectiveUI.CameraDetails d = new PerspectiveUI.CameraDetails();
        d.Name = name;
        d.Position = pivot;
        // The angles are converted once here, because the details store a Quaternion.
        d.Rotation = Quaternion.Euler(angles);
        d.Distance = distance;
        return d;
    }
}
