/*
 * Builds and opens PKCS#7 EnvelopedData. A fresh 16-byte SM4 key and IV encrypt the content in CBC
 * mode, and the key is wrapped for each recipient certificate with RSA PKCS#1 v1.5 or SM2,
 * depending on the certificate. Open finds the recipient by issuer and serial number and lets the
 * SoftToken unwrap the key. A second format is an XML file: CreateXmlFile writes PublicKey,
 * EncKey, FileName, IV and Data nodes, and SymDecryptFile reads IV and Data back through
 * GetNodeData. Missing keys, wrong PINs and missing recipients raise exceptions; the boolean
 * methods return true when they finish.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.GM;
using PkcsObjectIdentifiers = Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace GGZYCryptLib
{
    /// <summary>
    /// 加解密：数字信封（PKCS#7 EnvelopedData：RSA 或 SM2 密钥传输 + SM4/CBC 内容加密）、
    /// 公钥加密、加密文件（XML）与会话密钥解密
    /// </summary>
    internal static class CryptoHelper
    {
        /// <summary>数字信封（Base64）</summary>
        public static string EncStr(string sData, string sCert)
        {
            // The string's UTF-8 bytes are enveloped and the encoded ContentInfo is returned as
            // Base64.
            return Convert.ToBase64String(Envelop(Encoding.UTF8.GetBytes(sData), sCert));
        }

        /// <summary>数字信封（Base64，BouncyCastle 生成，与 EncStr 同一格式）</summary>
        public static string EncEnvStr4BC(string sData, string sCert)
        {
            return EncStr(sData, sCert);
        }

        /// <summary>证书公钥直接加密（RSA PKCS#1 v1.5 或 SM2 C1C3C2），Base64</summary>
        public static string EncStr4BC(string sData, string sCert)
        {
            // No envelope, so the data must fit in one block: with RSA PKCS#1 v1.5 and a 2048-bit
            // key that is at most 256 − 11 = 245 bytes.
            return Convert.ToBase64String(RsaOrSm2(true, X509Helper.ReadCert(sCert).GetPublicKey(), Encoding.UTF8.GetBytes(sData)));
        }

        /// <summary>
        /// 用 USBKey 的加密证书私钥解开数字信封；sPin 非空时先验证口令
        /// </summary>
        public static string DecStr(string skfPath, string sData, string sPin)
        {
            // The token's EncCert decides which recipient entry of the envelope is opened.
            SoftToken token = OpenToken(skfPath, sPin);
            return Encoding.UTF8.GetString(Open(Convert.FromBase64String(sData), token.EncCert, token));
        }

        public static bool EncryptFile(string sCert, string sSrcFileName, string sDstFileName)
        {
            // The whole file is held in memory on both the read and the write.
            File.WriteAllBytes(sDstFileName, Envelop(File.ReadAllBytes(sSrcFileName), sCert));
            return true;
        }

        /// <summary>两个接收者（投标人、招标人）任一均可解密</summary>
        public static bool EncryptFile(string sCert1, string sCert2, string sSrcFileName, string sDstFileName)
        {
            // Both recipients get the same SM4 key, each wrapped under their own certificate, so
            // either private key can open the file.
            File.WriteAllBytes(sDstFileName, Envelop(File.ReadAllBytes(sSrcFileName), sCert1, sCert2));
            return true;
        }

        public static bool DecryptFile(string sCert, string skfPath, string sSrcFileName, string sDstFileName)
        {
            // An empty certificate returns false instead of throwing, because it would pick no
            // recipient.
            if (string.IsNullOrEmpty(sCert))
                return false;
            // The empty PIN makes OpenToken skip PIN verification.
            SoftToken token = OpenToken(skfPath, "");
            File.WriteAllBytes(sDstFileName, Open(File.ReadAllBytes(sSrcFileName), X509Helper.ReadCert(sCert), token));
            return true;
        }

        /// <summary>
        /// 加密文件（XML）：公钥、加密后的对称密钥、原文件名、SM4 密文；esyKey 的 UTF-8 字节为 SM4 密钥
        /// </summary>
        public static bool CreateXmlFile(string sSrcFileName, string sDstFileName, FileEncEntity entity, string esyKey)
        {
            byte[] iv = new byte[16];
            // A new random IV for each file; it is stored in the IV node, since SymDecryptFile
            // cannot decrypt without it.
            new SecureRandom().NextBytes(iv);
            // SM4 takes a 128-bit key, so esyKey must be 16 bytes in UTF-8, as the 16 ASCII
            // characters from SM4KeyGenerator are.
            byte[] enc = SMCrypto.Sm4Encrypt(File.ReadAllBytes(sSrcFileName), Encoding.UTF8.GetBytes(esyKey), iv);
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", null));
            XmlElement root = doc.CreateElement("EncFile");
            doc.AppendChild(root);
            // Null values are written as empty nodes by AddNode, so the document always has all
            // five nodes.
            AddNode(root, "PublicKey", entity.PublicKey);
            AddNode(root, "EncKey", entity.EncKey);
            AddNode(root, "FileName", Path.GetFileName(sSrcFileName));
            AddNode(root, "IV", Convert.ToBase64String(iv));
            AddNode(root, "Data", Convert.ToBase64String(enc));
            doc.Save(sDstFileName);
            return true;
        }

        /// <summary>用会话密钥（明文）解密 CreateXmlFile 生成的文件</summary>
        public static bool SymDecryptFile(string sKey, string sSrcFileName, string sDstFileName)
        {
            // A missing node reads as "" and decodes to an empty array, which CBC rejects as an
            // IV, so such a file fails instead of decrypting.
            byte[] iv = Convert.FromBase64String(GetNodeData(sSrcFileName, "IV"));
            byte[] enc = Convert.FromBase64String(GetNodeData(sSrcFileName, "Data"));
            File.WriteAllBytes(sDstFileName, SMCrypto.Sm4Decrypt(enc, Encoding.UTF8.GetBytes(sKey), iv));
            return true;
        }

        /// <summary>加密文件（XML）中某节点的值，没有则为空串</summary>
        public static string GetNodeData(string sSrcFileName, string sNodeName)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(sSrcFileName);
            // The name is an XPath relative to the root, so only direct children of EncFile are
            // found.
            XmlNode node = doc.DocumentElement.SelectSingleNode(sNodeName);
            return node == null ? "" : node.InnerText;
        }

        private static void AddNode(XmlElement root, string name, string value)
        {
            XmlElement node = root.OwnerDocument.CreateElement(name);
            node.InnerText = value ?? "";
            root.AppendChild(node);
        }

        private static SoftToken OpenToken(string skfPath, string sPin)
        {
            SoftToken token = SoftToken.Open(skfPath);
            if (token == null)
                throw new Exception("未检测到UKey");
            // An empty PIN skips verification; a wrong one throws before any key is used.
            if (!string.IsNullOrEmpty(sPin) && !token.VerifyPin(sPin))
                throw new Exception("PIN码错误");
            return token;
        }

        /// <summary>
        /// RSA PKCS#1 v1.5 或 SM2 C1C3C2（按密钥类型）：用证书公钥加密，或（USBKey 内）用私钥解密
        /// </summary>
        public static byte[] RsaOrSm2(bool encrypt, AsymmetricKeyParameter key, byte[] data)
        {
            // Encryption needs randomness for padding (RSA) or the ephemeral point (SM2);
            // decryption uses the key as it is.
            ICipherParameters param = encrypt ? new ParametersWithRandom(key, new SecureRandom()) : (ICipherParameters)key;
            // EC keys are taken as SM2; every other key goes to the RSA path.
            if (key is ECKeyParameters)
            {
                // Both sides must use C1C3C2; a ciphertext in C1C2C3 order will not decrypt here.
                SM2Engine engine = new SM2Engine(SM2Engine.Mode.C1C3C2);
                engine.Init(encrypt, param);
                return engine.ProcessBlock(data, 0, data.Length);
            }
            Pkcs1Encoding rsa = new Pkcs1Encoding(new RsaEngine());
            rsa.Init(encrypt, param);
            return rsa.ProcessBlock(data, 0, data.Length);
        }

        private static byte[] Envelop(byte[] data, params string[] certs)
        {
            SecureRandom random = new SecureRandom();
            byte[] key = new byte[16];
            byte[] iv = new byte[16];
            // A fresh key and IV on every call, so enveloping the same data twice gives different
            // bytes.
            random.NextBytes(key);
            random.NextBytes(iv);
            Asn1EncodableVector recipients = new Asn1EncodableVector();
            foreach (string sCert in certs)
            {
                X509Certificate cert = X509Helper.ReadCert(sCert);
                // The recorded algorithm follows the certificate's curve, so SM2 and RSA
                // recipients can share one envelope.
                DerObjectIdentifier keyAlg = X509Helper.IsSm2(cert) ? GMObjectIdentifiers.sm2encrypt : PkcsObjectIdentifiers.RsaEncryption;
                // Issuer DN plus serial number is the identifier that Open compares against the
                // opening certificate.
                recipients.Add(new RecipientInfo(new KeyTransRecipientInfo(
                    new RecipientIdentifier(new IssuerAndSerialNumber(cert.IssuerDN, cert.SerialNumber)),
                    new AlgorithmIdentifier(keyAlg),
                    new DerOctetString(RsaOrSm2(true, cert.GetPublicKey(), key)))));
            }
            // The IV travels as the octet-string parameter of the sms4_cbc algorithm, which is
            // where Open reads it back.
            EncryptedContentInfo content = new EncryptedContentInfo(CmsObjectIdentifiers.Data,
                new AlgorithmIdentifier(GMObjectIdentifiers.sms4_cbc, new DerOctetString(iv)),
                new DerOctetString(SMCrypto.Sm4Encrypt(data, key, iv)));
            // No originator info and no unprotected attributes.
            EnvelopedData enveloped = new EnvelopedData(null, new DerSet(recipients), content, (Asn1Set)null);
            return new ContentInfo(CmsObjectIdentifiers.EnvelopedData, enveloped).GetEncoded();
        }

        /// <summary>找到 cert 对应的接收者，用 USBKey 私钥解出对称密钥，再解密内容</summary>
        private static byte[] Open(byte[] envelope, X509Certificate cert, SoftToken token)
        {
            ContentInfo info = ContentInfo.GetInstance(Asn1Object.FromByteArray(envelope));
            EnvelopedData enveloped = EnvelopedData.GetInstance(info.Content);
            foreach (Asn1Encodable item in enveloped.RecipientInfos)
            {
                KeyTransRecipientInfo ktri = KeyTransRecipientInfo.GetInstance(RecipientInfo.GetInstance(item).Info);
                IssuerAndSerialNumber id = IssuerAndSerialNumber.GetInstance(ktri.RecipientIdentifier.ID);
                // Both the issuer and the serial number must match the ones Envelop wrote for this
                // certificate.
                if (id.Issuer.Equivalent(cert.IssuerDN) && id.SerialNumber.Value.Equals(cert.SerialNumber))
                {
                    // The SoftToken unwraps the SM4 key with the private key that belongs to cert.
                    byte[] key = token.Decrypt(cert, ktri.EncryptedKey.GetOctets());
                    EncryptedContentInfo content = enveloped.EncryptedContentInfo;
                    byte[] iv = Asn1OctetString.GetInstance(content.ContentEncryptionAlgorithm.Parameters).GetOctets();
                    return SMCrypto.Sm4Decrypt(content.EncryptedContent.GetOctets(), key, iv);
                }
            }
            // Reached when no recipient matches, e.g. data enveloped for a different certificate.
            throw new Exception("数字信封中没有该证书的接收者");
        }
    }
}
