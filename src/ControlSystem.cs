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
        UnityEngine.EventSystems.EventSystem ES = UnityEngine.EventSystems.EventSystem.current;
        if (ES == null || ES.currentSelectedGameObject == null)
        {
            return false;
        }
        UnityEngine.UI.InputField Field = ES.currentSelectedGameObject.GetComponent<UnityEngine.UI.InputField>();
        return Field != null && Field.isFocused;
    }

    public static bool BlockoutTest(Vector2 Point)
    {
        return true;
    }
}
