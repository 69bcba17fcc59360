using System;
using UnityEngine;

/// <summary>
/// Starts a scene as a Unity player would and feeds it typed commands, one a line, until quit or
/// the end of input: Example.exe viewer | preview.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : string.Empty;
        if (scene == "viewer")
        {
            Scenes.BuildViewer();
        }
        else if (scene == "preview")
        {
            Scenes.BuildPreview();
        }
        else
        {
            Console.Error.WriteLine("usage: Example.exe viewer|preview");
            return 2;
        }
        Player.Run(Console.In);
        // A player's process ends when it quits, whatever threads its scripts still run.
        Environment.Exit(0);
        return 0;
    }
}
