/*
 * Runs an in-scene editor for the asset selected through VEMouseUI, toggled with the keypad divide
 * key once ARDIServer reports an editor sign-in. SetMode switches between translate, rotate,
 * scale, connect, copy and relocate, recolouring the toolbar and filling the matching numeric
 * panel and instruction queue. Each frame, Update then applies keypad nudges, mouse drags over the
 * AssetAdjuster panel (with snapping to identical tagged neighbours) and shift-click grouping of
 * extra items. Store snapshots the edited asset's local transform for Revert. SaveDetails converts
 * the pose to server coordinates and posts it through the SavePosition coroutine, and highlighting
 * goes through small script strings run by ScriptSystem2.
 */
using UnityEngine; 
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

/// <summary>
/// A single component holds all editor state, so the selection, drag flags, highlight materials and
/// grouped items below are shared by SetMode, Update, SaveDetails, Revert and Save, and must stay
/// consistent across them.
/// </summary>
public class EditorMode : MonoBehaviour {


    public UIToggleDisplay NameBar;

    public GameObject EditInterface;

    public VEMouseUI UserInterface;

    public OptimisedEnvBuild Builder;

    /// <summary>
    /// Toolbar buttons; SetMode resets the normal colour of all six to transparent and then tints
    /// only the one for the active mode.
    /// </summary>
    public GameObject MoveButton;
    public GameObject ScaleButton;
    public GameObject RotButton;
    public GameObject LinkButton;
    public GameObject CopyButton;
    public GameObject RelocButton;

    /// <summary>
    /// Repositioned onto the edited asset every frame in Translate, Rotate and Scale. Its first
    /// child is the plane whose local axes turn keypad input into world directions, and PanelLayer
    /// hits count as drag surfaces only when they belong under this object.
    /// </summary>
    public GameObject AssetAdjuster;

    /// <summary>
    /// None means no asset is being edited; SetMode is the only place it changes.
    /// </summary>
    private EditingMode CurrentMode = EditingMode.None;

    /// <summary>
    /// World units per second for keypad moves, multiplied by 10 while either Shift key is held.
    /// </summary>
    public float MoveScaling = 1;
    /// <summary>
    /// Base rate for keypad scaling, scaled again by the asset's current scale size. Rotate mode
    /// also takes its per-frame step from this value.
    /// </summary>
    public float ScaleScaling = 0.01f;

    public GameObject ArrowPrefab;
    /// <summary>
    /// Destroyed and nulled on every SetMode call, whichever mode is chosen.
    /// </summary>
    public GameObject Arrows;

    /// <summary>
    /// The base asset currently under edit. Store sets and highlights it, Revert writes the
    /// snapshot back to it, and extra grouped items are parented beneath it.
    /// </summary>
    public GameObject LastSelected;


    public GameObject EditorPanelScale;

    public GameObject EditorPanelTranslate;
    /// <summary>
    /// Translate fields hold the position in server coordinates, converted with
    /// EnvironmentConstraints in both directions.
    /// </summary>
    public InputField TranslatePanelX;
    public InputField TranslatePanelY;
    public InputField TranslatePanelZ;

    /// <summary>
    /// Scale fields show multiples of the asset's OriginalScale rather than raw localScale values.
    /// </summary>
    public InputField ScalePanelX;
    public InputField ScalePanelY;
    public InputField ScalePanelZ;
    public Image ScalePanelLock;


    public GameObject EditorPanelRotate;
    /// <summary>
    /// Rotate fields hold local Euler angles in degrees.
    /// </summary>
    public InputField RotatePanelX;
    public InputField RotatePanelY;
    public InputField RotatePanelZ;

    /// <summary>
    /// How edits reach the asset. In direct mode the transform is moved; followasset, followrel and
    /// connected change the Offset/ROffset of the component GetTranslateMode found. Parent is
    /// handled like direct for edits but is saved with local values.
    /// </summary>
    enum TranslateApplyMode { direct, followasset, followrel, parent, connected };

    /// <summary>
    /// Only recomputed when Translate mode is entered, so Rotate mode and SaveDetails use whatever
    /// value that last entry produced.
    /// </summary>
    TranslateApplyMode TranslateMode = TranslateApplyMode.direct;


    public OrbitalCamera OrbitalCam;
    /// <summary>
    /// The object being dragged. It is set when the press lands on LastSelected and cleared on
    /// release, Revert or Save.
    /// </summary>
    public GameObject MI_SelectedObject;
    public bool MI_MovingObject;
    public bool MI_RotatingObject;
    /// <summary>
    /// Pose captured when a rotate drag begins.
    /// </summary>
    public Vector3 MI_RotateOrigin = Vector3.zero;

    public Quaternion MI_RotateBase;

    /// <summary>
    /// Normal of the last adjuster-panel hit during a rotate drag.
    /// </summary>
    public Vector3 MI_RotateUp = Vector3.up;

    /// <summary>
    /// Layers for picking assets, for the overlap sphere and for the neighbour rays cast while
    /// snapping.
    /// </summary>
    public LayerMask ObjectLayer;
    /// <summary>
    /// Layers of the adjuster surfaces the cursor is raycast against while dragging.
    /// </summary>
    public LayerMask PanelLayer;

    public GameObject HitPanel;
    public Vector3 HitUpVector = Vector3.zero;

    /// <summary>
    /// Temporary pivot created when a rotate drag starts. The dragged asset is parented to it and
    /// turns with it; it is destroyed on release or in Revert.
    /// </summary>
    private GameObject Rotator;
    private Transform oldParent;
    /// <summary>
    /// Every Tagged object in the scene, captured when a translate drag starts. The FindNearest
    /// overloads that take no collider subset search only this array.
    /// </summary>
    public Tagged[] PossibleFriends;
    /// <summary>
    /// Nearest identical tagged object to the cursor during a drag. Its material is swapped for
    /// HighlightMat and restored from OldMaterial.
    /// </summary>
    public GameObject target;
    /// <summary>
    /// Object of the same tag lying beyond target, away from the cursor. Together with target it
    /// defines the spacing used to predict the next snap position.
    /// </summary>
    public GameObject targetNeighbour;
    public LineRenderer Line;

    /// <summary>
    /// A dragged object jumps to the predicted position once the cursor point lies closer than
    /// this.
    /// </summary>
    public float SnapDistance = 5f;
    public bool HighlightNearest = true;
    /// <summary>
    /// Length of the ray cast from target to find targetNeighbour, and of the Line2 segment that
    /// draws it.
    /// </summary>
    public float RayDistance = 1000;

    /// <summary>
    /// Radius of the overlap sphere around the cursor hit; only colliders inside it are considered
    /// as snap targets.
    /// </summary>
    public float CollideDistance = 1000;

    public bool CopyHeight = false;

    public Material HighlightMat;

    /// <summary>
    /// Materials saved before highlighting, so they can be put back when the target changes or the
    /// drag ends.
    /// </summary>
    private Material OldMaterial;
    private Material OldMaterialNeighbour;

    /// <summary>
    /// Ghost copy of the dragged mesh, shown at the predicted snap position while the cursor is
    /// still farther than SnapDistance from it.
    /// </summary>
    public GameObject SnapIndicator;
    public Material IndicatorMat;
    public LineRenderer Line2;


    /// <summary>
    /// Component chosen by GetTranslateMode. It is cast back to FollowPosition, DynamicPath or
    /// ConnectAssets according to TranslateMode wherever offsets are edited or saved.
    /// </summary>
    MonoBehaviour TranslateApply;
    /// <summary>
    /// Fetched lazily on the first Update.
    /// </summary>
    ARDIServer Srv;


    Vector3 ScaleRatio = Vector3.one;

    bool ScaleLockedRatio = false;

    /// <summary>
    /// An extra asset shift-clicked into the current move. It keeps its parent, world position and
    /// local scale from before grouping so it can be put back.
    /// </summary>
    [System.Serializable]
    public class AdditionalItem
    {
        public GameObject Object;
        public Transform OldParent;
        public Vector3 OldPosition;
        public Vector3 OldScale;

    }

    /// <summary>
    /// Items are parented under LastSelected while grouped, so they follow every move. The list is
    /// emptied by Save, Revert and the keypad Enter save.
    /// </summary>
    public List<AdditionalItem> AdditionalItems = new List<AdditionalItem>();

    /// <summary>
    /// Both guide lines stay hidden until a drag finds a snap target.
    /// </summary>
    public void Start()
    {
        if (Line != null)
        {
            Line.enabled = false;
        }
        if (Line2 != null)
        {
            Line2.enabled = false;
        }
    }

    /// <summary>
    /// Re-baselines the Revert snapshot to the current local transform, so a later Revert returns
    /// here instead of to where editing began.
    /// </summary>
    public void ConfirmChanges()
    {
        if (LastSelected != null)
        {
            OldPosition = LastSelected.transform.localPosition;
            OldRotation = LastSelected.transform.localRotation;
            OldScale = LastSelected.transform.localScale;
        }
    }

