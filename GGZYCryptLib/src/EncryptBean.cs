/*
 * A plain holder: one encrypted file's path, its symmetric key and its algorithm code, with no
 * logic.
 */
namespace GGZYCryptLib
{
    /// <summary>
    /// 一个加密文件：对称密钥、算法（01-SM4）、密文路径
    /// </summary>
    internal class EncryptBean
    {
        public string Password { get; set; }
        public string EncryptionAlgorithm { get; set; }
        public string EncryptFilePath { get; set; }
    }
}
