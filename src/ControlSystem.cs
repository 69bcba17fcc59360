using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps one control method (a camera rig) in charge of the view, and tells them when the mouse or
/// keyboard is taken by the user interface.
/// </summary>
public class ControlSystem
{
    static readonly List<IControlMethod> Methods = new List<IControlMethod>();
    static readonly List<Rect> Windows = new List<Rect>();
    static int WindowFrame = -1;

    /// <summary>The method in charge of the view, or null.</summary>
    public static IControlMethod Active;

    public static void RegisterControlMethod(IControlMethod Method)
    {
        if (!Methods.Contains(Method))
        {
            Methods.Add(Method);
        }
    }

    public static void UnregisterControlMethod(IControlMethod Method)
    {
        Methods.Remove(Method);
        if (Active == Method)
        {
            Active = null;
        }
    }

    public static void ActiveControlMethod(IControlMethod Method)
    {
        Active = Method;
        foreach (IControlMethod Other in Methods.ToArray())
        {
            if (Other != Method)
            {
                Other.DisableController();
            }
        }
        Method.EnableController();
    }

    /// <summary>True while the pointer is over an open IMGUI window.</summary>
    public static bool ConsumedMouseInput()
    {
        return !BlockoutTest(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
    }

    /// <summary>True while typing goes to a text field.</summary>
    public static bool ConsumedKeyboardInput()
    {
        return IsUIElementActive();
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

    /// <summary>False when the GUI point is inside a window drawn in this frame or the one before.</summary>
    public static bool BlockoutTest(Vector2 Point)
    {
        if (WindowFrame != Time.frameCount && WindowFrame != Time.frameCount - 1)
        {
            return true;
        }
        foreach (Rect Window in Windows)
        {
            if (Window.Contains(Point))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// An IMGUI window calls this from OnGUI each frame it is drawn, with its rect in GUI
    /// coordinates; the rects of the last drawn frame block the view's mouse input.
    /// </summary>
    public static void Blockout(Rect Window)
    {
        if (WindowFrame != Time.frameCount)
        {
            Windows.Clear();
            WindowFrame = Time.frameCount;
        }
        Windows.Add(Window);
    }
}
