using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupListMenu : MonoBehaviour
{
    public enum AppearOnSide
    {
        left,
        right
    }

    public List<string> Items = new List<string>();
    public Action<int, string> ClickHandler;

    public void PopupAt(float X, float Y, AppearOnSide Side, GameObject Anchor, string Title, char Marker)
    {
    }
}
