using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tutorial: shows its steps' instructions in turn. Each step waits for a named action, which
/// the program reports through ActionComplete, and sets the locks the step needs while it runs.
/// </summary>
public class Scenario : MonoBehaviour
{
    [System.Serializable]
    public class Step
    {
        public string Instruction;
        public string WaitFor;
        public bool LockUI;
        public bool LockKeyboard;
        public bool LockMouseWheel;
    }

    public static Scenario Instance;
    public static bool LockUI;
    public static bool LockKeyboard;
    public static bool LockMouseWheel;

    public Step[] Steps = new Step[0];
    public Text Display;
    int Current = -1;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        GoTo(0);
    }

    /// <summary>Moves on when the current step waits for this action; any other action is ignored.</summary>
    public static void ActionComplete(string Action)
    {
        Scenario S = Instance;
        if (S != null && S.Current >= 0 && S.Current < S.Steps.Length && S.Steps[S.Current].WaitFor == Action)
        {
            S.GoTo(S.Current + 1);
        }
    }

    void GoTo(int Index)
    {
        Current = Index;
        bool Running = Index < Steps.Length;
        Step S = Running ? Steps[Index] : new Step();
        LockUI = S.LockUI;
        LockKeyboard = S.LockKeyboard;
        LockMouseWheel = S.LockMouseWheel;
        Display.text = Running ? S.Instruction : string.Empty;
        Display.gameObject.SetActive(Running);
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
            LockUI = false;
            LockKeyboard = false;
            LockMouseWheel = false;
        }
    }
}
