/*
 * Drives a chain of roof supports from push readings and realigns each support's panline instead
 * of pulling supports back. Start follows RelatedTo links to build Components, each entry holding
 * the extension property, the body placed to show it, and a Panline descendant found by name.
 * Update resets relay state when the middle support's position differs from the one recorded or on
 * the first valid reading. It then advances every support whose push grew, with no pressure gate.
 * In frames with an advance, a queue yaws each panline to follow the averaged chain direction
 * through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


public class LongWallBehaviour3 : MonoBehaviour
{
    /// <summary>
    /// Per-support state; InitialPanline is the panline's local rotation at build time, which every
    /// realignment starts from.
    /// </summary>
    public class LongwallComponent
    {
        public Transform T;
		public SharedProperty PushAmount;
		public SharedProperty RoofPressure;
        public GameObject Body;
        public Transform Panline;
        public float LastPushAmount = 0;
        public float RelayBar = 0;
        public Vector3 LastPosition = Vector3.zero;
        public Vector3 BasePosition = Vector3.zero;
        public Vector3 RelayBarUnitSize = Vector3.zero;
        /// <summary>
        /// int.MaxValue marks a support that advanced this frame, or neighbours one, so the
        /// realignment queue may enter it; 0 marks one read without advancing.
        /// </summary>
        public int MovedLast = int.MaxValue;
        public Quaternion InitialPanline = Quaternion.identity;
    }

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
    public bool InvertAngle = false;
    public bool Correct = true; 
    public bool AlternateMethod = true;
    public float MaxChainDifferential = 10f;
    public float DuplicateOffset = 10f;
    public int Duplicates = 0;
    public float DistanceThreshold = 0.05f;
     
    public float CorrectStartTiming = 1f;
    public float ConstraintAngle = 12;
    private float CorrectionTimer = -1f;
    private float CorrectionSpeed;

    public string Relationship = "";

    public string RelativeBase = "";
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
            // MaxStroke loses the deadband once here, and Reset and Update also cap inverted
            // readings at MaxStroke - Deadband: 900 with Deadband 50 becomes 850, with a cap of
            // 800.
            this.MaxStroke = MaxStroke - Deadband;
        }
        m_MaxDifference = this.MaxStroke / MinSnakeLength;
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
            // Non-inverted readings lose the deadband with no floor at zero; inverted ones are
            // only capped, so after the example above a reading of 820 becomes 800, giving vl 850
            // - 800 = 50.
            if (!InvertedPush)
            {
                ext -= Deadband;
            }
            else if(ext > (MaxStroke-Deadband))
            {
                ext = MaxStroke - Deadband;
            }

            float vl = ext;

            if (this.InvertedPush)
            {
                vl = this.MaxStroke - vl;
            }
            Vector3 fw = lc.T.forward;
            Vector3 adj = -fw * (this.WorldMultiplier * vl);



            // LastPushAmount and RelayBar take the adjusted reading, the same form Update compares
            // against.
            lc.LastPushAmount = ext;
            lc.Body.transform.localPosition = lc.BasePosition + lc.Body.transform.parent.InverseTransformVector(adj);
            lc.LastPosition = lc.T.position;
            lc.RelayBar = ext;
            lc.MovedLast = int.MaxValue;
        }
    }

    /// <summary>
    /// Depth-first search for the first descendant named exactly "Panline"; null when there is
    /// none, and such supports are skipped by the realignment.
    /// </summary>
    private Transform GetPanline(Transform T)
    {
        foreach(Transform sub in T)
        {
            if(sub.gameObject.name == "Panline")
            {
                return sub;
            }
            Transform found = GetPanline(sub);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }

    public void AddRelatedComponent(GameObject theObject)
    {
        LongwallComponent nLC = new LongwallComponent();

        nLC.T = theObject.transform;

        if (this.RelativeExtension.Contains("/") || this.RelativeExtension.Contains("."))
        {
            nLC.PushAmount = InteractionSystem.GetProp("/" + theObject.name + "/" + this.RelativeExtension);
        }
        else
        {
            nLC.PushAmount = InteractionSystem.GetProp("/" + theObject.name + "." + this.RelativeExtension);
        }

        // Body is the first child of the extension property's object; an object with no children
        // makes GetChild throw.
        nLC.Body = nLC.PushAmount.gameObject.transform.GetChild(0).gameObject;

        nLC.LastPosition = theObject.transform.position;
        nLC.BasePosition = nLC.Body.transform.localPosition;


        nLC.Panline = GetPanline(nLC.T);
        if (nLC.Panline != null)
        {
            // Keeping the starting rotation lets each realignment replace the yaw instead of
            // adding to it.
            nLC.InitialPanline = nLC.Panline.localRotation;
        }


        if (theObject.name == "Roof Support #10")
        {

            Debug.Log("Name: " + theObject.name + " / " + nLC.Body.name + " / " + nLC.BasePosition);
        }
        this.Components.Add(nLC);

        Rigidbody rig = nLC.Body.GetComponent<Rigidbody>();
        if (rig == null)
        {
            rig = nLC.Body.AddComponent<Rigidbody>();
            rig.isKinematic = true;
            rig.useGravity = false;
            rig.mass = 0;
        }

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
            if (!InvertedPush)
            {
                thu -= Deadband;
            }
            else if (thu > (MaxStroke - Deadband))
            {
                thu = MaxStroke - Deadband;
            }
            if (thu < 0) { thu = 0; }
            // A NaN reading passes the clamps unchanged and is skipped here, leaving the support
            // and its MovedLast untouched.
            diff = thu - lc.LastPushAmount;
            if (float.IsNaN(thu))
            {
                continue;
            }

            if (this.InvertedPush)
            {
                diff = -diff;
            }

            lc.MovedLast = 0;

            if (diff != 0)
            {
                // Process the movement 
                float vl = thu;

                if (this.InvertedPush)
                {
                    vl = this.MaxStroke - vl;
                }
                Vector3 fw = lc.T.forward;
                Vector3 adj = -fw * (this.WorldMultiplier * vl);

                // Any growth in the push advances the support by diff * WorldMultiplier along its
                // forward axis, so +100 with 0.001 moves it 0.1 units.
                if (diff > 0)
                {
                    lc.MovedLast = int.MaxValue;

                    // Neighbours are marked so the queue can reach them; the following neighbour's
                    // mark lasts only if it also advances or reads NaN, since the loop sets it to
                    // 0 when it reads that support.
                    if(CdGl_JointNo > 0)
                    {
                        Components[CdGl_JointNo - 1].MovedLast = int.MaxValue;
                    }

                    if(CdGl_JointNo < (jointsCount - 1))
                    {
                        Components[CdGl_JointNo + 1].MovedLast = int.MaxValue;
                    }


                        Components[CdGl_JointNo].T.position += fw * (diff * WorldMultiplier);
                        Components[CdGl_JointNo].RelayBar += diff;
                        lc.LastPosition = lc.T.position;

                        RecalcCorrections = true;

                }
                else
                {
                    // A shrinking push only lowers RelayBar; the support stays where it is.
                    Components[CdGl_JointNo].RelayBar += diff;
                }
                lc.LastPushAmount = thu;
                    // Whenever the reading changed, the body is placed from it.
                    lc.Body.transform.localPosition = lc.BasePosition + lc.Body.transform.parent.InverseTransformVector(adj);
            }
        }

        int CdGl_CorrectionItterations = 0;

        int CdTrck_CorrectedItems = 0;
        if (RecalcCorrections)
        {
            int maxx = this.Components.Count;

            List<ToProcessItem> toProc = new List<ToProcessItem>();

            // Seeds one item for every support but the last, each measured from its right-hand
            // neighbour, so all items spread toward index 0 and the last support is not realigned.
            for (int j = 0; j < maxx; j++)
            {

                if (j > 0)
                {
                    toProc.Add(new ToProcessItem(j, j - 1));
                }
            }

            
            Vector3 prev = Vector3.zero;
            Vector3 next = Vector3.zero;
            Vector3 perp = Vector3.zero;
            float angle = 0;
            float angle2 = 0;
            bool ignore = false;
            while (toProc.Count > 0)
            {
                CdGl_CorrectionItterations++;

                // Correct the angles

                ToProcessItem rt = toProc[0];
                toProc.RemoveAt(0);

                ignore = false;

                int toDo = rt.ItemNo;
                int toFrm = rt.ItemFrom;


                // Get Before and after
                if (Components[toDo].Panline == null)
                {
                    continue;
                }

                // End supports have one neighbour, so the missing one is mirrored through the
                // support: for support 0 with its neighbour 2 units to the right, prev lies 2
                // units to the left.
                if(toDo == 0)
                {
                    next = Components[toDo + 1].T.position;
                    prev = Components[toDo].T.position - (Components[toDo + 1].T.position - Components[toDo].T.position);
                }
                else if(toDo == maxx - 1)
                {
                    prev = Components[toDo - 1].T.position;
                    next = Components[toDo].T.position + (Components[toDo - 1].T.position - Components[toDo].T.position);
                }
                else
                {
                    prev = Components[toDo - 1].T.position;
                    next = Components[toDo + 1].T.position;
                }

                Plane pln = new Plane(prev, next, next + Components[toDo].T.up);

                Vector3 firstProj = (Components[toDo].T.position - prev);
                prev = firstProj.normalized;
                Vector3 firstProj2 = (Components[toDo].T.position - next);
                next = firstProj2.normalized;

                // angle is the bend at the support between the incoming and outgoing chain
                // directions, 0 for a straight line.
                angle = Vector3.Angle(prev, -next);
                // Subtracting the flipped unit vectors adds the incoming and outgoing directions,
                // and dropping y leaves the averaged horizontal chain direction through the
                // support.
                perp = prev - next;
                perp.y = 0;
                perp.Normalize();
                
                // angle2 is how far the support's forward is turned from square to that direction,
                // signed about its up axis: 85 degrees gives a yaw of 5, or 175 with InvertAngle.
                angle2 = 90f - (Vector3.SignedAngle(perp, Components[toDo].T.forward, Components[toDo].T.up));
                if(InvertAngle)
                {
                    angle2 = 180 - angle2;
                }
                float trk = ConstraintAngle;
                // A bend sharper than 1.5 times ConstraintAngle, 18 degrees with the default 12,
                // is counted and returns the panline to its initial rotation instead of yawing it.
                if (Mathf.Abs(angle) > trk*1.5f)
                {
                    Vector3 intersection = pln.ClosestPointOnPlane(Components[toDo].T.position);
                    Vector3 adjustment = intersection - Components[toDo].T.position;
                    float radius = adjustment.magnitude;

                    float len = (intersection - Components[toFrm].T.position).magnitude;

                    float reqDisp = len * Mathf.Tan(Mathf.Deg2Rad * (trk));

                    ignore = true;
                    CdTrck_CorrectedItems++;
                }

                // Now Adjust it
                if (!ignore)
                {
                    // The yaw turns about the parent's vertical axis on top of the stored initial
                    // rotation, so repeated frames do not compound.
                    Components[toDo].Panline.localRotation = Quaternion.Euler(0, angle2, 0) * Components[toDo].InitialPanline;
                }
                else
                {
                    Components[toDo].Panline.localRotation = Components[toDo].InitialPanline;
                }


                // Items coming from a higher index continue toward index 0, others toward the end,
                // but only into neighbours marked int.MaxValue.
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
}
