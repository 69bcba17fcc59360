/*
 * Builds a LongWallBehaviour3 from string settings. Apply adds that component to its own game
 * object, parses each setting onto the matching field, records the component in Internals and
 * returns the Internals array wrapped in a Created result.
 */
using System.Linq;

using UnityEngine;

public class DynamicLongwallPush : DynamicBehaviour {


    public string Target;
    public string Relationship = "Profile";
    public string Forward = "0,0,1";
    public string Multiplier = "0.001";
    public string MaxExtension = "900";
    public string Inverted = "1";
    public string PressureThreshold = "200";
    public string SnakeLength = "10";
    public string BasePath = "Relay Bar/Base";
    public string ExtensionPath = "";
    public string PressureDepth = "2";

    public string Deadband = "0";

    public string ConstraintAngle = "12";

    public string Correct = "no";
    public string InvertAngle = "no";


    public override DynamicBehaviour.Created Apply()
    {

        GameObject GO = this.gameObject;
        if (GO != null)
        {

            LongWallBehaviour3 lwb = GO.AddComponent<LongWallBehaviour3>();

            lwb.Relationship = Relationship;
            lwb.WorldMultiplier = ParseFloat(Multiplier);
            lwb.InvertedPush = ParseBool(Inverted);

            lwb.MaxStroke = ParseFloat(MaxExtension);

            lwb.SetThreshold = ParseFloat(PressureThreshold);

            // The count settings are parsed as floats and truncated toward zero, so "10" gives 10
            // and "2.7" gives 2.
            lwb.MinSnakeLength = (int)ParseFloat(SnakeLength);
            lwb.RelativeExtension = ExtensionPath;
            lwb.PressureDepth = (int)ParseFloat(PressureDepth);

            lwb.Deadband = ParseFloat(Deadband);

            lwb.Correct = ParseBool(Correct);
            lwb.ConstraintAngle = ParseFloat(ConstraintAngle);
            lwb.InvertAngle = ParseBool(InvertAngle);

            Internals.Add(lwb);
        }

        // With no game object nothing is added, and the result carries whatever Internals already
        // held.
        return new DynamicBehaviour.Created(Internals.ToArray(), null);
    }
}
