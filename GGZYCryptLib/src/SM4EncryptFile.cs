/*
 * Writes encrypted files as the 16-byte IV followed by the SM4/CBC ciphertext, and reads them back
 * the same way. The key is the UTF-8 bytes of sKey, so it must be 16 bytes long. A 1000-byte file
 * pads to 1008 bytes of ciphertext and becomes a 1024-byte file.
 */
using System.IO;
using System.Text;
using Org.BouncyCastle.Security;

namespace GGZYCryptLib
{
    /// <summary>
    /// SM4 文件加解密：密文文件为 16 字节向量 + SM4/CBC 密文
    /// </summary>
    internal class SM4EncryptFile
    {
        public bool EncryptFile(string sSrcFileName, string sDstFileName, string sKey)
        {
            byte[] iv = new byte[16];
            // A new IV each time; it is stored in the file, so decryption needs only the key.
            new SecureRandom().NextBytes(iv);
            byte[] enc = SMCrypto.Sm4Encrypt(File.ReadAllBytes(sSrcFileName), Encoding.UTF8.GetBytes(sKey), iv);
            using (FileStream fs = new FileStream(sDstFileName, FileMode.Create, FileAccess.Write))
            {
                fs.Write(iv, 0, iv.Length);
                fs.Write(enc, 0, enc.Length);
            }
            return true;
        }

        public static bool DecryptFile(string sSrcFileName, string sDstFileName, string sKey)
        {
            byte[] data = File.ReadAllBytes(sSrcFileName);
            byte[] iv = new byte[16];
            // A source shorter than 16 bytes gives a negative length here and throws.
            byte[] enc = new byte[data.Length - 16];
            System.Array.Copy(data, iv, 16);
            System.Array.Copy(data, 16, enc, 0, enc.Length);
            File.WriteAllBytes(sDstFileName, SMCrypto.Sm4Decrypt(enc, Encoding.UTF8.GetBytes(sKey), iv));
            return true;
        }
    }
}
