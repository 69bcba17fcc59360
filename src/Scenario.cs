using UnityEngine;

public class Scenario : MonoBehaviour
{
    public static Scenario Instance;
    public static bool LockUI;
    public static bool LockKeyboard;
    public static bool LockMouseWheel;

    public static void ActionComplete(string Action)
    {
    }
}
