/*
 * Moves a chain of roof supports forward as their push readings change, then pulls supports back
 * into line with their neighbours. Start follows RelatedTo links from its own object to build the
 * ordered Components list and derives the correction threshold. Update resets relay state when the
 * middle support's position differs from the one last recorded or on the first valid reading.
 * Otherwise it advances supports whose push grew under roof pressure and, in frames with an
 * advance, runs one of two corrections. A full Update ends by storing each support's settled
 * plane, which the next frame checks moves against.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;


public class LongWallBehaviour2 : MonoBehaviour
{
    /// <summary>
    /// Per-support state: PushAmount is the extension reading, RoofPressure gates advances against
    /// SetThreshold, Body is the part placed to show the extension, and RelayBar tracks extension
    /// in reading units.
    /// </summary>
    public class LongwallComponent
    {
        /// <summary>
        /// Plane through the support with its forward axis as normal, refreshed at the end of each
        /// full Update; a negative distance from it means a point lies behind where the support
        /// settled.
        /// </summary>
        public Plane SettledPosition;	
        public Transform T;
		public SharedProperty PushAmount;
		public SharedProperty RoofPressure;
        public GameObject Body;
        public GameObject Panline;
        public float LastPushAmount = 0;
        public float RelayBar = 0;
        public Vector3 LastPosition = Vector3.zero;
        public Vector3 BasePosition = Vector3.zero;
        public Vector3 RelayBarUnitSize = Vector3.zero;
        /// <summary>
        /// int.MaxValue marks a support that advanced this frame or was just reset, 0 marks one
        /// read this frame without advancing, and the alternate correction writes its source's
        /// value plus one.
        /// </summary>
        public int MovedLast = int.MaxValue;
    }

    /// <summary>
    /// A queued correction: ItemNo is the support to move and ItemFrom the neighbour it is measured
    /// against; their order decides which way the queue keeps spreading.
    /// </summary>
    private class ToProcessItem
    {
        public int ItemNo;
        public int ItemFrom;
        public bool Backwards;
        public ToProcessItem(int frm, int to, bool bw = false)
        {
            this.ItemFrom = frm;
            this.ItemNo = to;
            Backwards = bw;
        }
    }
    public List<LongwallComponent> Components = new List<LongwallComponent>(); 

    public bool InvertedPush = true; 
    public float MaxStroke = 900f;
    private float m_MaxDifference = 100f;
    public float SetThreshold = 200f;
    public float Deadband = 0; 
    public int MinSnakeLength = 10;
    public float WorldMultiplier = 0.0001f;
    public bool VirtualRelayBar = false;

    // Correction Params
    public bool AlternateMethod; 
    public float MaxChainDifferential = 10f;
    public float DuplicateOffset = 10f;
    public int Duplicates = 0;
    public float DistanceThreshold = 0.05f;
     
    public float CorrectStartTiming = 1f;
    private float CorrectionTimer = -1f;
    private float CorrectionSpeed;

    public string Relationship = "";

    public string RelativePressure = "";
    public string RelativeExtension = "";
    public int PressureDepth;

    private bool FirstApplication = true;

    public void Start()
    {
        this.AddRelatedComponent(this.gameObject); 
        if (AlternateMethod)
        {
        }
        if (Deadband != 0)
        {
            // MaxStroke is shortened once here, so 900 with a Deadband of 100 becomes 800 for
            // every later inversion and clamp.
            this.MaxStroke = MaxStroke - Deadband;
        }
        m_MaxDifference = this.MaxStroke / MinSnakeLength;
        // Each support may trail its neighbour by one MaxStroke/MinSnakeLength share: with 900, 10
        // and WorldMultiplier 0.0001 the threshold is 90 * 0.0001 = 0.009 world units.
        this.DistanceThreshold = (this.MaxStroke / MinSnakeLength) * WorldMultiplier;

        this.Diagnostics();
    }
    public void Reset()
    {

        Debug.Log("Resetting Longwall Behaviour Due To Initialisation or Unexpected Mid-Support Movement");
        float ext = 0;
        for (int i=0; i < Components.Count; i++)
        {
            LongwallComponent lc = Components[i];

            ext = lc.PushAmount.AsFloat;
            float vl = Components[i].PushAmount.AsFloat;
            vl -= Deadband;
            if (vl < 0) { vl = 0; }
            if (this.InvertedPush)
            {
                vl = this.MaxStroke - vl;
            }
            Vector3 fw = lc.T.forward;
            // Inverted readings count down from full stroke: with MaxStroke 900, Deadband 0 and a
            // reading of 300, vl is 600 and the body sits 600 * WorldMultiplier behind its base
            // along the support's backward axis.
            Vector3 adj = -fw * (this.WorldMultiplier * vl);



            // LastPushAmount has the deadband taken off, as Update's readings have.
            lc.LastPushAmount = ext - Deadband;
            if (lc.LastPushAmount < 0) { lc.LastPushAmount = 0; }
            lc.Body.transform.localPosition = lc.BasePosition + lc.Body.transform.parent.InverseTransformVector(adj);
            // Storing the current position keeps the middle-support check in Update from firing
            // again next frame, since Reset does not move the support itself.
            lc.LastPosition = lc.T.position;
            // Unlike vl above, this keeps the raw reading without the deadband taken off.
            lc.RelayBar = ext;
            // Every support is marked as just reset and its settled plane is re-anchored at its
            // current pose.
            lc.MovedLast = int.MaxValue;

            lc.SettledPosition = new Plane(lc.T.forward, lc.T.position);

        }
    }

    /// <summary>
    /// Appends this object and then, recursively, each forward RelatedTo target with the same
    /// Relationship, so Components holds the chain in depth-first order.
    /// </summary>
    public void AddRelatedComponent(GameObject theObject)
    {
        LongwallComponent nLC = new LongwallComponent();

        nLC.T = theObject.transform;
        // A relative path containing '/' or '.' is joined as a child path, so object X with
        // "Ram.Pressure" gives "/X/Ram.Pressure", while a bare "Pressure" gives "/X.Pressure".
        if (this.RelativePressure.Contains("/") || this.RelativePressure.Contains("."))
        {
            nLC.RoofPressure = InteractionSystem.GetProp("/" + theObject.name + "/" + this.RelativePressure);
        }
        else
        {
            nLC.RoofPressure = InteractionSystem.GetProp("/" + theObject.name + "." + this.RelativePressure);
        }

        if (this.RelativeExtension.Contains("/") || this.RelativeExtension.Contains("."))
        {
            nLC.PushAmount = InteractionSystem.GetProp("/" + theObject.name + "/" + this.RelativeExtension);
        }
        else
        {
            nLC.PushAmount = InteractionSystem.GetProp("/" + theObject.name + "." + this.RelativeExtension);
        }

        // Body is reached by climbing PressureDepth parents from the pressure property's object; a
        // depth of 2 gives its grandparent.
        nLC.Body = nLC.RoofPressure.gameObject;
        for(int i=1; i<= PressureDepth; i++)
        {
            nLC.Body = nLC.Body.transform.parent.gameObject;
        }

        nLC.LastPosition = theObject.transform.position;
        // BasePosition is the body's local position at build time; the body returns to it whenever
        // vl is 0.
        nLC.BasePosition = nLC.Body.transform.localPosition;

        // A kinematic, gravity-free rigidbody is added only when the body has none, so physics
        // does not drive the body.
        Rigidbody rig = nLC.Body.GetComponent<Rigidbody>();
        if (rig == null)
        {
            rig = nLC.Body.AddComponent<Rigidbody>();
            rig.isKinematic = true;
            rig.useGravity = false;
            rig.mass = 0;
        }

        this.Components.Add(nLC);

        RelatedTo[] rt = theObject.GetComponents<RelatedTo>();
        foreach (RelatedTo r in rt)
        {
            if (r.Forwards && r.Relationship == this.Relationship && r.Target != null)
            {
                this.AddRelatedComponent(r.Target);
            }
        }
    }
    public void Diagnostics()
    {
        string rt = string.Empty;
        rt = "Added longwall behaviour with " + this.Components.Count + " items. ";
        int pq = 0; int npq = 0;
        foreach (LongwallComponent lc in this.Components)
        {
            if (lc.PushAmount != null)
            {
                npq++;
            }
            if (lc.RoofPressure != null)
            {
                pq++;
            }
        }
        rt += pq + " bound to pressure, " + npq + " extensions found.";
        Debug.LogError(rt);
    }

    /// <summary>
    /// Writes through the bound property and forces a notification; an index at or beyond Count is
    /// ignored.
    /// </summary>
    public void SetExtension(int index, float amount)
    {
        if (index < Components.Count)
        {
            Components[index].PushAmount.SetValue(amount);
            Components[index].PushAmount.ForceNotify();
        }
    }
    public void SetPressure(int index, float amount)
    {
        if (index < Components.Count)
        {
            Components[index].RoofPressure.SetValue(amount);
            Components[index].RoofPressure.ForceNotify();
        }
    }
    public int GetMaxComponents()
    {
        return Components.Count;
    }

    public void Update()
    {
        int jointsCount = Components.Count;


        float thu = 0f;
        float diff = 0f;

        // The middle support acts as a sentinel: if its position no longer matches LastPosition,
        // all relay state is rebuilt and the frame ends. Any exception in this check, such as an
        // index error on an empty list, also ends the frame.
        int wRst = jointsCount / 2;
        try
        {
            if (Components[wRst].T.position != Components[wRst].LastPosition)
            {
                Debug.Log("Triggering Reset - Roof Supports Have Moved Unexpectedly!");
                this.Reset();
                return;
            }
        }
        catch
        {
            return;
        }

        // When component 0 first yields a non-NaN reading, one Reset aligns every body with the
        // readings before any movement is processed.
        if (!float.IsNaN(Components[0].PushAmount.AsFloat) && FirstApplication)
        {
            // First time it has pressure
            FirstApplication = false;
            this.Reset();
            return;
        }


        bool RecalcCorrections = false;

        for (int CdGl_JointNo = 0; CdGl_JointNo < jointsCount; CdGl_JointNo++)
        {
            LongwallComponent lc = this.Components[CdGl_JointNo];
            thu = lc.PushAmount.AsFloat;
            thu -= Deadband;
            if (thu < 0) { thu = 0; }
            // diff is measured against the last accepted reading; a NaN reading skips the support
            // and leaves its MovedLast unchanged.
            diff = thu - lc.LastPushAmount;
            if (float.IsNaN(thu)) {
                continue;
            }
            
            // With inverted push a falling reading is an advance: last 500, now 400 gives diff
            // -100, flipped to +100.
            if (this.InvertedPush)
            {
                diff = -diff;
            }

            lc.MovedLast = 0;

            if (diff != 0)
            {
                // Process the movement 
                float vl = Components[CdGl_JointNo].PushAmount.AsFloat;
                vl -= Deadband;
                if (vl < 0) { vl = 0; }

                if (this.InvertedPush)
                {
                    vl = this.MaxStroke - vl;
                }
                Vector3 fw = lc.T.forward;
                Vector3 adj = -fw * (this.WorldMultiplier * vl);

                // A support moves only while roof pressure is at least SetThreshold and the push
                // grows; a retraction under pressure updates only LastPushAmount and the body.
                if (lc.RoofPressure.AsFloat >= this.SetThreshold)
                {
                    if (diff > 0)
                    {
                        lc.MovedLast = int.MaxValue;

                        // The step is fw * diff * WorldMultiplier, so +100 with 0.0001 moves the
                        // support 0.01 units. A step landing behind the settled plane is refused,
                        // and LastPushAmount then stays unchanged, so the refused amount remains
                        // in next frame's diff.
                        float currentDist = lc.SettledPosition.GetDistanceToPoint(Components[CdGl_JointNo].T.position + fw * (diff * WorldMultiplier));
                        if(currentDist < 0)
                        {
                            Debug.LogWarning("Bad Movement - This Would Cause A Backtrack");
                            continue;
                        }
                        else
                        {
                            // Not settled - proceed
                            Components[CdGl_JointNo].T.position += fw * (diff * WorldMultiplier);
                            Components[CdGl_JointNo].RelayBar += diff;
                            lc.LastPosition = lc.T.position;

                            RecalcCorrections = true;
                        }

                    }
                }
                else
                {
                    // Without pressure only retractions are tracked, lowering RelayBar; an advance
                    // changes nothing but LastPushAmount and the body.
                    if (diff < 0)
                    {
                        Components[CdGl_JointNo].RelayBar += diff;
                    }
                }
                lc.LastPushAmount = thu;
                // The body shows either the raw reading or, with VirtualRelayBar, the tracked
                // RelayBar clamped to 0..MaxStroke.
                if (!this.VirtualRelayBar)
                {
                    lc.Body.transform.localPosition = lc.BasePosition + lc.Body.transform.parent.InverseTransformVector(adj);
                }
                else
                {
                    if (lc.RelayBar < 0) { lc.RelayBar = 0; }
                    if (lc.RelayBar > this.MaxStroke) { lc.RelayBar = this.MaxStroke; }

                    lc.Body.transform.localPosition = lc.BasePosition + lc.Body.transform.parent.InverseTransformVector(-fw * (this.WorldMultiplier * lc.RelayBar));
                }
            }

        }

        // Corrections spread from supports that stayed put into neighbours that advanced: each
        // seed pairs a still support with an adjacent one still marked int.MaxValue.
        if (this.AlternateMethod)
        {

            int CdGl_CorrectionItterations = 0;

            int CdTrck_CorrectedItems = 0;
            if (RecalcCorrections)
            {
                int maxx = this.Components.Count;

                List<ToProcessItem> toProc = new List<ToProcessItem>();

                for (int j = 0; j < maxx; j++)
                {
                    if (this.Components[j].MovedLast == 0)
                    {

                        if (j != 0)
                        {
                            if (this.Components[j - 1].MovedLast == int.MaxValue)
                            {
                                toProc.Add(new ToProcessItem(j, j - 1));
                            }
                        }
                        if (j != maxx - 1)
                        {
                            if (this.Components[j + 1].MovedLast == int.MaxValue)
                            {

                                toProc.Add(new ToProcessItem(j, j + 1));

                            }
                        }
                    }

                }

                System.Text.StringBuilder tobd = new System.Text.StringBuilder("Building Solution: ");

                Plane avgPlane = new Plane(Components[0].T.position,
                              Components[Components.Count - 1].T.position + Vector3.up,
                              Components[Components.Count - 1].T.position);
                float davgPlane = 0f;

                Vector3 forwardNew = Vector3.zero;

                while (toProc.Count > 0)
                {
                    CdGl_CorrectionItterations++;



                    Vector3 fw;


                    ToProcessItem rt = toProc[0];
                    toProc.RemoveAt(0);

                    int toDo = rt.ItemNo;
                    int toFrm = rt.ItemFrom;


                    tobd.Append(": " + rt.ItemNo + " [ From " + rt.ItemFrom + " ] ");

                    LongwallComponent lc = this.Components[toDo];
                    if (lc.MovedLast != int.MaxValue)
                    {
                        continue;
                    }

                    // Plane through the source support with the target's forward as normal; the
                    // target's signed distance from it is how far ahead of or behind the source it
                    // sits along its own axis.
                    Plane myPlane = new Plane(Components[toDo].T.forward, Components[toFrm].T.position);


                    int cv = Components[toFrm].MovedLast;
                    fw = lc.T.forward;

                    davgPlane = myPlane.GetDistanceToPoint(lc.T.position);


                    if (Mathf.Abs(davgPlane) > DistanceThreshold)
                    {

                        CdTrck_CorrectedItems++;

                        // Adjust the support towards / away
                        float thiss = davgPlane;
                        // Only a target ahead by more than DistanceThreshold is pulled back, and
                        // only down to that threshold: 0.02 ahead with threshold 0.009 moves it
                        // back 0.011 and lowers RelayBar by 0.011 / 0.0001 = 110 before clamping.
                        if (davgPlane > 0)
                        {
                            thiss -= DistanceThreshold;
                            forwardNew = -lc.T.forward * thiss;
                            if (thiss < 0)
                            {
                                Debug.LogWarning("INVERTED CORRECTION DETECTED!");
                            }


                            float currentDist = lc.SettledPosition.GetDistanceToPoint(Components[toDo].T.position + forwardNew);
                            // Refuses a pull-back that would carry the support behind its
                            // settled plane.
                            if (currentDist < 0)
                            {
                                continue;
                            }

                            lc.T.position += forwardNew;
                            lc.RelayBar -= (forwardNew.magnitude / this.WorldMultiplier);
                            if (lc.RelayBar < 0) { lc.RelayBar = 0; }
                            if (lc.RelayBar > MaxStroke) { lc.RelayBar = MaxStroke; }


                            this.Components[toDo].LastPosition = lc.T.position;
                        }

                        // Any mark other than int.MaxValue keeps this support from being processed
                        // or queued again; a target behind its source by more than the threshold
                        // is marked without moving.
                        lc.MovedLast = cv + 1;

                    }

                    // The queue keeps spreading in the direction it came from, and only into
                    // neighbours still marked int.MaxValue; a target within the threshold keeps
                    // its mark and is passed through.
                    if (toFrm < toDo)
                    {

                        if (toDo < maxx - 1)
                        {
                            if (this.Components[toDo + 1].MovedLast == int.MaxValue)
                            {

                                toProc.Add(new ToProcessItem(toDo, toDo + 1));

                            }
                        }
                    }
                    else
                    {

                        if (toDo > 0)
                        {
                            if (this.Components[toDo - 1].MovedLast == int.MaxValue)
                            {

                                toProc.Add(new ToProcessItem(toDo, toDo - 1));

                            }
                        }


                    }
                }
            }
        }
        else
        {

            // Sweeps neighbouring pairs up to MinSnakeLength + 1 times, stopping after the first
            // sweep that moves nothing; MinSnakeLength 10 allows at most 11 sweeps.
            if (RecalcCorrections)
            {

                Plane avgPlane = new Plane(Components[0].T.position,
                                Components[Components.Count - 1].T.position + Vector3.up,
                                Components[Components.Count - 1].T.position);

                int maxx = this.Components.Count;



                int CdGl_Passes = 0;

                float distance = 0f;
                float dot;

                Vector3 forwardNew = Vector3.zero;
                while (CdGl_Passes < MinSnakeLength + 1)
                {
                    bool EffectV2 = false;

                    for (int CdGl_JointNo = 1; CdGl_JointNo < maxx; CdGl_JointNo++)
                    {
                        LongwallComponent comp = this.Components[CdGl_JointNo];
                        Vector3 forward = comp.T.forward;


                        // Plane through the previous support spanned by world up and that
                        // support's right axis, so its normal is horizontal and square to that
                        // right axis; the distance measures how far the pair is staggered.
                        Plane avgPlane_R = new Plane(Components[CdGl_JointNo - 1].T.position,
                            Components[CdGl_JointNo - 1].T.position + Vector3.up,
                            Components[CdGl_JointNo - 1].T.position + Components[CdGl_JointNo - 1].T.right);

                        distance = avgPlane_R.GetDistanceToPoint(comp.T.position);

                        if (Mathf.Abs(distance) > DistanceThreshold)
                        {
                            dot = avgPlane_R.GetDistanceToPoint(comp.T.position);
                            if (dot < 0)
                            {
                                distance = -distance;

                            }

                            if (distance < 0.0f)
                            {
                                // Moves this support onto the previous one's plane, stopping
                                // DistanceThreshold short, and lowers its RelayBar by the distance
                                // moved divided by WorldMultiplier.
                                forwardNew = avgPlane_R.ClosestPointOnPlane(comp.T.position) - comp.T.position;
                                forwardNew -= (forwardNew.normalized * (DistanceThreshold));

                                comp.T.position += forwardNew;


                                comp.RelayBar -= (forwardNew.magnitude / this.WorldMultiplier);
                                if (comp.RelayBar < 0) { comp.RelayBar = 0; }
                                if (comp.RelayBar > MaxStroke) { comp.RelayBar = MaxStroke; }

                                this.Components[CdGl_JointNo].LastPosition = comp.T.position;
                                EffectV2 = true;
                            }
                            else
                            {
                                // This branch instead moves the previous support toward a plane
                                // built the same way through this one, again stopping
                                // DistanceThreshold short, and lowers that support's RelayBar.
                                avgPlane_R = new Plane(Components[CdGl_JointNo].T.position,
                                Components[CdGl_JointNo].T.position + Vector3.up,
                                Components[CdGl_JointNo].T.position + Components[CdGl_JointNo].T.right);

                                Transform tr = Components[CdGl_JointNo - 1].T;

                                forwardNew = avgPlane_R.ClosestPointOnPlane(tr.position) - tr.position;
                                forwardNew -= (forwardNew.normalized * (DistanceThreshold));

                                tr.position += forwardNew;

                                LongwallComponent prev = this.Components[CdGl_JointNo - 1];
                                prev.RelayBar -= (forwardNew.magnitude / this.WorldMultiplier);
                                if (prev.RelayBar < 0) { prev.RelayBar = 0; }
                                if (prev.RelayBar > MaxStroke) { prev.RelayBar = MaxStroke; }

                                this.Components[CdGl_JointNo - 1].LastPosition = tr.position;
                                EffectV2 = true;


                            }
                        }
                    }
                    CdGl_Passes++;

                    if (!EffectV2)
                    {
                        break;
                    }
                }
            }

        }

        // Re-anchors every settled plane at the final pose; next frame's advance check and
        // pull-back check measure against it.
        foreach (LongwallComponent comp in Components)
        {
            comp.SettledPosition = new Plane(comp.T.forward, comp.T.position);
        }
    }
}
