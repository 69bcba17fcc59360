using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// An IMGUI file browser that starts in the current directory: ".." goes up, a folder is
/// entered, and the files with one of the extensions are offered to pick.
/// </summary>
public class FileBrowser
{
    public List<string> extensions = new List<string>();
    public FileInfo outputFile;

    DirectoryInfo current = new DirectoryInfo(Directory.GetCurrentDirectory());
    List<FileInformation> folders;
    List<FileInformation> files;
    Vector2 scroll;

    /// <summary>Draws the browser; true once a file is picked or Cancel is hit (outputFile null).</summary>
    public bool draw()
    {
        if (folders == null)
        {
            List();
        }
        DirectoryInfo enter = null;
        bool done = false;
        GUILayout.BeginArea(new Rect(Screen.width / 4, Screen.height / 8, Screen.width / 2, Screen.height * 3 / 4));
        GUILayout.Label(current.FullName);
        scroll = GUILayout.BeginScrollView(scroll);
        if (current.Parent != null && GUILayout.Button(".."))
        {
            enter = current.Parent;
        }
        foreach (FileInformation f in folders)
        {
            if (f.button())
            {
                enter = new DirectoryInfo(f.fi.FullName);
            }
        }
        foreach (FileInformation f in files)
        {
            if (f.button())
            {
                outputFile = new FileInfo(f.fi.FullName);
                done = true;
            }
        }
        GUILayout.EndScrollView();
        if (GUILayout.Button("Cancel"))
        {
            outputFile = null;
            done = true;
        }
        GUILayout.EndArea();
        if (enter != null)
        {
            current = enter;
            folders = null;
        }
        return done;
    }

    void List()
    {
        folders = new List<FileInformation>();
        files = new List<FileInformation>();
        foreach (DirectoryInfo d in current.GetDirectories())
        {
            folders.Add(new FileInformation(new FileInfo(d.FullName)));
        }
        foreach (FileInfo f in current.GetFiles())
        {
            if (extensions.Contains(f.Extension.ToLowerInvariant()))
            {
                files.Add(new FileInformation(f));
            }
        }
        folders.Sort((a, b) => string.CompareOrdinal(a.fi.Name, b.fi.Name));
        files.Sort((a, b) => string.CompareOrdinal(a.fi.Name, b.fi.Name));
    }
}
