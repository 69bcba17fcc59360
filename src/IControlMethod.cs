using UnityEngine;

public interface IControlMethod
{
    void DisableController();
    void EnableController();
    GameObject GetObject();
}
