using UnityEngine;

public class InteractionSystem
{
    public static SharedProperty GetProp(string Path)
    {
        return null;
    }
}
