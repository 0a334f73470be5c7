/*
 * Maps tag names to prefabs through two parallel arrays, where textTags[i] pairs with
 * textPrefab[i]. Lookups lowercase the input but compare exactly, so stored tags must be lowercase
 * to match.
 */
using UnityEngine;
using DG.Tweening;

public class XMLTagData : ScriptableObject
{
    [HideInInspector]
    public string[] textTags = new string[0];

    [HideInInspector]
    public GameObject[] textPrefab = new GameObject[0];


    public GameObject GetTagPref(string aTag)
    {
        string tag = aTag.ToLower();

        for (int i = 0; i < textTags.Length; i++)
        {
            if (textTags[i] == tag)
                return textPrefab[i];
        }

        return null;
    }

    public int GetTagIndex(string aTag)
    {
        string tag = aTag.ToLower();

        for (int i = 0; i < textTags.Length; i++)
        {
            if (textTags[i] == tag)
                return i;
        }

        // -1 marks a tag that has no entry.
        return -1;
    }
}