    /// <summary>
    /// Looks for FollowPosition, DynamicPath and ConnectAssets on G, in that order, then searches
    /// its children depth-first; the first non-direct result wins. As a side effect, TranslateApply
    /// is set to the component found. For example, a root without any of these that has a child
    /// carrying DynamicPath yields followrel, with TranslateApply pointing at that child's
    /// DynamicPath. This method never returns parent.
    /// </summary>
    TranslateApplyMode GetTranslateMode(GameObject G)
    {
        FollowPosition F = G.GetComponent<FollowPosition>();
        if (F != null)
        {
            TranslateApply = F;
            return TranslateApplyMode.followasset;
        }
        DynamicPath D = G.GetComponent<DynamicPath>();
        if (D != null)
        {
            TranslateApply = D;
            return TranslateApplyMode.followrel;
        }
        ConnectAssets CA = G.GetComponent<ConnectAssets>();
        if (CA != null)
        {
            TranslateApply = CA;
            return TranslateApplyMode.connected;
        }
        // Each child's whole subtree is searched before the next child is tried.
        for (int i = 0; i < G.transform.childCount; i++)
        {
            TranslateApplyMode Mode = GetTranslateMode(G.transform.GetChild(i).gameObject);
            if (Mode != TranslateApplyMode.direct)
            {
                return Mode;
            }
        }
        return TranslateApplyMode.direct;
    }

    /// <summary>
    /// Makes the scale uniform at the smallest absolute axis while keeping each axis's sign; if a
    /// Shift key went down this frame, the scale resets to one instead. Example: (2, -0.5, 3) has Y
    /// smallest, so it takes the second branch with z = min(0.5, 3) = 0.5 and becomes (0.5, -0.5,
    /// 0.5).
    /// </summary>
    public void ToggleScaleLock()
    {
        GameObject SelectedAsset = GetBase(UserInterface.GetSelection());
        Vector3 CurrentScale = SelectedAsset.transform.localScale;
        // NewScale keeps the signed values, while CurrentScale is turned into absolute values for
        // the comparisons.
        Vector3 NewScale = CurrentScale;
        CurrentScale.x = Mathf.Abs(CurrentScale.x);
        CurrentScale.y = Mathf.Abs(CurrentScale.y);
        CurrentScale.z = Mathf.Abs(CurrentScale.z);
        if (Input.GetKeyDown(KeyCode.RightShift) || Input.GetKeyDown(KeyCode.LeftShift))
        {
            SelectedAsset.transform.localScale = Vector3.one;
        }
        else if ((CurrentScale.x <= CurrentScale.y) && (CurrentScale.x <= CurrentScale.z))
        {
            //X Smallest
            Vector3 Rescale = new Vector3(CurrentScale.x, CurrentScale.x, CurrentScale.x);
            // X wins ties here, because both tests use <=.
            if (NewScale.x < 0)
            {
                Rescale.x = -CurrentScale.x;
            }
            if (NewScale.y < 0)
            {
                Rescale.y = -CurrentScale.x;
            }
            if (NewScale.z < 0)
            {
                Rescale.z = -CurrentScale.x;
            }
            SelectedAsset.transform.localScale = Rescale;
        }
        else
        {
            //Y or Z Smallest
            CurrentScale.z = Mathf.Min(CurrentScale.y, CurrentScale.z);
            // CurrentScale.z now holds the smaller of |Y| and |Z|, and that value is used for all
            // three axes.
            Vector3 Rescale = new Vector3(CurrentScale.z, CurrentScale.z, CurrentScale.z);
            if (NewScale.x < 0)
            {
                Rescale.x = -CurrentScale.z;
            }
            if (NewScale.y < 0)
            {
                Rescale.y = -CurrentScale.z;
            }
            if (NewScale.z < 0)
            {
                Rescale.z = -CurrentScale.z;
            }
            SelectedAsset.transform.localScale = Rescale;
        }
        // The panel text is refreshed so the fields match the new uniform scale.
        UpdateScaleText();
    }

    /// <summary>
    /// With nothing selected, any requested mode becomes None. For any other mode, the lines are
    /// hidden, selection changes are blocked, all buttons and panels are reset, and then only the
    /// chosen mode is set up. None ends editing: the asset is unhighlighted and reverted to its
    /// snapshot, and LastSelected is cleared.
    /// </summary>
    public void SetMode(EditingMode EM)
    {
        GameObject SelectedAsset = GetBase(UserInterface.GetSelection());
        if (SelectedAsset == null)
        {
            EM = EditingMode.None;
        }
        // Connect mode turns the connection editor back on; any other mode ends its wait.
        GetComponent<ConnectionEditor>().enabled = false;
        if (EM != EditingMode.None)
        {
            Line.enabled = false;
            Line2.enabled = false;
            // A static flag, so it blocks selection for every VEMouseUI while an edit mode is
            // active.
            VEMouseUI.DisableSelection = true;
            EditInterface.SetActive(true);
            // ColorBlock is a struct, so the copy is edited and then assigned back to each
            // button's colors.
            ColorBlock CB = MoveButton.GetComponent<Button>().colors;
            CB.normalColor = new Color(0, 0, 0, 0);
            MoveButton.GetComponent<Button>().colors = CB;
            ScaleButton.GetComponent<Button>().colors = CB;
            RotButton.GetComponent<Button>().colors = CB;
            LinkButton.GetComponent<Button>().colors = CB;
            CopyButton.GetComponent<Button>().colors = CB;
            RelocButton.GetComponent<Button>().colors = CB;
            EditorPanelTranslate.SetActive(false);
            EditorPanelScale.SetActive(false);
            EditorPanelRotate.SetActive(false);
            CB.normalColor = new Color(1, 1, 0, 0.5f);
            if (EM == EditingMode.Translate)
            {
                MoveButton.GetComponent<Button>().colors = CB;
            }
            if (EM == EditingMode.Scale)
            {
                ScaleButton.GetComponent<Button>().colors = CB;
            }
            if (EM == EditingMode.Rotate)
            {
                RotButton.GetComponent<Button>().colors = CB;
            }
            if (EM == EditingMode.Connect)
            {
                LinkButton.GetComponent<Button>().colors = CB;
            }
            if (EM == EditingMode.Copy)
            {
                CopyButton.GetComponent<Button>().colors = CB;
            }
            if (EM == EditingMode.Relocate)
            {
                RelocButton.GetComponent<Button>().colors = CB;
            }

            // The instruction display is hidden here and shown again only by the Translate, Scale
            // and Rotate branches.
            ControlDisplay.SetActive(false);
            if (EM == EditingMode.Translate)
            {
                UpdateTranslateText();
                ControlDisplay.SetActive(true);
                Instructionator I = ControlDisplay.GetComponent<Instructionator>();
                // The queue is cleared so entries from the previous mode don't remain. Restart is
                // called after the new items are queued, and the Highlight strings are passed to
                // Instructionator unchanged.
                I.Queue.Clear();
                EditorPanelTranslate.SetActive(true);

                Instructionator.QueueItem QI = new Instructionator.QueueItem();
                QI.Name = "Move";
                QI.Highlight = "46";
                I.Queue.Add(QI);
                QI = new Instructionator.QueueItem();
                QI.Name = "Move";
                QI.Highlight = "82";
                I.Queue.Add(QI);

                TranslateMode = TranslateApplyMode.direct;
                // The assignment to direct is overwritten at once. What matters here is that
                // GetTranslateMode also sets TranslateApply for this asset.
                TranslateMode = GetTranslateMode(SelectedAsset);

                // The adjuster's ConnectorGrid, when present, is told which object is being moved.
                ConnectorGrid CG = AssetAdjuster.GetComponent<ConnectorGrid>();
                if (CG != null)
                {
                    CG.SelectedObject = SelectedAsset;
                }
                I.Restart();
            }
            if (EM == EditingMode.Scale)
            {
                ControlDisplay.SetActive(true);
                Instructionator I = ControlDisplay.GetComponent<Instructionator>();
                I.Queue.Clear();
                // Fills the scale fields before the panel becomes visible.
                UpdateScaleText();
                EditorPanelScale.SetActive(true);

                Instructionator.QueueItem QI = new Instructionator.QueueItem();
                QI.Name = "Adjust Size";
                QI.Highlight = "46";
                I.Queue.Add(QI);
                QI = new Instructionator.QueueItem();
                QI.Name = "Adjust Size";
                QI.Highlight = "82";
                I.Queue.Add(QI);
                QI = new Instructionator.QueueItem();
                QI.Name = "Bigger / Smaller";
                QI.Highlight = "PM";
                I.Queue.Add(QI);

                I.Restart();
            }
            if (EM == EditingMode.Rotate)
            {
                ControlDisplay.SetActive(true);
                Instructionator I = ControlDisplay.GetComponent<Instructionator>();
                I.Queue.Clear();
                UpdateRotateText();
                EditorPanelRotate.SetActive(true);

                Instructionator.QueueItem QI = new Instructionator.QueueItem();
                QI.Name = "Adjust Angle";
                QI.Highlight = "46";
                I.Queue.Add(QI);

                I.Restart();
            }

            // Arrows are cleared on every mode change, whichever mode is entered.
            if (Arrows != null)
            {
                Destroy(Arrows);
                Arrows = null;
            }
            if (EM == EditingMode.Copy)
            {
                Debug.LogWarning("Entering Copy Mode...");
            }
            if (EM == EditingMode.Connect)
            {
                // ConnectionEditor was disabled above. It is re-enabled only here and is handed
                // the base asset to start connecting from.
                ConnectionEditor CE = this.gameObject.GetComponent<ConnectionEditor>();
                CE.enabled = true;
                CE.StartConnecting(SelectedAsset);
                UserInterface.HideControls();
            }
            else if (EM == EditingMode.Relocate)
            {

                // Relocation is handed to the AssetPlacementUI on the main camera. It expects an
                // Identity on the base object to supply the id.
                AssetPlacementUI relocUI = Camera.main.GetComponent<AssetPlacementUI>();
                GameObject go = GetBase(UserInterface.GetSelection());
                relocUI.ARDIID = go.GetComponent<Identity>().ARDIID;
                relocUI.ToRelocate = go;
                relocUI.enabled = true;
                
            }
        }
        else
        {
            // Leaving edit mode: selection is allowed again and the edit interface is hidden.
            Line.enabled = false;
            Line2.enabled = false;
            VEMouseUI.DisableSelection = false;
            if (LastSelected != null)
            {
                Identity ID = LastSelected.GetComponent<Identity>();
                if (ID != null)
                {
                    ScriptSystem2.Run(DataCore.GetCore(), "<script><unhighlight Target=\"#" + ID.ARDIID + "\" /></script>");
                }
            }
            EditInterface.SetActive(false);
            if (Arrows != null)
            {
                Destroy(Arrows);
                Arrows = null;
            }
            // Revert runs before LastSelected is cleared, because it reads LastSelected to know
            // what to restore.
            Revert();
            LastSelected = null;
            AssetAdjuster.SetActive(false);
            UserInterface.ShowControls();
        }
        // The mode is recorded last, after any Revert, so Update sees the new mode from the next
        // frame on.
        CurrentMode = EM;

    }

