/*
 * Reads a JSON file into a SimpleJSON node; null when the file does not exist.
 */
using System.IO;
using SimpleJSON;

namespace RhoTools
{
    public static class CJSonReader
    {
        public static JSONNode Load(string aPath)
        {
            if (!File.Exists(aPath))
            {
                return null;
            }
            return JSON.Parse(File.ReadAllText(aPath));
        }
    }
}
