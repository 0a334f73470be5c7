/*
 * Links scene objects into a doubly linked chain of waypoints and draws the chain as gizmos.
 * SetNext and SetPrevious set both sides of one link through the OnlySet methods, which change
 * only one side. A neighbour linked before the change keeps its old reference. Chain ends are
 * found by recursion, and positions and rotations come from the transform cached in Awake.
 */
using UnityEngine;

public class CObjectNode : MonoBehaviour
{
    [SerializeField, ReadOnly] public CObjectNode _previous;
    [SerializeField, ReadOnly] public CObjectNode _next;

    public CObjectNode Next { get { return _next; } }

    public CObjectNode Previous { get { return _previous; } }

    protected Transform _transform;

    void Awake()
    {
        _transform = transform;
    }

    public void OnlySetNext( CObjectNode aNode )
    {
        _next = aNode;
    }

    public void OnlySetPrevious( CObjectNode aNode )
    {
        _previous = aNode;
    }

    /// <summary>
    /// The test uses Unity's object check, so a null or destroyed node clears only this side.
    /// </summary>
    public void SetNext( CObjectNode aNode )
    {
        _next = aNode;

        if ( aNode )
        {
            aNode.OnlySetPrevious( this );
        }
    }

    public void SetPrevious( CObjectNode aNode )
    {
        _previous = aNode;

        if ( aNode )
        {
            aNode.OnlySetNext( this );
        }
    }

    /// <summary>
    /// Both unlink methods call the neighbour before clearing it, so that neighbour must be set or
    /// the call throws.
    /// </summary>
    public void UnlinkPrevious()
    {
        _previous.OnlySetNext( null );
        _previous = null;
    }

    public void UnlinkNext()
    {
        _next.OnlySetPrevious( null );
        _next = null;
    }

    /// <summary>
    /// Reads the transform cached in Awake, so Awake must have run first.
    /// </summary>
    public Vector3 GetPos()
    {
        return _transform.position;
    }

    /// <summary>
    /// Makes one recursive call per link. A chain that loops back never reaches a node without a
    /// previous one and overflows the stack.
    /// </summary>
    public CObjectNode GetFirstNode()
    {
        if ( Previous == null )
            return this;

        return Previous.GetFirstNode();
    }

    public CObjectNode GetLastNode()
    {
        if ( Next == null )
            return this;

        return Next.GetLastNode();
    }

    public Quaternion GetRotation()
    {
        return _transform.rotation;
    }

    /// <summary>
    /// Uses transform directly, since _transform is set only in Awake. Draws a green dot, a red
    /// ring and a white line to the next node.
    /// </summary>
    public void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawSphere( transform.position, .1f );

        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere( transform.position, .2f );

        if ( Next )
        {
            Gizmos.color = Color.white;
            Gizmos.DrawLine( transform.position, Next.transform.position );

            Gizmos.color = Color.blue;
            Vector3 dirToNext = Next.transform.position - transform.position;
            dirToNext.Normalize();
            // The blue marker sits 0.2 units toward the neighbour. It is a thin square of size
            // (0.01, 0.1, 0.1), turned 45 degrees about its local x axis.
            dirToNext *= 0.2f;

            DrawCube( transform.position + dirToNext, Quaternion.LookRotation( dirToNext ) * Quaternion.Euler( Vector3.right * 45f ), Vector3.right * .01f + ( Vector3.forward + Vector3.up ) * 0.1f );
        }

        if ( Previous )
        {
            Gizmos.color = Color.blue;
            Vector3 dirToNext = Previous.transform.position - transform.position;
            dirToNext.Normalize();
            dirToNext *= 0.2f;

            DrawCube( transform.position + dirToNext, Quaternion.LookRotation( dirToNext ) * Quaternion.Euler( Vector3.right * 45f ), Vector3.right * .01f + ( Vector3.forward + Vector3.up ) * 0.1f );
        }
    }

    /// <summary>
    /// Multiplies the TRS into the current gizmo matrix, then restores the previous matrix so later
    /// gizmos are unaffected.
    /// </summary>
    void DrawCube( Vector3 aPosition, Quaternion aRotation, Vector3 aScale )
    {
        Matrix4x4 m = Matrix4x4.TRS( aPosition, aRotation, aScale );
        Matrix4x4 oldMatrix = Gizmos.matrix;
        Gizmos.matrix *= m;
        Gizmos.DrawCube( Vector3.zero, Vector3.one );
        Gizmos.matrix = oldMatrix;
    }
}
