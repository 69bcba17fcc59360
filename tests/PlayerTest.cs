using System;
using UnityEngine;

/// <summary>
/// Quits the player after each test, as a Unity player quits, so no scene's threads outlive it.
/// </summary>
public abstract class PlayerTest : IDisposable
{
    public void Dispose()
    {
        Player.Quit();
    }
}
