/*
 * Keeps a serialized list of nodes that carry a position plus next and previous references.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CNodes : MonoBehaviour
{
    [Serializable]
    public class Node
    {
        public Node next;
        public Node previous;

        public Vector3 position;
    }

    // This will be the nodes used internally.
    public List<Node> nodes;


    /// <summary>
    /// Compares by reference and returns the first matching index, or -1 when absent.
    /// </summary>
    public int GetNodeIndex( Node aNode )
    {
        for ( int i = 0 ; i < nodes.Count ; i++ )
        {
            if ( nodes[ i ] == aNode )
                return i;
        }

        return -1;
    }
}
