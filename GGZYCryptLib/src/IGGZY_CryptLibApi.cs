/*
 * Lists the calls a web page makes on the control. String results and boolean results are the only
 * outcomes a caller sees. The example treats an empty string or false as failure and then reads
 * GGZY_GetLastError for the reason. Certificates are passed as Base64 DER strings, the form
 * X509Helper.ReadCert parses.
 */
namespace GGZYCryptLib
{
    /// <summary>
    /// 集团公共交易服务平台 API（CryptApi 实现，网页通过控件调用）
    /// </summary>
    public interface IGGZY_CryptLibApi
    {
        string GGZY_GetVersion();
        int GGZY_GetKeyNum();
        string GGZY_GetCert(int type);
        bool GGZY_VerifyPin(string sPin);
        string GGZY_GetCertInfo(string sCert, int nType);
        string GGZY_GetKeySN();
        string GGZY_SignData(string sData);
        bool GGZY_VerifySignData(string sCert, string sData, string sSignData);
        string GGZY_EncryptData(string sData, string sCert);
        string GGZY_EncryptDataByCert(string sData, string sCert);
        string GGZY_DecryptData(string sData);
        /// <summary>
        /// The PIN unlocks the plugged key. The example decrypts with it both plain data and the
        /// ENCRYPTION_KEY values from CA share envelopes.
        /// </summary>
        string GGZY_DecryptDataByPin(string sData, string sPin);
        bool GGZY_EncryptFile(string sCert, string sSrcFileName, string sDstFileName);
        bool GGZY_EncryptFileEx1(string sTbrCert, string sZbrCert, string sSrcFileName, string sDstFileName);
        bool GGZY_EncryptFileEx2(string sTbrCert, string sZbrCert, string sSrcFileName, string sDstFileName);
        bool GGZY_SymDecryptFile(string SessionKey, string sSrcFileName, string sDstFileName);
        /// <summary>
        /// Takes no certificate or PIN, only the two paths; the example uses it on the outputs of
        /// GGZY_EncryptFile and of both Ex calls.
        /// </summary>
        bool GGZY_DecryptFile(string sSrcFileName, string sDstFileName);
        string GGZY_GetNodeData(string sSrcFileName, string sNodeName);
        string GGZY_ComputeHash(string sFilePath);
        string GGZY_QREncryptData(string AppId, string sCert);
        bool GGZY_QREncryptFile(string AppId, string sCert, string sSrcFileName, string sDstFileName, string ext1, string ext2);
        /// <summary>
        /// The example calls this right after a call that returned empty or false, and prints its
        /// text.
        /// </summary>
        string GGZY_GetLastError();
        bool GGZY_EncryptFile2(string sSrcFileName, string sDstFileName);
        bool GGZY_DecryptFile2(string sSrcFileName, string sDstFileName);
    }
}
