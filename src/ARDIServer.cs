using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The site's asset server, reached over HTTP at WebURL ("host:port"). The property list is loaded
/// once at start; names the list does not hold resolve to null.
/// </summary>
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

    Dictionary<string, Prop> Properties = new Dictionary<string, Prop>();

    IEnumerator Start()
    {
        WWW Request = new WWW("http://" + WebURL + "/api/properties");
        yield return Request;
        if (Request.error != null)
        {
            Debug.LogWarning("Property list not loaded: " + Request.error);
            yield break;
        }
        // One "ID|Name|Type" a line.
        foreach (string Line in Request.text.Split('\n'))
        {
            string[] Fields = Line.Trim().Split('|');
            if (Fields.Length == 3)
            {
                Properties[Fields[1]] = new Prop { ID = int.Parse(Fields[0]), Name = Fields[1], Type = Fields[2] };
            }
        }
        Debug.Log("Loaded " + Properties.Count + " properties");
    }

    /// <summary>Adds the session's key to a URL.</summary>
    public string Sign(string URL)
    {
        return URL + (URL.Contains("?") ? "&" : "?") + "key=" + InterScene.Get().AuthKey;
    }

    /// <summary>Calls http://WebURL/api/Call, signed, and hands the reply to Callback in a later frame.</summary>
    public void CallAPI(string Call, Action<string> Callback)
    {
        StartCoroutine(Request("http://" + Sign(WebURL + "/api/" + Call), Callback));
    }

    IEnumerator Request(string URL, Action<string> Callback)
    {
        WWW Request = new WWW(URL);
        yield return Request;
        if (Request.error != null)
        {
            Debug.LogWarning("Server call failed: " + Request.error);
        }
        Callback(Request.text);
    }

    public Prop GetPropertyFromName(string Name)
    {
        Prop P = null;
        if (Name != null)
        {
            Properties.TryGetValue(Name, out P);
        }
        return P;
    }
}
