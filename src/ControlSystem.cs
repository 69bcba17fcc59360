using UnityEngine;

public class ControlSystem
{
    public static void RegisterControlMethod(IControlMethod Method)
    {
    }

    public static void UnregisterControlMethod(IControlMethod Method)
    {
    }

    public static void ActiveControlMethod(IControlMethod Method)
    {
    }

    public static bool ConsumedMouseInput()
    {
        return false;
    }

    public static bool ConsumedKeyboardInput()
    {
        return false;
    }

    public static bool IsUIElementActive()
    {
        return false;
    }

    public static bool BlockoutTest(Vector2 Point)
    {
        return true;
    }
}
