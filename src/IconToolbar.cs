/*
 * Runs a toolbar of visual-option switches for voxels, bar chart, change notices,
 * picture-in-picture and alarms. Each instance toggle flips its setting on DMB, Perspective.PIP,
 * Changes or Pointers and colours its icon green for on and red for off. While CollabConnection is
 * broadcasting, each toggle also sends a RUNSCRIPT setoption message whose option names match the
 * ones the static SetOption accepts. SetOption applies a named state directly through Instance and
 * sends nothing, so it needs Start to have run first. Toggle shows or hides the row of icons, and
 * ShowHelpText/ReleaseHelpText share a counter so nested help requests can overlap.
 */
using UnityEngine;
using UnityEngine.UI;
using MumbleProtocol;
public class IconToolbar : MonoBehaviour
{
    public Image ToggleVoxel;
    public Image ToggleBarChart;
    public Image ToggleChanceNotice;
    public Image TogglePictureInPicture;
    public Image ToggleAlarms;
    public PerspectiveUI Perspective;
    public DisplayModeBase DMB;
    public Text HelpText;
    public PointerOverlayUI Pointers;
    public ChangeOverlay Changes;
    /// <summary>
    /// Number of ShowHelpText calls not yet matched by a ReleaseHelpText call; it never stays below
    /// zero.
    /// </summary>
    int Shown = 0;
    /// <summary>
    /// The most recently started toolbar; SetOption reads every option through it.
    /// </summary>
    public static IconToolbar Instance;
    // Start is called before the first frame update
    void Start()
    {
        // Set in Start, so calling the static SetOption before any toolbar has started
        // dereferences a null Instance.
        Instance = this;
    }

    /// <summary>
    /// Does nothing while Scenario.LockUI is true. Otherwise it reports "VisualOptionsClicked" to
    /// Scenario when one exists, broadcasts TOGGLETOOLBAR when broadcasting, and then flips the
    /// icon row.
    /// </summary>
    public void Toggle()
    {
        if ((Scenario.LockUI == false))
        {

            if(Scenario.Instance != null)
            {
                Scenario.ActionComplete("VisualOptionsClicked");
            }
            if (CollabConnection.Instance != null)
            {
                if (CollabConnection.Instance.IsBroadcasting == true)
                {
                    CollabConnection.Instance.BroadcastToGroup("TOGGLETOOLBAR^0");
                }
            }
            // The icon row is the parent of ToggleVoxel, so every icon is shown or hidden
            // together.
            GameObject G = this.ToggleVoxel.transform.parent.gameObject;
            if (G.activeSelf == false)
            {
                G.SetActive(true);
                // The toolbar's own RectTransform turns to 180 degrees while the row is open and
                // back to 0 when it is closed, so its rotation follows the row state.
                this.gameObject.GetComponent<RectTransform>().localRotation = Quaternion.Euler(0, 0, 180);
            }
            else
            {

                G.SetActive(false);
                this.gameObject.GetComponent<RectTransform>().localRotation = Quaternion.Euler(0, 0, 0);
            }
        }
    }

    /// <summary>
    /// Each call adds one to Shown, so each caller needs its own matching ReleaseHelpText before
    /// the text is cleared.
    /// </summary>
    public void ShowHelpText(string S)
    {
        this.Shown++;
        this.HelpText.text = S;
        this.HelpText.gameObject.SetActive(true);
        RectTransform R = this.ToggleVoxel.transform.parent.gameObject.GetComponent<RectTransform>();
        R.sizeDelta = new Vector2(R.sizeDelta.x, 50);
    }
    /// <summary>
    /// Clears the text only when the last outstanding request is released. For example, two
    /// ShowHelpText calls and one release leave Shown at 1 and the text unchanged. Extra releases
    /// are clamped back to 0.
    /// </summary>
    public void ReleaseHelpText()
    {
        this.Shown--;
        if (this.Shown <= 0)
        {
            this.Shown = 0;
            this.HelpText.text = string.Empty;
            RectTransform R = this.ToggleVoxel.transform.parent.gameObject.GetComponent<RectTransform>();
            R.sizeDelta = new Vector2(R.sizeDelta.x, 50);
        }
    }


    /// <summary>
    /// Flips Changes.enabled, then recolours the icon and broadcasts Mode True or False to match
    /// the new state.
    /// </summary>
    public void ChangeMonitor()
    {
        if (this.Changes.enabled==false) {
            this.Changes.enabled = true;
            this.ToggleChanceNotice.color = Color.green;
            if (CollabConnection.Instance.IsBroadcasting == true)
            {
                CollabConnection.Instance.BroadcastToGroup("RUNSCRIPT^<setoption Option=\"change\" Mode=\"True\" />");
            }
        } else
        {
            this.Changes.enabled = false;
            this.ToggleChanceNotice.color = Color.red;
            if (CollabConnection.Instance.IsBroadcasting == true)
            {
                CollabConnection.Instance.BroadcastToGroup("RUNSCRIPT^<setoption Option=\"change\" Mode=\"False\" />");
            }
        }
    }

    public void Alarms() {
        // Both always and normalonly count as on and switch to never. Every other mode becomes
        // always, so this toggle never returns to normalonly.
        if ((this.Pointers.Alarms == PointerOverlayUI.AlarmMode.always)||(this.Pointers.Alarms==PointerOverlayUI.AlarmMode.normalonly)) {
            this.Pointers.Alarms = PointerOverlayUI.AlarmMode.never;
            this.ToggleAlarms.color = Color.red;
            if (CollabConnection.Instance.IsBroadcasting == true)
            {
                CollabConnection.Instance.BroadcastToGroup("RUNSCRIPT^<setoption Option=\"alarm\" Mode=\"False\" />");
            }
        } else
        {
            this.Pointers.Alarms = PointerOverlayUI.AlarmMode.always;
            this.ToggleAlarms.color = Color.green;
            if (CollabConnection.Instance.IsBroadcasting == true)
            {
                CollabConnection.Instance.BroadcastToGroup("RUNSCRIPT^<setoption Option=\"alarm\" Mode=\"True\" />");
            }
        }
    }

