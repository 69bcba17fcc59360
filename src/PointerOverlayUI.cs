using UnityEngine;

public class PointerOverlayUI : MonoBehaviour
{
    public enum AlarmMode
    {
        always,
        normalonly,
        never
    }

    public AlarmMode Alarms = AlarmMode.always;

    public static void RegisterData(GameObject Obj, string Name, string Value)
    {
    }

    public static void UnregisterAllData()
    {
    }
}
