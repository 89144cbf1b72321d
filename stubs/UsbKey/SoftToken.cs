// Stand-in for the USB key itself (a soft token): what its SKF driver / CSP read from the device.
// A plugged key is an entry of the devices file (environment variable JALTENOR_DEVICES, see
// stubs/System.Management/DevicesFile.cs) with "token", "pin" and "serial": the token is a PKCS#12
// file (path relative to the devices file's folder, password = PIN) holding the signing certificate
// and key; its encryption certificate and key are in the PKCS#12 beside it named <token>.enc.p12
// (e.g. rsa.p12 and rsa.enc.p12). A driver file (e.g. SoftTokenSKF_RSA.dll in the system folder)
// lists the VID_xxxx&PID_xxxx it drives, one per line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace GGZYCryptLib
{
    internal class SoftToken
    {
        public string Serial { get; private set; }
        public X509Certificate SignCert { get; private set; }
        public X509Certificate EncCert { get; private set; }
        private string pin;
        private AsymmetricKeyParameter signKey;
        private AsymmetricKeyParameter encKey;

        /// <summary>
        /// The first plugged key that the driver skfPath drives, or null.
        /// </summary>
        public static SoftToken Open(string skfPath)
        {
            string driver = skfPath.IndexOf(":") > -1 ? skfPath
                : Environment.GetFolderPath(Environment.SpecialFolder.SystemX86) + "\\" + skfPath;
            if (!File.Exists(driver))
                return null;
            List<string> ids = new List<string>();
            foreach (string line in File.ReadAllLines(driver))
            {
                if (line.Trim().StartsWith("VID_", StringComparison.OrdinalIgnoreCase))
                    ids.Add(line.Trim().ToUpper());
            }
            return All(id => ids.Exists(p => id.ToUpper().Contains(p))).FirstOrDefault();
        }

        /// <summary>
        /// The plugged key holding certificate certBase64 (what a CSP finds by certificate), or null.
        /// </summary>
        public static SoftToken FindByCert(string certBase64)
        {
            X509Certificate cert = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(Convert.FromBase64String(certBase64));
            return All(id => true).FirstOrDefault(token => cert.Equals(token.SignCert) || cert.Equals(token.EncCert));
        }

        private static IEnumerable<SoftToken> All(Predicate<string> deviceFilter)
        {
            string devicesPath = Environment.GetEnvironmentVariable("JALTENOR_DEVICES");
            if (string.IsNullOrEmpty(devicesPath) || !File.Exists(devicesPath))
                yield break;
            string folder = Path.GetDirectoryName(Path.GetFullPath(devicesPath));
            var devices = new JavaScriptSerializer().Deserialize<List<Dictionary<string, object>>>(File.ReadAllText(devicesPath));
            foreach (var device in devices ?? new List<Dictionary<string, object>>())
            {
                string id = Value(device, "PNPDeviceID");
                string tokenFile = Value(device, "token");
                if (tokenFile.Length == 0 || !deviceFilter(id))
                    continue;
                SoftToken token = new SoftToken();
                token.Serial = Value(device, "serial");
                token.pin = Value(device, "pin");
                string p12 = Path.Combine(folder, tokenFile);
                token.Load(p12, true);
                token.Load(Path.ChangeExtension(p12, ".enc.p12"), false);
                yield return token;
            }
        }

        private static string Value(Dictionary<string, object> device, string name)
        {
            return device.TryGetValue(name, out object value) && value != null ? value.ToString() : "";
        }

        private void Load(string p12Path, bool sign)
        {
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            using (FileStream fs = File.OpenRead(p12Path))
            {
                store.Load(fs, pin.ToCharArray());
            }
            foreach (string alias in store.Aliases)
            {
                if (!store.IsKeyEntry(alias))
                    continue;
                if (sign)
                {
                    signKey = store.GetKey(alias).Key;
                    SignCert = store.GetCertificate(alias).Certificate;
                }
                else
                {
                    encKey = store.GetKey(alias).Key;
                    EncCert = store.GetCertificate(alias).Certificate;
                }
                return;
            }
        }

        public bool VerifyPin(string sPin)
        {
            return sPin == pin;
        }

        /// <summary>
        /// Signs with the signing key: SM3withSM2 (DER) or SHA256withRSA (PKCS#1).
        /// </summary>
        public byte[] Sign(byte[] data)
        {
            ISigner signer = signKey is ECPrivateKeyParameters ? (ISigner)new SM2Signer() : SignerUtilities.GetSigner("SHA256withRSA");
            signer.Init(true, signKey is ECPrivateKeyParameters ? (ICipherParameters)new ParametersWithRandom(signKey, new SecureRandom()) : signKey);
            signer.BlockUpdate(data, 0, data.Length);
            return signer.GenerateSignature();
        }

        /// <summary>
        /// Decrypts with the private key of the encryption certificate cert (RSA PKCS#1 v1.5 or SM2 C1C3C2).
        /// </summary>
        public byte[] Decrypt(X509Certificate cert, byte[] data)
        {
            if (!cert.Equals(EncCert))
                throw new Exception("UKey中没有该证书的私钥");
            return CryptoHelper.RsaOrSm2(false, encKey, data);
        }
    }
}
