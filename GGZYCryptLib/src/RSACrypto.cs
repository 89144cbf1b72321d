/*
 * Verifies a Base64 SHA256withRSA signature over the UTF-8 bytes of the text, using the public key
 * of a Base64 DER certificate.
 */
using System;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;

namespace GGZYCryptLib
{
    internal class RSACrypto
    {
        /// <summary>
        /// 用证书公钥验证 PKCS#1（SHA256withRSA）签名
        /// </summary>
        /// <param name="sData">原文</param>
        /// <param name="sSignData">签名值 Base64</param>
        /// <param name="sCert">证书 Base64</param>
        public bool ValidationPublicKey2(string sData, string sSignData, string sCert)
        {
            ISigner signer = SignerUtilities.GetSigner("SHA256withRSA");
            // false puts the signer in verify mode, which takes the public key.
            signer.Init(false, X509Helper.ReadCert(sCert).GetPublicKey());
            byte[] data = Encoding.UTF8.GetBytes(sData);
            signer.BlockUpdate(data, 0, data.Length);
            // A well-formed signature that does not match returns false; malformed Base64 throws
            // from the conversion.
            return signer.VerifySignature(Convert.FromBase64String(sSignData));
        }
    }
}