    public void PictureInPicture()
    {
        if (this.Perspective.PIP.activeSelf == false) {
            this.Perspective.PIP.SetActive(true);
            this.TogglePictureInPicture.color = Color.green;
            if (CollabConnection.Instance.IsBroadcasting == true)
            {
                CollabConnection.Instance.BroadcastToGroup("RUNSCRIPT^<setoption Option=\"pip\" Mode=\"True\" />");
            }
        } else
        {
            this.Perspective.PIP.SetActive(false);
            this.TogglePictureInPicture.color = Color.red;
            if (CollabConnection.Instance.IsBroadcasting == true)
            {
                CollabConnection.Instance.BroadcastToGroup("RUNSCRIPT^<setoption Option=\"pip\" Mode=\"False\" />");
            }
        }
    }
    /// <summary>
    /// Forces the state to t. It first sets PIP to the opposite of t and then toggles, so the state
    /// ends at t and is broadcast. For example, t = true makes PIP inactive, then the toggle
    /// activates it, turns the icon green and sends Mode True.
    /// </summary>
    public void PictureInPicture(bool t)
    {
        this.Perspective.PIP.SetActive(!t);
        this.PictureInPicture();
    }


    public void BarChart() {
        if (this.DMB.BarchartMode == true) {
            this.DMB.BarchartMode = false;
            this.ToggleBarChart.color = Color.red;
            if (CollabConnection.Instance.IsBroadcasting == true)
            {
                CollabConnection.Instance.BroadcastToGroup("RUNSCRIPT^<setoption Option=\"chart\" Mode=\"False\" />");
            }
        } else
        {
            this.DMB.BarchartMode = true;
            this.ToggleBarChart.color = Color.green;
            if (CollabConnection.Instance.IsBroadcasting == true)
            {
                CollabConnection.Instance.BroadcastToGroup("RUNSCRIPT^<setoption Option=\"chart\" Mode=\"True\" />");
            }
        }
    }
    /// <summary>
    /// Works the same way as PictureInPicture(bool): BarchartMode is set to !t, and the toggle then
    /// sets it to t, recolours the icon and broadcasts.
    /// </summary>
    public void BarChart(bool t)
    {
        this.DMB.BarchartMode = !t;
        this.BarChart();
    }

    /// <summary>
    /// Flips DMB.Voxelise, recolours the icon and broadcasts the new state.
    /// </summary>
    public void Voxel() {
        if (this.DMB.Voxelise == true)
        {
            this.DMB.Voxelise = false;
            this.ToggleVoxel.color = Color.red;
            if (CollabConnection.Instance.IsBroadcasting == true)
            {
                CollabConnection.Instance.BroadcastToGroup("RUNSCRIPT^<setoption Option=\"voxel\" Mode=\"False\" />");
            }
        } else
        {
            this.DMB.Voxelise = true;
            this.ToggleVoxel.color = Color.green;
            if (CollabConnection.Instance.IsBroadcasting == true)
            {
                CollabConnection.Instance.BroadcastToGroup("RUNSCRIPT^<setoption Option=\"voxel\" Mode=\"True\" />");
            }
        }
    }
    /// <summary>
    /// The option name is matched without regard to case, and names not listed fall through and
    /// change nothing. Unlike the instance toggles, this sends no broadcast.
    /// </summary>
    public static void SetOption(string Option, bool Mode)
    {
        IconToolbar IC = IconToolbar.Instance;
        switch (Option.ToLower()) {
            case "voxel":
                if (Mode == true)
                {
                    IC.DMB.Voxelise = true;
                    IC.ToggleVoxel.color = Color.green;
                }
                else
                {
                    IC.DMB.Voxelise = false;
                    IC.ToggleVoxel.color = Color.red;
                }
                break;
            case "pip":
                if (Mode == true)
                {
                    IC.Perspective.PIP.SetActive(true);
                    IC.TogglePictureInPicture.color = Color.green;
                }
                else
                {
                    IC.Perspective.PIP.SetActive(false);
                    IC.TogglePictureInPicture.color = Color.red;
                }
                break;
            // "alert" and "alarm" are aliases. Mode true selects always, never normalonly.
            case "alert":
            case "alarm":
                if (Mode == true)
                {
                    IC.Pointers.Alarms = PointerOverlayUI.AlarmMode.always;
                    IC.ToggleAlarms.color = Color.green;
                }
                else
                {
                    IC.Pointers.Alarms = PointerOverlayUI.AlarmMode.never;
                    IC.ToggleAlarms.color = Color.red;
                }
                break;
            case "change":
                if (Mode == true)
                {
                    IC.Changes.enabled = true;
                    IC.ToggleChanceNotice.color = Color.green;
                    
                }
                else
                {
                    IC.Changes.enabled = false;
                    IC.ToggleChanceNotice.color = Color.red;
                }
                break;
            case "chart":
                if (Mode == true)
                {
                    IC.DMB.BarchartMode = true;
                    IC.ToggleBarChart.color = Color.green;
                }
                else
                {
                    IC.DMB.BarchartMode = false;
                    IC.ToggleBarChart.color = Color.red;
                }
                break;
        }
    }


}
