/*
 * String extension methods that filter characters or find every position of a substring.
 */
using System.Text;
using System.Collections.Generic;
using System;
using UnityEngine;

public static class CStrings {

    /// <summary>
    /// Keeps only ASCII digits, letters, dot, underscore and space; accented letters and every
    /// other character are dropped.
    /// </summary>
    public static string RemoveSpecialCharacters(this string str) {
        StringBuilder sb = new StringBuilder();
        foreach (char c in str) {
            if ((c >= '0' && c <= '9') ||  //with A real number we wont remove dots
                (c >= 'A' && c <= 'Z') || 
                (c >= 'a' && c <= 'z') ||
                (c == '.' || c == '_') ||
                (c == ' ')) {
                sb.Append(c);
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Removes only the space character; tabs and newlines stay.
    /// </summary>
    public static string RemoveWhitespaces( this string str){
        StringBuilder newStr = new StringBuilder();

        foreach( char c in str ){
            if (c != ' '){
                newStr.Append(c);
            }
        }
        return newStr.ToString();
    }

    public static List<int> AllIndexesOf( this string str, string value ){
        if (String.IsNullOrEmpty(value))
            throw new ArgumentException("the string to find may not be empty", "value");
        List<int> indexes = new List<int>();
        // Searching resumes after each whole match, so matches don't overlap:
        // "aaaa".AllIndexesOf("aa") returns 0 and 2.
        for (int index = 0;; index += value.Length) {
            index = str.IndexOf(value, index);
            if (index == -1)
                return indexes;
            indexes.Add(index);
        }
    }

}
