/*
 * Converts positions between Unity's frame and ARDI's: Unity's z becomes the second coordinate and
 * y the third, shifted by the static offsets and flipped when InvertY is set.
 */
using UnityEngine;

public class EnvironmentConstraints : MonoBehaviour
{
    public static double OffsetX;
    public static double OffsetY;

    public static Vector3 UnityToARDI(Vector3 V)
    {
        if (OptimisedEnvBuild.InvertY)
        {
            return new Vector3((float)OffsetX + V.x, (float)OffsetY - V.z, V.y);
        }
        return new Vector3((float)OffsetX + V.x, (float)OffsetY + V.z, V.y);
    }

    /// <summary>
    /// Undoes UnityToARDI exactly: with OffsetX 100, an ARDI x of 105 maps back to Unity x 5.
    /// </summary>
    public static Vector3 ARDIToUnity(Vector3 V)
    {
        if (OptimisedEnvBuild.InvertY)
        {
            return new Vector3(V.x - (float)OffsetX, V.z, (float)OffsetY - V.y);
        }
        return new Vector3(V.x - (float)OffsetX, V.z, V.y - (float)OffsetY);
    }
}
