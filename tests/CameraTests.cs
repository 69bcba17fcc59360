using UnityEngine;
using Xunit;

public class CameraTests : PlayerTest
{
    static void Drag(int button, float x0, float y0, float x1, float y1)
    {
        Player.Execute("mouse " + x0 + " " + y0);
        Player.Execute("down " + button);
        Player.Execute("mouse " + x1 + " " + y1);
        Player.Execute("up " + button);
    }

    static void Near(Vector3 expected, Vector3 actual, float within = 0.01f)
    {
        Assert.True(Vector3.Distance(expected, actual) < within, "expected " + expected + ", got " + actual);
    }

    [Fact]
    public void DragWheelAndKeysMoveTheView()
    {
        Viewer v = Scenes.BuildViewer();
        Player.Frame();
        Transform rig = v.Rig.transform;
        Transform cam = v.Camera.transform;

        // 100 px right and 20 px down: 0.1 axis per pixel, x2 for yaw, x1 for pitch.
        Drag(0, 640, 100, 740, 80);
        Assert.Equal(20f, rig.localEulerAngles.y, 3);
        Assert.Equal(22f, rig.localEulerAngles.x, 3);

        // Dragged far up, the camera would go under the ground: it is raised half a degree at a
        // time until it is 2 units above it.
        Drag(0, 640, 100, 640, 1100);
        Assert.Equal(3f, rig.localEulerAngles.x, 3);
        Assert.InRange(cam.position.y, 2f, 2.2f);

        // One wheel notch (0.1) moves 0.1 x 0.2 x half the distance (20) towards the pivot.
        Player.Execute("scroll 1");
        Assert.Equal(-39.6f, cam.localPosition.z, 3);

        // Middle-button pan along the rig's X, scaled by distance.
        v.Rig.Movement = OrbitalCamera.OrbitMovement.X;
        Vector3 before = rig.position;
        Drag(2, 640, 100, 650, 100);
        Near(before - rig.right * (1f * 2f * 19.8f), rig.position);
        v.Rig.Movement = OrbitalCamera.OrbitMovement.Free;

        // Walking takes the rig onto the camera and flies along the view: 1.5 x 5 units a second,
        // ten times that with Shift.
        Vector3 start = cam.position;
        Vector3 forward = cam.forward;
        Player.Execute("hold W");
        Assert.True(v.Rig.FlightMode);
        Assert.Equal(Vector3.zero, cam.localPosition);
        Near(start + forward * 0.15f, rig.position);
        Player.Execute("hold LeftShift");
        Near(start + forward * 1.65f, rig.position);
        Player.Execute("release LeftShift");
        Player.Execute("release W");
        Near(start + forward * 1.8f, rig.position);

        // The reticle shows while flying, fades over the second after the first, then hides.
        Assert.Equal(0.45f, v.Rig.FlightReticle.color.a, 3);
        Player.Wait(1.5f);
        Assert.InRange(v.Rig.FlightReticle.color.a, 0.15f, 0.3f);
        Player.Wait(0.6f);
        Assert.Equal(0f, v.Rig.FlightReticle.color.a);

        // Settings: inverted Y turns a drag down into a tilt up; the hardware cursor reads raw
        // cursor motion.
        v = Scenes.BuildViewer();
        PlayerPrefs.SetInt("InvertControllerY", 1);
        PlayerPrefs.SetInt("UseHardwareCursor", 1);
        Player.Frame();
        Drag(0, 640, 100, 640, 80);
        Assert.True(v.Rig.RemoteEnabled);
        Assert.Equal(OrbitalCamera.ControlMethod.Remote, v.Rig.Controller);
        Assert.Equal(18f, v.Rig.transform.localEulerAngles.x, 3);
    }

    [Fact]
    public void HoverShowsTheAssetName()
    {
        Viewer v = Scenes.BuildViewer();
        Player.Frame();
        GameObject focus = v.Rig.FocusUI;
        Vector3 p = v.Camera.WorldToScreenPoint(GameObject.Find("Tank 1").transform.position);
        Player.Execute("mouse " + p.x + " " + p.y);
        Assert.True(focus.activeSelf);
        Assert.Equal("Tank 1", v.Rig.ObjectHeading.text);
        Assert.Equal("Double Click to focus on this asset.", v.Rig.ObjectContent.text);
        Player.Execute("ui on");
        Assert.False(focus.activeSelf);
        Player.Execute("ui off");
        Player.Execute("mouse 640 5");
        Assert.False(focus.activeSelf);

        // With a gamepad the view's centre is what is pointed at.
        Player.Execute("press Pump Station");
        Player.Wait(1.1f);
        Input.SetAxis("Horizontal2", 0.5f);
        Player.Frames(2);
        Assert.True(focus.activeSelf);
        Assert.Equal("Pump 1", v.Rig.ObjectHeading.text);
        Assert.Equal("Press the A button to focus on this asset.", v.Rig.ObjectContent.text);
    }

