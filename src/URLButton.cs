using UnityEngine;

public class URLButton : MonoBehaviour
{
    public string URL;
    public GameObject Origin;

    public void Click()
    {
    }
}
