/*
 * Random keys of letters and digits drawn from a cryptographic generator, used as password salts.
 */
using System.Security.Cryptography;

namespace Crypto
{
    public static class KeyGenerator
    {
        private const string CHARS = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        public static string GetUniqueKey(int aSize)
        {
            char[] tKey = new char[aSize];
            for (int i = 0; i < aSize; i++)
            {
                tKey[i] = CHARS[RandomNumberGenerator.GetInt32(CHARS.Length)];
            }
            return new string(tKey);
        }
    }
}
