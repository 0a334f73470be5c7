/*
 * Writes a text file, creating its folder when it is missing.
 */
using System.IO;

namespace RhoTools
{
    public static class CTxtManager
    {
        public static void Write(string aPath, string aText)
        {
            string tDir = Path.GetDirectoryName(aPath);
            if (!string.IsNullOrEmpty(tDir))
            {
                Directory.CreateDirectory(tDir);
            }
            File.WriteAllText(aPath, aText);
        }
    }
}
