using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The asset panel template that VEMouseUI copies for a selection, its popup menu, and the selection.</summary>
    static void BuildPanel(Viewer v)
    {
        Transform canvas = v.Canvas.transform;
        PopupListMenu popup = UI("PopupMenu", canvas).AddComponent<PopupListMenu>();

        GameObject panel = UI("AssetPanel", canvas, 40, -100, 220, 200);
        NewUIMode mode = panel.AddComponent<NewUIMode>();
        mode.ListMenu = popup;
        mode.Values = PanelPage("Values", panel.transform, true);
        mode.RelList = PanelPage("Relationships", panel.transform, false);
        mode.Actions = PanelPage("Actions", panel.transform, false);
        GameObject alarm = Row("Alarm", FindChild(mode.Values, "ScrollRegion"), false);
        alarm.SetActive(false);
        string[] tabs = { "Values", "Actions", "Relationships", "Dashboard", "Close" };
        for (int i = 0; i < tabs.Length; i++)
        {
            // Both captured in one closure, so a copy of the panel binds its tabs to itself.
            string tab = tabs[i];
            NewUIMode page = mode;
            Btn(tab + "Tab", panel.transform, tab, () => page.ChangeUIMode(tab), i * 44, 100);
        }
        panel.SetActive(false);
        v.PanelTemplate = mode;

        v.Mouse = v.Canvas.AddComponent<VEMouseUI>();
        v.Mouse.PanelTemplate = panel;
        v.Mouse.Controls = v.Toolbar.gameObject;
    }

    /// <summary>A page of the panel: background, scroll region with one template row, scrollbar.</summary>
    static GameObject PanelPage(string name, Transform panel, bool values)
    {
        GameObject page = UI(name, panel, 0, 0, 200, 150);
        UI("Background", page.transform, 0, 0, 200, 150).AddComponent<Image>();
        GameObject region = UI("ScrollRegion", page.transform, 0, 0, 200, 150);
        Row("SinglePoint", region, values);
        UI("Scrollbar", page.transform, 200, 0, 10, 150).SetActive(false);
        page.SetActive(false);
        return page;
    }

    /// <summary>
    /// A row: PointName (a link through its URLButton) and, for values, PointValue (pins the value,
    /// or opens a link where a row sets one).
    /// </summary>
    static GameObject Row(string name, GameObject parent, bool values)
    {
        GameObject row = UI(name, parent.transform, 0, -10, 200, 25);
        GameObject pointName = UI("PointName", row.transform, 0, 0, 120, 25);
        pointName.AddComponent<Text>();
        URLButton link = pointName.AddComponent<URLButton>();
        pointName.AddComponent<Button>().onClick.AddListener(link.Click);
        if (values)
        {
            GameObject pointValue = UI("PointValue", row.transform, 120, 0, 80, 25);
            pointValue.AddComponent<Text>();
            PinButton pin = pointValue.AddComponent<PinButton>();
            pointValue.AddComponent<URLButton>();
            pointValue.AddComponent<Button>().onClick.AddListener(pin.Click);
        }
        return row;
    }

    static GameObject FindChild(GameObject parent, string name)
    {
        return NewUIMode.FindAssetNamed(name, parent);
    }
}
