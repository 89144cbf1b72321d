/*
 * Gives SM3 digests as 64 lowercase hex characters, since SM3 yields 32 bytes. Both public methods
 * go through Hash, and the string form uses UTF-8, so its output matches the example's SM3 helper
 * for the same text.
 */
using System.IO;
using System.Text;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Utilities.Encoders;

namespace GGZYCryptLib
{
    internal static class SM3Utils
    {
        /// <summary>
        /// 文件 SM3 摘要（十六进制）
        /// </summary>
        public static string ComputeSM3(string filePath)
        {
            // Reads the whole file into memory before hashing.
            return Hash(File.ReadAllBytes(filePath));
        }

        /// <summary>
        /// 字符串（UTF-8）SM3 摘要（十六进制）
        /// </summary>
        public static string ComputeStringSM3(string str)
        {
            return Hash(Encoding.UTF8.GetBytes(str));
        }

        private static string Hash(byte[] data)
        {
            SM3Digest digest = new SM3Digest();
            digest.BlockUpdate(data, 0, data.Length);
            byte[] hash = new byte[digest.GetDigestSize()];
            digest.DoFinal(hash, 0);
            return Hex.ToHexString(hash);
        }
    }
}
