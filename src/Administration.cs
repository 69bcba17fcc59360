using System.Collections;
using UnityEngine;

/// <summary>Signing in to the asset server.</summary>
public class Administration
{
    /// <summary>Set when the sign-in was asked for to start editing.</summary>
    public static bool EditLogin;

    /// <summary>
    /// Signs in with InterScene's user and password; the reply sets the session's key and whether
    /// the user may edit.
    /// </summary>
    public static void Login()
    {
        ARDIServer Serv = DataCore.GetCore().GetComponent<ARDIServer>();
        Serv.StartCoroutine(SignIn(Serv));
    }

    static IEnumerator SignIn(ARDIServer Serv)
    {
        InterScene IS = InterScene.Get();
        WWWForm Form = new WWWForm();
        Form.AddField("user", IS.Username);
        Form.AddField("password", IS.Password);
        WWW Request = new WWW("http://" + Serv.WebURL + "/api/login", Form);
        yield return Request;
        // "OK|<key>|<1 for an editor>", else "FAIL".
        string[] Reply = Request.text.Trim().Split('|');
        if (Reply.Length == 3 && Reply[0] == "OK")
        {
            IS.AuthKey = Reply[1];
            Serv.IsEditor = Reply[2] == "1";
            Debug.Log("Signed in as " + IS.Username + (Serv.IsEditor ? " (editor)" : string.Empty));
        }
        else
        {
            Debug.LogWarning("Sign-in failed for " + IS.Username);
        }
    }
}
