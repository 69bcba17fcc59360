/*
 * Holds two flags, BarchartMode and Voxelise, with no behaviour of its own.
 */
using UnityEngine;

public class DisplayModeBase : MonoBehaviour
{
    public bool BarchartMode;
    public bool Voxelise;
}