    [Fact]
    public void MoveToSyncAndUpdatePosition()
    {
        Viewer v = Scenes.BuildViewer();
        Player.Frame();
        Transform rig = v.Rig.transform;
        GameObject tank = GameObject.Find("Tank 1");

        // Eased over two seconds: about halfway after one.
        v.Rig.MoveTo(tank, 2f);
        Player.Wait(1f);
        Near(Vector3.Lerp(Vector3.zero, tank.transform.position, 0.5f), rig.position, 0.3f);
        Player.Wait(1.1f);
        Assert.False(v.Rig.Moving);
        Assert.Equal(tank.transform.position, rig.position);

        // Set from outside to look up from under the ground: a click with no drag yet raises the
        // camera and keeps the heading.
        rig.rotation = Quaternion.Euler(-30, 90, 0);
        v.Rig.Sync();
        Drag(0, 640, 100, 640, 100);
        Assert.Equal(90f, rig.localEulerAngles.y, 3);
        Assert.InRange(v.Camera.transform.position.y, 2f, 2.5f);

        // A rotation set from outside is taken up by Sync, so the next drag goes on from it.
        rig.rotation = Quaternion.Euler(35, 0, 0);
        v.Rig.Sync();
        Drag(0, 640, 100, 640, 90);
        Assert.Equal(36f, rig.localEulerAngles.x, 3);

        // UpdatePosition puts the pivot on the camera, ready to fly.
        Vector3 eye = v.Camera.transform.position;
        v.Rig.UpdatePosition();
        Assert.True(v.Rig.FlightMode);
        Assert.Equal(Vector3.zero, v.Camera.transform.localPosition);
        Near(eye, rig.position);

        // Flying low, turning the rig cannot lift a camera at its pivot: the look around still ends.
        rig.position = new Vector3(rig.position.x, 1, rig.position.z);
        Drag(0, 640, 100, 650, 100);
        Assert.Equal(1f, rig.position.y, 3);
    }

    [Fact]
    public void ViewpointsSwitchAndErase()
    {
        Viewer v = Scenes.BuildViewer();
        Player.Frame();
        Player.Execute("press Pump Station");
        Player.Wait(1.1f);
        Near(new Vector3(10, 1, 0), v.Rig.transform.position);
        Near(new Vector3(15, 90, 0), v.Rig.transform.eulerAngles);
        Assert.Equal(new Vector3(0, 0, -12), v.Camera.transform.localPosition);

        // The first viewpoint's erase button removes it and its button.
        Player.Execute("press EraseViewpoint");
        Assert.Null(GameObject.Find("Overview"));
        Assert.NotNull(GameObject.Find("Levels"));
        Assert.Equal(new[] { "Pump Station", "Levels" }, v.Perspective.Cameras.ConvertAll(c => c.Name).ToArray());
    }

    [Fact]
    public void PitchIsClampedAndSyncWrapsIt()
    {
        Viewer v = Scenes.BuildViewer();
        Player.Frame();
        Transform rig = v.Rig.transform;
        Drag(0, 640, 400, 640, -600);
        Assert.Equal(60f, rig.localEulerAngles.x, 3);

        // Looking up 10 degrees reads as 350: Sync brings it back into range, so a small drag
        // down tilts a degree, rather than the pitch jumping to a limit.
        Player.Execute("press Levels");
        Player.Wait(1.1f);
        Drag(0, 640, 400, 640, 390);
        Assert.Equal(351f, rig.localEulerAngles.x, 3);
    }

    class OtherRig : MonoBehaviour, IControlMethod
    {
        public void DisableController() { enabled = false; }
        public void EnableController() { enabled = true; }
        public GameObject GetObject() { return gameObject; }
        public void MoveTo(Vector3 Pos, float Speed) { transform.position = Pos; }
        public void Sync() { }
        void OnDestroy() { ControlSystem.UnregisterControlMethod(this); }
    }

    class Window : MonoBehaviour
    {
        void OnGUI() { ControlSystem.Blockout(new Rect(0, 0, 300, 300)); }
    }

    [Fact]
    public void ControlMethodsTakeTurnsAndWindowsKeepTheMouse()
    {
        Viewer v = Scenes.BuildViewer();
        Player.Frame();
        Assert.Same(v.Rig, ControlSystem.Active);
        OtherRig other = new GameObject("Other").AddComponent<OtherRig>();
        ControlSystem.RegisterControlMethod(other);
        ControlSystem.ActiveControlMethod(other);
        Assert.False(v.Rig.enabled);
        Assert.True(other.enabled);
        Drag(0, 640, 100, 740, 100);
        Assert.Equal(0f, v.Rig.transform.localEulerAngles.y);

        // The editor switching the camera back on puts it in charge again.
        v.Rig.enabled = true;
        Assert.False(other.enabled);
        Assert.Same(v.Rig, ControlSystem.Active);

        // An IMGUI window (GUI y runs down from the top) takes drags and the wheel that start on it.
        new GameObject("Window").AddComponent<Window>();
        Player.Frame();
        Drag(0, 100, 600, 200, 600);
        Player.Execute("scroll 1");
        Assert.Equal(0f, v.Rig.transform.localEulerAngles.y);
        Assert.Equal(-40f, v.Camera.transform.localPosition.z);
        Drag(0, 640, 100, 740, 100);
        Assert.Equal(20f, v.Rig.transform.localEulerAngles.y, 3);
        // The next scene counts frames from 0 again: leave it no window.
        Object.Destroy(GameObject.Find("Window"));
        Player.Frame();
        ControlSystem.Blockout(new Rect());

        Object.Destroy(v.Rig.gameObject);
        Player.Frame();
        Assert.Null(ControlSystem.Active);
    }
}
