/*
 * Holds the SM3withSM2 signature check on the sm2p256v1 curve and SM4 in CBC mode with PKCS7
 * padding in both directions. Callers pass their own key and IV. The two-argument Sm4Decrypt
 * instead takes the IV from ivBytes, a public static field that any code can change.
 */
using Org.BouncyCastle.Asn1.GM;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;

namespace GGZYCryptLib
{
    /// <summary>
    /// 国密算法：SM2 验签、SM4（CBC，PKCS7 填充）
    /// </summary>
    internal static class SMCrypto
    {
        /// <summary>SM4 默认向量</summary>
        public static byte[] ivBytes = new byte[16];

        /// <summary>十六进制串转字节</summary>
        public static byte[] Decode(string hex)
        {
            return Hex.Decode(hex);
        }

        /// <summary>
        /// SM2 验签（SM3withSM2，签名值 DER 编码）
        /// </summary>
        /// <param name="data">原文</param>
        /// <param name="publicKey">公钥点（04||X||Y）</param>
        /// <param name="sign">签名值</param>
        /// <param name="userId">用户标识，调用方传 null：用默认 1234567812345678</param>
        public static bool VerifySign(byte[] data, byte[] publicKey, byte[] sign, byte[] userId)
        {
            X9ECParameters x9 = GMNamedCurves.GetByName("sm2p256v1");
            // The point is decoded on the sm2p256v1 curve; bytes that are not a valid point throw
            // here.
            ECPublicKeyParameters key = new ECPublicKeyParameters(x9.Curve.DecodePoint(publicKey), new ECDomainParameters(x9));
            SM2Signer signer = new SM2Signer();
            // Verify mode with no ID parameters, so BouncyCastle's default SM2 user ID goes into
            // the digest.
            signer.Init(false, key);
            signer.BlockUpdate(data, 0, data.Length);
            // The signature must be DER encoded; raw r||s bytes will not verify.
            return signer.VerifySignature(sign);
        }

        public static byte[] Sm4Encrypt(byte[] data, byte[] key, byte[] iv)
        {
            IBufferedCipher cipher = CipherUtilities.GetCipher("SM4/CBC/PKCS7Padding");
            cipher.Init(true, new ParametersWithIV(new KeyParameter(key), iv));
            // PKCS7 always adds padding: 20 bytes become 32, and an aligned 32 bytes become 48.
            return cipher.DoFinal(data);
        }

        public static byte[] Sm4Decrypt(byte[] data, byte[] key)
        {
            // The IV is whatever ivBytes holds at the time of the call, shared by all callers.
            return Sm4Decrypt(data, key, ivBytes);
        }

        public static byte[] Sm4Decrypt(byte[] data, byte[] key, byte[] iv)
        {
            IBufferedCipher cipher = CipherUtilities.GetCipher("SM4/CBC/PKCS7Padding");
            cipher.Init(false, new ParametersWithIV(new KeyParameter(key), iv));
            // A wrong key or IV usually shows as a padding error that throws, not as wrong output.
            return cipher.DoFinal(data);
        }
    }
}
