using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pop-up list beside a UI element: the items and a Cancel entry. A click on one calls
/// ClickHandler with its index and text (Cancel comes last) and closes the list.
/// </summary>
public class PopupListMenu : MonoBehaviour
{
    public enum AppearOnSide
    {
        left,
        right
    }

    public List<string> Items = new List<string>();
    public Action<int, string> ClickHandler;

    bool Open;
    Rect Area;
    string Title;

    /// <summary>
    /// Opens the list X, Y pixels from Anchor's top corner on the given side.
    /// </summary>
    public void PopupAt(float X, float Y, AppearOnSide Side, GameObject Anchor, string Title, char Marker)
    {
        RectTransform RT = Anchor.GetComponent<RectTransform>();
        float Width = 160;
        float Left = Side == AppearOnSide.right ? RT.position.x + RT.sizeDelta.x + X : RT.position.x - Width - X;
        Area = new Rect(Left, Screen.height - RT.position.y + Y, Width, 30 + 25 * (Items.Count + 1));
        this.Title = Title;
        Open = true;
    }

    void OnGUI()
    {
        if (Open)
        {
            ControlSystem.Blockout(Area);
            GUI.Window(GetInstanceID(), Area, List, Title);
        }
    }

    void List(int ID)
    {
        for (int i = 0; i <= Items.Count; i++)
        {
            string Item = i < Items.Count ? Items[i] : "Cancel";
            if (GUILayout.Button(Item))
            {
                Open = false;
                ClickHandler(i, Item);
                return;
            }
        }
    }
}
