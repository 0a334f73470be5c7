/*
 * Rotates a 2D vector counterclockwise by the given degrees; (1,0) rotated by 90 gives about
 * (0,1). The caller's vector is a struct copy and stays unchanged.
 */
using UnityEngine;

public static class VectorExtension
{
    public static Vector2 Rotate( this Vector2 v, float degrees )
    {
        float sin = Mathf.Sin( degrees * Mathf.Deg2Rad );
        float cos = Mathf.Cos( degrees * Mathf.Deg2Rad );

        float tx = v.x;
        float ty = v.y;
        v.x = ( cos * tx ) - ( sin * ty );
        v.y = ( sin * tx ) + ( cos * ty );
        return v;
    }
}
