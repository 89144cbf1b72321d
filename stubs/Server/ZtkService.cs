// Stand-in for the subject database ("ZTK") of the trading centre (see Program.cs), under ZTKUrl:
// POST /client/v1/token checks signInfo (the signature over signData verifies with the certificate
// sent: RSA PKCS#1 with SHA-256 or SHA-1, or SM2 with SM3; the value in Base64 or hex) and hands
// out a bearer token;
// GET /client/v1/my-legal-entities and /client/v1/my-cert-info answer for that certificate from
// data/ztk.json ("{}" when it names none).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;

namespace Stubs.Server
{
    public class ZtkService
    {
        const string TimeFormat = "yyyy-MM-dd HH:mm:ss";
        readonly CenterStore store;
        readonly int tokenMinutes;
        readonly Dictionary<string, Bearer> tokens = new Dictionary<string, Bearer>();

        class Bearer
        {
            public string serial;
            public string subject;
            public string hardwareKey;
            public DateTime notBefore;
            public DateTime notAfter;
            public DateTime expires;
        }

        public ZtkService(CenterStore store, int tokenMinutes)
        {
            this.store = store;
            this.tokenMinutes = tokenMinutes;
        }

        public Reply Handle(string method, string path, string body, string authorization)
        {
            if (method == "POST" && path == "/token")
            {
                return Token(body);
            }
            if (method == "GET" && (path == "/my-legal-entities" || path == "/my-cert-info"))
            {
                Bearer bearer = null;
                string token = authorization != null && authorization.StartsWith("Bearer ") ? authorization.Substring("Bearer ".Length).Trim() : null;
                lock (tokens)
                {
                    if (token == null || !tokens.TryGetValue(token, out bearer) || bearer.expires < DateTime.Now)
                    {
                        return Reply.Json(new { message = "token无效或已过期" }, 401);
                    }
                }
                JObject cert = FindCert(bearer);
                if (path == "/my-cert-info")
                {
                    return cert == null ? new Reply { Body = "{}" } : Reply.Ok(cert, "success");
                }
                JObject legal = cert == null ? null : Data("legalEntities").FirstOrDefault(l => (string)l["LEGAL_CODE"] == (string)cert["CERT_THEME_CODE"]) as JObject;
                return legal == null ? new Reply { Body = "{}" } : Reply.Ok(legal, "success");
            }
            return Reply.Json(new { message = "接口不存在" }, 404);
        }

        Reply Token(string body)
        {
            JToken signInfo = CenterStore.Parse(body)?["signInfo"];
            string certText = (string)signInfo?["cert"];
            string signData = (string)signInfo?["signData"];
            string sign = (string)signInfo?["sign"];
            if (string.IsNullOrEmpty(certText) || string.IsNullOrEmpty(signData) || string.IsNullOrEmpty(sign))
            {
                return Reply.Json(new { message = "签名信息不完整" }, 400);
            }
            X509Certificate2 cert;
            try
            {
                byte[] der = Convert.FromBase64String(string.Concat(certText.Split('\n').Where(l => !l.StartsWith("-----")).Select(l => l.Trim())));
                cert = new X509Certificate2(der);
            }
            catch (Exception)
            {
                return Reply.Json(new { message = "证书格式错误" }, 400);
            }
            byte[] data = Encoding.UTF8.GetBytes(signData);
            if (!SignatureBytes(sign.Trim()).Any(signature => Verify(cert, data, signature)))
            {
                return Reply.Json(new { message = "签名验证失败" }, 401);
            }
            Bearer bearer = new Bearer
            {
                serial = cert.SerialNumber,
                subject = cert.Subject,
                hardwareKey = (string)signInfo["hardwareKey"],
                notBefore = cert.NotBefore,
                notAfter = cert.NotAfter,
                expires = DateTime.Now.AddMinutes(tokenMinutes)
            };
            string token = Guid.NewGuid().ToString("N");
            lock (tokens)
            {
                tokens[token] = bearer;
            }
            return Reply.Json(new { token, expireTime = bearer.expires.ToString(TimeFormat), message = "success" });
        }

        /// <summary>The signature value read as hex (as the SM2 key gives it) and as Base64, whichever it can be.</summary>
        static IEnumerable<byte[]> SignatureBytes(string text)
        {
            List<byte[]> result = new List<byte[]>();
            if (text.Length % 2 == 0 && text.All(Uri.IsHexDigit))
            {
                result.Add(Enumerable.Range(0, text.Length / 2).Select(i => Convert.ToByte(text.Substring(i * 2, 2), 16)).ToArray());
            }
            try
            {
                result.Add(Convert.FromBase64String(text));
            }
            catch (FormatException)
            {
            }
            return result;
        }

        static bool Verify(X509Certificate2 cert, byte[] data, byte[] signature)
        {
            if (cert.GetKeyAlgorithm() == "1.2.840.113549.1.1.1")
            {
                try
                {
                    using (RSA rsa = cert.GetRSAPublicKey())
                    {
                        return rsa.VerifyData(data, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                            || rsa.VerifyData(data, signature, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
                    }
                }
                catch (CryptographicException)
                {
                    return false;
                }
            }
            // Not RSA: an SM2 key, checked with SM3 and the default user id; the signature may be DER or r||s.
            ECPublicKeyParameters key = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(cert.RawData).GetPublicKey() as ECPublicKeyParameters;
            if (key == null)
            {
                return false;
            }
            foreach (IDsaEncoding encoding in new IDsaEncoding[] { StandardDsaEncoding.Instance, PlainDsaEncoding.Instance })
            {
                try
                {
                    SM2Signer signer = new SM2Signer(encoding, new SM3Digest());
                    signer.Init(false, key);
                    signer.BlockUpdate(data, 0, data.Length);
                    if (signer.VerifySignature(signature))
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                }
            }
            return false;
        }

        JArray Data(string name)
        {
            return store.ReadData("ztk.json")?[name] as JArray ?? new JArray();
        }

        /// <summary>
        /// The certificate record of ztk.json for the bearer: the one whose SERIAL_NUMBER is the
        /// certificate's serial, else one whose CERT_THEME_CODE (the subject's code) appears in the
        /// certificate's subject. Serial, validity and key serial it leaves empty are filled from the
        /// certificate and the token request.
        /// </summary>
        JObject FindCert(Bearer bearer)
        {
            List<JObject> certs = Data("certs").OfType<JObject>().ToList();
            JObject found = certs.FirstOrDefault(c => SameSerial((string)c["SERIAL_NUMBER"], bearer.serial))
                ?? certs.FirstOrDefault(c => string.IsNullOrEmpty((string)c["SERIAL_NUMBER"]) && !string.IsNullOrEmpty((string)c["CERT_THEME_CODE"]) && bearer.subject.Contains((string)c["CERT_THEME_CODE"]));
            if (found == null)
            {
                return null;
            }
            found = (JObject)found.DeepClone();
            Fill(found, "SERIAL_NUMBER", bearer.serial);
            Fill(found, "HARD_WARE_KEY", bearer.hardwareKey);
            Fill(found, "CERT_FROM_TIME", bearer.notBefore.ToString(TimeFormat));
            Fill(found, "CERT_TO_TIME", bearer.notAfter.ToString(TimeFormat));
            return found;
        }

        static void Fill(JObject record, string name, string value)
        {
            if (string.IsNullOrEmpty((string)record[name]))
            {
                record[name] = value;
            }
        }

        static bool SameSerial(string a, string b)
        {
            if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b))
            {
                return false;
            }
            return string.Equals(a.TrimStart('0'), b.TrimStart('0'), StringComparison.OrdinalIgnoreCase);
        }
    }
}
