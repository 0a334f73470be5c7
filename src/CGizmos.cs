/*
 * Draws a unit gizmo cube through a position, rotation and scale matrix multiplied into the
 * current gizmo matrix. It then puts the previous matrix back so later gizmos are unaffected.
 */
using UnityEngine;

public class CGizmos
{
    public static void DrawCube( Vector3 aPosition, Quaternion aRotation, Vector3 aScale )
    {
        Matrix4x4 m = Matrix4x4.TRS( aPosition, aRotation, aScale );
        Matrix4x4 oldMatrix = UnityEngine.Gizmos.matrix;
        UnityEngine.Gizmos.matrix *= m;
        UnityEngine.Gizmos.DrawCube( Vector3.zero, Vector3.one );
        UnityEngine.Gizmos.matrix = oldMatrix;
    }

    public static void DrawIndicator( Vector3 aPosition, float aSize )
    {
    }

    public static void Label( Vector3 aPosition, string aName )
    {
    }
}
