// Stand-in for the subject database ("ZTK") of the trading centre (see Program.cs), under ZTKUrl:
// POST /client/v1/token checks signInfo (the signature over signData verifies with the certificate
// sent: RSA PKCS#1 with SHA-256, the value in Base64, or SM2 with SM3, the value in hex, as the key
// signs) and hands out a bearer token;
// GET /client/v1/my-legal-entities and /client/v1/my-cert-info answer for that certificate from
// data/ztk.json ("{}" when it names none).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Utilities.Encoders;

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

        public Reply Handle(string path, string body, string authorization)
        {
            if (path == "/token")
            {
                return Token(body);
            }
            // GET /my-legal-entities or /my-cert-info
            Bearer bearer;
            lock (tokens)
            {
                if (!tokens.TryGetValue(authorization.Substring("Bearer ".Length), out bearer) || bearer.expires < DateTime.Now)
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

        Reply Token(string body)
        {
            JToken signInfo = CenterStore.Parse(body)["signInfo"];
            X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String((string)signInfo["cert"]));
            if (!Verify(cert, Encoding.UTF8.GetBytes((string)signInfo["signData"]), (string)signInfo["sign"]))
            {
                return Reply.Json(new { message = "签名验证失败" }, 401);
            }
            Bearer bearer = new Bearer
            {
                serial = cert.SerialNumber,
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

        /// <summary>An RSA key's signature (Base64) or an SM2 key's (hex, DER, default user id).</summary>
        static bool Verify(X509Certificate2 cert, byte[] data, string sign)
        {
            if (cert.GetKeyAlgorithm() == "1.2.840.113549.1.1.1")
            {
                using (RSA rsa = cert.GetRSAPublicKey())
                {
                    return rsa.VerifyData(data, Convert.FromBase64String(sign), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                }
            }
            SM2Signer signer = new SM2Signer();
            signer.Init(false, (ECPublicKeyParameters)new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(cert.RawData).GetPublicKey());
            signer.BlockUpdate(data, 0, data.Length);
            return signer.VerifySignature(Hex.Decode(sign));
        }

        JArray Data(string name)
        {
            return (JArray)store.ReadData("ztk.json")[name];
        }

        /// <summary>
        /// The certificate record of ztk.json whose SERIAL_NUMBER is the bearer's certificate's serial.
        /// Validity and key serial it leaves empty are filled from the certificate and the token request.
        /// </summary>
        JObject FindCert(Bearer bearer)
        {
            JObject found = Data("certs").OfType<JObject>().FirstOrDefault(c => (string)c["SERIAL_NUMBER"] == bearer.serial);
            if (found == null)
            {
                return null;
            }
            found = (JObject)found.DeepClone();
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
    }
}
