/*
 * Checks Base64 text and converts it through a named encoding, so the same text gives different
 * Base64 under UTF-8 and under a code page such as GBK.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace GGZYCryptLib
{
    internal static class Base64Utility
    {
        public static bool IsBase64(string str)
        {
            // Base64 comes in groups of 4 characters, so null, empty text or a length that is not
            // a multiple of 4 fails at once.
            if (string.IsNullOrEmpty(str) || str.Length % 4 != 0)
                return false;
            // "=" is allowed only as up to two trailing characters: "QUI=" passes and "QU=I"
            // fails. Whitespace and line breaks also fail.
            return Regex.IsMatch(str, @"^[A-Za-z0-9+/]*={0,2}$");
        }

        public static string EncodeBase64(string codeName, string source)
        {
            return Convert.ToBase64String(Encoding.GetEncoding(codeName).GetBytes(source));
        }

        public static string DecodeBase64(string codeName, string result)
        {
            return Encoding.GetEncoding(codeName).GetString(Convert.FromBase64String(result));
        }
    }
}
