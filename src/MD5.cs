/*
 * MD5 digest of a text (its UTF-8 bytes) as lower-case hexadecimal, the form of old saved passwords.
 */
using System;
using System.Text;

namespace Crypto
{
    public static class MD5
    {
        public static string Md5Sum(string aText)
        {
            byte[] tHash = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(aText));
            return Convert.ToHexString(tHash).ToLowerInvariant();
        }
    }
}
