using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the queued instructions in turn, each for Interval seconds: its name, and its keys lit.
/// </summary>
public class Instructionator : MonoBehaviour
{
    public class QueueItem
    {
        public string Name;
        /// <summary>The keys to light, one character each ("46": keypad 4 and 6; "PM": plus and minus).</summary>
        public string Highlight;
    }

    public List<QueueItem> Queue = new List<QueueItem>();

    public Text Instruction;
    /// <summary>The key pictures, each named after its character in Highlight.</summary>
    public Image[] Keys = new Image[0];
    public float Interval = 2f;

    int Current;
    float Shown;

    public void Restart()
    {
        Current = 0;
        Show();
    }

    void Update()
    {
        if (Queue.Count > 0 && Time.time - Shown >= Interval)
        {
            Current = (Current + 1) % Queue.Count;
            Show();
        }
    }

    void Show()
    {
        Shown = Time.time;
        if (Queue.Count == 0)
        {
            return;
        }
        Instruction.text = Queue[Current].Name;
        foreach (Image K in Keys)
        {
            K.color = Queue[Current].Highlight.Contains(K.name) ? Color.yellow : Color.white;
        }
    }
}
