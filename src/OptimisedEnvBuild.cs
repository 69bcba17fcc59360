/*
 * A single static InvertY flag, shared rather than held per component.
 */
using UnityEngine;

public class OptimisedEnvBuild : MonoBehaviour
{
    public static bool InvertY;
}
