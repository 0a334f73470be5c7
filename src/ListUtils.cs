/*
 * List extensions for an in-place shuffle, an all-true test, element search and array resizing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class ListUtils
{
    /// <summary>
    /// Each pass draws one of the unused original indices with UnityEngine.Random, so every
    /// ordering is equally likely. RemoveAt makes the shuffle quadratic in the list length.
    /// </summary>
    public static void RandomSort<T>( this List<T> aList )
    {
        List<int> intList = new List<int>();
        for ( int i = 0 ; i < aList.Count ; i++ )
        {
            intList.Add( i );
        }

        List<T> temp = new List<T>();
        for ( int i = 0 ; i < aList.Count ; i++ )
        {
            int r = UnityEngine.Random.Range( 0, intList.Count );
            int index = intList[ r ];
            intList.RemoveAt( r );

            temp.Add( aList[ index ] );
        }

        for ( int i = 0 ; i < aList.Count ; i++ )
        {
            aList[ i ] = temp[ i ];
        }
    }

    /// <summary>
    /// An empty list counts as all true.
    /// </summary>
    public static bool AllTrue( this IList<bool> aList )
    {
        for ( int i = 0 ; i < aList.Count ; i++ )
        {
            if ( !aList[ i ] )
                return false;
        }

        return true;
    }

    /// <summary>
    /// Calls Equals on each element, so a null element reached before a match throws. An empty list
    /// gives false.
    /// </summary>
    public static bool Contains<T>( this IList<T> aList, T aObject )
    {
        for ( int i = 0 ; i < aList.Count ; i++ )
        {
            if ( aList[ i ].Equals( aObject ) )
                return true;
        }

        return false;
    }

    /// <summary>
    /// At the same length the array is kept as is. Otherwise elements are copied up to the shorter
    /// length and the rest stay default. For example, [a,b,c] resized to 5 gives
    /// [a,b,c,default,default].
    /// </summary>
    public static void AdjustLength<T>( ref T[] aList, int aLength )
    {
        if ( aList.Length == aLength )
            return;

        T[] newList = new T[ aLength ];
        int length  = Mathf.Min( aList.Length, aLength );

        for ( int i = 0 ; i < length ; i++ )
        {
            newList[ i ] = aList[ i ];
        }

        aList = newList;
    }

    /// <summary>
    /// Takes the element at aIndex out and puts it at the end; the ones after it move down one place.
    /// </summary>
    public static void MoveToLast<T>( this List<T> aList, int aIndex )
    {
        T tItem = aList[ aIndex ];
        aList.RemoveAt( aIndex );
        aList.Add( tItem );
    }
}
