using System.Collections.Generic;
using UnityEngine;

public class Instructionator : MonoBehaviour
{
    public class QueueItem
    {
        public string Name;
        public string Highlight;
    }

    public List<QueueItem> Queue = new List<QueueItem>();

    public void Restart()
    {
    }
}
