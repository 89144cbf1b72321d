/*
 * Supplies the PublicKey and EncKey values that CryptoHelper.CreateXmlFile writes into the XML
 * file.
 */
namespace GGZYCryptLib
{
    /// <summary>
    /// 加密文件（XML）头：加密证书公钥与加密后的对称密钥
    /// </summary>
    internal class FileEncEntity
    {
        public string PublicKey { get; set; }
        public string EncKey { get; set; }
    }
}
