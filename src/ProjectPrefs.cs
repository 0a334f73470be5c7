/*
 * Settings that belong to the project rather than to the player, such as the build numbers that
 * the build tool stores. They ship as Resources/ProjectPrefs (a JSON object) and are read on
 * first use; a missing file or key reads as 0.
 */
using SimpleJSON;
using UnityEngine;

namespace RhoTools
{
    public static class ProjectPrefs
    {
        private const string FILE = "ProjectPrefs";

        private static JSONNode _prefs;

        public static int GetInt(string aKey)
        {
            if (_prefs == null)
            {
                TextAsset tAsset = Resources.Load<TextAsset>(FILE);
                _prefs = JSON.Parse(tAsset != null ? tAsset.text : "{}");
            }
            return _prefs[aKey];
        }
    }
}