    /// <summary>
    /// Reads the three translate fields as server coordinates and converts them to a Unity world
    /// position with ARDIToUnity. If any field fails to parse, the fields are rewritten from the
    /// current position, discarding the bad entry.
    /// </summary>
    public void SyncTranslateText()
    {
        GameObject SelectedAsset = GetBase(UserInterface.GetSelection());
        if (SelectedAsset == null)
        {
            return;
        }
        Vector3 V;
        V = new Vector3();
        try
        {
            V = EnvironmentConstraints.ARDIToUnity(new Vector3(float.Parse(TranslatePanelX.text), float.Parse(TranslatePanelY.text), float.Parse(TranslatePanelZ.text)));
        }
        catch
        {
            UpdateTranslateText();
            return;
        }
        SelectedAsset.transform.position = V;
    }

    /// <summary>
    /// Each field is a multiple of OriginalScale. For example, a field value of 2 with
    /// OriginalScale.x of 0.5 gives localScale.x = 1. Any failure inside the block, parsing
    /// included, refreshes the fields from the current scale instead.
    /// </summary>
    public void SyncScaleText(int Channel = 0)
    {
        GameObject SelectedAsset = GetBase(UserInterface.GetSelection());
        if (SelectedAsset == null)
        {
            return;
        }
        Vector3 V;
        V = new Vector3();
        try
        {
            OriginalScaling OS = SelectedAsset.GetComponent<OriginalScaling>();
            Debug.Log("Current Scaling: " + SelectedAsset.transform.localScale);
            V.x = float.Parse(ScalePanelX.text) * OS.OriginalScale.x;
            V.y = float.Parse(ScalePanelY.text) * OS.OriginalScale.y;
            V.z = float.Parse(ScalePanelZ.text) * OS.OriginalScale.z;
            SelectedAsset.transform.localScale = V;
            Debug.Log("New Scaling " + V);
        }
        catch
        {
            UpdateScaleText();
            return;
        }
    }

    /// <summary>
    /// Parsed degrees are applied as a local rotation. A parse failure refreshes the fields from
    /// the current rotation.
    /// </summary>
    public void SyncRotateText()
    {
        GameObject SelectedAsset = GetBase(UserInterface.GetSelection());
        if (SelectedAsset == null)
        {
            return;
        }
        Vector3 V;
        V = new Vector3();
        try
        {
            V.x = float.Parse(RotatePanelX.text);
            V.y = float.Parse(RotatePanelY.text);
            V.z = float.Parse(RotatePanelZ.text);
        }
        catch
        {
            UpdateRotateText();
            return;
        }
        SelectedAsset.transform.localRotation = Quaternion.Euler(V);
    }

    /// <summary>
    /// Inverse of SyncTranslateText: the world position is converted to server coordinates for
    /// display.
    /// </summary>
    public void UpdateTranslateText()
    {
        GameObject SelectedAsset = GetBase(UserInterface.GetSelection());
        if (SelectedAsset == null)
        {
            return;
        }
        Vector3 V = EnvironmentConstraints.UnityToARDI(SelectedAsset.transform.position);
        TranslatePanelX.text = V.x.ToString();
        TranslatePanelY.text = V.y.ToString();
        TranslatePanelZ.text = V.z.ToString();
    }

    /// <summary>
    /// Shows localScale divided by OriginalScale on each axis. For example, a localScale.x of 1
    /// with an original of 0.5 displays as 2.
    /// </summary>
    public void UpdateScaleText()
    {
        GameObject SelectedAsset = GetBase(UserInterface.GetSelection());
        if (SelectedAsset == null)
        {
            return;
        }
        OriginalScaling OS = SelectedAsset.GetComponent<OriginalScaling>();
        ScalePanelX.text = (SelectedAsset.transform.localScale.x * (1f / OS.OriginalScale.x)).ToString();
        ScalePanelY.text = (SelectedAsset.transform.localScale.y * (1f / OS.OriginalScale.y)).ToString();
        ScalePanelZ.text = (SelectedAsset.transform.localScale.z * (1f / OS.OriginalScale.z)).ToString();
    }

    /// <summary>
    /// Builds current-to-original ratios, with Ratios.y taken from the Z axis and Ratios.z from the
    /// Y axis. It then calls SyncScaleText with 0 when Ratios.x is smallest, 1 when Ratios.z is,
    /// and 2 otherwise.
    /// </summary>
    void CalculateNativeRatioScale()
    {
        GameObject SelectedAsset = GetBase(UserInterface.GetSelection());
        if (SelectedAsset == null)
        {
            return;
        }
        OriginalScaling OS = SelectedAsset.GetComponent<OriginalScaling>();
        Vector3 Ratios = new Vector3();
        Ratios.x = SelectedAsset.transform.localScale.x * (1f / OS.OriginalScale.x);
        Ratios.y = SelectedAsset.transform.localScale.z * (1f / OS.OriginalScale.z);
        Ratios.z = SelectedAsset.transform.localScale.y * (1f / OS.OriginalScale.y);
        if ((Ratios.x <= Ratios.y) && (Ratios.x <= Ratios.z))
        {
            SyncScaleText(0);
        }
        else if ((Ratios.z <= Ratios.y) && (Ratios.z <= Ratios.x))
        {
            SyncScaleText(1);
        }
        else
        {
            SyncScaleText(2);
        } 
    }

    public void UpdateRotateText()
    {
        GameObject SelectedAsset = GetBase(UserInterface.GetSelection());
        if (SelectedAsset == null)
        {
            return;
        }
        Vector3 V = SelectedAsset.transform.localRotation.eulerAngles;
        RotatePanelX.text = V.x.ToString();
        RotatePanelY.text = V.y.ToString();
        RotatePanelZ.text = V.z.ToString();
    }

    /// <summary>
    /// Filled by GetAssociated, which only adds to the list.
    /// </summary>
    List<GameObject> Associated = new List<GameObject>();


    /// <summary>
    /// G is added first, and then every forward Int_Connected RelatedTo target is followed
    /// recursively, depth-first.
    /// </summary>
    void GetAssociated(GameObject G)
    {
        Associated.Add(G);
        RelatedTo[] Rs = G.GetComponents<RelatedTo>();
        foreach (RelatedTo R in Rs)
        {
            if (R.Relationship == "Int_Connected")
            {
                if (R.Forwards)
                {
                    GetAssociated(R.Target);
                }
            }
        }
    }

    /// <summary>
    /// Climbs to the ancestor just below the top-level object. For Root/A/B/C starting at C, the
    /// loop steps to B, then to A, and stops because A's parent Root has no parent, so A is
    /// returned. An object with no parent is returned as is. A null G throws inside the try, the
    /// exception is swallowed, and null is returned, which callers treat as no selection.
    /// </summary>
    GameObject GetBase(GameObject G)
    {
        try
        {
            while (G.transform.parent != null)
            {
                if (G.transform.parent.parent != null)
                {
                    G = G.transform.parent.gameObject;
                }
                else
                {
                    break;
                }
            }
        }
        catch { }
        return G;
    }

    /// <summary>
    /// Callback for the copy-behaviours API call; it only logs.
    /// </summary>
    void CopyComplete(string S)
    {
        Debug.Log("Copying Complete!");
    }


    /// <summary>
    /// Acts as a toggle: with nothing selected or an edit already active it goes to None, otherwise
    /// it starts in Translate. The controls are hidden first, and SetMode(None) shows them again.
    /// </summary>
    public void SwitchToEditMode()
    {
        UserInterface.HideControls();
        GameObject SelectedAsset = GetBase(UserInterface.GetSelection());
        if (SelectedAsset == null)
        {
            SetMode(EditingMode.None);
        }
        else if (CurrentMode != EditingMode.None)
        {
            SetMode(EditingMode.None);
        }
        else
        {
            SetMode(EditingMode.Translate);
        }
    }

    /// <summary>
    /// Local-space snapshot written by Store and ConfirmChanges and written back by Revert.
    /// </summary>
    private Vector3 OldPosition;
    private Quaternion OldRotation;
    private Vector3 OldScale;

    /// <summary>
    /// Set after a copy, and cleared by Save and Revert.
    /// </summary>
    bool ReloadOnSave = false;

    /// <summary>
    /// The adjuster's first child, refreshed every frame in Translate, Rotate and Scale. Keypad
    /// directions are taken in its local frame.
    /// </summary>
    private GameObject AssetAdjusterPlane;

    public GameObject ControlDisplay;

