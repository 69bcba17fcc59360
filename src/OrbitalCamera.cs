/*
 * Drives a camera rig that orbits, zooms and flies. The rig object holds yaw and pitch, and a
 * child Camera slides along its local forward axis for zoom. Update works through a fixed order
 * each frame: XR head tracking (which skips the rest), any MoveTo glide, the reticle fade, zoom,
 * panning, keyboard flight, hover focus text, input-device choice, orbit rotation and, last, a
 * ground-clearance pass. Pitch lives in rotationY, which Start and Sync derive from the transform.
 * The component registers with ControlSystem as a control method, and its public methods enable,
 * disable, fly or glide it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.XR;

public class OrbitalCamera : MonoBehaviour, IControlMethod
{
	public enum OrbitMovement
	{
		Fixed,
		X,
		Y,
		Z,
		Free
	}

	public enum OrbitMode
	{
		AlwaysMoving,
		ClickAndDrag,
		Locked
	}

	public enum ControlMethod
	{
		MouseAndKeyboard,
		Controller,
		Remote
	}

	public OrbitMovement Movement;

	public OrbitMode Mode = OrbitMode.ClickAndDrag;

	public float MouseSensitivityX = 2f;

	public float MouseSensitivityY = 1f;

	public float WheelSensitivity = 0.2f;

	public float minimumY = -60f;

	public float maximumY = 60f;

	public float FlightSpeed = 1.5f;

	public bool AutoFlight = true;

	public float ScaleSensitivity = 0.2f;

	public float TouchSensitivity = 150f;

	/// <summary>
	/// Pitch in degrees, positive when looking up; the transform's x euler angle is set to its
	/// negation.
	/// </summary>
	private float rotationY;

	public bool ColliderAware = true;

	public LayerMask Layer;

	public GameObject Indicator;

	public bool FlightMode;

	public Image FlightReticle;

	/// <summary>
	/// Time of the last flight input, or -1 while the reticle is hidden.
	/// </summary>
	private float LastMoved = -1f;

	private Camera Controls;

	/// <summary>
	/// Pointer position from the previous frame, used to form Remote deltas.
	/// </summary>
	private float prevMouseX;

	private float prevMouseY;

	/// <summary>
	/// Last nonzero orbit input, kept for frames that have none.
	/// </summary>
	private float MouseX;

	private float MouseY;

	public bool InvertYAxis;

	public ControlMethod Controller;

	public GameObject FocusUI;

	public Text ObjectHeading;

	public Text ObjectContent;

	private Ray CamRay;

	private RaycastHit RayInfo;

	public bool RemoteEnabled;

	public bool LockControls;

	public PerspectiveUI PerspUI;

	/// <summary>
	/// True while a ClickAndDrag left-button drag is in progress.
	/// </summary>
	private bool Held;

	public bool DynamicSpeed;

	/// <summary>
	/// Start time and duration in seconds of a MoveTo glide.
	/// </summary>
	private float MovementTiming = -1f;

	private float MovementSpeed = -1f;

	private Vector3 OriginPoint;

	private Vector3 DestinationPoint;

	public bool Moving;

	private void Start()
	{
		// The hardware-cursor preference selects Remote input, which uses raw pointer deltas
		// instead of the Mouse X/Y axes.
		if (PlayerPrefs.GetInt("UseHardwareCursor") == 1)
		{
			RemoteEnabled = true;
		}
		else
		{
			RemoteEnabled = false;
		}
		if (PlayerPrefs.GetInt("InvertControllerY") == 1)
		{
			InvertYAxis = true;
		}
		else
		{
			InvertYAxis = false;
		}
		// A -hwcursor argument forces Remote on whatever the saved preference is; CompareTo
		// returns 0 only on an exact match.
		foreach (string arg in Environment.GetCommandLineArgs())
		{
			if (arg.CompareTo("-hwcursor") == 0)
			{
				RemoteEnabled = true;
				break;
			}
		}
		prevMouseX = Input.mousePosition.x;
		prevMouseY = Input.mousePosition.y;
		// Stored negated so a positive rotationY tilts the view upward; Sync uses the same sign. An
		// upward pitch reads as an angle near 360, so it is brought into -180..180.
		rotationY = -transform.rotation.eulerAngles.x;
		if (rotationY < -180f)
		{
			rotationY += 360f;
		}
		ControlSystem.RegisterControlMethod(this);
		ControlSystem.ActiveControlMethod(this);
		// Controls becomes the first direct child that has a Camera; zoom, flight and the ground
		// pass move that child rather than this object.
		for (int i = 0; i < transform.childCount; i++)
		{
			GameObject child = transform.GetChild(i).gameObject;
			if (child.GetComponent<Camera>() != null)
			{
				Controls = child.GetComponent<Camera>();
				break;
			}
		}
		// The reticle starts fully transparent, and Update raises its alpha while flying.
		FlightReticle.color = new Color(0.2f, 0.8f, 0.2f, 0f);
	}

	private void OnDestroy()
	{
		ControlSystem.UnregisterControlMethod(this);
	}

	private void OnEnable()
	{
		ControlSystem.ActiveControlMethod(this);
	}

	/// <summary>
	/// Moves the rig to where the camera is now and zeroes the camera's local offset, so the view
	/// does not jump. It then detaches the rig and releases any asset lock in PerspUI.
	/// </summary>
	public void UpdatePosition()
	{
		FlightMode = true;
		transform.parent = null;
		Vector3 position = Controls.transform.position;
		Controls.transform.localPosition = Vector3.zero;
		transform.position = position;
		PerspUI.UnlockCameraFromAsset();
	}

	private void Update()
	{
		// If the cached child camera is disabled, Camera.main is used from then on.
		if (!Controls.enabled)
		{
			Controls = Camera.main;
		}
		// With an XR headset present, only the head rotation is applied and every later step is
		// skipped this frame.
		if (XRSettings.enabled && XRDevice.isPresent)
		{
			Controls.transform.localRotation = InputTracking.GetLocalRotation(XRNode.CenterEye);
			return;
		}
		if (Moving)
		{
			// MovementSpeed is a duration in seconds; with Speed 2 the move is halfway (0.5) after
			// 1 s. A Speed of 0 ends the move at once.
			float progress = MovementSpeed == 0f ? 1f : (Time.time - MovementTiming) / MovementSpeed;
			// SmoothStep eases in and out and clamps progress above 1, so the last frame lands
			// exactly on DestinationPoint.
			transform.position = Vector3.Lerp(OriginPoint, DestinationPoint, Mathf.SmoothStep(0f, 1f, progress));
			if (progress >= 1f)
			{
				Moving = false;
			}
		}
		// The reticle stays at alpha 0.45 for 1 s after the last flight input, then fades linearly
		// to 0 over the next second; at 1.5 s alpha is 0.45 × 0.5 = 0.225. After 2 s LastMoved
		// returns to -1.
		if (LastMoved == -1f)
		{
			FlightReticle.color = new Color(0.2f, 0.8f, 0.2f, 0f);
		}
		else
		{
			float sinceMoved = Time.time - LastMoved;
			if (sinceMoved > 1f)
			{
				if (sinceMoved > 2f)
				{
					FlightReticle.color = new Color(0.2f, 0.8f, 0.2f, 0f);
					LastMoved = -1f;
				}
				else
				{
					FlightReticle.color = new Color(0.2f, 0.8f, 0.2f, 0.45f * (1f - (sinceMoved - 1f)));
				}
			}
			else
			{
				FlightReticle.color = new Color(0.2f, 0.8f, 0.2f, 0.45f);
			}
		}
		// Half the camera's distance from the rig pivot. Zoom, pan and ground movement all scale
		// by it, so a camera 20 units out moves ten times as fast as one 2 units out.
		float zoomScale = Controls.transform.localPosition.magnitude * 0.5f;
		if (Controls == null)
		{
			return;
		}
		// When the mouse is consumed, nothing below runs this frame, including the
		// ground-clearance pass.
		if (ControlSystem.ConsumedMouseInput())
		{
			return;
		}
		float scroll = Input.GetAxis("Mouse ScrollWheel");
		if (scroll != 0f && !Scenario.LockMouseWheel)
		{
			// Translating along the camera's local forward moves it toward or away from the rig
			// pivot.
			Controls.transform.Translate(Vector3.forward * scroll * WheelSensitivity * zoomScale);
		}
		// Middle-button drag pans the rig along the one local axis that Movement selects, driven
		// by horizontal mouse motion in every case.
		if (Input.GetMouseButton(2) && Movement != OrbitMovement.Fixed)
		{
			if (Movement == OrbitMovement.X)
			{
				transform.Translate(new Vector3(-Input.GetAxis("Mouse X") * MouseSensitivityX * zoomScale, 0f, 0f));
			}
			if (Movement == OrbitMovement.Y)
			{
				transform.Translate(new Vector3(0f, -Input.GetAxis("Mouse X") * MouseSensitivityX * zoomScale, 0f));
			}
			if (Movement == OrbitMovement.Z)
			{
				transform.Translate(new Vector3(0f, 0f, -Input.GetAxis("Mouse X") * MouseSensitivityX * zoomScale));
			}
		}
		// Keyboard movement only happens in Free mode, and only when no Scenario instance exists
		// or it does not lock the keyboard.
		if (!ControlSystem.ConsumedKeyboardInput() && Movement == OrbitMovement.Free && (Scenario.Instance == null || !Scenario.LockKeyboard))
		{
			float speedMultiplier = 5f;
			Vector3 input = new Vector3(Input.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical"));
			// Outside flight, the input is rotated to the camera heading, flattened to the ground
			// plane and normalized, so diagonal input is no faster.
			Vector3 movement = Controls.transform.rotation * input;
			movement = new Vector3(movement.x, 0f, movement.z).normalized;
			movement *= zoomScale / 10f;
			if (!AutoFlight && FlightMode)
			{
				FlightMode = false;
			}
			// With AutoFlight on, any movement input enters flight when the rig is not flying or
			// the camera is still offset from the pivot. The rig takes the camera's world position
			// before the offset is zeroed, so the view stays put.
			if ((!FlightMode || Controls.transform.localPosition != Vector3.zero) && movement.sqrMagnitude > 0f && AutoFlight)
			{
				FlightMode = true;
				transform.parent = null;
				Vector3 position = Controls.transform.position;
				Controls.transform.localPosition = Vector3.zero;
				transform.position = position;
				PerspUI.UnlockCameraFromAsset();
			}
			// In flight, movement follows the full camera orientation, pitch included, and is not
			// normalized; DynamicSpeed cuts the base speed to a quarter. Setting LastMoved
			// restarts the reticle fade.
			if (FlightMode && input.sqrMagnitude != 0f)
			{
				float flightSpeed = FlightSpeed;
				if (DynamicSpeed)
				{
					flightSpeed *= 0.25f;
				}
				movement = Controls.transform.TransformVector(input);
				movement *= flightSpeed;
				LastMoved = Time.time;
			}
			// Shift or a left trigger past 0.9 multiplies speed by 10, and Control or a right
			// trigger divides it by 10; both at once leave the base 5.
			if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) || Input.GetAxis("Left Trigger") > 0.9f)
			{
				speedMultiplier *= 10f;
			}
			if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) || Input.GetAxis("Right Trigger") > 0.9f)
			{
				speedMultiplier *= 0.1f;
			}
			transform.position += movement * Time.deltaTime * speedMultiplier;
		}
		float yaw = 0f;
		// Controller input aims the hover ray straight ahead from the camera for up to 1000 units.
		// Mouse input aims through the pointer, and only while the left button is up and the
		// pointer is off UI.
		if (Controller == ControlMethod.Controller)
		{
			CamRay = new Ray(Controls.transform.position, Controls.transform.forward);
			GameObject hitObject = InteriorRaycast.Cast(CamRay, 1000f);
			if (hitObject != null)
			{
				Identity identity = hitObject.GetComponent<Identity>();
				if (identity != null)
				{
					FocusUI.SetActive(true);
					ObjectHeading.text = identity.Name;
					ObjectContent.text = "Press the A button to focus on this asset.";
				}
				else
				{
					FocusUI.SetActive(false);
				}
			}
			else
			{
				FocusUI.SetActive(false);
			}
		}
		else if (!Input.GetMouseButton(0))
		{
			if (!EventSystem.current.IsPointerOverGameObject())
			{
				CamRay = Controls.ScreenPointToRay(Input.mousePosition);
				GameObject pointedObject = InteriorRaycast.Cast(CamRay);
				if (pointedObject != null)
				{
					FocusUI.SetActive(true);
					Identity pointedIdentity = pointedObject.GetComponent<Identity>();
					if (pointedIdentity != null)
					{
						FocusUI.SetActive(true);
						ObjectHeading.text = pointedIdentity.Name;
						ObjectContent.text = "Double Click to focus on this asset.";
					}
					else
					{
						FocusUI.SetActive(false);
					}
				}
				else
				{
					FocusUI.SetActive(false);
				}
			}
			else
			{
				FocusUI.SetActive(false);
			}
		}
		else
		{
			FocusUI.SetActive(false);
		}
		// Picks the device with the largest axis magnitude this frame. For example, Mouse X 0.3
		// against Vertical2 0.8 makes Controller active because the vertical value is larger. With
		// no input at all, Controller keeps its previous value.
		bool noInput = false;
		float maxHorizontal = 0f;
		float maxVertical = 0f;
		if (!RemoteEnabled)
		{
			ControlMethod horizontalMethod = Controller;
			ControlMethod verticalMethod = Controller;
			if (Mathf.Abs(Input.GetAxis("Mouse X")) > maxHorizontal)
			{
				maxHorizontal = Mathf.Abs(Input.GetAxis("Mouse X"));
				horizontalMethod = ControlMethod.MouseAndKeyboard;
			}
			if (Mathf.Abs(Input.GetAxis("Horizontal2")) > maxHorizontal)
			{
				maxHorizontal = Mathf.Abs(Input.GetAxis("Horizontal2"));
				horizontalMethod = ControlMethod.Controller;
			}
			if (Mathf.Abs(Input.GetAxis("Mouse Y")) > maxVertical)
			{
				maxVertical = Mathf.Abs(Input.GetAxis("Mouse Y"));
				verticalMethod = ControlMethod.MouseAndKeyboard;
			}
			if (Mathf.Abs(Input.GetAxis("Vertical2")) > maxVertical)
			{
				maxVertical = Mathf.Abs(Input.GetAxis("Vertical2"));
				verticalMethod = ControlMethod.Controller;
			}
			if (maxVertical > maxHorizontal)
			{
				Controller = verticalMethod;
			}
			else
			{
				Controller = horizontalMethod;
			}
		}
		else
		{
			Controller = ControlMethod.Remote;
		}
		if (Mode != OrbitMode.Locked)
		{
			float x = 0f;
			float y = 0f;
			// A fresh click takes a new Remote baseline at the current pointer position.
			if (Input.GetMouseButtonDown(0))
			{
				prevMouseX = Input.mousePosition.x;
				prevMouseY = Input.mousePosition.y;
			}
			OrbitMode orbitMode = Mode;
			switch (Controller)
			{
			case ControlMethod.MouseAndKeyboard:
				x = Input.GetAxis("Mouse X");
				y = Input.GetAxis("Mouse Y");
				orbitMode = Mode;
				break;
			// The stick orbits without any click whatever Mode is set, and Vertical2 is negated.
			case ControlMethod.Controller:
				x = Input.GetAxis("Horizontal2");
				y = -Input.GetAxis("Vertical2");
				orbitMode = OrbitMode.AlwaysMoving;
				break;
			case ControlMethod.Remote:
				// Remote divides the pointer movement in pixels by 10, so a 50-pixel move gives 5.
				x = (Input.mousePosition.x - prevMouseX) / 10f;
				y = (Input.mousePosition.y - prevMouseY) / 10f;
				orbitMode = Mode;
				break;
			default:
				x = Input.GetAxis("Mouse X");
				y = Input.GetAxis("Mouse Y");
				orbitMode = Mode;
				break;
			}
			if (InvertYAxis)
			{
				y = -y;
			}
			prevMouseX = Input.mousePosition.x;
			prevMouseY = Input.mousePosition.y;
			// Zero input leaves MouseX and MouseY at their last nonzero values, and the rotation
			// step below is skipped.
			if (x == 0f && y == 0f)
			{
				noInput = true;
			}
			else
			{
				MouseX = x;
				MouseY = y;
			}
			// In ClickAndDrag, rotation starts only on a left press that passes BlockoutTest
			// (given a y measured from the top) and is not over UI. Without a hold the method
			// returns here and skips the ground pass.
			if (orbitMode == OrbitMode.ClickAndDrag)
			{
				if (Input.GetMouseButtonDown(0) && ControlSystem.BlockoutTest(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y)) && !EventSystem.current.IsPointerOverGameObject())
				{
					Held = true;
				}
				if (!Held)
				{
					return;
				}
				// Releasing the button clears Held, but this frame's rotation still applies.
				if (Input.GetMouseButtonUp(0))
				{
					Held = false;
				}
			}
			if (!noInput)
			{
				// Yaw adds to the current local heading. Pitch adds to rotationY and is clamped,
				// except when minimumY equals maximumY, which turns clamping off.
				yaw = transform.localEulerAngles.y + MouseX * MouseSensitivityX;
				rotationY += MouseY * MouseSensitivityY;
				if (minimumY != maximumY)
				{
					rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);
				}
				transform.localEulerAngles = new Vector3(-rotationY, yaw, 0f);
			}
		}
		if (!ColliderAware)
		{
			return;
		}
		bool adjusting = true;
		// The heading as it stands, since yaw is only set by orbit input.
		yaw = transform.localEulerAngles.y;
		// Raises the camera 0.5 degrees at a time until it is at least 2 units above the ground
		// hit by a downward ray from height 500; this repeats within one frame and ends once that
		// clearance holds or a step no longer lifts the camera.
		while (adjusting)
		{
			adjusting = false;
			Transform cameraTransform = Controls.transform;
			// The ray starts at height 500 and reaches 500 down, so only ground on Layer between
			// heights 0 and 500 counts; with no hit the camera is left as it is.
			Ray groundRay = new Ray(new Vector3(cameraTransform.position.x, 500f, cameraTransform.position.z), Vector3.down);
			RaycastHit hitInfo;
			if (Physics.Raycast(groundRay, out hitInfo, 500f, Layer))
			{
				if (Indicator != null)
				{
					Indicator.transform.position = new Vector3(cameraTransform.position.x, 250f, cameraTransform.position.z);
				}
				if (hitInfo.point.y > cameraTransform.position.y - 2f)
				{
					float height = cameraTransform.position.y;
					rotationY -= 0.5f;
					transform.localEulerAngles = new Vector3(-rotationY, yaw, 0f);
					adjusting = cameraTransform.position.y > height;
				}
			}
		}
	}

	/// <summary>
	/// Disabling the component stops Update. When it is enabled again, OnEnable makes it the active
	/// ControlSystem method.
	/// </summary>
	public void DisableController()
	{
		enabled = false;
	}

	public void EnableController()
	{
		enabled = true;
	}

	/// <summary>
	/// Rebuilds rotationY from the current pitch, shifting by 360 to land inside
	/// minimumY..maximumY. For example, a 30° upward pitch reads eulerAngles.x 330, which gives
	/// -330, and adding 360 yields 30. If neither shift fits, pitch snaps to maximumY.
	/// </summary>
	public void Sync()
	{
		rotationY = -transform.rotation.eulerAngles.x;
		if (minimumY == maximumY || (rotationY <= maximumY && rotationY >= minimumY))
		{
			return;
		}
		if (rotationY + 360f >= minimumY && rotationY + 360f <= maximumY)
		{
			rotationY += 360f;
		}
		else if (rotationY - 360f >= minimumY && rotationY - 360f <= maximumY)
		{
			rotationY -= 360f;
		}
		else
		{
			rotationY = maximumY;
		}
	}

	public void LookAt(Vector3 V)
	{
	}

	public void SetRotation(Quaternion V)
	{
	}

	/// <summary>
	/// Starts a glide from the current position to where G is at the time of this call; G is not
	/// followed if it moves later. Speed is the duration in seconds.
	/// </summary>
	public void MoveTo(GameObject G, float Speed)
	{
		Moving = true;
		MovementTiming = Time.time;
		OriginPoint = transform.position;
		DestinationPoint = G.transform.position;
		MovementSpeed = Speed;
	}

	/// <summary>
	/// Starts the same timed glide toward a fixed point.
	/// </summary>
	public void MoveTo(Vector3 Pos, float Speed)
	{
		Moving = true;
		MovementTiming = Time.time;
		OriginPoint = transform.position;
		DestinationPoint = Pos;
		MovementSpeed = Speed;
	}

	public GameObject GetObject()
	{
		return gameObject;
	}
}
