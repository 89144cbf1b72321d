// Stand-in for the USB key's signing paths: the SKF driver's SM2 signature (GetSM2Pk1) and the
// CSP's RSA PKCS#1 signature (GetRSAP1), both done with the plugged soft token's signing key
// (see SoftToken.cs).
using System;
using System.Text;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Utilities.Encoders;

namespace GGZYCryptLib
{
    internal static class Pkcs1Helper
    {
        /// <summary>
        /// SM2 签名（SM3withSM2，十六进制 DER）；UKey 内为 RSA 证书时不签名，由 certBase64 返回签名证书交给 CSP
        /// </summary>
        public static string GetSM2Pk1(string skfPath, string sData, out string certBase64)
        {
            certBase64 = "";
            SoftToken token = SoftToken.Open(skfPath);
            if (token == null)
                return "";
            if (!(token.SignCert.GetPublicKey() is ECPublicKeyParameters))
            {
                certBase64 = Convert.ToBase64String(token.SignCert.GetEncoded());
                return "";
            }
            return Hex.ToHexString(token.Sign(Encoding.UTF8.GetBytes(sData)));
        }

        /// <summary>
        /// CSP（provider）按证书找到私钥做 RSA PKCS#1 签名（SHA256withRSA，Base64）
        /// </summary>
        public static string GetRSAP1(string provider, string certBase64, string sData)
        {
            SoftToken token = SoftToken.FindByCert(certBase64);
            if (token == null)
                return "";
            return Convert.ToBase64String(token.Sign(Encoding.UTF8.GetBytes(sData)));
        }
    }
}