    /// <summary>
    /// First handles the edit toggle key. Then, while a mode is active, it tracks selection
    /// changes, positions the adjuster and runs the current mode's input handling; keypad Enter
    /// saves the group.
    /// </summary>
    void Update()
    {
        // ARDIServer is looked up once from the DataCore object and cached.
        if (Srv == null)
        {
            Srv = DataCore.GetCore().GetComponent<ARDIServer>();
        } 
        // The toggle is ignored while a UI element is active, such as a focused input field. A
        // user without editor rights is sent to Administration.Login, with EditLogin set.
        if ((ControlSystem.IsUIElementActive() == false) && (Input.GetKeyDown(KeyCode.KeypadDivide)))
        {
            if (Srv.IsEditor == false)
            {
                Debug.LogWarning("Your user is not signed in as an editor - please login and try again.");
                Administration.Login();
                Administration.EditLogin = true;
            }
            else
            {
                // The previous edit's highlight is removed before Activate highlights the current
                // selection.
                if (LastSelected != null)
                {
                    Identity ID = LastSelected.GetComponent<Identity>();
                    if (ID != null)
                    {
                        ScriptSystem2.Run(DataCore.GetCore(), "<script><unhighlight Target=\"#" + ID.ARDIID + "\" /></script>");
                    }
                }
                Activate();
            }
        }

        if (CurrentMode != EditingMode.None)
        {
            GameObject SelectedAsset = GetBase(UserInterface.GetSelection());
            // Selection has changed since the last frame while a mode is active.
            if (LastSelected != null)
            {
                if (LastSelected != SelectedAsset)
                {
                    // In Copy mode, clicking a second asset applies its rotation and scale to the
                    // edited asset and aligns close axes. The threshold is 2.5% of the camera's
                    // distance: at 40 units that is 1, so an X difference of 0.6 is aligned to the
                    // source while a Z difference of 3 is left alone.
                    if (CurrentMode == EditingMode.Copy && SelectedAsset != null)
                    {
                        // The selection is pointed back at the edited asset, and the mode switches
                        // to Translate, so the copy happens only once.
                        UserInterface.Select(LastSelected, "Values", true);
                        SetMode(EditingMode.Translate);

                        Vector3 Difference = LastSelected.transform.position - SelectedAsset.transform.position;
                        float Threshold;
                        Threshold = (Camera.main.transform.position - LastSelected.transform.position).magnitude * 0.025f;
                        Vector3 NP = LastSelected.transform.position;
                        if (Mathf.Abs(Difference.x) < Threshold)
                        {
                            NP.x = SelectedAsset.transform.position.x;
                        }
                        if (Mathf.Abs(Difference.y) < Threshold)
                        {
                            NP.y = SelectedAsset.transform.position.y;
                        }
                        if (Mathf.Abs(Difference.z) < Threshold)
                        {
                            NP.z = SelectedAsset.transform.position.z;
                        }
                        LastSelected.transform.position = NP;
                        LastSelected.transform.rotation = SelectedAsset.transform.rotation;
                        LastSelected.transform.localScale = SelectedAsset.transform.localScale;

                        ARDIServer SRV = DataCore.GetCore().GetComponent<ARDIServer>();
                        try
                        {
                            // The server is asked to copy behaviours from the clicked asset to the
                            // edited one. Any exception while building the call, such as a missing
                            // Identity, is logged and editing continues.
                            SRV.CallAPI("asset/copybehaviours?to=" + LastSelected.GetComponent<Identity>().ARDIID + "&from=" + SelectedAsset.GetComponent<Identity>().ARDIID, CopyComplete);
                        }
                        catch
                        {
                            Debug.LogWarning("Exception trying to copy behaviours between assets.");
                        }

                        ReloadOnSave = true;

                        // The rest of this frame works on the edited asset, not the copy source.
                        SelectedAsset = LastSelected;
                    }
                    else
                    {
                        // Unsaved edits to the previous asset are dropped before the new one is
                        // snapshotted and highlighted.
                        Revert();
                        Store(SelectedAsset);
                    }
                }
            }
            else
            {
                // This is the first frame of editing, so the current selection becomes
                // LastSelected with a fresh snapshot.
                Store(SelectedAsset);
            }

            // Losing the selection ends editing; the adjuster is hidden and the controls are shown
            // again.
            if (SelectedAsset == null)
            {
                SetMode(EditingMode.None);
                AssetAdjuster.SetActive(false);
                UserInterface.ShowControls();
                return;
            }

            switch (CurrentMode)
            {
                case EditingMode.Translate:
                case EditingMode.Rotate:
                case EditingMode.Scale:
                    AssetAdjuster.SetActive(true);
                    if (MI_MovingObject == false)
                    {
                        // The adjuster stays put during a translate drag, so the surface under the
                        // cursor doesn't move with the object being dragged.
                        AssetAdjuster.transform.position = SelectedAsset.transform.position;
                    }
                    AssetAdjusterPlane = AssetAdjuster.transform.GetChild(0).gameObject;
                    break;
                default:
                    AssetAdjuster.SetActive(false);
                    break;

            }

            // Keypad 8/2 move along -Z/+Z and 4/6 along -X/+X, in the adjuster plane's local
            // frame, ten times faster with Shift held.
            if (CurrentMode == EditingMode.Translate)
            {
                float Scaling = MoveScaling;
                if ((Input.GetKey(KeyCode.LeftShift)) || (Input.GetKey(KeyCode.RightShift)))
                {
                    Scaling *= 10;
                }
                Vector3 Movement = Vector3.zero;
                if (Input.GetKey(KeyCode.Keypad8))
                {
                    Movement += new Vector3(0, 0, -1);
                }
                if (Input.GetKey(KeyCode.Keypad2))
                {
                    Movement += new Vector3(0, 0, 1);
                }
                if (Input.GetKey(KeyCode.Keypad4))
                {
                    Movement += new Vector3(-1, 0, 0);
                }
                if (Input.GetKey(KeyCode.Keypad6))
                {
                    Movement += new Vector3(1, 0, 0);
                }
                // Clicks over UI are ignored. A click on the edited asset starts a drag. A
                // Shift-click on another asset with an Identity adds it to the group, or removes
                // it if it is already grouped.
                if (Input.GetMouseButtonDown(0))
                {

                    if (EventSystem.current.IsPointerOverGameObject() == false)
                    {
                        Ray R = Camera.main.ScreenPointToRay(Input.mousePosition);
                        RaycastHit Hit;
                        if ((!MI_MovingObject) && (Physics.Raycast(R, out Hit, Mathf.Infinity, ObjectLayer)))
                        {

                            // The collider hit must belong to the base object itself for a drag to
                            // start.
                            if (LastSelected == Hit.collider.gameObject)
                            {
                                MI_SelectedObject = Hit.collider.gameObject;
                                MI_MovingObject = true;
                                // The camera is released from the asset and disabled, and UI
                                // selection is switched off, so the drag doesn't also orbit the
                                // camera or change the selection.
                                OrbitalCam.PerspUI.UnlockCameraFromAsset();
                                OrbitalCam.enabled = false;
                                UserInterface.enabled = false;

                                // Candidate snap partners are captured once, when the drag starts.
                                PossibleFriends = GameObject.FindObjectsOfType<Tagged>();
                            }
                            else
                            {
                                Identity ID = Hit.collider.gameObject.GetComponent<Identity>();
                                if (ID != null)
                                {
                                    if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                                    {
                                        AdditionalItem AI = null;

                                        bool Contains = false;
                                        foreach(AdditionalItem Add in AdditionalItems)
                                        {
                                            if (Add.Object == Hit.collider.gameObject)
                                            {
                                                Contains = true;
                                                AI = Add;
                                                break;
                                            }
                                        }

                                        if (Contains == false)
                                        {
                                            // The pre-grouping state is recorded and the item is
                                            // highlighted. Assigning transform.parent keeps its
                                            // world position, so it stays in place and then
                                            // follows LastSelected.
                                            AI = new AdditionalItem();
                                            AI.Object = Hit.collider.gameObject;
                                            AI.OldPosition = AI.Object.transform.position;
                                            AI.OldParent = AI.Object.transform.parent;
                                            AI.OldScale = AI.Object.transform.localScale;

                                            ScriptSystem2.Run(DataCore.GetCore(), "<script><highlight Target=\"#" + ID.ARDIID + "\" /></script>");


                                            AI.Object.transform.parent = LastSelected.transform;
                                            AdditionalItems.Add(AI);
                                        }
                                        else
                                        {
                                            // Ungrouping restores the world position, then the
                                            // parent. Local scale is set after reparenting,
                                            // because its meaning depends on the parent.
                                            AI.Object.transform.position = AI.OldPosition;

                                            AI.Object.transform.SetParent(AI.OldParent);
                                            AI.Object.transform.localScale = AI.OldScale;

                                            ScriptSystem2.Run(DataCore.GetCore(), "<script><unhighlight Target=\"#" + ID.ARDIID + "\" /></script>");

                                            AdditionalItems.Remove(AI);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Each frame of a translate drag casts against PanelLayer. The parent walk begins
                // at the collider's parent, so a hit counts as the adjuster only when
                // AssetAdjuster is a strict ancestor of the collider.
                if (MI_MovingObject)
                {
                    Ray R = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit[] Hits = Physics.RaycastAll(R, 1000, PanelLayer);
                    foreach (RaycastHit Hit in Hits)
                    {
                        bool IsAdjust = false;
                        Transform T = Hit.collider.gameObject.transform;
                        while (T != null)
                        {
                            T = T.parent;
                            if (T != null && T.gameObject == AssetAdjuster)
                            {
                                IsAdjust = true;
                                break;
                            }
                        }
                        if (IsAdjust)
                        {
                            if (MI_SelectedObject != null)
                            {
                                // Dragging something other than LastSelected moves the green
                                // highlight to it and makes it LastSelected.
                                if (LastSelected != MI_SelectedObject)
                                {
                                    if (LastSelected != null)
                                    {
                                        Identity ID1 = LastSelected.GetComponent<Identity>();
                                        ScriptSystem2.Run(DataCore.GetCore(), "<script><unhighlight Target=\"#" + ID1.ARDIID + "\" /></script>");
                                    }
                                    Identity ID = MI_SelectedObject.GetComponent<Identity>();
                                    if (ID != null)
                                    {
                                        ScriptSystem2.Run(DataCore.GetCore(), "<script><highlight Target=\"#" + ID.ARDIID + "\" Color=\"0,255,0\" /></script>");
                                    }
                                    LastSelected = MI_SelectedObject;
                                }
                                HitPanel = Hit.collider.gameObject;
                                MI_SelectedObject.transform.position = Hit.point;
                                HitUpVector = Hit.normal;
                                Vector3 Pos = Hit.point;

                                // The previous frame's target and neighbour get their materials
                                // back before a new target is looked for.
                                if (target != null)
                                {
                                    target.GetComponent<MeshRenderer>().material = OldMaterial;
                                    target = null;
                                    if (targetNeighbour != null)
                                    {
                                        targetNeighbour.GetComponent<MeshRenderer>().material = OldMaterialNeighbour;
                                        targetNeighbour = null;
                                    }
                                }

                                // The nearest identical tagged collider within CollideDistance of
                                // the hit becomes target. Distances are measured at each
                                // candidate's own height, and the dragged object is excluded.
                                Collider[] Subset = Physics.OverlapSphere(Hit.point, CollideDistance, ObjectLayer);
                                target = FindNearestIdenticalNeighbour(Hit.point, MI_SelectedObject.GetComponent<Tagged>(), Subset, MI_SelectedObject);

                                if (target != null)
                                {
                                    // A ray from target along -normal measures its height above
                                    // the panel; the cursor point is lifted by the same amount. If
                                    // target sits 2 above the panel, Pos becomes the hit point
                                    // plus the normal times 2. With no panel hit, no lift is
                                    // applied.
                                    float Distance = 0;
                                    Ray R2 = new Ray();
                                    R2.origin = target.transform.position;
                                    R2.direction = -HitUpVector;
                                    RaycastHit Hit2;
                                    if (Physics.Raycast(R2, out Hit2, Mathf.Infinity, PanelLayer))
                                    {
                                        Distance = Vector3.Distance(target.transform.position, Hit2.point);
                                    }
                                    Pos = Hit.point + (HitUpVector * Distance);



                                    OldMaterial = target.GetComponentInChildren<MeshRenderer>().material;
                                    target.GetComponentInChildren<MeshRenderer>().material = HighlightMat;

                                    // The ray runs from target's bounds centre in the direction
                                    // from Pos to target, away from the cursor, to find the next
                                    // identical object along that line; Line2 draws it.
                                    Ray R3 = new Ray();
                                    R3.origin = target.GetComponent<MeshRenderer>().bounds.center;
                                    R3.direction = target.transform.position - Pos;
                                    Line2.enabled = true;
                                    Line2.SetPosition(0, (R3.origin));
                                    Line2.SetPosition(1, ((R3.origin) + R3.direction * RayDistance));
                                    RaycastHit[] Hits2 = Physics.RaycastAll(R3, RayDistance, ObjectLayer);

                                    float NearestDistance = Mathf.Infinity;
                                    // The nearest hit that is neither target nor the dragged
                                    // object and carries an identical Tagged becomes
                                    // targetNeighbour.
                                    foreach (RaycastHit Hit3 in Hits2)
                                    {
                                        if (Hit3.collider.gameObject != target)
                                        {
                                            if (Hit3.collider.gameObject != MI_SelectedObject)
                                            {

                                                if (Hit3.collider.GetComponent<Tagged>() != null)
                                                {
                                                    if (Hit3.collider.GetComponent<Tagged>().IsIdentical(MI_SelectedObject.GetComponent<Tagged>()))
                                                    {
                                                        if (Vector3.Distance(Hit3.collider.transform.position, target.transform.position) < NearestDistance)
                                                        {
                                                            targetNeighbour = Hit3.collider.gameObject;
                                                            NearestDistance = Vector3.Distance(Hit3.collider.transform.position, target.transform.position);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    Vector3 PositionToSnapTo = Vector3.zero;
                                    if (targetNeighbour != null)
                                    {
                                        OldMaterialNeighbour = targetNeighbour.GetComponent<MeshRenderer>().material;
                                        targetNeighbour.GetComponent<MeshRenderer>().material = HighlightMat;
                                        
                                        // The snap position continues the row by one spacing. With
                                        // the neighbour at (0,0,0) and target at (3,0,0), it is
                                        // (6,0,0).
                                        Vector3 Offsetting = target.transform.position - targetNeighbour.transform.position;
                                        PositionToSnapTo = target.transform.position + Offsetting;
                                    }
                                    else
                                    {
                                        // Without a neighbour, both lines and the indicator are
                                        // hidden, but Line is switched on again below to point
                                        // from target to Pos.
                                        if (SnapIndicator.activeSelf)
                                        {
                                            SnapIndicator.SetActive(false);
                                        }
                                        Line2.enabled = false;
                                        Line.enabled = false;
                                    }
                                    if (targetNeighbour == null)
                                    {
                                        // With no neighbour, the snap position is Pos itself. Its
                                        // distance is then 0, so any positive SnapDistance places
                                        // the object at the height-matched point.
                                        PositionToSnapTo = Pos;
                                        if (SnapIndicator.activeSelf)
                                        {
                                            SnapIndicator.SetActive(false);
                                        }
                                    }
                                    Line.enabled = true;
                                    Line.SetPosition(0, target.transform.position);
                                    Line.SetPosition(1, PositionToSnapTo);

                                    // Within SnapDistance the object jumps to the snap position.
                                    // Otherwise the ghost is shown there with the dragged object's
                                    // mesh, scale and rotation, which requires a MeshFilter on the
                                    // dragged object.
                                    if (Vector3.Distance(Pos, PositionToSnapTo) < SnapDistance)
                                    {
                                        MI_SelectedObject.transform.position = PositionToSnapTo;
                                        if (SnapIndicator.activeSelf)
                                        {
                                            SnapIndicator.SetActive(false);
                                        }
                                    }
                                    else
                                    {
                                        SnapIndicator.GetComponent<MeshFilter>().mesh = MI_SelectedObject.GetComponent<MeshFilter>().mesh;
                                        SnapIndicator.GetComponent<MeshRenderer>().material = IndicatorMat;
                                        SnapIndicator.transform.position = PositionToSnapTo;
                                        SnapIndicator.transform.localScale = MI_SelectedObject.transform.localScale;
                                        SnapIndicator.transform.rotation = MI_SelectedObject.transform.rotation;
                                        SnapIndicator.SetActive(true);
                                    }
                                }
                                else
                                {
                                    // With no snap target, the object simply follows the panel
                                    // hit.
                                    Line.enabled = false;
                                    Line2.enabled = false;
                                    if (SnapIndicator.activeSelf)
                                    {
                                        SnapIndicator.SetActive(false);
                                    }
                                    MI_SelectedObject.transform.position = Pos;
                                    UpdateTranslateText();
                                }
                            }
                            // Only the first adjuster hit in the returned array is used each
                            // frame.
                            break;
                        }
                        else
                        {
                            // A PanelLayer hit outside the adjuster moves the object there, but
                            // only when no neighbour was found earlier.
                            if (targetNeighbour == null)
                            {
                                Line.enabled = false;
                                Line2.enabled = false;
                                if (SnapIndicator.activeSelf)
                                {
                                    SnapIndicator.SetActive(false);
                                }
                                MI_SelectedObject.transform.position = Hit.point;
                                UpdateTranslateText();
                            }
                        }
                    }
                }

                // Releasing the mouse ends the drag: camera and selection are re-enabled, the
                // ghost is hidden, materials are restored and the fields are refreshed.
                if (Input.GetMouseButtonUp(0))
                {
                    if (MI_MovingObject)
                    {
                        Line.enabled = false;
                        Line2.enabled = false;
                        OrbitalCam.enabled = true;
                        UserInterface.enabled = true;
                        MI_MovingObject = false;
                        MI_SelectedObject = null;
                        if (SnapIndicator.activeSelf)
                        {
                            SnapIndicator.SetActive(false);
                        }
                        if (target != null)
                        {
                            target.GetComponent<MeshRenderer>().material = OldMaterial;
                            if (targetNeighbour != null)
                            {
                                targetNeighbour.GetComponent<MeshRenderer>().material = OldMaterialNeighbour;
                            }
                        }
                        UpdateTranslateText();
                    }
                }

                // The keypad vector is turned into the plane's frame and normalised, so diagonals
                // are no faster. It is then scaled to units per second: MoveScaling 1 with Shift
                // gives 10 units per second.
                if (Movement.sqrMagnitude != 0)
                {

                    Transform T = AssetAdjusterPlane.transform;
                    Movement = T.TransformVector(Movement);
                    Movement = Movement.normalized * Scaling * Time.deltaTime;
                    // Direct and parent edits move the asset itself. The other modes change the
                    // Offset of the component that positions the asset.
                    if ((TranslateMode == TranslateApplyMode.direct) || (TranslateMode == TranslateApplyMode.parent))
                    {
                        SelectedAsset.transform.position += Movement;
                    }
                    else
                    {
                        switch (TranslateMode)
                        {
                            case TranslateApplyMode.followasset:
                                FollowPosition FP1 = (FollowPosition)TranslateApply;
                                // FollowPosition takes its offset in the follower's local frame,
                                // so the world delta is converted into it through the follower's
                                // transform.
                                Vector3 Mvm = FP1.gameObject.transform.InverseTransformVector(Movement);
                                FP1.Offset += Mvm;
                                break;
                            case TranslateApplyMode.followrel:
                                // The DynamicPath offset takes the world-space delta unchanged.
                                DynamicPath D2 = (DynamicPath)TranslateApply;
                                D2.Offset += Movement;
                                break;
                            case TranslateApplyMode.connected:
                                ConnectAssets CA = (ConnectAssets)TranslateApply;
                                // The delta is negated and converted into the connected-to
                                // asset's frame before it is added to the ConnectAssets
                                // offset.
                                Movement = CA.ConnectedTo.transform.InverseTransformVector(-Movement);
                                CA.Offset += Movement;
                                break;
                        }
                    }
                    UpdateTranslateText();
                }
            }

            // In Scale mode, keypad 8/2 grow/shrink along Z and 6/4 along X, in the plane's frame.
            // The rate is multiplied by the current scale's length, so bigger assets change
            // faster.
            if (CurrentMode == EditingMode.Scale)
            {
                float Scaling = ScaleScaling;
                if ((Input.GetKey(KeyCode.LeftShift)) || (Input.GetKey(KeyCode.RightShift)))
                {
                    Scaling *= 10;
                }
                Vector3 Movement = Vector3.zero;
                if (Input.GetKey(KeyCode.Keypad8))
                {
                    Movement.z += 1;
                }
                if (Input.GetKey(KeyCode.Keypad2))
                {
                    Movement.z -= 1;
                }
                if (Input.GetKey(KeyCode.Keypad6))
                {
                    Movement.x += 1;
                }
                if (Input.GetKey(KeyCode.Keypad4))
                {
                    Movement.x -= 1;
                }
                Scaling *= SelectedAsset.transform.localScale.magnitude;
                if (Movement.sqrMagnitude != 0)
                {
                    Transform T = AssetAdjusterPlane.transform;
                    Movement = T.TransformVector(Movement);
                    Movement = Movement.normalized * Scaling * Time.deltaTime;
                    // The world delta is converted into the asset's local frame before being added
                    // to localScale; InverseTransformVector also divides by the asset's scale.
                    Movement = SelectedAsset.transform.InverseTransformVector(Movement);
                    SelectedAsset.transform.localScale += Movement;
                    UpdateScaleText();
                }
                // Keypad plus grows all three axes equally.
                if (Input.GetKey(KeyCode.KeypadPlus))
                {
                    SelectedAsset.transform.localScale += Vector3.one * Scaling * Time.deltaTime;
                    UpdateScaleText();
                }
                // Keypad minus moves each axis toward zero. The step is flipped for negative axes,
                // so -2 becomes -1.99 rather than -2.01.
                if (Input.GetKey(KeyCode.KeypadMinus))
                {
                    Vector3 NewScale = -Vector3.one * Scaling * Time.deltaTime;
                    Vector3 OriginalScale = SelectedAsset.transform.localScale;
                    if (OriginalScale.x < 0)
                    {
                        NewScale.x = -NewScale.x;
                    }
                    if (SelectedAsset.transform.localScale.y < 0)
                    {
                        NewScale.y = -NewScale.y;
                    }
                    if (SelectedAsset.transform.localScale.z < 0)
                    {
                        NewScale.z = -NewScale.z;
                    }
                    SelectedAsset.transform.localScale += NewScale;
                    UpdateScaleText();
                }
            }

            // In Rotate mode, the keypad turns the asset about AssetUp. Dragging turns the Rotator
            // pivot toward the cursor on the adjuster panel.
            if (CurrentMode == EditingMode.Rotate)
            {
                Vector3 Movement = Vector3.zero;
                Vector3 AssetUp = Vector3.zero;
                float Scaling = ScaleScaling;
                if ((Input.GetKey(KeyCode.LeftShift)) || (Input.GetKey(KeyCode.RightShift)))
                {
                    Scaling *= 10;
                }
                Vector3 RA = AssetAdjusterPlane.transform.localRotation.eulerAngles;
                // A plane with zero local X rotation gives -Y as the axis. Otherwise the quadrant
                // of its Y angle picks a horizontal axis: a Y of 180 gives case 2, (0, 0, -1).
                // eulerAngles lie in 0 to 360, so cases 0 to 3 cover every angle.
                if (RA.x == 0)
                {
                    AssetUp = new Vector3(0, -1, 0);
                }
                else
                {
                    switch ((int)(RA.y / 90))
                    {
                        case 0:
                            AssetUp = new Vector3(0, 0, 1);
                            break;
                        case 1:
                            AssetUp = new Vector3(1, 0, 0);
                            break;
                        case 2:
                            AssetUp = new Vector3(0, 0, -1);
                            break;
                        case 3:
                            AssetUp = new Vector3(-1, 0, 0);
                            break;
                    }
                }
                if (Input.GetMouseButtonDown(0))
                {
                    Ray R = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit Hit;
                    if ((!MI_RotatingObject) && (Physics.Raycast(R, out Hit, Mathf.Infinity, ObjectLayer)))
                    {
                        // Pressing on the edited asset starts a rotate drag. A pivot is created at
                        // its position, oriented like the ConnectorGrid's Panel, and the asset is
                        // parented to it, keeping its world pose.
                        if (LastSelected == Hit.collider.gameObject)
                        {
                            MI_SelectedObject = Hit.collider.gameObject;
                            MI_RotatingObject = true;
                            MI_RotateOrigin = MI_SelectedObject.transform.position;
                            MI_RotateBase = MI_SelectedObject.transform.rotation;
                            OrbitalCam.enabled = false;
                            UserInterface.enabled = false;
                            Rotator = new GameObject();
                            Rotator.transform.position = MI_SelectedObject.transform.position;
                            // A ConnectorGrid with a Panel is required on AssetAdjuster.
                            Rotator.transform.rotation = Quaternion.LookRotation(AssetAdjuster.GetComponent<ConnectorGrid>().Panel.transform.forward, AssetAdjuster.GetComponent<ConnectorGrid>().Panel.transform.up);
                            oldParent = MI_SelectedObject.transform.parent;
                            MI_SelectedObject.transform.SetParent(Rotator.transform, true);

                            UpdateRotateText();
                        }
                    }
                }

                if (MI_RotatingObject)
                {
                    Ray R = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit[] Hits = Physics.RaycastAll(R, 1000, PanelLayer);
                    foreach (RaycastHit Hit in Hits) {
                        // Here a hit counts when the collider's top-level root is AssetAdjuster.
                        // The pivot looks at the hit point while keeping its current up, and the
                        // child asset turns with it.
                        if ((Hit.collider.gameObject.transform.root.gameObject == AssetAdjuster) && (MI_SelectedObject != null))
                        {
                            HitPanel = Hit.collider.gameObject;
                            MI_RotateUp = Hit.normal;
                            Vector3 Pos = Hit.point;
                            Rotator.transform.LookAt(Pos, Rotator.transform.up);
                            break;
                        }
                    }
                }


                if (Input.GetMouseButtonUp(0))
                {
                    if (MI_RotatingObject)
                    {
                        // The asset goes back to its own parent with its new world rotation before
                        // the pivot is destroyed.
                        MI_SelectedObject.transform.SetParent(oldParent, true);

                        OrbitalCam.enabled = true;
                        UserInterface.enabled = true;
                        MI_RotatingObject = false;
                        MI_SelectedObject = null;
                        UpdateTranslateText();
                        GameObject.Destroy(Rotator);
                    }
                }



                // With Ctrl held, each press of keypad 4 or 6 turns exactly 45 degrees about
                // AssetUp.
                if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                {
                    if (Input.GetKeyDown(KeyCode.Keypad4))
                    {
                        Movement += AssetUp * 45f;
                    }
                    if (Input.GetKeyDown(KeyCode.Keypad6))
                    {
                        Movement -= AssetUp * 45f;
                    }
                }
                else
                {

                    // Without Ctrl, holding the key turns ScaleScaling × 5 degrees every frame,
                    // ten times more with Shift: 0.05 or 0.5 degrees per frame when ScaleScaling
                    // is 0.01.
                    if (Input.GetKey(KeyCode.Keypad4))
                    {
                        Movement += AssetUp * (Scaling * 5);
                    }
                    if (Input.GetKey(KeyCode.Keypad6))
                    {
                        // Keypad 6 reverses the axis, so 4 and 6 turn in opposite directions.
                        AssetUp.x = -AssetUp.x;
                        AssetUp.y = -AssetUp.y;
                        AssetUp.z = -AssetUp.z;
                        Movement += AssetUp * (Scaling * 5);
                    }
                }
                if (Movement.sqrMagnitude != 0)
                {
                    // Direct and parent edits rotate the transform about its local axes. The other
                    // modes add the Euler delta to the positioning component's ROffset.
                    if ((TranslateMode == TranslateApplyMode.direct) || (TranslateMode == TranslateApplyMode.parent))
                    {
                        SelectedAsset.transform.Rotate(Movement);
                    }
                    else
                    {
                        switch (TranslateMode)
                        {
                            case TranslateApplyMode.followasset:
                                FollowPosition FP1 = (FollowPosition)TranslateApply;
                                FP1.ROffset += Movement;
                                break;
                            case TranslateApplyMode.followrel:
                                DynamicPath D2 = (DynamicPath)TranslateApply;
                                D2.ROffset += Movement;
                                break;
                            case TranslateApplyMode.connected:
                                ConnectAssets CA = (ConnectAssets)TranslateApply;
                                CA.ROffset += Movement;
                                break;
                        }
                    }
                    UpdateRotateText();
                }
            }

            // Keypad Enter ungroups each extra item (unhighlight, return to its old parent at its
            // current world pose) and saves it, then saves the edited asset.
            if (Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                while (AdditionalItems.Count > 0)
                {
                    AdditionalItem AI = AdditionalItems[0];
                    Identity ID = AI.Object.GetComponent<Identity>();
                    if (ID != null)
                    {
                        ScriptSystem2.Run(DataCore.GetCore(), "<script><unhighlight Target=\"#" + ID.ARDIID + "\" /></script>");
                    }

                    AI.Object.transform.SetParent(AI.OldParent);

                    SaveDetails(AI.Object);
                    AdditionalItems.Remove(AdditionalItems[0]);
                }
                SaveDetails(SelectedAsset);
            }
        }
    }

    /// <summary>
    /// Removes the first and last characters, which strips the brackets from Vector3 text:
    /// "(1.0000, 2.0000, 3.0000)" becomes "1.0000, 2.0000, 3.0000".
    /// </summary>
    string Shave(string S)
    {
        return S.Substring(1, S.Length - 2);
    }

    void SaveDetails(GameObject SelectedAsset)
    {
        // An extra item is saved with its own attach mode and offsets, not the main selection's.
        TranslateApplyMode Mode = TranslateMode;
        // TranslateApply is saved here because GetTranslateMode may re-point it at the extra
        // item's component; it is put back at the end.
        MonoBehaviour Apply = TranslateApply;
        if (AdditionalItems.Exists(A => A.Object == SelectedAsset))
        {
            Mode = GetTranslateMode(SelectedAsset);
        }
        // The world pose is read first. Store then re-snapshots this object, making it
        // LastSelected with a green highlight, so a later Revert returns to the saved state.
        Vector3 Position = SelectedAsset.transform.position;
        Quaternion Rotation = SelectedAsset.transform.rotation;
        // World scale is used, so the scale of any parent is included.
        Vector3 Scale = SelectedAsset.transform.lossyScale;
        Store(SelectedAsset);
        if (Mode == TranslateApplyMode.parent)
        {
            // Parent mode sends the local position and rotation instead of the world ones.
            Position = SelectedAsset.transform.localPosition;
            Rotation = SelectedAsset.transform.localRotation;
        }
        EnvironmentConstraints EC = DataCore.GetCore().GetComponent<EnvironmentConstraints>();
        // The Unity Y axis becomes the server's third component, and Z becomes the second, negated
        // when InvertY is set, with the offsets added. With offsets 100 and 200 and position (1,
        // 2, 3), not inverted, the result is (101, 203, 2).
        if (OptimisedEnvBuild.InvertY)
        {
            Position = new Vector3((float)EnvironmentConstraints.OffsetX + Position.x, (float)EnvironmentConstraints.OffsetY - Position.z, Position.y);
        }
        else
        {
            Position = new Vector3((float)EnvironmentConstraints.OffsetX + Position.x, (float)EnvironmentConstraints.OffsetY + Position.z, Position.y);
        }
        OriginalScaling OS = SelectedAsset.GetComponent<OriginalScaling>();
        if (OS != null)
        {
            // Scale is sent as multiples of OriginalScale, matching what the scale panel shows.
            Scale = new Vector3(Scale.x / OS.OriginalScale.x, Scale.y / OS.OriginalScale.y, Scale.z / OS.OriginalScale.z);
        }
        object[] paras = new object[5];
        Identity ID = SelectedAsset.GetComponent<Identity>();
        // An object without its own Identity takes the first direct child that has one.
        if (ID == null)
        {
            for (int i = 0; i < SelectedAsset.transform.childCount; i++)
            {
                ID = SelectedAsset.transform.GetChild(i).gameObject.GetComponent<Identity>();
                if (ID != null)
                {
                    break;
                }
            }
        }
        // The order of paras matches the fields SavePosition reads: id, position, rotation, scale,
        // offsets.
        paras[0] = ID.ARDIID;
        // Four decimal places, since Unity's default Vector3 text rounds to one.
        paras[1] = Shave(Position.ToString("F4"));
        // Rotation is sent as Euler degrees, in the same four-decimal form.
        paras[2] = Shave(Rotation.eulerAngles.ToString("F4"));
        paras[3] = Shave(Scale.ToString("F4"));
        // Offsets stay empty in direct mode. Otherwise they are "offset|rotation offset", for
        // example "0.0000, 1.0000, 0.0000|0.0000, 90.0000, 0.0000".
        paras[4] = "";
        if (Mode != TranslateApplyMode.direct)
        {
            switch (Mode)
            {
                case TranslateApplyMode.followasset:
                    FollowPosition F = (FollowPosition)TranslateApply;
                    paras[4] = Shave(F.Offset.ToString("F4")) + "|" + Shave(F.ROffset.ToString("F4"));
                    break;
                case TranslateApplyMode.followrel:
                    DynamicPath D = (DynamicPath)TranslateApply;
                    paras[4] = Shave(D.Offset.ToString("F4")) +"|"+ Shave(D.ROffset.ToString("F4"));
                    break;
                case TranslateApplyMode.connected:
                    ConnectAssets C = (ConnectAssets)TranslateApply;
                    paras[4] = Shave(C.Offset.ToString("F4")) +"|"+ Shave(C.ROffset.ToString("F4"));
                    break;
                case TranslateApplyMode.parent:
                    paras[4] = Shave(SelectedAsset.transform.localPosition.ToString("F4")) +"|"+ Shave(SelectedAsset.transform.localRotation.eulerAngles.ToString("F4"));
                    break;

            }
        }
        TranslateApply = Apply;
        // The save runs asynchronously, and the server's reply is only logged.
        StartCoroutine(SavePosition(paras));
    }

    public void Revert()
    {
        // A rotation drag still under way puts its item back on its own parent first.
        if (MI_RotatingObject)
        {
            MI_SelectedObject.transform.SetParent(oldParent, true);
            GameObject.Destroy(Rotator);
        }
        // Restoring LastSelected while the extra items are still its children moves them along
        // with it. Only afterwards are they returned to their own parents.
        if (LastSelected != null)
        {
            Identity ID = LastSelected.GetComponent<Identity>();
            if (ID != null)
            {
                ScriptSystem2.Run(DataCore.GetCore(), "<script><unhighlight Target=\"#" + ID.ARDIID + "\" /></script>");
            }
            GameObject T = LastSelected;
            T.transform.localPosition = OldPosition;
            T.transform.localRotation = OldRotation;
            T.transform.localScale = OldScale;
            ID = T.GetComponent<Identity>();
            if (ID != null)
            {
                ScriptSystem2.Run(DataCore.GetCore(), "<script><unhighlight Target=\"#" + ID.ARDIID + "\" /></script>");
            }
        }

        // Each item is unhighlighted and reparented at its current world pose; its stored old
        // position and scale aren't applied here.
        while (AdditionalItems.Count > 0)
        {
            AdditionalItem AI = AdditionalItems[0];
            Identity ID = AI.Object.GetComponent<Identity>();
            if (ID != null)
            {
                ScriptSystem2.Run(DataCore.GetCore(), "<script><unhighlight Target=\"#" + ID.ARDIID + "\" /></script>");
            }
            AI.Object.transform.SetParent(AI.OldParent);
            AdditionalItems.Remove(AdditionalItems[0]);
        }

        // The UI is restored and any drag in progress is ended. The lines, ghost and highlight
        // materials are put back as they are on mouse release.
        UserInterface.ShowControls();
        ReloadOnSave = false;
        Line.enabled = false;
        Line2.enabled = false;
        if (MI_MovingObject || MI_RotatingObject)
        {
            OrbitalCam.enabled = true;
            UserInterface.enabled = true;
            MI_MovingObject = false;
            MI_RotatingObject = false;
            MI_SelectedObject = null;
            if (SnapIndicator.activeSelf)
            {
                SnapIndicator.SetActive(false);
            }
            if (target != null)
            {
                target.GetComponent<MeshRenderer>().material = OldMaterial;
                if (targetNeighbour != null)
                {
                    targetNeighbour.GetComponent<MeshRenderer>().material = OldMaterialNeighbour;
                }
            }
        }
    }

    /// <summary>
    /// Saves the edited asset, then ungroups and saves each extra item, and ends any drag. The edit
    /// mode itself stays active.
    /// </summary>
    public void Save()
    {
        SaveDetails(LastSelected);
        while (AdditionalItems.Count > 0)
        {
            AdditionalItem AI = AdditionalItems[0];
            Identity ID = AI.Object.GetComponent<Identity>();
            if (ID != null)
            {
                ScriptSystem2.Run(DataCore.GetCore(), "<script><unhighlight Target=\"#" + ID.ARDIID + "\" /></script>");
            }
            AI.Object.transform.SetParent(AI.OldParent);
            SaveDetails(AI.Object);
            AdditionalItems.Remove(AdditionalItems[0]);
        }

        UserInterface.ShowControls();
        Line.enabled = false;
        Line2.enabled = false;
        if (MI_MovingObject || MI_RotatingObject)
        {
            OrbitalCam.enabled = true;
            UserInterface.enabled = true;
            MI_MovingObject = false;
            MI_RotatingObject = false;
            MI_SelectedObject = null;
            if (SnapIndicator.activeSelf)
            {
                SnapIndicator.SetActive(false);
            }
            if (target != null)
            {
                target.GetComponent<MeshRenderer>().material = OldMaterial;
                if (targetNeighbour != null)
                {
                    targetNeighbour.GetComponent<MeshRenderer>().material = OldMaterialNeighbour;
                }
            }
        }
        ReloadOnSave = false;
    }

    /// <summary>
    /// Snapshots G's local transform for Revert, moves the highlight from the previous LastSelected
    /// to G in green, and makes G the LastSelected. A null G only unhighlights and clears
    /// LastSelected.
    /// </summary>
    public void Store(GameObject G)
    {
        if (G != null)
        {
            OldPosition = G.transform.localPosition;
            OldRotation = G.transform.localRotation;
            OldScale = G.transform.localScale;
        }
        if (LastSelected != null)
        {
            Identity ID = LastSelected.GetComponent<Identity>();
            if (ID != null)
            {
                ScriptSystem2.Run(DataCore.GetCore(), "<script><unhighlight Target=\"#" + ID.ARDIID + "\" /></script>");
            }
        }
        LastSelected = G;
        if (LastSelected != null)
        {
            Identity ID = LastSelected.GetComponent<Identity>();
            if (ID != null)
            {
                ScriptSystem2.Run(DataCore.GetCore(), "<script><highlight Target=\"#" + ID.ARDIID + "\" Color=\"0,255,0\" /></script>");
            }
        }
    }

    /// <summary>
    /// Posts the five values as a form to the setlocation API path on the server named by WebURL
    /// and waits for the reply.
    /// </summary>
    IEnumerator SavePosition(object[] para)
    {
        Debug.Log("Saving Position Information");
        string ServerName = DataCore.GetCore().GetComponent<ARDIServer>().WebURL;
        WWWForm WF = new WWWForm();
        // This cast unboxes, so it succeeds only when the stored id is an int.
        WF.AddField("id", (int)para[0]);
        WF.AddField("position", (string)para[1]);
        WF.AddField("rotation", (string)para[2]);
        WF.AddField("scale", (string)para[3]);
        WF.AddField("offsets", (string)para[4]);
        WWW www = new WWW("http://" + ServerName + "/api/setlocation", WF);
        yield return www;
        Debug.Log("Saved Item Position - " + www.text);
        www.Dispose();
    }

    /// <summary>
    /// A linear scan of PossibleFriends. The strict &lt; keeps the first of equally near
    /// candidates, and an empty array returns null.
    /// </summary>
    public GameObject FindNearestNeighbour(GameObject thisObject, GameObject Except = null)
    {
        float Distance = Mathf.Infinity;
        GameObject Nearest = null;
        foreach (Tagged F in PossibleFriends)
        {

            if ((Vector3.Distance(thisObject.transform.position, F.gameObject.transform.position) < Distance) && (F.gameObject != thisObject) && (F.gameObject != Except))
            {
                Distance = Vector3.Distance(thisObject.transform.position, F.gameObject.transform.position);
                Nearest = F.gameObject;
            }
        }
        return Nearest;
    }
    /// <summary>
    /// Like FindNearestNeighbour, but candidates must also be identical to tag according to
    /// Tagged.IsIdentical.
    /// </summary>
    public GameObject FindNearestIdenticalNeighbour(GameObject thisObject, Tagged tag, GameObject Except = null)
    {
        float Distance = Mathf.Infinity;
        GameObject Nearest = null;
        foreach (Tagged F in PossibleFriends)
        {
            if ((Vector3.Distance(thisObject.transform.position, F.gameObject.transform.position) < Distance) && (F.gameObject != thisObject) && (F.gameObject != Except) && (F.IsIdentical(tag)))
            {
                Distance = Vector3.Distance(thisObject.transform.position, F.gameObject.transform.position);
                Nearest = F.gameObject;
            }
        }
        return Nearest;
    }
    /// <summary>
    /// thisPoint's Y is replaced by each candidate's Y before measuring, so only horizontal
    /// distance counts. (0,5,0) against (3,0,4) measures 5.
    /// </summary>
    public GameObject FindNearestIdenticalNeighbour(Vector3 thisPoint, Tagged tag, GameObject Except = null)
    {
        float Distance = Mathf.Infinity;
        GameObject Nearest = null;
        foreach (Tagged F in PossibleFriends)
        {
            
            thisPoint.y = F.gameObject.transform.position.y;
            if ((Vector3.Distance(thisPoint, F.gameObject.transform.position) < Distance) && (F.gameObject != Except) && (F.IsIdentical(tag)))
            {
                Distance = Vector3.Distance(thisPoint, F.gameObject.transform.position);
                Nearest = F.gameObject;
            }
        }
        return Nearest;
    }

    /// <summary>
    /// The version used while dragging. It searches only the given colliders, skips those without
    /// Tagged and measures horizontal distance as above.
    /// </summary>
    public GameObject FindNearestIdenticalNeighbour(Vector3 thisPoint, Tagged tag, Collider[] Subset, GameObject Except = null)
    {
        float Distance = Mathf.Infinity;
        GameObject Nearest = null;
        foreach (Collider C in Subset)
        {
            thisPoint.y = C.gameObject.transform.position.y;
            Tagged F = C.GetComponent<Tagged>();
            
            if (F == null)
            {
                continue;
            }
            if ((Vector3.Distance(thisPoint, C.gameObject.transform.position) < Distance) && (C.gameObject != Except) && (F.IsIdentical(tag)))
            {
                Distance = Vector3.Distance(thisPoint, C.gameObject.transform.position);
                Nearest = C.gameObject;
            }
        }
        return Nearest;
    }

    /// <summary>
    /// Candidates qualify when GetComparedStrength exceeds threshold; equal strength doesn't count.
    /// </summary>
    public GameObject FindNearestIdenticalNeighbour(GameObject thisObject, Tagged tag, int threshold, GameObject Except = null)
    {
        float Distance = Mathf.Infinity;
        GameObject Nearest = null;
        foreach (Tagged F in PossibleFriends)
        {

            if ((Vector3.Distance(thisObject.transform.position, F.gameObject.transform.position) < Distance) && (F.gameObject != thisObject) && (F.gameObject != Except) && (F.GetComparedStrength(tag) > threshold))
            {
                Distance = Vector3.Distance(thisObject.transform.position, F.gameObject.transform.position);
                Nearest = F.gameObject;
            }
        }
        return Nearest;
    }
    /// <summary>
    /// Measures full 3D distance, and skips candidates sitting exactly on thisPoint.
    /// </summary>
    public GameObject FindNearestIdenticalNeighbour(Vector3 thisPoint, Tagged tag, int threshold, GameObject Except = null)
    {
        float Distance = Mathf.Infinity;
        GameObject Nearest = null;
        foreach (Tagged F in PossibleFriends)
        {
            if ((Vector3.Distance(thisPoint, F.gameObject.transform.position) < Distance) && (F.gameObject.transform.position != thisPoint) && (F.gameObject != Except) && (F.GetComparedStrength(tag) > threshold))
            {
                Distance = Vector3.Distance(thisPoint, F.gameObject.transform.position);
                Nearest = F.gameObject;
            }
        }
        return Nearest;
    }

    /// <summary>
    /// Same rule as the threshold point version, but over the given colliders, skipping any without
    /// Tagged.
    /// </summary>
    public GameObject FindNearestIdenticalNeighbour(Vector3 thisPoint, Tagged tag, int threshold, Collider[] SubSet, GameObject Except = null)
    {
        float Distance = Mathf.Infinity;
        GameObject Nearest = null;
        foreach (Collider C in SubSet)
        {

            Tagged F = C.GetComponent<Tagged>();
            if (F == null)
            {
                continue;
            }
            if ((Vector3.Distance(thisPoint, C.gameObject.transform.position) < Distance) && (C.gameObject.transform.position != thisPoint) && (C.gameObject != Except) && (F.GetComparedStrength(tag) > threshold))
            {
                Distance = Vector3.Distance(thisPoint, C.gameObject.transform.position);
                Nearest = C.gameObject;
            }
        }
        return Nearest;
    }

    /// <summary>
    /// Entry point for the toggle key. It highlights the current base selection green and
    /// unhighlights LastSelected, then either ends editing or starts Translate, in the same way as
    /// SwitchToEditMode.
    /// </summary>
    public void Activate()
    {
        UserInterface.HideControls();
        GameObject SelectedAsset = GetBase(UserInterface.GetSelection());
        Identity ID = null;
        if (SelectedAsset != null)
        {
            ID = SelectedAsset.GetComponent<Identity>();
        }
        if (ID != null)
        {
            ScriptSystem2.Run(DataCore.GetCore(), "<script><highlight Target=\"#" + ID.ARDIID + "\" Color=\"0,255,0\" /></script>");
        }
        if (LastSelected != null)
        {
            Identity IDC = LastSelected.GetComponent<Identity>();
            if (IDC != null)
            {
                ScriptSystem2.Run(DataCore.GetCore(), "<script><unhighlight Target=\"#" + IDC.ARDIID + "\" /></script>");
            }
        }

        if (SelectedAsset == null)
        {
            SetMode(EditingMode.None);
        }
        else if (CurrentMode != EditingMode.None)
        {
            SetMode(EditingMode.None);
        }
        else
        {
            SetMode(EditingMode.Translate);
        }
    }

    /// <summary>
    /// None means not editing. SetMode and Update branch on the other values.
    /// </summary>
    public enum EditingMode { None, Translate, Rotate, Scale, Connect, Copy, Relocate}
}
