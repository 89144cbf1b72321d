/*
 * Runs the CryptApi calls against one input file, one Base64 DER certificate and the PIN of the
 * plugged key. The two Show overloads print each result and print GGZY_GetLastError when a call
 * returns an empty string or false. The results feed each other. Each encrypted file is decrypted
 * again and compared byte for byte with the input by Same. The certificate code from
 * GGZY_GetCertInfo type 145 and its SM3 hash go to the CA share calls. The last share zip is then
 * opened: its XML envelope gives session keys, which are decrypted with the PIN and used to
 * decrypt the extracted files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;
using GGZYCryptLib;
using ICSharpCode.SharpZipLib.Zip;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Utilities.Encoders;

namespace CryptApiExample
{
    /// <summary>
    /// What a web page does with the CryptApi control, for the calls no JalteNor screen makes: on a file, a
    /// certificate (the plugged key's encryption certificate, so that the key can decrypt) and the plugged key.
    /// Prints each result, and GGZY_GetLastError where a call fails. Output files go to %TEMP%\CryptApiExample.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// One shared instance, so Show can read GGZY_GetLastError from the same object that made
        /// the failing call.
        /// </summary>
        private static readonly CryptApi api = new CryptApi();

        private static void Main(string[] args)
        {
            // All three arguments are needed; with fewer the program only prints usage.
            if (args.Length < 3)
            {
                Console.WriteLine("usage: CryptApiExample <file> <cert.cer> <pin>");
                return;
            }
            // An absolute path, so the API calls and the printed messages do not depend on the
            // working directory.
            string file = Path.GetFullPath(args[0]);
            X509Certificate2 x509 = new X509Certificate2(args[1]);
            // RawData is the DER encoding; its Base64 form is the certificate string every call
            // here takes, the form X509Helper.ReadCert decodes.
            string cert = Convert.ToBase64String(x509.RawData);
            string pin = args[2];
            string dir = Path.Combine(Path.GetTempPath(), "CryptApiExample");
            // Does nothing if the folder already exists; later runs overwrite the outputs of
            // earlier ones.
            Directory.CreateDirectory(dir);
            string name = Path.GetFileName(file);
            Console.WriteLine("file " + file + ", certificate " + x509.Subject + ", output in " + dir);

            Show("GGZY_GetVersion", api.GGZY_GetVersion());
            string code = "";   // type 145, the holder's certificate code, is the last
            // Each result overwrites code, so the order of the array decides which value reaches
            // SM3 and the CA share calls.
            foreach (int type in new[] { 6, 8, 25, 53, 145 })
                code = Show("GGZY_GetCertInfo(" + type + ")", api.GGZY_GetCertInfo(cert, type));

            // The non-ASCII text checks the UTF-8 round trip, and the timestamp makes each run's
            // plaintext different.
            string data = "明文 data " + DateTime.Now.ToString("s");
            string cipher = Show("GGZY_EncryptDataByCert", api.GGZY_EncryptDataByCert(data, cert));
            // Works only if the certificate belongs to the plugged key, since the PIN unlocks that
            // key's private key.
            string plain = Show("GGZY_DecryptDataByPin", api.GGZY_DecryptDataByPin(cipher, pin));
            Console.WriteLine("  equals the data: " + (plain == data));
            Show("GGZY_QREncryptData", api.GGZY_QREncryptData("app1", cert));

            // one certificate on the command line: it is both the bidder's and the tenderer's here
            string enc = Path.Combine(dir, name + ".enc");
            // Outputs get the suffixes .enc, .enc1, .enc2 and .encb, and each decryption writes
            // the same name plus .dec.
            if (Show("GGZY_EncryptFile", api.GGZY_EncryptFile(cert, file, enc)))
                DecryptFile(file, enc);
            if (Show("GGZY_EncryptFileEx1", api.GGZY_EncryptFileEx1(cert, cert, file, enc + "1")))
                DecryptFile(file, enc + "1");
            if (Show("GGZY_EncryptFileEx2", api.GGZY_EncryptFileEx2(cert, cert, file, enc + "2")))
                DecryptFile(file, enc + "2");
            if (Show("GGZY_EncryptFile2", api.GGZY_EncryptFile2(file, enc + "b")))
                Same(file, enc + "b.dec", Show("  GGZY_DecryptFile2", api.GGZY_DecryptFile2(enc + "b", enc + "b.dec")));

            // CA share: certificate holder's code, encryption certificate SN, CA code, SM3 hash of the holder's code
            string sn = x509.SerialNumber;
            // Lowercase hex of the UTF-8 bytes of code, 64 characters for SM3's 256-bit digest.
            string hash = SM3(code);
            var files = new List<string> { file };
            // All four share calls write the same path, so each ListZip shows the archive left by
            // the call just before it.
            string zip = Path.Combine(dir, "share.zip");
            if (Show("CAShare_EncryptFile", api.CAShare_EncryptFile(cert, code, sn, files, "010001", hash, "1", "T01", zip)))
                ListZip(zip);
            if (Show("CAShare_EncryptFileEx", api.CAShare_EncryptFileEx(cert, code, sn, files, "010001", hash, "1", "T01", zip, "BD001")))
                ListZip(zip);
            if (Show("CAShare_EncryptFileCEB", api.CAShare_EncryptFileCEB(cert, code, sn, files, "010001", hash, "1", "T01", zip, "BD001")))
                ListZip(zip);
            if (Show("CAShare_EncryptFile2", api.CAShare_EncryptFile2(cert, files, hash, "1", "T01", zip)))
            {
                ListZip(zip);
                // the envelope's key opens with the plugged key, and decrypts the encrypted file
                using (ZipFile zf = new ZipFile(zip))
                {
                    // The first entry whose name ends in .xml is taken as the envelope; First
                    // throws if the zip has no such entry.
                    XElement envelope = XElement.Load(zf.GetInputStream(zf.Cast<ZipEntry>().First(p => p.Name.EndsWith(".xml"))));
                    foreach (XElement item in envelope.Descendants("ENCRYPTED_KEY_DATA_ENVELOPE"))
                    {
                        // ENCRYPTION_KEY is encrypted to the plugged key, so decrypting it with
                        // the PIN gives the session key for CAShare_DecryptFile.
                        string sessionKey = Show("  GGZY_DecryptDataByPin(ENCRYPTION_KEY)", api.GGZY_DecryptDataByPin((string)item.Element("ENCRYPTION_KEY"), pin));
                        string encFile = Path.Combine(dir, (string)item.Element("ENCRYPTED_FILE"));
                        // The entry is copied out to disk because CAShare_DecryptFile takes file
                        // paths, not streams.
                        using (Stream s = zf.GetInputStream(zf.GetEntry((string)item.Element("ENCRYPTED_FILE"))), f = File.Create(encFile))
                            s.CopyTo(f);
                        Same(file, encFile + ".dec", Show("  CAShare_DecryptFile", api.CAShare_DecryptFile(sessionKey, encFile, encFile + ".dec")));
                    }
                }
            }
        }

        private static string Show(string call, string result)
        {
            // Results longer than 100 characters are cut to 100 and their full length is added,
            // e.g. a 344-character Base64 value prints 100 characters then "... (344 chars)".
            Console.WriteLine(call + ": " + (result.Length > 100 ? result.Substring(0, 100) + "... (" + result.Length + " chars)" : result));
            // An empty string is taken as failure, which is when the last error is worth printing.
            if (result.Length == 0)
                Console.WriteLine("  failed: " + api.GGZY_GetLastError());
            return result;
        }

        private static bool Show(string call, bool result)
        {
            Console.WriteLine(call + ": " + result);
            if (!result)
                Console.WriteLine("  failed: " + api.GGZY_GetLastError());
            return result;
        }

        private static void DecryptFile(string file, string enc)
        {
            // The decrypted copy sits next to the encrypted file, with .dec appended.
            Same(file, enc + ".dec", Show("  GGZY_DecryptFile", api.GGZY_DecryptFile(enc, enc + ".dec")));
        }

        private static void Same(string file, string dec, bool decrypted)
        {
            // Compares only after a successful decryption, so a failure does not also print a
            // misleading comparison.
            if (decrypted)
                Console.WriteLine("  decrypted file equals the input: " + File.ReadAllBytes(file).SequenceEqual(File.ReadAllBytes(dec)));
        }

        private static void ListZip(string zip)
        {
            using (ZipFile zf = new ZipFile(zip))
            {
                foreach (ZipEntry entry in zf)
                    Console.WriteLine("  zip entry " + entry.Name + " (" + entry.Size + " bytes)");
            }
        }

        /// <summary>
        /// Same computation as SM3Utils.ComputeStringSM3: the UTF-8 bytes go through SM3Digest and
        /// come back as lowercase hex.
        /// </summary>
        private static string SM3(string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            SM3Digest sm3 = new SM3Digest();
            sm3.BlockUpdate(data, 0, data.Length);
            byte[] hash = new byte[sm3.GetDigestSize()];
            sm3.DoFinal(hash, 0);
            return Hex.ToHexString(hash);
        }
    }
}
