using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Labels drawn over objects ("Name: Value" at the object's screen point), and the alarm display
/// setting that the toolbar switches.
/// </summary>
public class PointerOverlayUI : MonoBehaviour
{
    public enum AlarmMode
    {
        always,
        normalonly,
        never
    }

    class Label
    {
        public GameObject Obj;
        public string Name;
        public string Value;
    }

    public AlarmMode Alarms = AlarmMode.always;

    static List<Label> Labels = new List<Label>();

    /// <summary>Shows Value over Obj under Name; registering the same object and name again replaces it.</summary>
    public static void RegisterData(GameObject Obj, string Name, string Value)
    {
        Labels.RemoveAll(L => L.Obj == Obj && L.Name == Name);
        Labels.Add(new Label { Obj = Obj, Name = Name, Value = Value });
    }

    public static void UnregisterAllData()
    {
        Labels.Clear();
    }

    void OnGUI()
    {
        Labels.RemoveAll(L => L.Obj == null);
        foreach (Label L in Labels)
        {
            Vector3 P = Camera.main.WorldToScreenPoint(L.Obj.transform.position);
            if (P.z > 0)
            {
                GUI.Label(new Rect(P.x, Screen.height - P.y, 200, 25), L.Name + ": " + L.Value);
            }
        }
    }
}
