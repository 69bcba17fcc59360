/*
 * Checks the viewer's link to a collaboration server: what it logs while connecting and retrying,
 * that quitting empties the server's user list, that a separate viewer process exits with its
 * links up, and that group actions go out and come in. Until pumps player frames in real time
 * while polling a condition. Log collects console output from any thread. Peer acts as a second
 * viewer over its own TCP connection. Group starts a server, a peer and a viewer, waits until all
 * three users are counted, then runs a test body.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class CollabTests : PlayerTest
{
    /// <summary>Runs frames in real time until the condition holds; fails after the given seconds.</summary>
    static void Until(Func<bool> condition, double seconds = 5)
    {
        // Elapsed time is wall-clock, not player time. The check comes before each frame, so a
        // condition that never holds fails once the limit passes.
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out");
            Player.Frame();
            Thread.Sleep(5);
        }
    }

    /// <summary>What the scripts log while it is open, written from their threads too.</summary>
    class Log : IDisposable
    {
        readonly TextWriter old = Console.Out;
        readonly StringWriter text = new StringWriter();
        readonly TextWriter writer;

        public Log()
        {
            // Scripts may write from their own threads, so every write goes through a synchronized
            // wrapper around the StringWriter, and Has reads the text behind it.
            writer = TextWriter.Synchronized(text);
            Console.SetOut(writer);
        }

        public bool Has(string line)
        {
            lock (writer)
            {
                return text.ToString().Contains(line);
            }
        }

        public void Dispose()
        {
            // Only the console is restored; the captured text is left as it is.
            Console.SetOut(old);
        }
    }

    /// <summary>A second viewer's side of the group, over its own connection to the server.</summary>
    class Peer : IDisposable
    {
        /// <summary>
        /// Connects when the Peer is built. With a five-second receive timeout, a read that gets no
        /// line fails the test rather than hanging it.
        /// </summary>
        readonly TcpClient tcp = new TcpClient("127.0.0.1", CollabServer.Port) { ReceiveTimeout = 5000 };
        readonly StreamReader input;
        readonly StreamWriter output;

        /// <summary>Connects and waits for the greeting, by which time the server counts it in.</summary>
        public Peer()
        {
            input = new StreamReader(tcp.GetStream());
            output = new StreamWriter(tcp.GetStream());
            while (!input.ReadLine().StartsWith("HDSK|"))
            {
            }
        }

        /// <summary>The next group line, past the greeting and user lists.</summary>
        public string Next()
        {
            string line;
            while (!(line = input.ReadLine()).StartsWith("GROUP|"))
            {
            }
            // Drops the six-character prefix, so a received GROUP|TOGGLETOOLBAR^0 is returned as
            // TOGGLETOOLBAR^0.
            return line.Substring(6);
        }

        public void Send(string message)
        {
            output.WriteLine("GROUP|" + message);
            // StreamWriter buffers its output, so the flush is needed for the line to reach the
            // server now.
            output.Flush();
        }

        public void Dispose()
        {
            tcp.Close();
        }
    }

    [Fact]
    public void LinkLogsHandshakeAndUsersRetriesAndStops()
    {
        using (Log log = new Log())
        {
            Scenes.BuildViewer();
            Player.Frame();
            // No server is running yet, so the first attempt is refused and logged. The stopwatch
            // starts after that, and login is expected 9 to 12 seconds later.
            Until(() => log.Has("Failed. Delaying and trying again. - Connection refused"));
            Stopwatch watch = Stopwatch.StartNew();
            using (CollabServer server = CollabServer.Start("Site"))
            {
                Until(() => log.Has("Logged Into Site version 1.0"), 12);
                Assert.InRange(watch.Elapsed.TotalSeconds, 9, 12);
                // Its two links (status and group) are listed.
                Until(() => server.Users.Length == 2);
                // The logged list must match the server's own users, joined by | after USER|, on
                // the line following the heading.
                Until(() => log.Has("Got New User List" + Environment.NewLine + "USER|" + string.Join("|", server.Users)));

                // Quitting must close both links, bringing the server's count back to zero.
                Player.Quit();
                Until(() => server.Users.Length == 0);
            }
        }
    }

    [Fact]
    public void TheExamplesProcessEndsWhenItQuitsWithItsLinksUp()
    {
        using (CollabServer server = CollabServer.Start("Site"))
        {
            // Starts another copy of this test host as the Example viewer. Standard input carries
            // the quit command, and standard output is read asynchronously so the child never
            // stalls on a full pipe.
            ProcessStartInfo start = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName, "Example.exe viewer");
            start.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            using (Process viewer = Process.Start(start))
            {
                viewer.BeginOutputReadLine();
                Until(() => server.Users.Length == 2, 15);
                viewer.StandardInput.WriteLine("quit");
                Assert.True(viewer.WaitForExit(2000));
            }
        }
    }

    /// <summary>A viewer and a second viewer's side (the peer) in a group on the server.</summary>
    static void Group(Action<Viewer, Peer, GameObject> test)
    {
        using (CollabServer server = CollabServer.Start("Site"))
        using (Peer peer = new Peer())
        {
            Viewer v = Scenes.BuildViewer();
            Player.Frame();
            // The peer is one user, and the viewer's status and group links make two more. Waiting
            // for all three keeps the test from acting before the viewer has joined.
            Until(() => server.Users.Length == 3);
            test(v, peer, v.Toolbar.ToggleVoxel.transform.parent.gameObject);
            Player.Quit();
        }
    }

    static void ClickOn(Viewer v, string name)
    {
        Vector3 p = v.Camera.WorldToScreenPoint(GameObject.Find(name).transform.position);
        Player.Execute("click " + p.x + " " + p.y);
    }

    [Fact]
    public void ToolbarLevelAndPanelActionsGoToTheGroup()
    {
        Group((v, peer, strip) =>
        {
            // Each action must reach the peer as one group line, in order, and Next blocks until
            // that line arrives.
            Player.Execute("press ToolbarButton");
            Assert.True(strip.activeSelf);
            Assert.Equal("TOGGLETOOLBAR^0", peer.Next());
            Player.Execute("press Layers");
            Player.Execute("press Level 1");
            Assert.Equal("SELECTLEVEL^Level 1", peer.Next());
            ClickOn(v, "Pump 1");
            Assert.NotNull(v.Mouse.GetSelection());
            // The panel's Close.
            Array.Find(UnityEngine.Object.FindObjectsOfType<NewUIMode>(), p => p.Ident != null).ChangeUIMode("Close");
            Assert.Equal("CLOSESELECTED^0", peer.Next());
        });
    }

    [Fact]
    public void GroupLinesAreAppliedOnceAndNotEchoed()
    {
        Group((v, peer, strip) =>
        {
            peer.Send("TOGGLETOOLBAR^0");
            Until(() => strip.activeSelf);
            // Pressing the toolbar toggles the strip, so if the line were applied twice the strip
            // would be closed again after these frames.
            Player.Frames(5);
            Assert.True(strip.activeSelf);

            // Applied by a viewer that has not opened its layers panel.
            peer.Send("SELECTLEVEL^Ground Floor");
            peer.Send("TOGGLELEVEL^Roof");
            // Selecting Ground Floor and then toggling Roof leaves level 0 in place, level 1
            // moving out and level 2 moving in.
            Until(() => v.Levels.GetLevel(2).State == LevelUI.LevelDetail.StateName.movingin);
            Assert.Equal(LevelUI.LevelDetail.StateName.inpos, v.Levels.GetLevel(0).State);
            Assert.Equal(LevelUI.LevelDetail.StateName.movingout, v.Levels.GetLevel(1).State);

            ClickOn(v, "Pump 1");
            Assert.NotNull(v.Mouse.GetSelection());
            peer.Send("CLOSESELECTED^0");
            Until(() => v.Mouse.GetSelection() == null);

            peer.Send("RUNSCRIPT^<setoption Option=\"voxel\" Mode=\"True\" />");
            Until(() => v.Toolbar.DMB.Voxelise);
            Assert.Equal(Color.green, v.Toolbar.ToggleVoxel.color);

            // None of that came back: the next line is this viewer's own action.
            Player.Execute("press Layers");
            Player.Execute("press Roof");
            // Had any received line been echoed back, Next would return it before this one.
            Assert.Equal("SELECTLEVEL^Roof", peer.Next());
        });
    }
}
