using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class FileBrowser
{
    public List<string> extensions = new List<string>();
    public FileInfo outputFile;

    public bool draw()
    {
        return false;
    }
}
