namespace GGZYCryptLib
{
    internal static class SM2Utils
    {
        /// <summary>
        /// 用证书对数据做数字信封（Base64，与 CryptoHelper.EncStr 同一格式，SM2 证书时为 SM2 密钥传输 + SM4）
        /// </summary>
        public static string EnvelopData(string sCert, string sData)
        {
            return CryptoHelper.EncStr(sData, sCert);
        }
    }
}
