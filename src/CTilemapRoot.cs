/*
 * Component holding a tile size and two collider flags as public settings.
 */
using UnityEngine;

public class CTilemapRoot : MonoBehaviour
{
    public Vector3 tileSize;
    public bool useColliders;
    public bool forceColliderSize;
}
