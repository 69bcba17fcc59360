/*
 * Carries a Vector3 OriginalScale per object, defaulting to (1, 1, 1).
 */
using UnityEngine;

public class OriginalScaling : MonoBehaviour
{
    public Vector3 OriginalScale = Vector3.one;
}
