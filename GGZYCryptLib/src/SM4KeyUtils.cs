using Org.BouncyCastle.Security;

namespace GGZYCryptLib
{
    /// <summary>
    /// Builds SM4 key strings from a 62-character alphabet. Every character is single-byte ASCII,
    /// so 16 characters give exactly the 16 UTF-8 bytes the string-keyed SM4 helpers need.
    /// </summary>
    internal static class SM4KeyUtils
    {
        private const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        /// <summary>
        /// 随机 SM4 密钥：16 个字符，其 UTF-8 字节即 128 位密钥
        /// </summary>
        public static string SM4KeyGenerator()
        {
            SecureRandom random = new SecureRandom();
            char[] key = new char[16];
            for (int i = 0; i < key.Length; i++)
                key[i] = chars[random.Next(chars.Length)];
            return new string(key);
        }
    }
}
