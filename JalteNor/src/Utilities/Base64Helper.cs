using System;
using System.Text;

namespace JalteNor.Utilities
{
    /// <summary>
    /// Base64编码
    /// </summary>
    public class Base64Helper
    {
        /// <summary>
        /// 按指定编码将字符串转为Base64
        /// </summary>
        /// <param name="codeName">编码名称，如utf-8</param>
        /// <param name="source">原文</param>
        /// <returns>Base64字符串</returns>
        public static string EncodeBase64(string codeName, string source)
        {
            return Convert.ToBase64String(Encoding.GetEncoding(codeName).GetBytes(source));
        }
    }
}
