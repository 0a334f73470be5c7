/*
 * Typed helpers over System.Enum: every value of an enum, and parsing a value from its name.
 */
using System;

namespace RhoTools
{
    public static class CEnumUtils
    {
        public static T[] GetValues<T>() where T : struct
        {
            return (T[])Enum.GetValues(typeof(T));
        }

        // Only names of T are accepted; a null text, a number or a name T lacks gives false.
        public static bool TryParse<T>(string aText, out T aValue) where T : struct
        {
            aValue = default(T);
            return aText != null && Enum.IsDefined(typeof(T), aText) && Enum.TryParse(aText, out aValue);
        }
    }
}
