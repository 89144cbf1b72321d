// Stand-in for the ZTK signing COM component (the COM class GGZY_CrypyAPILib.GGZY_CrypyAPI that
// JalteNor's ZTKHelper uses to sign the subject database's token request): GGZY_PKCS1 signs with
// the plugged key's signing certificate through GGZYCryptLib.CryptApi (a PKCS#1 signature, as
// CryptApi.GGZY_SignData makes it) and keeps that certificate and signature for GGZY_GetSignCert
// and GGZY_GetSignData; GGZY_GetKeySN is the key's device serial.
using GGZYCryptLib;

namespace GGZY_CrypyAPILib
{
    public class GGZY_CrypyAPI
    {
        private readonly CryptApi cryptApi = new CryptApi();
        private string signCert = "";
        private string signData = "";

        /// <summary>
        /// Signs sData with the key's signing certificate; true when it was signed.
        /// </summary>
        public bool GGZY_PKCS1(string sData)
        {
            signCert = cryptApi.GGZY_GetCert(0);
            signData = string.IsNullOrEmpty(signCert) ? "" : cryptApi.GGZY_SignData(sData);
            return !string.IsNullOrEmpty(signData);
        }

        /// <summary>
        /// The signing certificate (Base64) of the last GGZY_PKCS1.
        /// </summary>
        public string GGZY_GetSignCert()
        {
            return signCert;
        }

        /// <summary>
        /// The signature (Base64) of the last GGZY_PKCS1.
        /// </summary>
        public string GGZY_GetSignData()
        {
            return signData;
        }

        /// <summary>
        /// The plugged key's device serial.
        /// </summary>
        public string GGZY_GetKeySN()
        {
            return cryptApi.GGZY_GetKeySN();
        }
    }
}
