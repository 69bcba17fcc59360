/*
 * Builds and drives a pop-up panel for one selected asset (Ident), with three sub-panels, Values,
 * Relationships and Actions, that ChangeUIMode switches between. Each panel is filled the first
 * time its mode is chosen by cloning template rows found with FindAssetNamed, and a flag keeps it
 * from being rebuilt. Value rows are tied to their variables through PropLinks, which Update
 * rewrites every frame. Alarm rows watch a property, and Update calls RefreshVisible to restack
 * the Values panel when one shows or hides. Action rows open a shared PopupListMenu whose choice
 * runs a filtering script.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The three panel objects are searched by child name. FindAssetNamed returns null when a name is
/// absent, so the SinglePoint, Alarm, PointName, PointValue, Background, ScrollRegion and Scrollbar
/// children used in ChangeUIMode and RefreshVisible must exist under them.
/// </summary>
public class NewUIMode : MonoBehaviour {
    /// <summary>
    /// Pairs a SharedVariable with the name and kind the server reports for it, so that value rows
    /// can be ordered before they are built.
    /// </summary>
    public class PropertyType : IComparable<PropertyType> {
        public enum PropType {
            Measurement,
            Enum,
            Digital,
            Lookup,
            Other
        }

        public PropType Type;
        public string Name;
        public string Origin;
        public string Group;
        /// <summary>
        /// The variable the row is built for; CompareTo does not look at it.
        /// </summary>
        public SharedVariable SharedVar;

        public PropertyType() {}

        /// <summary>
        /// Orders first by PropType declaration order, so Measurement comes before Enum, Digital,
        /// Lookup and Other, and then by Name using string.CompareTo's culture-sensitive
        /// comparison. For example, a Digital "Alarm" sorts after a Measurement "Zone". Name must
        /// not be null on the instance being compared.
        /// </summary>
        public int CompareTo(PropertyType Other) {
            int res = 0;

            res = Type.CompareTo(Other.Type);
            if (res != 0) {
                return res;
            }
            res = Name.CompareTo(Other.Name);
            return res;
        }
    }

    /// <summary>
    /// The asset the panel describes; ChangeUIMode does nothing while this is null.
    /// </summary>
    public Identity Ident;
    public GameObject RelList;
    public GameObject Values;
    public GameObject Actions;
    /// <summary>
    /// Build-once flags, one per panel, set at the end of the first build so that later mode
    /// changes only toggle panel visibility.
    /// </summary>
    private bool InitialisedRels = false;
    private bool InitialisedValues = false;
    private bool InitialisedActions = false;
    /// <summary>
    /// The row that popup menus are positioned against; the Actions build reassigns it each time it
    /// creates a filter row.
    /// </summary>
    private GameObject TagPopup;
    private GameObject RelPopup;
    /// <summary>
    /// One popup shared by all filter rows; each FilterBy method clears its Items and replaces its
    /// ClickHandler before showing it.
    /// </summary>
    public PopupListMenu ListMenu;

    [Serializable]
    public class PropLinks {
        public SharedProperty P;
        public SharedVariable V;
        public Text T;
        public string Name;
        public GameObject G;

        /// <summary>
        /// V is the same object as P when P is a SharedVariable and null otherwise, because 'as'
        /// yields null instead of throwing.
        /// </summary>
        public PropLinks(SharedProperty Pro, Text Txt, string name) {
            P = Pro;
            T = Txt;
            G = Pro.gameObject;
            Name = name;
            try {
                V = P as SharedVariable;
            } catch {
            }
        }

        /// <summary>
        /// Prefers SharedVariable.AsString. For other properties it falls back to Value.ToString,
        /// and shows three dots when reading that throws, for instance on a null Value.
        /// </summary>
        public void Assign() {
            if (V != null) {
                T.text = V.AsString();
            } else {
                try {
                    T.text = P.Value.ToString();
                } catch {
                    T.text = "...";
                }
            }
        }
    }

    /// <summary>
    /// Rebuilt on each Values build: cleared, filled with the asset's server-known variables, then
    /// sorted.
    /// </summary>
    List<PropertyType> PropTypes = new List<PropertyType>();
    /// <summary>
    /// Grows only during the Values build; PropertyExists checks it so that a variable already
    /// linked gets no second row.
    /// </summary>
    public List<PropLinks> PropertiesToUpdate = new List<PropLinks>();

    /// <summary>
    /// A Values row in the stacking order used by RefreshVisible. Height is read once from the
    /// row's sizeDelta at construction, so later resizing of the row is not seen.
    /// </summary>
    private class VisibleItem {
        public GameObject G;
        public bool Visible;
        public float Height;
        /// <summary>
        /// When set, Update makes the row visible exactly while Watch.Value is the string "1"; rows
        /// without a Watch keep the flag they were built with.
        /// </summary>
        public SharedProperty Watch;
        public VisibleItem(GameObject GO, bool Vis, SharedProperty W = null) {
            Visible = Vis;
            G = GO;
            RectTransform RT = G.GetComponent<RectTransform>();
            Height = RT.sizeDelta.y;
            Watch = W;
        }
    }

    /// <summary>
    /// Holds only Values-panel rows, in the order they were added, which is the top-to-bottom order
    /// RefreshVisible lays them out in.
    /// </summary>
    List<VisibleItem> VisibleItems = new List<VisibleItem>();

    /// <summary>
    /// The direction FilterRelClicked sends. Each FilterByRelationship variant sets it before
    /// showing the menu, so the choice carries the direction of the menu that was opened.
    /// </summary>
    string RelDir = "both";

    /// <summary>
    /// Runs every frame: first rewrites all linked value texts, then polls the watched rows.
    /// </summary>
    void Update() {
        if (PropertiesToUpdate != null && PropertiesToUpdate.Count > 0) {
            UpdateProperties();
        }

        // Changed collects flips across all rows, so the layout is recomputed at most once per
        // frame and not at all when nothing flipped.
        bool Changed = false;
        foreach (VisibleItem VI in VisibleItems) {
            if (VI.Watch != null) {
                // Any other value hides the row.
                if (VI.Watch.Value == "1") {
                    if (!VI.Visible) {
                        VI.Visible = true;
                        Changed = true;
                    }
                } else {
                    if (VI.Visible) {
                        VI.Visible = false;
                        Changed = true;
                    }
                }
            }
        }

        if (Changed) {
            RefreshVisible();
        }
    }

    void UpdateProperties() {
        foreach (PropLinks P in PropertiesToUpdate) {
            P.Assign();
        }
    }

    /// <summary>
    /// Compares by reference, so two distinct SharedProperty objects with the same name both count
    /// as new.
    /// </summary>
    bool PropertyExists(SharedProperty nP) {
        PropLinks Match = PropertiesToUpdate.Find(x => x.P == nP);
        if (Match != null) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A depth-first, pre-order search that checks Parent itself before its children and returns
    /// the first match, or null. Transform.GetChild includes inactive children, so deactivated
    /// templates are still found. Clones are appended after their template under the same parent,
    /// so a later search for the template's name still reaches the template first.
    /// </summary>
    public static GameObject FindAssetNamed(string Name, GameObject Parent) {
        if (Parent.name == Name) {
            return Parent;
        }
        for (int i = 0; i < Parent.transform.childCount; i ++) {
            GameObject Res = FindAssetNamed(Name, Parent.transform.GetChild(i).gameObject);
            if (Res != null) {
                return Res;
            }
        }
        return null;
    }

    void LoadPropertiesFromChildren(GameObject GO) {
        Identity ID = GO.GetComponent<Identity>();
        if (ID != null) {
        }
    }

    /// <summary>
    /// Restacks the visible rows from the top and sizes the Values panel to fit. R is the next
    /// row's y, starting 10 below the top, and Y is the content height with 10 of padding at each
    /// end. Hidden rows are deactivated and take no space.
    /// </summary>
    void RefreshVisible() {
        float Y = 10;
        float R = -10;
        foreach (VisibleItem VI in VisibleItems) {
            if (!VI.Visible) {
                VI.G.SetActive(false);
            }else{
                RectTransform RT = VI.G.GetComponent<RectTransform>();
                // Overwrites the y offset a row was given when it was cloned and keeps its x. With
                // three visible rows of height 25, they land at y = -10, -35 and -60, and Y ends
                // at 10 + 75 + 10 = 95.
                RT.anchoredPosition = new Vector3(RT.anchoredPosition.x,R);
                R -= VI.Height;
                Y += VI.Height;
                VI.G.SetActive(true);
            }
        }
        Y += 10;

        // The visible background is capped at 150 and the scrollbar is shown beyond that, while
        // ScrollRegion always gets the full height. With seven rows of 25, Y = 195, so the
        // background is 200 by 150 and the region is 195 tall; at 95 the scrollbar is hidden and
        // both are 95.
        float MaxY = Y;
        if (Y > 150) {
            MaxY = 150;
            FindAssetNamed("Scrollbar", Values).SetActive(true);
        } else {
            FindAssetNamed("Scrollbar", Values).SetActive(false);
        }

        RectTransform RTB = FindAssetNamed("Background", Values).GetComponent<RectTransform>();
        RTB.sizeDelta = new Vector2(200,MaxY);

        RTB = FindAssetNamed("ScrollRegion", Values).GetComponent<RectTransform>();
        RTB.sizeDelta = new Vector2(RTB.sizeDelta.x,Y);
    }

    /// <summary>
    /// Click handler for the tag menu. An item whose text contains "cancel", in any letter case,
    /// does nothing; otherwise the chosen tag is placed in a showonlytagged script with fade mode,
    /// and the script is run.
    /// </summary>
    void FilterListClicked(int i, string s) {
        if (!s.ToLower().Contains("cancel")) {
            Debug.Log("Filtering by "+s);
            ScriptSystem2.Run(null, "<script><showonlytagged tag=\""+s+"\" mode=\"fade\"/></script>");
        }
    }

    /// <summary>
    /// Like the tag handler, but runs showonlyrelated for this asset with the chosen relationship
    /// and the RelDir set by the menu that was opened.
    /// </summary>
    void FilterRelClicked(int i, string s) {
        if (!s.ToLower().Contains("cancel")) {
            ScriptSystem2.Run(null, "<script><showonlyrelated asset=\""+Ident.ARDIID+"\" rel=\""+s+"\" dir=\""+RelDir+"\"/></script>");
        }
    }

    /// <summary>
    /// Lists the asset's tags in the shared menu. It expects a Tagged component on Ident, and the
    /// Actions build only offers this filter when one is present.
    /// </summary>
    void FilterByTag() {
        ListMenu.Items.Clear();
        Tagged FT = Ident.GetComponent<Tagged>();
        foreach (string S in FT.Tags) {
            ListMenu.Items.Add(S);
        }
        ListMenu.ClickHandler = FilterListClicked;
        ListMenu.PopupAt(10,10,PopupListMenu.AppearOnSide.right,TagPopup,"Select A Type",'#');
    }
    /// <summary>
    /// Offers each distinct relationship name once, in component order, whatever its direction.
    /// Done keeps the first occurrence, so two RelatedTo links named "Feeds" give one item.
    /// </summary>
    void FilterByRelationship() {
        RelDir = "both";
        ListMenu.Items.Clear();
        RelatedTo[] Rels = Ident.GetComponents<RelatedTo>();
        List<string> Done = new List<string>();
        foreach (RelatedTo R in Rels) {
            if (!Done.Contains(R.Relationship)) {
                Done.Add(R.Relationship);
                ListMenu.Items.Add(R.Relationship);
            }
        }
        ListMenu.ClickHandler = FilterRelClicked;
        ListMenu.PopupAt(10,10,PopupListMenu.AppearOnSide.right,TagPopup,"Select A Relationship",'#');
    }
    /// <summary>
    /// Keeps only links whose Forwards is false and marks the filter as up.
    /// </summary>
    void FilterByRelationshipUp() {
        RelDir = "up";
        ListMenu.Items.Clear();
        RelatedTo[] Rels = Ident.GetComponents<RelatedTo>();
        List<string> Done = new List<string>();
        foreach (RelatedTo R in Rels) {
            if (R.Forwards) {
                continue;
            }
            if (!Done.Contains(R.Relationship)) {
                Done.Add(R.Relationship);
                ListMenu.Items.Add(R.Relationship);
            }
        }
        ListMenu.ClickHandler = FilterRelClicked;
        ListMenu.PopupAt(10,10,PopupListMenu.AppearOnSide.right,TagPopup,"Select A Relationship",'#');
    }
    /// <summary>
    /// Mirror of the upstream variant: keeps only Forwards links and marks the filter as down.
    /// </summary>
    void FilterByRelationshipDown() {
        RelDir = "down";
        ListMenu.Items.Clear();
        RelatedTo[] Rels = Ident.GetComponents<RelatedTo>();
        List<string> Done = new List<string>();
        foreach (RelatedTo R in Rels) {
            if (!R.Forwards) {
                continue;
            }
            if (!Done.Contains(R.Relationship)) {
                Done.Add(R.Relationship);
                ListMenu.Items.Add(R.Relationship);
            }
        }
        ListMenu.ClickHandler = FilterRelClicked;
        ListMenu.PopupAt(10,10,PopupListMenu.AppearOnSide.right,TagPopup,"Select A Relationship",'#');
    }

    /// <summary>
    /// Switches the panel by mode name. Dashboard returns at once, and Close falls through later
    /// checks that all skip it. Values, Relationships and Actions build their panel once, then show
    /// it and hide the other two; an unknown name only resets the mouse mode.
    /// </summary>
    public void ChangeUIMode(string S) {
        if (Ident == null) {
            return;
        }

        if (S == "Dashboard") {
            ARDIServer Serv = DataCore.GetCore().GetComponent<ARDIServer>();
            // The full path, including the asset id, goes through Serv.Sign before it is opened in
            // the system browser.
            Application.OpenURL("http://"+Serv.Sign(Serv.WebURL + "/dashboard/" + Ident.ARDIID));
            return;
        }
        if (S == "Close") {
            // Push to tutorial system so that it knows the device has been closed.
            if (Scenario.Instance != null) {
                Scenario.ActionComplete("ClosePressed");
            }
            // Destroy takes effect at the end of the frame, so the deselect and broadcast below
            // still run.
            Destroy(gameObject);
            VEMouseUI.Instance.Deselect();
            if (CollabConnection.Instance.IsBroadcasting) {
                CollabConnection.Instance.BroadcastToGroup("CLOSESELECTED^0");
            }
        }
        if (S == "Values") {
            // The rows, alarm rows among them, are built once and kept for every later visit.
            if (!InitialisedValues) {
                // Cleared only before the first build, so the rows and watches gathered then
                // survive later visits.
                VisibleItems.Clear();
            }
            RelationshipDetails RelDetails = DataCore.GetCore().GetComponent<RelationshipDetails>();
            RelDetails.Close(true);
            if (!InitialisedValues) {
                // FirstDone is true while the SinglePoint template itself is still unused. The
                // property loop writes its first row into the template only while this holds, and
                // clones it otherwise.
                bool FirstDone = true;
                OpenChildren[] OCs = Ident.gameObject.GetComponents<OpenChildren>();
                // OpenChildren components are iterated as Interaction, which the foreach casts
                // each one to. Each one writes a "Look Inside" row into the template, with a
                // URLButton target of "#Look Inside" on the asset.
                foreach (Interaction I in OCs) {
                    GameObject Entry = FindAssetNamed("SinglePoint", Values);
                    Entry.SetActive(true);
                    VisibleItems.Add(new VisibleItem(Entry, true));
                    GameObject TX = FindAssetNamed("PointName", Entry);
                    Text T = TX.GetComponent<Text>();
                    T.text = "Look Inside";
                    FirstDone = false;
                    URLButton UB = TX.GetComponent<URLButton>();
                    UB.URL = "#Look Inside";
                    UB.Origin = Ident.gameObject;
                    TX = FindAssetNamed("PointValue", Entry);
                    T = TX.GetComponent<Text>();
                    T.text = String.Empty;

                    Debug.LogError("Focused Asset Contains A Single Point!");
                }

                float Y = 0;
                {
                    // Count tallies the rows built from variables and virtual properties; alarm
                    // and Look Inside rows are not counted.
                    int Count = 0;
                        ARDIServer Serv = DataCore.GetCore().GetComponent<ARDIServer>();
                        if (Serv == null) {
                            Serv = DataCore.GetCore().GetComponent<ARDIServer>();
                        }

                        // Alarm is a template row. Each DigitalAlarmResponse gets a clone under
                        // the same parent, and the template itself is not added to VisibleItems.
                        GameObject AlarmPoint = FindAssetNamed("Alarm", Values);
                        DigitalAlarmResponse[] DAlarms = Ident.gameObject.GetComponents<DigitalAlarmResponse>();
                            int AlarmHeight = 0;
                            foreach (DigitalAlarmResponse DAR in DAlarms) {
                                GameObject Entry = UnityEngine.Object.Instantiate(AlarmPoint);
                                Entry.transform.SetParent(AlarmPoint.transform.parent,false);
                                Entry.transform.Translate(Vector3.zero);
                                RectTransform RT = Entry.GetComponent<RectTransform>();
                                // AlarmHeight drops by 25 per alarm, so the clones start at
                                // offsets 0, -25 and -50, and the later property rows start below
                                // them.
                                RT.anchoredPosition = RT.anchoredPosition + new Vector2(0,AlarmHeight);
                                Entry.SetActive(true);
                                GameObject TX = FindAssetNamed("PointName", Entry);
                                TX.GetComponent<Text>().text = DAR.AlarmName;
                                URLButton UB = TX.GetComponent<URLButton>();
                                UB.URL = "http://"+Serv.WebURL+"/alert/"+DAR.ARDIID;
                                AlarmHeight-=25;

                                bool Vis = false;
                                string PropName = DAR.Property;
                                // An unqualified property name is prefixed with the alarm's
                                // GameObject name: Property "Trip" on "Pump" becomes "Pump.Trip".
                                // A name that already contains a dot is used as given.
                                if (PropName.IndexOf(".") == -1) {
                                    PropName = DAR.gameObject.name+"."+DAR.Property;
                                }
                                SharedProperty Found = InteractionSystem.GetProp(PropName);
                                if (Found.Value == "1") {
                                    Vis = true;
                                }
                                // The alarm row starts visible only while its property reads "1",
                                // and passing Found as Watch lets Update show and hide it later.
                                VisibleItems.Add(new VisibleItem(Entry, Vis, Found));
                            }


                        GameObject Point = FindAssetNamed("SinglePoint", Values);
                            // Only variables the server knows by Name enter PropTypes. The
                            // server's type string picks the kind, and any unlisted type becomes
                            // Other.
                            SharedVariable[] Items = Ident.gameObject.GetComponents<SharedVariable>();
                            PropTypes.Clear();
                            for (int i = 0; i < Items.Length; i ++) {
                                ARDIServer.Prop P = Serv.GetPropertyFromName(Items[i].Name);
                                if (P != null) {
                                    PropertyType PType = new PropertyType();
                                    PType.SharedVar = Items[i];
                                    PType.Name = P.Name;
                                    switch (P.Type) {
                                        case "MEASUREMENT": PType.Type = PropertyType.PropType.Measurement; break;
                                        case "ENUM": PType.Type = PropertyType.PropType.Enum; break;
                                        case "STATUS": PType.Type = PropertyType.PropType.Digital; break;
                                        case "LOOKUP": PType.Type = PropertyType.PropType.Lookup; break;
                                        default: PType.Type = PropertyType.PropType.Other; break;
                                    }
                                    PropTypes.Add(PType);
                                }
                            }
                            // Uses PropertyType.CompareTo, so rows are built measurements first
                            // and alphabetically within each kind.
                            PropTypes.Sort();

                            int BarHeight = 0;
                            int PCount = 0;
                            foreach (PropertyType PT in PropTypes) {
                                // A variable already linked in PropertiesToUpdate is skipped, so
                                // it gets no second row.
                                if (!PropertyExists(PT.SharedVar)) {
                                    GameObject Entry = Point;
                                    string PName = PT.SharedVar.Name;
                                    if (PName == null) {
                                        continue;
                                    }
                                    if (!FirstDone) {
                                        Entry = UnityEngine.Object.Instantiate(Point);
                                        Entry.transform.SetParent(Point.transform.parent,false);
                                        Entry.transform.Translate(Vector3.zero);
                                        RectTransform RT = Entry.GetComponent<RectTransform>();
                                        // PCount advances for every sorted entry, skipped ones
                                        // included, and BarHeight stays 0, so the offset is
                                        // AlarmHeight - 25 * PCount. With two alarms (AlarmHeight
                                        // -50), the third sorted entry lands at -100.
                                        // RefreshVisible later replaces the y of every visible
                                        // row, so this offset only holds until then.
                                        RT.anchoredPosition = RT.anchoredPosition + new Vector2(0,AlarmHeight-25*(PCount-BarHeight));
                                    }
                                    FirstDone = false;
                                    GameObject TX = FindAssetNamed("PointName", Entry);

                                    // A name of the form "A - B" is shown as "B A", so "Pump 1 -
                                    // Flow" becomes "Flow Pump 1". Both parts are trimmed, and the
                                    // reordered name is also what PropLinks stores.
                                    int Ind = PName.IndexOf(" - ");
                                    if (Ind != -1) {
                                        PName = PName.Substring(Ind+3).Trim() + " " + PName.Substring(0,Ind).Trim();
                                    }

                                    Text T = TX.GetComponent<Text>();
                                    T.text = PName;

                                    VisibleItems.Add(new VisibleItem(Entry,true));

                                    // Looks the name up again to get the server property ID for
                                    // the trend-chart target on the name text.
                                    ARDIServer.Prop Wrapped = Serv.GetPropertyFromName(PT.SharedVar.Name);
                                    if (Wrapped != null) {
                                        URLButton UB = TX.GetComponent<URLButton>();
                                        UB.URL = "http://"+Serv.WebURL+"/chart/trend/live/"+Ident.ARDIID+"/"+Wrapped.ID;
                                    }
                                    TX = FindAssetNamed("PointValue", Entry);
                                    T = TX.GetComponent<Text>();
                                    // The value text is set directly and then written again by
                                    // Assign through PropLinks. The link then joins the list that
                                    // Update refreshes every frame.
                                    T.text = PT.SharedVar.AsString();
                                    PropLinks PL = new PropLinks(PT.SharedVar, T, PName);
                                    PL.Assign();
                                    PropertiesToUpdate.Add(PL);

                                    // The PinButton on the value text receives the variable
                                    // itself.
                                    PinButton PB = TX.GetComponent<PinButton>();
                                    PB.Var = PT.SharedVar;

                                    Count++;
                                }
                                PCount++;
                            }
                            // Runs only when the asset has no SharedVariable components at all,
                            // not when its variables were merely unknown to the server. It then
                            // borrows the variables of each forward Location target.
                            if (Items.Length == 0) {
                                int AddCount = 0;
                                RelatedTo[] RTos = Ident.gameObject.GetComponents<RelatedTo>();
                                foreach (RelatedTo RT in RTos) {
                                    if (RT.Relationship == "Location" && RT.Forwards) {
                                        Items = RT.Target.gameObject.GetComponents<SharedVariable>();
                                        for (int i = 0; i < Items.Length; i ++) {
                                            if (!PropertyExists(Items[i])) {
                                                GameObject Entry = Point;
                                                if (AddCount != 0) {
                                                    Entry = UnityEngine.Object.Instantiate(Point);
                                                    Entry.transform.SetParent(Point.transform.parent,false);
                                                    RectTransform RT2 = Entry.GetComponent<RectTransform>();
                                                    // Borrowed rows are placed 25 apart by AddCount
                                                    // alone, starting at the template's position.
                                                    RT2.anchoredPosition = RT2.anchoredPosition + new Vector2(0,-(25*AddCount));
                                                }
                                                GameObject TX = FindAssetNamed("PointName", Entry);
                                                string PName = Items[i].Name;

                                                int Ind = PName.IndexOf(" - ");
                                                if (Ind != -1) {
                                                    PName = PName.Substring(Ind+3).Trim() + " " + PName.Substring(0,Ind).Trim();
                                                }

                                                Text T = TX.GetComponent<Text>();
                                                T.text = PName;

                                                VisibleItems.Add(new VisibleItem(Entry,true));

                                                TX = FindAssetNamed("PointValue", Entry);
                                                T = TX.GetComponent<Text>();
                                                T.text = Items[i].AsString();
                                                PropLinks PL = new PropLinks(Items[i], T, PName);
                                                PL.Assign();
                                                PropertiesToUpdate.Add(PL);
                                                Identity ID = RT.Target.GetComponent<Identity>();
                                                ARDIServer.Prop P = Serv.GetPropertyFromName(Items[i].Name);
                                                if (ID != null && P != null) {
                                                    URLButton UB = TX.GetComponent<URLButton>();
                                                    // The target on the value text is set only when the
                                                    // Location target has an Identity and the server
                                                    // knows the variable. It uses the target's id, not
                                                    // this asset's.
                                                    UB.URL = "http://"+Serv.WebURL+"/measurement/"+ID.ARDIID+"/"+P.ID;
                                                }
                                                AddCount++;
                                                Count ++;
                                            }
                                        }
                                    }
                                }
                                // Y counts 29 per row plus 5, so three borrowed rows give 5 + 87 =
                                // 92.
                                Y = 5 + AddCount * 29;
                            }else{
                                Y = 5 + Items.Length * 29;
                            }
                            int Count2 = Count;


                            // Every IVirtualProperty on the data core may add rows for this asset.
                            // Their values are written once and not linked into
                            // PropertiesToUpdate, so Update does not refresh them.
                            IVirtualProperty[] VProps = DataCore.GetCore().GetComponents<IVirtualProperty>();
                            foreach (IVirtualProperty VProvider in VProps) {
                                VProp[] Values = VProvider.GetVProperty(Ident.gameObject, Ident.ARDIID);
                                foreach (VProp V in Values) {
                                    GameObject Entry = Point;
                                    // The template is reused only when Count is 0, meaning no
                                    // variable row was built; otherwise the clone sits 25 * Count
                                    // below the template.
                                    if (Count != 0) {
                                        Entry = UnityEngine.Object.Instantiate(Point);
                                        Entry.transform.SetParent(Point.transform.parent,false);
                                        RectTransform RT = Entry.GetComponent<RectTransform>();
                                        RT.anchoredPosition = RT.anchoredPosition + new Vector2(0,-(25*Count));
                                    }
                                    GameObject TX = FindAssetNamed("PointName", Entry);
                                    string PName = V.Name;

                                    Text T = TX.GetComponent<Text>();
                                    T.text = PName;

                                    TX = FindAssetNamed("PointValue", Entry);
                                    T = TX.GetComponent<Text>();
                                    T.text = V.Value;
                                    VisibleItems.Add(new VisibleItem(Entry,true));

                                    URLButton UB = TX.GetComponent<URLButton>();
                                    // Removing the URLButton from the value text leaves a virtual
                                    // value row without a target there; Destroy takes effect at
                                    // the end of the frame.
                                    UnityEngine.Object.Destroy(UB);

                                    FirstDone = false;
                                    Entry.SetActive(true);
                                    Count++;
                                    Count2 ++;
                                    Y += 29;
                                }
                            }

                        // When no variable or virtual row was built and the template is still
                        // unused, the template becomes a "No Values Found" row. A Look Inside row
                        // sets FirstDone to false and so suppresses it.
                        if (Count == 0) {
                            if (FirstDone) {
                                GameObject TX = FindAssetNamed("PointName", Point);
                                Text T = TX.GetComponent<Text>();
                                T.text = "No Values Found";
                                TX = FindAssetNamed("PointValue", Point);
                                T = TX.GetComponent<Text>();
                                T.text = String.Empty;
                                VisibleItems.Add(new VisibleItem(Point,true));
                            }
                            Y = 35;
                        }

                        InitialisedValues = true;
                        // AlarmHeight is zero or negative, so subtracting it adds 25 per alarm to
                        // Y.
                        Y -= AlarmHeight;
                        // Lays out all the rows gathered above, including alarms hidden because
                        // their property did not read "1".
                        RefreshVisible();
                }
            }

            // These steps run on every Values visit, not only the first.
            Values.SetActive(true);
            RelList.SetActive(false);
            Actions.SetActive(false);

            // The pointer overlay is cleared and refilled with each ShowPropertyInMode entry's
            // current string, a snapshot taken at the time of this call.
            PointerOverlayUI.UnregisterAllData();
            ShowPropertyInMode[] Content = Ident.gameObject.GetComponents<ShowPropertyInMode>();
            foreach (var C in Content) {
                PointerOverlayUI.RegisterData(C.Obj, C.Property.Name, C.Property.AsString());
            }
        }
        if (S == "Relationships") {
            // As in the Actions branch, the Values rows are cleared only while that panel has
            // never been built.
            if (!InitialisedValues) {
                VisibleItems.Clear();
            }
            if (!InitialisedRels) {
                float Y = 0;

                GameObject Point = FindAssetNamed("SinglePoint", RelList);

                ARDIServer Serv = DataCore.GetCore().GetComponent<ARDIServer>();
                // The panel holds one function row, "Close Relationship Walker"; any further entry
                // in Funcs would be cloned 25 below the previous one.
                List<string> Funcs = new List<string>();
                Funcs.Add("Close Relationship Walker");
                for (int i = 0; i < Funcs.Count; i ++) {
                    GameObject Entry = Point;
                    if (i != 0) {
                        Entry = UnityEngine.Object.Instantiate(Point);
                        Entry.transform.SetParent(Point.transform.parent,false);
                        Entry.transform.Translate(Vector3.zero);
                        RectTransform RT = Entry.GetComponent<RectTransform>();
                        RT.anchoredPosition = RT.anchoredPosition + new Vector2(0,-(25*i));
                    }
                    GameObject TX = FindAssetNamed("PointName", Entry);
                    Text T = TX.GetComponent<Text>();
                    T.text = Funcs[i];
                }

                // With one entry, Y = 5 + 29 = 34, which is under the 150 limit, so the scrollbar
                // is hidden and the background is 200 by 34.
                Y = 5 + Funcs.Count * 29;

                InitialisedRels = true;
    
                float MaxY = Y;
                if (Y > 150) {
                    MaxY = 150;
                    FindAssetNamed("Scrollbar", RelList).SetActive(true);
                } else {
                    FindAssetNamed("Scrollbar", RelList).SetActive(false);
                }
                RectTransform RTB = FindAssetNamed("Background", RelList).GetComponent<RectTransform>();
                RTB.sizeDelta = new Vector2(200,MaxY);
        
                RTB = FindAssetNamed("ScrollRegion", RelList).GetComponent<RectTransform>();
                RTB.sizeDelta = new Vector2(RTB.sizeDelta.x,Y);
                // Forget UI Mode, swap to the navigator.
                Destroy(gameObject);
            }

            // Runs on every Relationships visit, the first one included, since the Destroy above
            // only takes effect at the end of the frame. The details view takes the asset as its
            // target, and the mouse switches to walker mode.
            RelationshipDetails RelDetails = DataCore.GetCore().GetComponent<RelationshipDetails>();
            RelDetails.Target = Ident.gameObject;
            RelDetails.LoadDetail();

            VEMouseUI.Instance.CurrentMode = VEMouseUI.SpecialModes.walker;
            RelList.SetActive(true);
            Values.SetActive(false);
            Actions.SetActive(false);

        } else if (S != "Close") {
            // Every other mode except Close, that is Values, Actions and unknown names, puts the
            // mouse back to no special mode; Dashboard has already returned.
            VEMouseUI.Instance.CurrentMode = VEMouseUI.SpecialModes.none;
        }
        if (S == "Actions") {
            if (!InitialisedValues) {
                VisibleItems.Clear();
            }
            RelationshipDetails RelDetails = DataCore.GetCore().GetComponent<RelationshipDetails>();
            RelDetails.Close(true);
            // Action rows are not added to VisibleItems, so RefreshVisible never moves them; they
            // keep the 25 * Count offsets given here.
            if (!InitialisedActions) {
                float Y = 0;

                GameObject Point = FindAssetNamed("SinglePoint", Actions);

                // One row per entry in the Interactor's IList, labelled with its Name. Its
                // URLButton gets "#" plus that name, with the asset as Origin.
                Interactor Interact = new Interactor(Ident.gameObject);
                ARDIServer Serv = DataCore.GetCore().GetComponent<ARDIServer>();
                int Count = 0;
                for (int i = 0; i < Interact.IList.Count; i ++) {
                    GameObject Entry = Point;
                    if (Count != 0) {
                        Entry = UnityEngine.Object.Instantiate(Point);
                        Entry.transform.SetParent(Point.transform.parent,false);
                        Entry.transform.Translate(Vector3.zero);
                        RectTransform RT = Entry.GetComponent<RectTransform>();
                        RT.anchoredPosition = RT.anchoredPosition + new Vector2(0,-(25*Count));
                    }
                    Count++;
                    GameObject TX = FindAssetNamed("PointName", Entry);
                    Text T = TX.GetComponent<Text>();
                    T.text = Interact.IList[i].Name;

                    URLButton UB = TX.GetComponent<URLButton>();
                    UB.Origin = Ident.gameObject;
                    UB.URL = "#"+Interact.IList[i].Name;
                }

                // The filter rows below are always clones. Each clears the button's listeners
                // before adding its own handler, records itself as TagPopup and empties its
                // URLButton's URL.
                Tagged FT = Ident.GetComponent<Tagged>();
                if (FT != null) {
                    GameObject Entry = Point;
                    Entry = UnityEngine.Object.Instantiate(Point);
                    Entry.transform.SetParent(Point.transform.parent,false);
                    Entry.transform.Translate(Vector3.zero);
                    RectTransform RT = Entry.GetComponent<RectTransform>();
                    RT.anchoredPosition = RT.anchoredPosition + new Vector2(0,-(25*Count));
                    Count++;
                    GameObject TX = FindAssetNamed("PointName", Entry);
                    Text T = TX.GetComponent<Text>();
                    T.text = "Filter By Type";
                    Button B = TX.GetComponent<Button>();
                    B.onClick.RemoveAllListeners();
                    B.onClick.AddListener(FilterByTag);
                    TagPopup = Entry;
                    URLButton UB = TX.GetComponent<URLButton>();
                    UB.Origin = Ident.gameObject;
                    UB.URL = String.Empty;
                }

                RelatedTo[] Rels = Ident.GetComponents<RelatedTo>();
                List<string> Done = new List<string>();
                bool HasUp = false;
                bool HasDown = false;
                // Forwards links count as downstream and the others as upstream; the scan stops
                // once both kinds have been seen.
                foreach (RelatedTo R in Rels) {
                    if (R.Forwards) {
                        HasDown = true;
                    } else {
                        HasUp = true;
                    }
                    if (HasUp && HasDown) {
                        break;
                    }
                }
                // "Connected Via..." appears when the asset has any relationship, and each
                // direction gets its own row only when links in that direction exist.
                if (HasUp || HasDown) {
                    GameObject Entry = Point;
                    Entry = UnityEngine.Object.Instantiate(Point);
                    Entry.transform.SetParent(Point.transform.parent,false);
                    Entry.transform.Translate(Vector3.zero);
                    RectTransform RT = Entry.GetComponent<RectTransform>();
                    RT.anchoredPosition = RT.anchoredPosition + new Vector2(0,-(25*Count));
                    Count++;
                    GameObject TX = FindAssetNamed("PointName", Entry);
                    Text T = TX.GetComponent<Text>();
                    T.text = "Connected Via...";
                    Button B = TX.GetComponent<Button>();
                    B.onClick.RemoveAllListeners();
                    B.onClick.AddListener(FilterByRelationship);
                    TagPopup = Entry;
                    URLButton UB = TX.GetComponent<URLButton>();
                    UB.Origin = Ident.gameObject;
                    UB.URL = String.Empty;
                }

                if (HasUp) {
                    GameObject Entry = Point;
                    Entry = UnityEngine.Object.Instantiate(Point);
                    Entry.transform.SetParent(Point.transform.parent,false);
                    Entry.transform.Translate(Vector3.zero);
                    RectTransform RT = Entry.GetComponent<RectTransform>();
                    RT.anchoredPosition = RT.anchoredPosition + new Vector2(0,-(25*Count));
                    Count++;
                    GameObject TX = FindAssetNamed("PointName", Entry);
                    Text T = TX.GetComponent<Text>();
                    T.text = "Upstream Via...";
                    Button B = TX.GetComponent<Button>();
                    B.onClick.RemoveAllListeners();
                    B.onClick.AddListener(FilterByRelationshipUp);
                    TagPopup = Entry;
                    URLButton UB = TX.GetComponent<URLButton>();
                    UB.Origin = Ident.gameObject;
                    UB.URL = String.Empty;
                }
                if (HasDown) {
                    GameObject Entry = Point;
                    Entry = UnityEngine.Object.Instantiate(Point);
                    Entry.transform.SetParent(Point.transform.parent,false);
                    Entry.transform.Translate(Vector3.zero);
                    RectTransform RT = Entry.GetComponent<RectTransform>();
                    RT.anchoredPosition = RT.anchoredPosition + new Vector2(0,-(25*Count));
                    Count++;
                    GameObject TX = FindAssetNamed("PointName", Entry);
                    Text T = TX.GetComponent<Text>();
                    T.text = "Downstream Via...";
                    Button B = TX.GetComponent<Button>();
                    B.onClick.RemoveAllListeners();
                    B.onClick.AddListener(FilterByRelationshipDown);
                    TagPopup = Entry;
                    URLButton UB = TX.GetComponent<URLButton>();
                    UB.Origin = Ident.gameObject;
                    UB.URL = String.Empty;
                }

                // With no rows, the template reads "This Asset Has No Actions" and the panel is 35
                // tall. Otherwise, three actions, a type filter and the two rows for upstream-only
                // links give Count 6 and Y = 5 + 174 = 179. That exceeds 150, so the scrollbar is
                // shown, the background is 200 by 150 and the region is 179 tall.
                if (Count == 0) {
                    GameObject TX = FindAssetNamed("PointName", Point);
                    Text T = TX.GetComponent<Text>();
                    T.text = "This Asset Has No Actions";
                    Y = 35;
                }else{
                    Y = 5 + Count * 29;
                }

                InitialisedActions = true;
    
                float MaxY = Y;
                if (Y > 150) {
                    MaxY = 150;
                    FindAssetNamed("Scrollbar", Actions).SetActive(true);
                }
                RectTransform RTB = FindAssetNamed("Background", Actions).GetComponent<RectTransform>();
                RTB.sizeDelta = new Vector2(200,MaxY);
        
                RTB = FindAssetNamed("ScrollRegion", Actions).GetComponent<RectTransform>();
                RTB.sizeDelta = new Vector2(RTB.sizeDelta.x,Y);
            }

            RelList.SetActive(false);
            Values.SetActive(false);
            Actions.SetActive(true);
        }
    }

    /// <summary>
    /// Opening the panel by a click goes straight to the Values mode.
    /// </summary>
    public void Clicked() {
        ChangeUIMode("Values");
    }
}
