using UnityEngine;

/// <summary>
/// A camera rig that ControlSystem can put in charge of the view and PerspectiveUI can move.
/// </summary>
public interface IControlMethod
{
    void DisableController();
    void EnableController();
    GameObject GetObject();
    void MoveTo(Vector3 Pos, float Speed);
    void Sync();
}
