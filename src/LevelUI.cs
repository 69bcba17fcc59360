/*
 * Manages a set of named layers that slide away along MovementDir and fade out when muted, then
 * slide back and fade in when restored. AddLevel registers layers and keeps them sorted by name.
 * RefreshList, which runs on UIIn and UIRestore, builds a solo button and a mute button for each
 * layer plus an "All Levels" pair named "*". SoloLevel, MuteLevel, RestoreAll, DockAll and
 * QuickHide only change each LevelDetail's State and set its Timer to a start time. Update turns
 * the time elapsed since then into eased 0–1 progress over one second and applies the position and
 * transparency for the layer type. The button-updating methods read each layer's MuteButton, so
 * RefreshList must have run after the layers were added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using MumbleProtocol;

public class LevelUI : UITransition
{
    public class LevelDetail : System.IComparable<LevelDetail>
    {
        public enum LayerType:int {
            mesh =0,
            image=1,
            vector=2,
            effect=3,
            photo=4
        }
        public enum StateName: int {
            inpos = 0,
            movingout = 1,
            movingin = 2,
            outpos=3
        }
        public string Name;
        public GameObject Obj;
        public StateName State;
        /// <summary>
        /// -1 means the layer is not animating. Any other value is the Time.time from which
        /// progress is measured, and it may be shifted into the past to jump ahead.
        /// </summary>
        public float Timer = -1;
        public LayerType Style;


        /// <summary>
        /// The resting local position captured when the layer is created. Update always offsets
        /// from this point, so the object must be in place when it is added.
        /// </summary>
        public Vector3 InitialPoint;
        public GameObject MuteButton;
        public GameObject SoloButton;
        /// <summary>
        /// Filled by AddLevel from the material. The mesh fade keeps this colour's RGB and scales
        /// its alpha.
        /// </summary>
        public Color InitialColor = Color.white;
        public LevelDetail(string N, GameObject G)
        { 
            this.Name = N;
            this.Obj = G;
            if (G != null)
            {
                this.InitialPoint = G.transform.localPosition;
            }
            else { this.InitialPoint = Vector3.zero; }
        }

        /// <summary>
        /// Culture-sensitive comparison of names. LevelDict.Sort uses it, so button rows follow
        /// name order, and the integer indexes taken by GetLevel and ToggleLevel are positions in
        /// that sorted order.
        /// </summary>
        public int CompareTo(LevelDetail other)
        {
            return this.Name.CompareTo(other.Name);
        }
    }
    /// <summary>
    /// MovementDir * TotalTravel is the full offset of a fully-out layer. For example, down * 200
    /// places it 200 units below InitialPoint.
    /// </summary>
    public Vector3 MovementDir = Vector3.down;
    List<LevelDetail> LevelDict = new List<LevelDetail>();
    public GameObject ScrollPanel;
    public GameObject MuteButton;
    public GameObject SoloButton;
    public float TotalTravel = 200;
    /// <summary>
    /// Captured once, on the first RefreshList that has levels, so later resizes start from the
    /// panel's original height instead of adding up.
    /// </summary>
    Vector2 OriginalSize = Vector2.zero;
    /// <summary>
    /// Every button clone made by RefreshList; all of them are destroyed and rebuilt on each
    /// refresh.
    /// </summary>
    List<GameObject> DynamicButtons = new List<GameObject>();
    float AnimTiming = -1;

    /// <summary>
    /// RGB used when fading image layers.
    /// </summary>
    Color BaseColor = Color.green;
    /// <summary>
    /// One-shot receiver for the LevelSelected message. SoloLevel clears it after every call.
    /// </summary>
    [HideInInspector]
    public GameObject Notify;

    Vector2 AnimDistance;
    Vector3 AnimFromPosition;
    Vector3 AnimToPosition;
    Quaternion AnimFromRotation;
    Quaternion AnimToRotation;
    public bool Floorplans;
    private VEMouseUI UI;

    public int GetLevelCount()
    {
        return this.LevelDict.Count;
    }
    public LevelDetail GetLevel(int x)
    {
        return this.LevelDict[x];
    }
    /// <summary>
    /// Toggles a level by integer. 
    /// </summary>
    /// <param name="tg">Integer value for which level to toggle on or off</param>
    public void ToggleLevel(int tg)
    {
        // The index is turned back into a name, and MuteLevel flips every layer carrying that
        // name, so duplicate names toggle together.
        this.MuteLevel(this.LevelDict[tg].Name);
    }
    public int LevelCount()
    {
        return this.LevelDict.Count;
    }
    /// <summary>
    /// Sets Timer one second in the past, so the next Update computes progress above 1, clamps it
    /// and places the layer fully out at once. Only the first layer with a matching name is
    /// affected, and its button is not touched.
    /// </summary>
    public void QuickHide(string LevelName)
    {
        for (int i = 0; i < this.LevelDict.Count; i++)
        {
            if (this.LevelDict[i].Name == LevelName) {
                this.LevelDict[i].Timer = Time.time-1;
                this.LevelDict[i].State = LevelDetail.StateName.movingout;
                break;
            }
        }
    }
    /// <summary>
    /// New layers start at State inpos with Timer -1, so they are not animated. For a mesh layer
    /// the first MeshRenderer among G and its children is read; for a photo layer only G's own
    /// renderer is read. _TintColor is checked after _Color, so it wins when the material has both.
    /// Other layer types keep white. G must not be null.
    /// </summary>
    public void AddLevel(GameObject G, string Name, LevelDetail.LayerType Style= LevelDetail.LayerType.mesh)
    {
        this.LevelDict.Add(new LevelDetail(Name, G));
        this.LevelDict[LevelDict.Count - 1].Style = Style;
        MeshRenderer MR = G.GetComponentInChildren<MeshRenderer>();
        switch (Style)
        {
            case LevelDetail.LayerType.mesh:
                if (MR != null)
                {
                    if (MR.material.HasProperty("_Color")) { this.LevelDict[LevelDict.Count - 1].InitialColor = MR.material.GetColor("_Color");  }
                    if (MR.material.HasProperty("_TintColor")) { this.LevelDict[LevelDict.Count - 1].InitialColor = MR.material.GetColor("_TintColor"); }
                    
                }
                break;
            case LevelDetail.LayerType.photo:
                MR = G.GetComponent<MeshRenderer>();
                if (MR != null)
                {
                    if (MR.material.HasProperty("_Color")) { this.LevelDict[LevelDict.Count - 1].InitialColor = MR.material.GetColor("_Color"); }
                    if (MR.material.HasProperty("_TintColor")) { this.LevelDict[LevelDict.Count - 1].InitialColor = MR.material.GetColor("_TintColor"); }
                }
                break;
        }
        
        
        // Re-sorts after each addition, so the order in LevelDict changes as layers are added.
        this.LevelDict.Sort();
    }
    /// <summary>
    /// Broadcasts SELECTLEVEL, then shows only the named layer. With "*", every layer docks if any
    /// layer is in or moving in; otherwise every layer is restored. If nothing changes because the
    /// named layer is already in and all the others are already out, all the other layers are
    /// brought back. For example, with A, B and C shown, soloing B moves A and C out, and soloing B
    /// again moves them back in.
    /// </summary>
    public void SoloLevel(string LevelName)
    {
        if (CollabConnection.Instance != null)
        {
            if (CollabConnection.Instance.IsBroadcasting == true)
            {
                CollabConnection.Instance.BroadcastToGroup("SELECTLEVEL^" + LevelName);
            }

        }

        if (LevelName == "*")
        {
            bool anyShown = false;
            for (int i = 0; i < this.LevelDict.Count; i++)
            {
                if ((this.LevelDict[i].State == LevelDetail.StateName.movingin)||(this.LevelDict[i].State==LevelDetail.StateName.inpos)){ anyShown = true; break; }
            }
            if (anyShown)
            {
                DockAll();
            }
            else
            {
                
                RestoreAll();
            }
            return;
        }

        bool movingout = false;
        for (int i = 0; i < this.LevelDict.Count; i++)
        {
            if (LevelName != this.LevelDict[i].Name)
            {
                //Fade this level out, as it is not the desired level.
                if ((this.LevelDict[i].State == LevelDetail.StateName.movingin)||(this.LevelDict[i].State == LevelDetail.StateName.inpos)) {
                    
                    this.LevelDict[i].Timer = Time.time;
                    this.LevelDict[i].State = LevelDetail.StateName.movingout;
                    Text Txt = this.LevelDict[i].MuteButton.GetComponentInChildren<Text>();
                    Txt.text = ">";
                    Image Btn = this.LevelDict[i].MuteButton.GetComponentInChildren<Image>();
                    // A layer moving out gets a ">" label and a semi-transparent red button.
                    Btn.color = new Color(1, .2f, .2f, 0.8f);
                    movingout = true;
                }

            } else {
                //Fade this layer in, as it is the desired level, and is not already in.
                if ((this.LevelDict[i].State== LevelDetail.StateName.movingout)||(this.LevelDict[i].State==LevelDetail.StateName.outpos)) {
                    
                    this.LevelDict[i].Timer = Time.time;
                    this.LevelDict[i].State = LevelDetail.StateName.movingin;
                    // Unlike MuteLevel, this calls ShaderHistory.Remove for every layer type
                    // before the move in.
                    ShaderHistory.Remove(this.LevelDict[i].Obj, this, true);
                    Text Txt = this.LevelDict[i].MuteButton.GetComponentInChildren<Text>();
                    Txt.text = "<";
                    Image Btn = this.LevelDict[i].MuteButton.GetComponentInChildren<Image>();
                    Btn.color = new Color(0,1,0,1f);
                    
                    movingout = true;
                }
                // LevelSelected is sent for the named layer even when that layer was already in.
                if (this.Notify != null) { this.Notify.SendMessage("LevelSelected", this.LevelDict[i]); }
            }
        }
        // Cleared after one call, whether or not a layer matched.
        this.Notify = null;
        if (movingout==false) { //Restore all positions for everything!
            for (int i = 0; i < this.LevelDict.Count; i++)
            {
                if (LevelName != this.LevelDict[i].Name) {
                    this.LevelDict[i].Timer = Time.time;
                        this.LevelDict[i].State = LevelDetail.StateName.movingin;
                        ShaderHistory.Remove(this.LevelDict[i].Obj, this, true);
                        Text Txt = this.LevelDict[i].MuteButton.GetComponentInChildren<Text>();
                        Txt.text = "<";
                        Image Btn = this.LevelDict[i].MuteButton.GetComponentInChildren<Image>();
                        Btn.color = new Color(0, 1, 0, 1f);

                }
            }
        }
    }
    /// <summary>
    /// Starts a move in for each layer that is out or moving out. Timer restarts at now, and a
    /// moving-in layer starts from progress 1, so a layer caught partway out begins its return from
    /// the fully-out position.
    /// </summary>
    public void RestoreAll()
    {
        for (int i = 0; i < this.LevelDict.Count; i++)
        {
            if ((this.LevelDict[i].State== LevelDetail.StateName.movingout)||(this.LevelDict[i].State== LevelDetail.StateName.outpos))
            {

                this.LevelDict[i].Timer = Time.time;
                this.LevelDict[i].State = LevelDetail.StateName.movingin;
                ShaderHistory.Remove(this.LevelDict[i].Obj, this, true);
                Text Txt = this.LevelDict[i].MuteButton.GetComponentInChildren<Text>();
                Txt.text = "<";
                Image Btn = this.LevelDict[i].MuteButton.GetComponentInChildren<Image>();
                Btn.color = new Color(0, 1, 0, 1f);
            }
        }
    }
    /// <summary>
    /// Starts a move out for each layer that is in or moving in. Mesh layers are hidden by Update
    /// once the move finishes.
    /// </summary>
    public void DockAll()
    {
        for (int i = 0; i < this.LevelDict.Count; i++)
        {
            if ((this.LevelDict[i].State == LevelDetail.StateName.movingin) || (this.LevelDict[i].State==LevelDetail.StateName.inpos))
            {

                this.LevelDict[i].Timer = Time.time;
                this.LevelDict[i].State = LevelDetail.StateName.movingout;
                Text Txt = this.LevelDict[i].MuteButton.GetComponentInChildren<Text>();
                Txt.text = ">";
                Image Btn = this.LevelDict[i].MuteButton.GetComponentInChildren<Image>();
                Btn.color = new Color(1,0,0, 1f);

            }
        }
    }
    /// <summary>
    /// Broadcasts TOGGLELEVEL, then flips each layer with the given name. ShaderHistory.Remove is
    /// called only for mesh layers, before they move in.
    /// </summary>
    public void MuteLevel(string LevelName)
    {
        if (CollabConnection.Instance != null)
        {
            if (CollabConnection.Instance.IsBroadcasting == true)
            {
                CollabConnection.Instance.BroadcastToGroup("TOGGLELEVEL^" + LevelName);
            }
        }
        for (int i = 0; i < this.LevelDict.Count; i++)
        {
            if (LevelName == this.LevelDict[i].Name) {

                this.LevelDict[i].Timer = Time.time;
                if ((this.LevelDict[i].State== LevelDetail.StateName.movingout)|| (this.LevelDict[i].State == LevelDetail.StateName.outpos))
                {
                    this.LevelDict[i].State = LevelDetail.StateName.movingin;
                    Text Txt = this.LevelDict[i].MuteButton.GetComponentInChildren<Text>();
                    Txt.text = "<";
                    Image Btn = this.LevelDict[i].MuteButton.GetComponentInChildren<Image>();
                    Btn.color = new Color(.2f,1,.2f, .8f);
                    if (this.LevelDict[i].Style == LevelDetail.LayerType.mesh)
                    {
                        ShaderHistory.Remove(this.LevelDict[i].Obj, this, true);
                    }
                } else
                {
                    
                    
                    this.LevelDict[i].State = LevelDetail.StateName.movingout;
                    Text Txt = this.LevelDict[i].MuteButton.GetComponentInChildren<Text>();
                    Txt.text = ">";
                    Image Btn = this.LevelDict[i].MuteButton.GetComponentInChildren<Image>();
                    Btn.color = new Color(1, 0, 0, 1f);
                }
            }
        }

        // Counts the layers that are still in or moving in. If there are none, every layer is sent
        // back in.
        int count = 0;
        for (int i = 0; i < this.LevelDict.Count; i++)
        {
            if ((this.LevelDict[i].State != LevelDetail.StateName.movingout) && (this.LevelDict[i].State != LevelDetail.StateName.outpos)) { count++; }
        }
        if (count == 0) {
            for (int i = 0; i < this.LevelDict.Count; i++)
            {
                this.LevelDict[i].Timer = Time.time;
                this.LevelDict[i].State = LevelDetail.StateName.movingin;
                if (this.LevelDict[i].Style == LevelDetail.LayerType.mesh)
                {
                    ShaderHistory.Remove(this.LevelDict[i].Obj, this, true);
                }
                Text Txt = this.LevelDict[i].MuteButton.GetComponentInChildren<Text>();
                Txt.text = "<";
                Image Btn = this.LevelDict[i].MuteButton.GetComponentInChildren<Image>();
                Btn.color = new Color(0, 1, 0, 1f);
                //Force a bounce to undo any other transitions
                if (LevelName == this.LevelDict[i].Name)
                {
                    // Sets Timer 20 seconds back, so the next Update computes 1 - 20, clamps to 0
                    // and snaps this layer straight into place. For example, muting the only shown
                    // layer A brings every layer back, with A arriving at once.
                    this.LevelDict[i].Timer = Time.time-20f;
                }
            }
        }
    }
    /// <summary>
    /// Each layer in sorted order gets a clone of SoloButton and of MuteButton under each
    /// template's parent, placed 30 units lower per row (the third row sits at -60). Each clone's
    /// LevelUIButton.LevelName is set, and the clones are stored on the LevelDetail.
    /// </summary>
    public void RefreshList()
    {
        foreach (GameObject Obj in this.DynamicButtons)
        {
            GameObject.Destroy(Obj);
        }
        this.DynamicButtons.Clear();
        int x;
        x = 0;
        foreach (LevelDetail detail in this.LevelDict)
        {
            GameObject buttonInstance = GameObject.Instantiate<GameObject>(this.SoloButton.gameObject);
            buttonInstance.transform.SetParent(this.SoloButton.gameObject.transform.parent,false);
            Text T = buttonInstance.transform.GetChild(0).GetComponent<Text>();
            T.text = detail.Name;
            RectTransform RT = buttonInstance.GetComponent<RectTransform>();
            RT.anchoredPosition = this.SoloButton.GetComponent<RectTransform>().anchoredPosition + new Vector2(0, x * -30);
            LevelUIButton UI = buttonInstance.GetComponent<LevelUIButton>();
            UI.LevelName = detail.Name;
            detail.SoloButton = buttonInstance;
            this.DynamicButtons.Add(buttonInstance);
            buttonInstance.SetActive(true);

            buttonInstance = GameObject.Instantiate<GameObject>(this.MuteButton.gameObject);
            buttonInstance.transform.SetParent(this.MuteButton.gameObject.transform.parent, false);
            RT = buttonInstance.GetComponent<RectTransform>();
            RT.anchoredPosition = this.MuteButton.GetComponent<RectTransform>().anchoredPosition + new Vector2(0, x * -30);
            if ((detail.State==LevelDetail.StateName.movingout)||(detail.State==LevelDetail.StateName.outpos))
            {
                T = buttonInstance.transform.GetChild(0).GetComponent<Text>();
                T.text = "<";
                Image I = buttonInstance.transform.GetComponentInChildren<Image>();
                I.color = Color.red;
            }
            UI = buttonInstance.GetComponent<LevelUIButton>();
            UI.LevelName = detail.Name;
            detail.MuteButton = buttonInstance;
            this.DynamicButtons.Add(buttonInstance);
            buttonInstance.SetActive(true);
            x++; 
        }
        // After the rows comes an "All Levels" solo button named "*". Its mute counterpart is
        // created but left inactive. The panel then grows to OriginalSize.y + (x + 1) * 30, where
        // x counts the rows including "All Levels": three layers give x = 4, so the panel grows by
        // 150.
        if (x > 0)
        {
            GameObject buttonInstance = GameObject.Instantiate<GameObject>(this.SoloButton.gameObject);
            buttonInstance.transform.SetParent(this.SoloButton.gameObject.transform.parent, false);
            Text T = buttonInstance.transform.GetChild(0).GetComponent<Text>();
            T.text = "All Levels";
            RectTransform RT = buttonInstance.GetComponent<RectTransform>();
            RT.anchoredPosition = this.SoloButton.GetComponent<RectTransform>().anchoredPosition + new Vector2(0, x * -30);
            LevelUIButton UI = buttonInstance.GetComponent<LevelUIButton>();
            UI.LevelName = "*";
            this.DynamicButtons.Add(buttonInstance);
            buttonInstance.SetActive(true);

            buttonInstance = GameObject.Instantiate<GameObject>(this.MuteButton.gameObject);
            buttonInstance.transform.SetParent(this.MuteButton.gameObject.transform.parent, false);
            RT = buttonInstance.GetComponent<RectTransform>();
            RT.anchoredPosition = this.MuteButton.GetComponent<RectTransform>().anchoredPosition + new Vector2(0, x* -30);
            UI = buttonInstance.GetComponent<LevelUIButton>();
            UI.LevelName = "*";
            this.DynamicButtons.Add(buttonInstance);
            buttonInstance.SetActive(false);
            x++;
            RectTransform RT2 = this.MuteButton.transform.parent.GetComponent<RectTransform>();
            if (this.OriginalSize == Vector2.zero) { this.OriginalSize = RT2.sizeDelta; }
            RT2.sizeDelta = new Vector2(this.OriginalSize.x, this.OriginalSize.y + ((x+1) * 30));

        }
    }
    /// <summary>
    /// Rebuilds the buttons before the base transition runs, so the rows reflect the current
    /// layers.
    /// </summary>
    protected override void UIIn()
    {
        this.RefreshList();
        base.UIIn();
    }
    protected override void UIRestore()
    {
        this.RefreshList();
        base.UIRestore();
    }
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // When a move finishes, State stays movingout or movingin. The rest of the class treats
        // those the same as outpos and inpos.
        for (int i = 0; i < this.LevelDict.Count; i++) {
            if (this.LevelDict[i].Timer > -1)
            {
                LevelDetail Lev = this.LevelDict[i];
                float x = 0;
                if (Lev.State == LevelDetail.StateName.movingout)
                {
                    // Progress equals the seconds elapsed since Timer, so a move lasts one second.
                    // For example, 0.25 s after the start, x is 0.25.
                    x = Time.time - Lev.Timer;
                    if (x > 1)
                    {
                        x = 1;
                        LevelDict[i].Timer = -1;
                        if (Lev.Style == LevelDetail.LayerType.mesh)
                        {
                            // Once fully out, a mesh layer is passed to ShaderHistory.Hide.
                            ShaderHistory.Hide(Lev.Obj, this, true, 800);
                        }
                    }
                } else
                {
                    // Every state other than movingout counts down from 1, so a move in starts
                    // from the fully-out position.
                    x = 1 - (Time.time - Lev.Timer);
                    if (x < 0)
                    {
                        x = 0;
                        LevelDict[i].Timer = -1;
                        if (Lev.Style == LevelDetail.LayerType.mesh)
                        {
                            // Once fully back, a mesh layer is passed to ShaderHistory.Show.
                            ShaderHistory.Show(Lev.Obj, this, true, 800);
                            // Colliders on a mesh layer are turned on when it arrives back in
                            // place.
                            Collider[] Col = Lev.Obj.GetComponentsInChildren<Collider>();
                            foreach (Collider C in Col)
                            {
                                C.enabled = true;
                            }
                        }
                    }
                }
                // Eases progress with 3x² − 2x³. For example, x = 0.25 becomes 0.15625, which with
                // down * 200 places the layer 31.25 units below InitialPoint.
                x = Mathf.SmoothStep(0, 1, x);
                Lev.Obj.transform.localPosition = Lev.InitialPoint + (this.MovementDir * this.TotalTravel * x);

                if (Lev.Style == LevelDetail.LayerType.image)
                {
                    // Image layers fade to alpha 1 − x using the RGB of BaseColor.
                    Lev.Obj.GetComponent<MeshRenderer>().material.SetColor("_Color", new Color(this.BaseColor.r, this.BaseColor.g, this.BaseColor.b, 1 - x));
                }
                if (Lev.Style == LevelDetail.LayerType.photo)
                {
                    Lev.Obj.GetComponent<MeshRenderer>().material.SetColor("_Color", new Color(1, 1,1, 1 - x));
                }
                if (Lev.Style == LevelDetail.LayerType.mesh)
                {
                    // Mesh layers scale their captured alpha by 1 − x. Renderers whose material
                    // has no _Color get the colour through _TintColor instead.
                    Color C = new Color(Lev.InitialColor.r, Lev.InitialColor.g, Lev.InitialColor.b, (1-x)* Lev.InitialColor.a);
                    MeshRenderer[] Comps = Lev.Obj.GetComponentsInChildren<MeshRenderer>();
                    foreach (MeshRenderer Comp2 in Comps)
                    {
                        if (Comp2.material.HasProperty("_Color"))
                        {
                            Comp2.material.SetColor("_Color", C);
                        } else
                        {
                            Comp2.material.SetColor("_TintColor", C);
                        }
                    }
                }
                if (Lev.Style == LevelDetail.LayerType.vector)
                {
                    
                    // Vector layers drive the material's _Fade value, and each child TextMesh
                    // keeps its own RGB while its alpha fades.
                    Lev.Obj.GetComponent<MeshRenderer>().material.SetFloat("_Fade", 1f - x);
                    TextMesh[] Comp = Lev.Obj.GetComponentsInChildren<TextMesh>();
                    Color C = new Color(1, 1, 1, 1 - x);
                    foreach (TextMesh Comp2 in Comp)
                    {
                        Color K = Comp2.color;
                        Comp2.color = new Color(K.r,K.g,K.b, 1 - x);
                    }
                }
                if (Lev.Style == LevelDetail.LayerType.effect)
                {
                    // Effect layers set _TintColor to 1 − x as a float, and their TextMesh labels
                    // fade the same way as on vector layers.
                    Lev.Obj.GetComponent<MeshRenderer>().material.SetFloat("_TintColor", 1f - x);
                    TextMesh[] Comp = Lev.Obj.GetComponentsInChildren<TextMesh>();
                    Color C = new Color(1, 1, 1, 1 - x);
                    foreach (TextMesh Comp2 in Comp)
                    {
                        Color K = Comp2.color;
                        Comp2.color = new Color(K.r, K.g, K.b, 1 - x);
                    }
                }

            }
        }
    }
}
