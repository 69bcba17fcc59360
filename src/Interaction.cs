using UnityEngine;

/// <summary>Something a user can do with an asset, listed by Name in its panel's actions.</summary>
public abstract class Interaction : MonoBehaviour
{
    public string Name;

    public abstract void Run();
}
