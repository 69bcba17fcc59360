using UnityEngine;

/// <summary>
/// A panel link: an http URL opens in the browser; "#Name" runs the Interaction of that name on
/// Origin.
/// </summary>
public class URLButton : MonoBehaviour
{
    public string URL;
    public GameObject Origin;

    public void Click()
    {
        if (string.IsNullOrEmpty(URL))
        {
            return;
        }
        if (URL.StartsWith("#"))
        {
            foreach (Interaction I in new Interactor(Origin).IList)
            {
                if (I.Name == URL.Substring(1))
                {
                    I.Run();
                    return;
                }
            }
            return;
        }
        Application.OpenURL(URL);
    }
}
