using System;
using UnityEngine;

public class ARDIServer : MonoBehaviour
{
    public class Prop
    {
        public int ID;
        public string Name;
        public string Type;
    }

    public string WebURL = string.Empty;
    public bool IsEditor;

    public string Sign(string URL)
    {
        return URL;
    }

    public void CallAPI(string Call, Action<string> Callback)
    {
    }

    public Prop GetPropertyFromName(string Name)
    {
        return null;
    }
}
