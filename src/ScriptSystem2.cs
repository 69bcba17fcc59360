using UnityEngine;

public class ScriptSystem2
{
    public static void Run(GameObject Origin, string Script)
    {
    }
}
