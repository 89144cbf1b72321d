/*
 * Streams a file through MD5 and returns 32 lowercase hex characters. BitConverter gives uppercase
 * pairs joined by dashes, so the dashes are removed and the text is lowercased.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace GGZYCryptLib
{
    internal static class HashHelper
    {
        /// <summary>
        /// 文件 MD5（小写十六进制）
        /// </summary>
        public static string ComputeMD5(string filePath)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream fs = File.OpenRead(filePath))
            {
                return BitConverter.ToString(md5.ComputeHash(fs)).Replace("-", "").ToLower();
            }
        }
    }
}
