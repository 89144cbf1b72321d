/*
 * Parses Base64 DER certificates with BouncyCastle and reads fields from them. GetCertInfo fills a
 * CertificateX with the issuer, subject, serial number, validity, usage, key size and subject key
 * ID. GetCertOidV looks for an OID first among the extensions and then in the subject. IsSm2 tells
 * SM2 keys from others by their curve OID, and CryptoHelper uses it to choose how to wrap keys.
 */
using System;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.GM;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.X509;

namespace GGZYCryptLib
{
    /// <summary>
    /// 证书解析（RSA 与 SM2 证书均用 BouncyCastle 解析）
    /// </summary>
    internal static class X509Helper
    {
        public static X509Certificate ReadCert(string sCert)
        {
            // Throws on text that is not valid Base64.
            return new X509CertificateParser().ReadCertificate(Convert.FromBase64String(sCert));
        }

        public static CertificateX GetCertInfo(string sCert)
        {
            X509Certificate cert = ReadCert(sCert);
            if (cert == null)
                return null;
            CertificateX certX = new CertificateX();
            certX.Content = Convert.ToBase64String(cert.GetEncoded());
            // true prints the RDNs in reverse order.
            certX.Issuer = cert.IssuerDN.ToString(true, X509Name.DefaultSymbols);
            certX.Subject = cert.SubjectDN.ToString(true, X509Name.DefaultSymbols);
            // BigInteger hex has no leading zeros: a serial of 255 becomes "FF".
            certX.SerialNumber = cert.SerialNumber.ToString(16).ToUpper();
            certX.NotBeforeSystemTime = cert.NotBefore.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
            certX.NotAfterSystemTime = cert.NotAfter.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
            bool[] usage = cert.GetKeyUsage();
            // digitalSignature(0)/nonRepudiation(1) 而无 keyEncipherment(2)/dataEncipherment(3) 为签名证书
            bool sign = usage == null || ((usage[0] || usage[1]) && !usage[2] && !usage[3]);
            certX.KeyUsage = sign ? 1 : 2;
            var publicKey = cert.GetPublicKey();
            // Sizes are the RSA modulus bits, e.g. 2048, or the EC group order bits, 256 for SM2;
            // other key types leave Keybits at 0.
            if (publicKey is RsaKeyParameters rsaKey)
                certX.Keybits = rsaKey.Modulus.BitLength;
            else if (publicKey is ECPublicKeyParameters ecKey)
                certX.Keybits = ecKey.Parameters.N.BitLength;
            Asn1OctetString ski = cert.GetExtensionValue(X509Extensions.SubjectKeyIdentifier);
            if (ski != null)
                certX.CertSubjectKeyID = Hex.ToHexString(Asn1OctetString.GetInstance(ski.GetOctets()).GetOctets()).ToUpper();
            else
                certX.CertSubjectKeyID = "";
            return certX;
        }

        /// <summary>
        /// 证书中 oid 对应的值：扩展项或主题项，没有则为空串
        /// </summary>
        public static string GetCertOidV(string sCert, string oid)
        {
            X509Certificate cert = ReadCert(sCert);
            // A malformed OID string throws here.
            DerObjectIdentifier derOid = new DerObjectIdentifier(oid);
            Asn1OctetString ext = cert.GetExtensionValue(derOid);
            if (ext != null)
            {
                byte[] octets = ext.GetOctets();
                try
                {
                    // ASN.1 string types such as UTF8String or PrintableString give their text.
                    if (Asn1Object.FromByteArray(octets) is IAsn1String str)
                        return str.GetString();
                }
                catch (Exception)
                {
                    // 非 ASN.1 编码的扩展值按文本读取
                }
                // Otherwise the raw extension bytes are read as UTF-8, including ASN.1 that parsed
                // but is not a string.
                return System.Text.Encoding.UTF8.GetString(octets);
            }
            var values = cert.SubjectDN.GetValueList(derOid);
            // Only the first value of a repeated subject attribute is returned.
            return values.Count > 0 ? values[0] : "";
        }

        /// <summary>
        /// 证书公钥（Base64）
        /// </summary>
        public static string GetPublicKey(string sCert)
        {
            X509Certificate cert = ReadCert(sCert);
            // Only the subject key bits: for SM2, 65 bytes of 04||X||Y (88 Base64 characters); for
            // RSA, the DER RSAPublicKey.
            return Convert.ToBase64String(cert.CertificateStructure.SubjectPublicKeyInfo.PublicKey.GetBytes());
        }

        public static bool IsSm2Cert(string sCert)
        {
            X509Certificate cert = ReadCert(sCert);
            return IsSm2(cert);
        }

        public static bool IsSm2(X509Certificate cert)
        {
            // True only when the key's algorithm parameters are the sm2p256v1 OID; an RSA key has
            // NULL parameters and gives false.
            return GMObjectIdentifiers.sm2p256v1.Equals(cert.CertificateStructure.SubjectPublicKeyInfo.Algorithm.Parameters);
        }
    }
}
