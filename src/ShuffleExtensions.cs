/*
 * Shuffles for collections: ShuffleInPlace reorders a list at random (Fisher-Yates over
 * UnityEngine.Random); Shuffle returns a shuffled copy and leaves the source as it was (taking a
 * list, it is chosen over .NET's Enumerable.Shuffle).
 */
using System.Collections.Generic;

namespace CollectionExtensions
{
    public static class ShuffleExtensions
    {
        public static void ShuffleInPlace<T>(this IList<T> aList)
        {
            for (int i = aList.Count - 1; i > 0; i--)
            {
                int tOther = UnityEngine.Random.Range(0, i + 1);
                T tItem = aList[i];
                aList[i] = aList[tOther];
                aList[tOther] = tItem;
            }
        }

        public static List<T> Shuffle<T>(this IList<T> aItems)
        {
            List<T> tCopy = new List<T>(aItems);
            tCopy.ShuffleInPlace();
            return tCopy;
        }
    }
}
