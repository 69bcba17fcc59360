using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

/// <summary>
/// The viewer's link to its collaboration group on the collaboration server at Address (port
/// 5225): BroadcastToGroup sends a "GROUP|" line that the server relays to the other viewers, and
/// the lines they send are applied here on the main thread.
/// </summary>
public class CollabConnection : MonoBehaviour
{
    public static CollabConnection Instance;
    public bool IsBroadcasting;
    public string Address;

    Thread LinkThread;
    TcpClient Client;
    TextWriter Writer;
    readonly Queue<string> Received = new Queue<string>();

    // Set while a received line is applied, so the broadcasts it causes are not sent back.
    bool Applying;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        LinkThread = new Thread(Link);
        LinkThread.Start();
    }

    void OnDestroy()
    {
        if (LinkThread != null)
        {
            LinkThread.Abort();
            LinkThread = null;
        }
        if (Client != null)
        {
            Client.Close();
        }
    }

    /// <summary>
    /// Runs on its own thread until destroyed (Mono can lose the abort, hence the loop's test):
    /// queues the group lines that arrive, reconnects at once when the server closes the link and
    /// 10 seconds after a failed connect or a broken link.
    /// </summary>
    void Link()
    {
        while (LinkThread != null)
        {
            bool Failed = false;
            try
            {
                Client = new TcpClient();
                Client.Connect(IPAddress.Parse(Address), 5225);
                Stream S = Client.GetStream();
                TextReader Reader = new StreamReader(S);
                lock (Received)
                {
                    Writer = new StreamWriter(S);
                }
                string Line;
                while ((Line = Reader.ReadLine()) != null)
                {
                    if (Line.StartsWith("GROUP|"))
                    {
                        lock (Received)
                        {
                            Received.Enqueue(Line.Substring(6));
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A ThreadAbortException goes on at the end of this block and ends the thread.
                Failed = true;
            }
            lock (Received)
            {
                Writer = null;
            }
            if (Failed)
            {
                Thread.Sleep(10000);
            }
        }
    }

    public void BroadcastToGroup(string Message)
    {
        if (Applying)
        {
            return;
        }
        lock (Received)
        {
            if (Writer == null)
            {
                return;
            }
            try
            {
                Writer.WriteLine("GROUP|" + Message);
                Writer.Flush();
            }
            catch (IOException E)
            {
                Debug.Log("Could not send to the collaboration group - " + E.Message);
            }
        }
    }

    void Update()
    {
        while (true)
        {
            string Message;
            lock (Received)
            {
                if (Received.Count == 0)
                {
                    return;
                }
                Message = Received.Dequeue();
            }
            Applying = true;
            try
            {
                Apply(Message);
            }
            finally
            {
                Applying = false;
            }
        }
    }

    /// <summary>Does what the sending viewer did: "COMMAND^argument".</summary>
    void Apply(string Message)
    {
        string[] Parts = Message.Split(new char[] { '^' }, 2);
        string Argument = Parts.Length > 1 ? Parts[1] : string.Empty;
        switch (Parts[0])
        {
            case "TOGGLETOOLBAR":
                IconToolbar.Instance.Toggle();
                break;
            case "RUNSCRIPT":
                ScriptSystem2.Run(gameObject, "<script>" + Argument + "</script>");
                break;
            case "SELECTLEVEL":
                Levels(L => L.SoloLevel(Argument));
                break;
            case "TOGGLELEVEL":
                Levels(L => L.MuteLevel(Argument));
                break;
            case "CLOSESELECTED":
                VEMouseUI.Instance.Deselect();
                break;
        }
    }

    /// <summary>
    /// Solo and mute relabel the layers panel's buttons, which a closed panel hides from them and
    /// an unopened one has not built: the panel is built if need be, and open for the call only.
    /// </summary>
    void Levels(Action<LevelUI> Act)
    {
        LevelUI L = FindObjectOfType<LevelUI>();
        bool Open = L.Panel.activeSelf;
        L.Panel.SetActive(true);
        for (int i = 0; i < L.GetLevelCount(); i++)
        {
            if (L.GetLevel(i).MuteButton == null)
            {
                L.RefreshList();
                break;
            }
        }
        Act(L);
        L.Panel.SetActive(Open);
    }
}
