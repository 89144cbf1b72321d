/*
 * Runs CryptApi with the soft-token drivers and PKCS#12 tokens from stubs/UsbKey. Before each
 * test, both drivers are copied to the 32-bit system folder, ggzy.json and ggzyRegex.json are
 * written there, and JALTENOR_DEVICES is pointed at a devices.json in the test's own temp folder.
 * Plug rewrites that file to list the present USB devices, so tests call it before any call that
 * needs a key. xUnit creates a new instance per test, so the constructor and Dispose run around
 * each one. The UsbKey collection keeps these tests from running alongside CenterServerTests,
 * which use the same files and variable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GGZYCryptLib;
using ICSharpCode.SharpZipLib.Zip;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Pkcs;
using Xunit;

namespace JalteNor.Tests
{
    /// <summary>
    /// CryptApi as a page calls it, with the soft tokens of stubs/UsbKey plugged through the devices file.
    /// </summary>
    [Collection("UsbKey")]
    public class CryptApiTests : IDisposable
    {
        private static readonly string stubs = FindStubs();
        private readonly string sys = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86);
        /// <summary>
        /// A fresh folder for each test instance holds devices.json and the test files.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "CryptApiTests_" + Guid.NewGuid().ToString("N"));
        private readonly CryptApi api = new CryptApi();

        public CryptApiTests()
        {
            Directory.CreateDirectory(dir);
            // Copying with overwrite allows repeated runs.
            foreach (string driver in new[] { "SoftTokenSKF_RSA.dll", "SoftTokenSKF_SM2.dll" })
                File.Copy(Path.Combine(stubs, "UsbKey", driver), sys + "\\" + driver, true);
            // what JalteNor writes from the server's key types and RA rules
            File.WriteAllText(sys + "\\ggzy.json", @"[
{""keyid"":""1"",""keyName"":""RSA"",""vid"":""A001"",""pid"":""0001"",""skfPath"":""SoftTokenSKF_RSA.dll"",""provider"":""SoftToken CSP"",""updateTime"":""2026-01-01T00:00:00"",""raList"":[{""raid"":""1"",""raKeyword"":""GGZY Test RSA CA""}]},
{""keyid"":""2"",""keyName"":""SM2"",""vid"":""A001"",""pid"":""0002"",""skfPath"":""SoftTokenSKF_SM2.dll"",""provider"":"""",""updateTime"":""2026-01-01T00:00:00"",""raList"":[{""raid"":""2"",""raKeyword"":""GGZY Test SM2 CA""}]}]");
            // A list of rules for each raKeyword named in ggzy.json. CryptApi reads them alongside
            // the key types.
            File.WriteAllText(sys + "\\ggzyRegex.json", @"[
{""raKeyword"":""GGZY Test RSA CA"",""zzList"":[{""type"":""01"",""trem"":""01"",""value"":""(?<=CN=)[^,]+""},{""type"":""03"",""trem"":""01"",""value"":""(?<=SERIALNUMBER=)[0-9A-Z]{18}""}]},
{""raKeyword"":""GGZY Test SM2 CA"",""zzList"":[{""type"":""01"",""trem"":""01"",""value"":""(?<=CN=)[^,]+""},{""type"":""03"",""trem"":""02"",""tremname"":""2.5.4.5"",""value"":""[0-9]{17}[0-9X]""}]}]");
            // The variable is set here, but the file does not exist until Plug writes it.
            Environment.SetEnvironmentVariable("JALTENOR_DEVICES", Path.Combine(dir, "devices.json"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("JALTENOR_DEVICES", null);
            // ggzyApp.json is written only by the QR test. File.Delete does nothing when a file is
            // absent.
            foreach (string json in new[] { "ggzy.json", "ggzyRegex.json", "ggzyApp.json" })
                File.Delete(sys + "\\" + json);
            Directory.Delete(dir, true);
        }

        private static string FindStubs()
        {
            string d = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(d, "stubs", "UsbKey")))
                d = Path.GetDirectoryName(d.TrimEnd('/', '\\'));
            return Path.Combine(d, "stubs");
        }

        /// <summary>A mouse is always plugged; key is "rsa", "sm2" or null.</summary>
        private void Plug(string key)
        {
            // The mouse entry has no token. CertInfoOfPluggedKey shows that, with only this entry,
            // the key count is 0.
            string json = @"[{""PNPDeviceID"":""USB\\VID_046D&PID_C077\\5&1A2B""}";
            if (key != null)
            {
                string token = Path.Combine(stubs, "UsbKey", "tokens", key + ".p12");
                // For example, "rsa" gives "RSA0001". This is the serial GGZY_GetKeySN is expected
                // to return.
                string serial = key.ToUpper() + "0001";
                // The PID is 0001 for "rsa" and 0002 otherwise, matching the two key types in
                // ggzy.json. Braces are doubled because the string is interpolated.
                json += $@",{{""PNPDeviceID"":""USB\\VID_A001&PID_000{(key == "rsa" ? 1 : 2)}\\{serial}"",""token"":""{token}"",""pin"":""123456"",""serial"":""{serial}""}}";
            }
            File.WriteAllText(Path.Combine(dir, "devices.json"), json + "]");
        }

        private string WriteFile(string name, int size)
        {
            byte[] data = new byte[size];
            // The generator is seeded with the size, so the same size always yields the same
            // bytes.
            new Random(size).NextBytes(data);
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, data);
            return path;
        }

        [Theory]
        [InlineData("rsa", "2A01", "GGZY Test RSA CA", "91320100MA1TE5T01Q", "南京测试建设有限公司")]
        [InlineData("sm2", "3B01", "GGZY Test SM2 CA", "320102199003071239", "张三")]
        public void CertInfoOfPluggedKey(string key, string serial, string issuer, string code, string name)
        {
            Plug(null);
            // With no key, the count is 0 and GGZY_GetCert returns an empty string.
            Assert.Equal(0, api.GGZY_GetKeyNum());
            Assert.Equal("", api.GGZY_GetCert(0));

            Plug(key);
            Assert.Equal(1, api.GGZY_GetKeyNum());
            // Index 0 is the signing certificate and index 1 the encryption one. The flag at info
            // index 25 is "0" and "1" for them.
            string signCert = api.GGZY_GetCert(0);
            string encCert = api.GGZY_GetCert(1);
            Assert.Equal(key.ToUpper() + "0001", api.GGZY_GetKeySN());
            Assert.Equal(serial, api.GGZY_GetCertInfo(signCert, 2));
            Assert.Contains("CN=" + issuer, api.GGZY_GetCertInfo(signCert, 5));
            Assert.StartsWith("CN=" + name, api.GGZY_GetCertInfo(signCert, 7));
            Assert.Equal("0", api.GGZY_GetCertInfo(signCert, 25));
            Assert.Equal("1", api.GGZY_GetCertInfo(encCert, 25));
            // The returned date text must parse and lie after the present time.
            Assert.True(DateTime.Parse(api.GGZY_GetCertInfo(signCert, 54)) > DateTime.Now);
            Assert.Equal(code, api.GGZY_GetCertInfo(signCert, 144));
            Assert.Equal(name, api.GGZY_GetCertInfo(signCert, 146));
        }

        [Theory]
        [InlineData("rsa")]
        [InlineData("sm2")]
        public void SignThenVerify(string key)
        {
            Plug(key);
            string cert = api.GGZY_GetCert(0);
            string data = Guid.NewGuid().ToString("N");
            string sign = api.GGZY_SignData(data);
            Assert.True(api.GGZY_VerifySignData(cert, data, sign), api.GGZY_GetLastError());
            // A single appended character must make verification fail.
            Assert.False(api.GGZY_VerifySignData(cert, data + "x", sign));
        }

        [Theory]
        [InlineData("rsa")]
        [InlineData("sm2")]
        public void EncryptThenDecryptDataAndFiles(string key)
        {
            Plug(key);
            string encCert = api.GGZY_GetCert(1);
            Assert.Equal("明文 data", api.GGZY_DecryptData(api.GGZY_EncryptData("明文 data", encCert)));

            // 200000 bytes span three 80k blocks, so the last block is only partly filled.
            string src = WriteFile("src.bin", 200000);
            Assert.True(api.GGZY_EncryptFile(encCert, src, src + ".enc"));
            Assert.True(api.GGZY_DecryptFile(src + ".enc", src + ".dec"), api.GGZY_GetLastError());
            Assert.Equal(File.ReadAllBytes(src), File.ReadAllBytes(src + ".dec"));

            // GGZY_EncryptFile2 encrypts in 80k blocks
            Assert.True(api.GGZY_EncryptFile2(src, src + ".enc2"));
            Assert.True(api.GGZY_DecryptFile2(src + ".enc2", src + ".dec2"), api.GGZY_GetLastError());
            Assert.Equal(File.ReadAllBytes(src), File.ReadAllBytes(src + ".dec2"));
            // its SM4 key, enveloped after the head and length, is random text, not hex from an identifier
            byte[] enc2 = File.ReadAllBytes(src + ".enc2");
            // Bytes 4 to 7, read with BitConverter, give the envelope's length L. The L bytes from
            // offset 8 are the enveloped key, base64-encoded here for GGZY_DecryptData. For
            // example, L = 256 covers bytes 8 to 263.
            string fileKey = api.GGZY_DecryptData(Convert.ToBase64String(enc2, 8, BitConverter.ToInt32(enc2, 4)));
            // The decrypted key is base64. Its decoded text must not be 16 lowercase hex digits.
            Assert.DoesNotMatch("^[0-9a-f]{16}$", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(fileKey)));
        }

        [Fact]
        public void QREncryptedFileOpensWithSessionKeyFromPhone()
        {
            Plug(null);
            // No key is plugged. The file is encrypted to the phone's certificate through the app
            // DLL that ggzyApp.json maps to appkey "app1".
            File.Copy(Path.Combine(stubs, "UsbKey", "GGZYApp.dll"), sys + "\\GGZYApp.dll", true);
            File.WriteAllText(sys + "\\ggzyApp.json", @"[{""appkey"":""app1"",""dllPath"":""\\GGZYApp.dll""}]");
            // the phone's certificate and key: here the SM2 token's encryption pair
            var store = new Pkcs12StoreBuilder().Build();
            using (var fs = File.OpenRead(Path.Combine(stubs, "UsbKey", "tokens", "sm2.enc.p12")))
                store.Load(fs, "123456".ToCharArray());
            // Takes the first alias that holds a private key.
            string alias = store.Aliases.Cast<string>().First(store.IsKeyEntry);
            string phoneCert = Convert.ToBase64String(store.GetCertificate(alias).Certificate.GetEncoded());

            string src = WriteFile("form.doc", 3000);
            Assert.True(api.GGZY_QREncryptFile("app1", phoneCert, src, src + ".enc", "", ""), api.GGZY_GetLastError());
            byte[] encKey = Convert.FromBase64String(api.GGZY_GetNodeData(src + ".enc", "EncKey"));
            // Init with false sets up decryption with the private key. The C1C3C2 order must match
            // the one used to make EncKey.
            var sm2 = new SM2Engine(SM2Engine.Mode.C1C3C2);
            sm2.Init(false, store.GetKey(alias).Key);
            // The session key recovered as UTF-8 text is what GGZY_SymDecryptFile takes.
            string sessionKey = System.Text.Encoding.UTF8.GetString(sm2.ProcessBlock(encKey, 0, encKey.Length));
            Assert.DoesNotMatch("^[0-9a-f]{16}$", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(sessionKey)));

            Assert.True(api.GGZY_SymDecryptFile(sessionKey, src + ".enc", src + ".dec"), api.GGZY_GetLastError());
            Assert.Equal(File.ReadAllBytes(src), File.ReadAllBytes(src + ".dec"));
        }

        [Fact]
        public void CAShareZipHoldsEncryptedFileAndKeyEnvelope()
        {
            Plug("sm2");
            string encCert = api.GGZY_GetCert(1);
            string src = WriteFile("bid.pdf", 5000);
            string zip = Path.Combine(dir, "share.zip");
            // Any 64-character value; it must come back unchanged as ID_CARD_HASH.
            string hash = new string('a', 64);
            Assert.True(api.CAShare_EncryptFile2(encCert, new List<string> { src }, hash, "1", "T01", zip), api.GGZY_GetLastError());

            using (ZipFile zf = new ZipFile(zip))
            {
                ZipEntry encEntry = zf.GetEntry("bid.pdf.enc");
                // Single fails unless the zip holds exactly one .xml envelope.
                ZipEntry xmlEntry = zf.Cast<ZipEntry>().Single(p => p.Name.EndsWith(".xml"));
                XElement envelope = XElement.Load(zf.GetInputStream(xmlEntry));
                Assert.Equal("320102199003071239", (string)envelope.Element("ORG_CODE"));
                Assert.Equal(hash, (string)envelope.Element("ID_CARD_HASH"));
                XElement item = envelope.Descendants("ENCRYPTED_KEY_DATA_ENVELOPE").Single();
                Assert.Equal("bid.pdf", (string)item.Element("SOURCE_FILE"));
                // The encryption certificate serial 3B02 differs from the signing serial 3B01
                // checked in CertInfoOfPluggedKey.
                Assert.Equal("3B02", (string)item.Element("ENCRYPTION_CERT_SN"));
                Assert.Equal(64, ((string)item.Element("AWAITING_ENCRYPTION_FILE_HASH")).Length);

                // the enveloped SM4 key opens with the key's encryption certificate and decrypts the file
                string sessionKey = api.GGZY_DecryptData((string)item.Element("ENCRYPTION_KEY"));
                string enc = Path.Combine(dir, "bid.pdf.enc");
                // The entry is copied to disk because CAShare_DecryptFile takes file paths.
                using (Stream s = zf.GetInputStream(encEntry), f = File.Create(enc))
                    s.CopyTo(f);
                Assert.True(api.CAShare_DecryptFile(sessionKey, enc, enc + ".pdf"));
                Assert.Equal(File.ReadAllBytes(src), File.ReadAllBytes(enc + ".pdf"));
            }
        }

        [Fact]
        public void WrongPinIsRefused()
        {
            Plug("sm2");
            // A wrong PIN is refused first, then the right one passes.
            Assert.False(api.GGZY_VerifyPin("654321"));
            Assert.True(api.GGZY_VerifyPin("123456"));
            string cipher = api.GGZY_EncryptDataByCert("secret", api.GGZY_GetCert(1));
            // On a wrong PIN the result is an empty string, and the reason is left in
            // GGZY_GetLastError.
            Assert.Equal("", api.GGZY_DecryptDataByPin(cipher, "654321"));
            Assert.Equal("PIN码错误", api.GGZY_GetLastError());
            Assert.Equal("secret", api.GGZY_DecryptDataByPin(cipher, "123456"));
        }
    }
}
