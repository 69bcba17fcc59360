/*
 * Run parses the script as XML and sends each child element, by its lower-cased name, to a helper;
 * asset targets are resolved by ARDIID through FindAsset. Highlight stores each part's colours in
 * the static Highlighted map before recolouring, so a later Unhighlight can restore them and drop
 * the entry. The two show-only commands build a list of assets to keep and pass it to ShowOnly,
 * which resets the fader's exceptions and fades the rest.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Runs the display commands of a "&lt;script&gt;...&lt;/script&gt;" block, one element each:
/// highlight, unhighlight, showonlytagged, showonlyrelated and setoption. A command whose target
/// names no asset does nothing.
/// </summary>
public class ScriptSystem2
{
    /// <summary>
    /// Holds each part's material colours from before its first highlight; a part has an entry only
    /// while it is highlighted.
    /// </summary>
    static Dictionary<GameObject, Color[]> Highlighted = new Dictionary<GameObject, Color[]>();

    public static void Run(GameObject Origin, string Script)
    {
        XmlDocument Doc = new XmlDocument();
        Doc.LoadXml(Script);
        foreach (XmlNode Node in Doc.DocumentElement.ChildNodes)
        {
            XmlElement E = Node as XmlElement;
            if (E == null)
            {
                continue;
            }
            // Element names match in any case, but attribute names must be written exactly as
            // looked up. Unknown elements are ignored.
            switch (E.Name.ToLower())
            {
                case "highlight":
                    Highlight(FindAsset(E.GetAttribute("Target")), E.GetAttribute("Color"));
                    break;
                case "unhighlight":
                    Unhighlight(FindAsset(E.GetAttribute("Target")));
                    break;
                case "showonlytagged":
                    ShowOnlyTagged(E.GetAttribute("tag"));
                    break;
                case "showonlyrelated":
                    ShowOnlyRelated(FindAsset(E.GetAttribute("asset")), E.GetAttribute("rel"), E.GetAttribute("dir"));
                    break;
                case "setoption":
                    // GetAttribute gives an empty string for a missing Mode, so the option is set
                    // false; only "true", in any case, turns it on.
                    IconToolbar.SetOption(E.GetAttribute("Option"), E.GetAttribute("Mode").ToLower() == "true");
                    break;
            }
        }
    }

    /// <summary>The asset whose Identity has that ARDIID, written "#101" or "101"; null when none does.</summary>
    static GameObject FindAsset(string Target)
    {
        int ID;
        // "#101" and "101" both give 101. An empty or non-numeric target returns null, so the
        // command does nothing.
        if (!int.TryParse(Target.TrimStart('#'), out ID))
        {
            return null;
        }
        foreach (Identity I in Object.FindObjectsOfType<Identity>())
        {
            // The first primary Identity with the ID wins; Secondary ones never match.
            if (I.ARDIID == ID && !I.Secondary)
            {
                return I.gameObject;
            }
        }
        return null;
    }

    /// <summary>Colours every part of the asset; Colour is "r,g,b" from 0 to 255, yellow when not given.</summary>
    static void Highlight(GameObject Asset, string Colour)
    {
        if (Asset == null)
        {
            return;
        }
        Color C = Color.yellow;
        // An absent Color attribute reads as empty. For example, "255,128,0" gives about (1,
        // 0.502, 0).
        if (Colour != string.Empty)
        {
            string[] RGB = Colour.Split(',');
            C = new Color(float.Parse(RGB[0]) / 255f, float.Parse(RGB[1]) / 255f, float.Parse(RGB[2]) / 255f);
        }
        foreach (GameObject P in ShaderHistory.FindParts(Asset))
        {
            Renderer Ren = P.GetComponent<Renderer>();
            if (Ren == null)
            {
                continue;
            }
            Material[] Mats = Ren.materials;
            // Colours are captured only on the first highlight, so highlighting again in another
            // colour still lets Unhighlight restore the colours from before any highlight.
            if (!Highlighted.ContainsKey(P))
            {
                Color[] Old = new Color[Mats.Length];
                for (int i = 0; i < Mats.Length; i++)
                {
                    Old[i] = Mats[i].color;
                }
                Highlighted[P] = Old;
            }
            foreach (Material M in Mats)
            {
                M.color = C;
            }
        }
    }

    static void Unhighlight(GameObject Asset)
    {
        if (Asset == null)
        {
            return;
        }
        foreach (GameObject P in ShaderHistory.FindParts(Asset))
        {
            Color[] Old;
            if (!Highlighted.TryGetValue(P, out Old))
            {
                continue;
            }
            Material[] Mats = P.GetComponent<Renderer>().materials;
            // The loop is bounded by both lengths, so a changed material count cannot index past
            // either array.
            for (int i = 0; i < Mats.Length && i < Old.Length; i++)
            {
                Mats[i].color = Old[i];
            }
            Highlighted.Remove(P);
        }
    }

    static void ShowOnlyTagged(string Tag)
    {
        List<GameObject> Keep = new List<GameObject>();
        foreach (Tagged T in Object.FindObjectsOfType<Tagged>())
        {
            if (T.Tags.Contains(Tag))
            {
                Keep.Add(T.gameObject);
            }
        }
        ShowOnly(Keep);
    }

    /// <summary>
    /// Keeps the asset and every asset reached through links named Rel: "down" follows forward
    /// links, "up" backward ones, "both" each direction on its own.
    /// </summary>
    static void ShowOnlyRelated(GameObject Asset, string Rel, string Dir)
    {
        if (Asset == null)
        {
            return;
        }
        List<GameObject> Keep = new List<GameObject>();
        Keep.Add(Asset);
        // Any Dir other than "up", including "both" or an unknown value, follows forward links,
        // and any Dir other than "down" follows backward ones.
        if (Dir != "up")
        {
            Reach(Asset, Rel, true, Keep);
        }
        if (Dir != "down")
        {
            // The backward walk gets its own list, so assets already reached forwards do not stop
            // it. The merged Keep list may therefore hold duplicates.
            List<GameObject> Up = new List<GameObject>();
            Reach(Asset, Rel, false, Up);
            Keep.AddRange(Up);
        }
        ShowOnly(Keep);
    }

    static void Reach(GameObject From, string Rel, bool Forwards, List<GameObject> Found)
    {
        foreach (RelatedTo R in From.GetComponents<RelatedTo>())
        {
            // The Found check stops cycles. It also stops assets from being walked twice.
            if (R.Relationship == Rel && R.Forwards == Forwards && R.Target != null && !Found.Contains(R.Target))
            {
                Found.Add(R.Target);
                Reach(R.Target, Rel, Forwards, Found);
            }
        }
    }

    /// <summary>
    /// Replaces the fader's exceptions with these assets, brings back any of them that an earlier
    /// filter faded, and fades everything else.
    /// </summary>
    static void ShowOnly(List<GameObject> Keep)
    {
        FaderSystem Fader = DataCore.GetCore().GetComponent<FaderSystem>();
        // Clearing first makes each show-only command replace the previous filter rather than add
        // to it.
        Fader.Exceptions.Clear();
        foreach (GameObject G in Keep)
        {
            Fader.AddException(G);
            Fader.UnFadeItem(G);
        }
        Fader.AllBut();
    }
}
