using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Security.Cryptography.X509Certificates;
using System.Management;
using System.Runtime.InteropServices;



using GGZYCryptLib;
using System.Web.Script.Serialization;
using JalteNor.Model;
using JalteNor.Utilities;
using System.Text.RegularExpressions;

namespace GGZYCryptLib
{
    /// <summary>
    /// ClassInterfaceType.None stops COM from generating a class interface, so COM clients reach
    /// this object only through the interfaces it implements, and the fixed Guid gives the class a
    /// stable identity.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), Guid("B88433D2-D471-4449-87E7-661E5603E303")]
    public class CryptApi :ActiveXControl,ICryptApi
    {
        /// <summary>
        /// Key description returned by USBHelper.GetKeyEntity; replaced by GetKeyCAEntity,
        /// GGZY_DecryptData and GGZY_DecryptDataByPin, and read afterwards for skfPath, provider
        /// and raList, so its contents always reflect the most recent of those calls.
        /// </summary>
        private InfoKeyModel keyEntity { get; set; } = new InfoKeyModel();
        /// <summary>
        /// RA entry matched to the key's certificate; null means no acceptable match, and the
        /// certificate, PIN and serial methods stop with an empty result when they find it null.
        /// </summary>
        private InfoRaModel cAEntity { get; set; } = new InfoRaModel();
        /// <summary>
        /// The 32-bit system folder; relative skfPath values and the ggzyRegex.json and
        /// ggzyApp.json files are looked up here.
        /// </summary>
        private string basePath { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86);
        /// <summary>
        /// Configuration file handed to USBHelper for detecting and counting keys.
        /// </summary>
        private string path { get; set; } = $@"{Environment.GetFolderPath(Environment.SpecialFolder.SystemX86)}\ggzy.json";
        /// <summary>
        /// Message of the latest failure, read through GGZY_GetLastError; nested calls such as
        /// GGZY_GetCert inside GGZY_SignData reset and rewrite it as well.
        /// </summary>
        string errMsg = "";

        /// <summary>
        /// Refreshes keyEntity, loads the key's certificates into collectionX and sets cAEntity to
        /// the RA entry matching the first certificate. The ref argument is replaced by a new
        /// collection, so callers must read certificates from their variable after this call. It
        /// returns with cAEntity null when no key entity is found, the SKF module file is missing,
        /// Load reports zero, the first certificate has 1024-bit keys, or no RA entry matches.
        /// </summary>
        private void GetKeyCAEntity(ref CertificateCollectionX collectionX)
        {
            errMsg = "";
            // Cleared first so that every early return below leaves callers seeing no match.
            cAEntity = null;
            //检测ukey是否可用
            keyEntity = USBHelper.GetKeyEntity(path);
            // No key detected: return with errMsg empty and cAEntity null.
            if (keyEntity == null)
                return;
            int rslt;
            // A colon marks skfPath as an absolute path; without one it is treated as a file name
            // inside basePath.
            if (keyEntity.skfPath.IndexOf(":") > -1)
            {
                string tmpPath = keyEntity.skfPath;
                if (!File.Exists(tmpPath))
                {
                   // Retries the same path under the 64-bit Program Files folder; when that copy
                   // exists the corrected path is written back into keyEntity, so the load below
                   // and later signing and decryption calls use it.
                   tmpPath = tmpPath.Replace("Program Files (x86)", "Program Files");
                    if (!File.Exists(tmpPath))
                    {
                        errMsg = keyEntity.skfPath + "文件不存在，请重新插拔ukey或联系CA公司处理";
                        return;
                    }
                    else
                        keyEntity.skfPath = tmpPath;
                }
            }                
            else
            {
                // Relative names are only checked for existence under basePath; ProviderModuleName
                // below still receives the bare name stored in keyEntity.
                if (!File.Exists($@"{basePath}\{keyEntity.skfPath}"))
                {
                    errMsg = keyEntity.skfPath + "文件不存在，请重新插拔ukey或联系CA公司处理";
                    return;
                }
            }
            

            // Replaces the caller's collection; ProviderModuleName is assigned before Load is
            // called.
            collectionX=new CertificateCollectionX();
            collectionX.ProviderModuleName = keyEntity.skfPath;
            rslt = collectionX.Load();
            // A zero result leaves errMsg empty and cAEntity null, so callers treat it like an
            // absent key; any other value goes on to inspect the first certificate in the
            // collection.
            if (rslt == 0)
            {
                errMsg = "";
            }
            else
            {
                CertificateX tmpCertItem = collectionX.GetAt(0);
                // Certificates with 1024-bit keys never set cAEntity; the RA search in this branch
                // only picks the organisation named in the refusal message.
                if(tmpCertItem.Keybits == 1024) 
                {
                    InfoRaModel tmpRaEntity = null;
                    // First-match search used throughout this class: an entry matches when its
                    // non-empty raKeyword occurs in the Issuer and, if it has a userKeyword, that
                    // occurs in the Subject, both compared after ToUpper. Entries with an empty
                    // raKeyword are skipped and list order decides, so an entry with a userKeyword
                    // must come before a keyword-only entry for the same issuer to win. Example:
                    // raKeyword "abc" matches Issuer "CN=Abc Root".
                    foreach (var itemRaModel in keyEntity.raList)
                    {
                        if (!string.IsNullOrEmpty(itemRaModel.raKeyword))
                        {
                            if (tmpCertItem.Issuer.ToUpper().Contains(itemRaModel.raKeyword.ToUpper()))
                            {
                                if (!string.IsNullOrEmpty(itemRaModel.userKeyword))
                                {
                                    if (tmpCertItem.Subject.ToUpper().Contains(itemRaModel.userKeyword.ToUpper()))
                                    {
                                        tmpRaEntity = itemRaModel;
                                        break;
                                    }
                                }
                                else
                                {
                                    tmpRaEntity = itemRaModel;
                                    break;
                                }
                            }
                        }
                    }
                    // When no entry matches, errMsg stays empty even though the certificate is
                    // refused.
                    if (tmpRaEntity != null)
                    {
                        errMsg = $@"根据国家要求，锁内证书已不支持继续使用，请联系{tmpRaEntity.raOrgAddr}公司进行更换!";
                    }

                }
                else
                {
                    // Same matching as above, but the winner becomes cAEntity and no error text is
                    // produced when nothing matches.
                    cAEntity = null;
                    foreach (var itemRaModel in keyEntity.raList)
                    {
                        if (!string.IsNullOrEmpty(itemRaModel.raKeyword))
                        {
                            if (tmpCertItem.Issuer.ToUpper().Contains(itemRaModel.raKeyword.ToUpper()))
                            {
                                if (!string.IsNullOrEmpty(itemRaModel.userKeyword))
                                {
                                    if (tmpCertItem.Subject.ToUpper().Contains(itemRaModel.userKeyword.ToUpper()))
                                    {
                                        cAEntity = itemRaModel;
                                        break;
                                    }
                                }
                                else
                                {
                                    cAEntity = itemRaModel;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }



        ///////////////////////////////////////////////////////////////////////////
        //1 获取集团公共交易服务平台API版本
        //功能：用户获取集团公共交易服务平台API版本信息    
        //参数：   
        //    返回值 集团公共交易服务平台API版本信息；
        public string GGZY_GetVersion()
        {
            // result is empty and is only returned when reading the version throws.
            string result = errMsg = "";
            try
            {
                // Reports the version of the assembly that contains this class.
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.ShowMsg("GGZY_GetVersion:" + ex.Message);
                return result;
            }
        }
        //2 获取USBKey安全设备数量
        //功能：用于用户客户端读取USBKey安全设备的数量      
        //参数：无  返回值 USBKey安全设备数量。
        public int GGZY_GetKeyNum()
        {
            errMsg = "";
            int result = 0;
            try
            {
                // Counting is done by USBHelper against the configuration in path; 0 is returned
                // when it throws.
                result = USBHelper.GetKeyNum(path);
                return result;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.ShowMsg("GGZY_GetKeyNum:" + ex.Message);
                return result;
            }
        }
        //3 获取USBKey安全设备内的证书
        //功能：用于读取USBKey安全设备内的证书。     
        //参数：type 参数说明：0-签名证书；1-加密证书。
        //返回值：获取的证书Base64编码
        public string GGZY_GetCert(int type)
        {
            errMsg = "";
            string result = "";
            try
            {
                // This instance is dropped inside GetKeyCAEntity, which assigns its own collection
                // through the ref parameter.
                CertificateCollectionX collectionX = new CertificateCollectionX();
                GetKeyCAEntity(ref collectionX);
                // No key, unsupported 1024-bit certificate or no RA match: return empty, keeping
                // whatever errMsg GetKeyCAEntity set.
                if (cAEntity == null)
                    return result;

                // Maps the caller's type to the KeyUsage value stored on certificates: 1 becomes 2
                // for encryption, and every other value, not only 0, becomes 1 for signing.
                int userType = 1;
                if (type == 1)
                {
                    userType = 2;
                }                   
                // Takes the first certificate in collection order that carries the requested
                // usage.
                CertificateX tmpCert = collectionX.lisCertificateX.Where(p => p.KeyUsage == userType).FirstOrDefault();
                if (tmpCert == null)
                {
                    errMsg = type == 1 ? "未获取到加密证书!" : "未获取到签名证书!";
                    return result;
                }
                
                // The RA match is redone against the chosen certificate, because GetKeyCAEntity
                // matched the first certificate in the collection, which need not be this one.
                cAEntity = null;
                foreach (var itemRaModel in keyEntity.raList)
                {
                    if (!string.IsNullOrEmpty(itemRaModel.raKeyword))
                    {
                        if (tmpCert.Issuer.ToUpper().Contains(itemRaModel.raKeyword.ToUpper()))
                        {
                            if (!string.IsNullOrEmpty(itemRaModel.userKeyword))
                            {
                                if (tmpCert.Subject.ToUpper().Contains(itemRaModel.userKeyword.ToUpper()))
                                {
                                    cAEntity = itemRaModel;
                                    break;
                                }
                            }
                            else
                            {
                                cAEntity = itemRaModel;
                                break;
                            }
                        }
                    }
                }
                // Issuers containing the literal below (case-sensitive here, unlike the RA search)
                // must carry the extension read next, and its value must contain one of the three
                // listed codes; otherwise cAEntity is cleared and no certificate is returned.
                if (tmpCert.Issuer.Contains("BJCA"))
                {
                    //x509.extensions(1.2.156.112562.2.1.1.30)
                    string org =X509Helper.GetCertOidV(tmpCert.Content, "1.2.156.112562.2.1.1.30");
                    if (string.IsNullOrEmpty(org))
                    {
                        errMsg = "用户非项目专用CA证书，请到集团受理点办理本项目专用CA证书!";
                        cAEntity = null;
                    }
                    else
                    {
                        if (!org.Contains("1050") && !org.Contains("1001255") && !org.Contains("1001256"))
                        {
                            errMsg = "用户非项目专用CA证书，请到集团受理点办理本项目专用CA证书!";
                            cAEntity = null;
                        }
                    }
                }
                // Only the Content of a certificate that still has a matching RA entry is
                // returned.
                if (cAEntity != null)
                {
                    result = tmpCert.Content;
                }
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.ShowMsg("GGZY_GetCert:" + ex.Message);
            }
            return result;
        }
        //4 说明：验证USBKey安全设备口令值
        //功能：用于调用USBKey安全设备验证口令值的方法    
        //参数：  sPin 待验证的口令值
        //返回值：是否通过验证；通过返回true，反之则返回false。
        public bool GGZY_VerifyPin(string sPin)
        {
            errMsg = "";
            bool result = false;
            try
            {

                CertificateCollectionX collectionX = new CertificateCollectionX();
                GetKeyCAEntity(ref collectionX);
                // The PIN is only tried when the key passes the same checks as GGZY_GetCert, so an
                // unsupported or unmatched key returns false without a PIN attempt.
                if (cAEntity == null)
                    return result;


                int nPinRetry = 0;

                SKFHelper skfHelper = new SKFHelper();
                // VerifyPIN receives the module path refreshed by GetKeyCAEntity; a zero return
                // means success, and the retry count it writes into nPinRetry is not passed back
                // to the caller.
                int rslt = skfHelper.VerifyPIN(keyEntity.skfPath, sPin, ref nPinRetry);
                return rslt == 0;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.ShowMsg("GGZY_VerifyPin:" + ex.Message);
                return result;
            }
        }
        //5 说明 获取USBKey安全设备内FLASH区存储的证书信息
        //    功能  用于方便读取挂失证书的信息。            
        //参数：nType 参数说明：            
        //             2- 证书序列号            
        //             5- 颁发者DN项            
        //            6- 证书有效期限            
        //             7- 证书持有者DN相            
        //             8- 证书持有者公钥            
        //返回值：获取的证书信息。            
        public string GGZY_GetCertInfo(string sCert, int nType)
        {
            errMsg = "";
            string result = "";
            try
            {
                // An empty certificate gives an empty result without setting errMsg.
                if (string.IsNullOrEmpty(sCert))
                {
                    return result;
                }
                // The Base64 certificate is parsed once; a null parse leaves the result empty for
                // every nType.
                CertificateX tmpCertEntity= X509Helper.GetCertInfo(sCert);

                if (tmpCertEntity != null)
                {
                    // Codes not listed here fall through and return an empty string.
                    switch (nType)
                    {
                        case 2:
                            result = tmpCertEntity.SerialNumber;
                            break;
                        case 5:
                            result = tmpCertEntity.Issuer;
                            break;
                        case 6:
                            // Type 6 returns both validity bounds joined in one string; types 53
                            // and 54 return each bound on its own.
                            result = $@"从{tmpCertEntity.NotBeforeSystemTime}到{tmpCertEntity.NotAfterSystemTime}";
                            break;
                        case 7:
                            result = tmpCertEntity.Subject;
                            break;
                        case 8:
                            result = X509Helper.GetPublicKey(sCert);                            
                            break;
                        case 25:
                            // Uses the same convention as GGZY_GetCert's type argument: usage 1
                            // yields "0" and any other usage yields "1".
                            result = tmpCertEntity.KeyUsage == 1 ? "0" : "1";
                            break;
                        case 53:
                            result = tmpCertEntity.NotBeforeSystemTime;                             
                            break;
                        case 54:
                            result = tmpCertEntity.NotAfterSystemTime;
                            break;
                        case 55:
                            result = tmpCertEntity.CertSubjectKeyID;
                            break;
                        case 144:
                        case 145:
                        case 146:
                            // These three codes are pulled out of the certificate with regular
                            // expressions configured in ggzyRegex.json. Because GetCertRegInfo
                            // resets errMsg, any error it records replaces this call's.
                            result = GetCertRegInfo(sCert, nType);
                            break;
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.ShowMsg("GGZY_GetCertInfo:" + ex.Message);
                return result;
            }
        }
        
        /// <summary>
        /// Extracts one registration field from a certificate using rules in ggzyRegex.json. The RA
        /// entry is chosen with the same first-match rule as GetKeyCAEntity, but from the file's
        /// full list rather than the key's raList; its zzList rules of the requested type are tried
        /// in order and the first non-empty regex match is returned. A missing or malformed JSON
        /// file or an invalid pattern throws, which yields an empty string with errMsg set.
        /// </summary>
        private string GetCertRegInfo(string sCert, int nType)
        {            
            errMsg = "";
            string result = "";
            try
            {
                string JsonTxtPath = basePath + "\\ggzyRegex.json";

                string datastring = File.ReadAllText(JsonTxtPath);
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                List<InfoRaModel> allRaInfoList = serializer.Deserialize<List<InfoRaModel>>(datastring);
                string type = "";
                // 144 maps to rule type "03", 145 to "02" and 146 to "01"; any other nType leaves
                // type empty and the method returns an empty string.
                if (nType == 144)
                {
                    type = "03";
                }
                else if (nType == 145)
                {
                    type = "02";
                }
                else if (nType == 146)
                {
                    type = "01";
                }
                if (!string.IsNullOrEmpty(type))
                {
                    CertificateX certEntity= X509Helper.GetCertInfo(sCert);
                    if (certEntity != null)
                    {
                        InfoRaModel tmpRaEntity = null;
                        foreach (var itemRaModel in allRaInfoList)
                        {
                            if (!string.IsNullOrEmpty(itemRaModel.raKeyword))
                            {
                                if (certEntity.Issuer.ToUpper().Contains(itemRaModel.raKeyword.ToUpper()))
                                {
                                    if (!string.IsNullOrEmpty(itemRaModel.userKeyword))
                                    {
                                        if (certEntity.Subject.ToUpper().Contains(itemRaModel.userKeyword.ToUpper()))
                                        {
                                            tmpRaEntity = itemRaModel;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        tmpRaEntity = itemRaModel;
                                        break;
                                    }
                                }
                            }
                        }
                        if (tmpRaEntity != null)
                        {
                            // Only rules whose type equals the mapped code are used, in the order
                            // they appear in the file.
                            var zzList = tmpRaEntity.zzList.Where(p => p.type == type).ToList();                            
                            if (zzList != null && zzList.Count > 0)
                            {                                
                                foreach (var item in zzList)
                                {
                                    var regStr = item.value;
                                    var matchStr = certEntity.Subject;
                                    // A trem of "01" matches against the Subject; any other value
                                    // reads the extension whose OID is given in tremname and
                                    // matches against that value instead.
                                    if (item.trem != "01")
                                    {
                                        matchStr= X509Helper.GetCertOidV(sCert, item.tremname);
                                    }
                                    // Only the first match of each rule counts, and an empty first
                                    // match moves on to the next rule. Example: with pattern
                                    // [0-9]{6} and Subject "CN=x, OU=123456", the result is
                                    // 123456.
                                    MatchCollection mc = Regex.Matches(matchStr, regStr);
                                    if (mc.Count > 0)
                                    {
                                        string tmpStr = mc[0].Value;
                                        if (!string.IsNullOrEmpty(tmpStr))
                                        {

                                            result = tmpStr;
                                            break;
                                        }
                                    }                                    
                                }
                            }
                        }
                        
                    }
                }
                
                // Reached with an empty result when no RA entry, rule or match is found; errMsg
                // stays empty in that case.
                return result;
                
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.ShowMsg("GetCertRegInfo:" + ex.Message);
                result = "";
            }
            return result;
        }


        //6 说明：获取USBKey安全设备序列号
        //    功能：用于读取USBKey安全设备的序列号
        //返回值：获取的Key序列号。
        public string GGZY_GetKeySN()
        {
            errMsg = "";
            string result = "";
            try
            {
                CertificateCollectionX collectionX = new CertificateCollectionX();
                GetKeyCAEntity(ref collectionX);
                if (cAEntity == null)
                    return result;
                // The device serial is read from the first certificate after the same RA check
                // used by GGZY_GetCert; a key with no certificates returns empty.
                if (collectionX.Size > 0)
                {
                    CertificateX tmpCert = collectionX.GetAt(0);
                    result = tmpCert.DeviceSN;
                }
                return result;

            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.ShowMsg("GGZY_GetKeySN:" + ex.Message);
                return result;
            }
        }
        //7 使用Pin码签名字符串
        //          功能 使用指定的Pin口令对指定的字符串进行签名。
        //          参数：  
        //                 sData 待签名的字符串
        //                  
        //          返回值：签名后的字符串（BASE64格式）。
        public string GGZY_SignData(string sData)
        {
            errMsg = "";
            string result = "";
            try
            {
                // An empty input is refused before the key is touched.
                if (string.IsNullOrEmpty(sData))
                {                                        
                    errMsg = "待签名字符串为空!";
                    return result;
                }
                // Fetching the signature certificate also refreshes keyEntity, which both signing
                // calls below read; the certificate text itself only serves as a presence check.
                string tmpCert = GGZY_GetCert(0);
                if (string.IsNullOrEmpty(tmpCert))
                {
                    errMsg = "未获取到签名证书!";
                    return result;
                }
                string certBase64;
                // Signs first through the SKF module; when that call hands back a certificate
                // through certBase64, the data is signed again with keyEntity.provider and that
                // certificate, and the second value replaces the first.
                result = Pkcs1Helper.GetSM2Pk1(keyEntity.skfPath, sData,out certBase64);
                if (!string.IsNullOrEmpty(certBase64))
                {
                    result = Pkcs1Helper.GetRSAP1(keyEntity.provider,certBase64, sData);
                }

                return result;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.WriteMsg("GGZY_SignData=" + ex.Message);
                return result;
            }
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="sCert">证书</param>
        /// <param name="sData">原文</param>
        /// <param name="sSignData">签名包</param>
        /// <returns>bool真假</returns>
        public bool GGZY_VerifySignData(string sCert, string sData, string sSignData)
        {
            errMsg = "";
            bool result = false;


              try
            {
                // Each empty argument overwrites errMsg, so when several are empty the last check
                // wins: all three empty leaves 签名值为空!, and result stays false.
                if (string.IsNullOrEmpty(sCert))
                {                        
                    errMsg = "签名证书为空!";                    
                }
                if (string.IsNullOrEmpty(sData))
                {
                    errMsg = "签名原文为空!";
                }
                if (string.IsNullOrEmpty(sSignData))
                {
                    errMsg = "签名值为空!";
                }

                if (!string.IsNullOrEmpty(sCert) && !string.IsNullOrEmpty(sData) && !string.IsNullOrEmpty(sSignData))
                {
                    // sCert must be Base64-encoded certificate bytes; bad Base64 or bad
                    // certificate data throws and is reported through errMsg.
                    byte[] rawData = Convert.FromBase64String(sCert);
                    X509Certificate2 x509Cert = new X509Certificate2(rawData);


                    // Dispatches on the public key algorithm OID: 1.2.840.113549.1.1.1
                    // (rsaEncryption) is verified by RSACrypto from the certificate string, and
                    // 1.2.840.10045.2.1 (id-ecPublicKey) by SMCrypto over the UTF-8 bytes of
                    // sData, with key and signature decoded by SMCrypto.Decode. Any other
                    // algorithm leaves result false with no message.
                    var keyAlg = x509Cert.GetKeyAlgorithm();
                    if (keyAlg == "1.2.840.113549.1.1.1")
                    {

                        RSACrypto rsaCrypto = new RSACrypto();
                        result = rsaCrypto.ValidationPublicKey2(sData, sSignData, sCert);
                    }
                    else if (keyAlg == "1.2.840.10045.2.1")
                    {
                        var strPK = x509Cert.GetPublicKeyString();
                        var data = System.Text.Encoding.UTF8.GetBytes(sData);
                        result = SMCrypto.VerifySign(data, SMCrypto.Decode(strPK), SMCrypto.Decode(sSignData), null);

                    }
                }
                    
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.ShowMsg("GGZY_VerifySignData:" + ex.Message);
            }
            return result;
        }


        public string GGZY_EncryptData(string sData, string sCert)
        {
            errMsg = "";
            string result = "";
            try
            {
                // Same overwrite rule as the other validators: with both inputs empty errMsg ends
                // as 待加密的字符串为空!.
                if (string.IsNullOrEmpty(sCert))
                {                    
                    errMsg = "加密证书为空!";
                }
                if (string.IsNullOrEmpty(sData))
                {                    
                    errMsg = "待加密的字符串为空!";
                }
                if (!string.IsNullOrEmpty(sData) && !string.IsNullOrEmpty(sCert))
                {
                    // Besides an exception, an empty return from the helper is the only failure
                    // signal, and it is turned into 加密失败.
                    result = CryptoHelper.EncStr(sData, sCert);

                    if (string.IsNullOrEmpty(result))
                    {
                        errMsg = "加密失败";
                    }
                }



                return result;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.ShowMsg("GGZY_EncryptData:" + ex.Message);
                return result;
            }
        }

        /// <summary>
        /// Same checks as GGZY_EncryptData, but encrypts with CryptoHelper.EncEnvStr4BC, the helper
        /// that also wraps each file key in CAShare_EncryptFile and CAShare_EncryptFileEx.
        /// </summary>
        public string GGZY_EncryptDataByCert(string sData, string sCert)
        {
            errMsg = "";
            string result = "";
            try
            {
                if (string.IsNullOrEmpty(sCert))
                {
                    errMsg = "加密证书为空!";
                }
                if (string.IsNullOrEmpty(sData))
                {
                    errMsg = "待加密的字符串为空!";
                }
                if (!string.IsNullOrEmpty(sData) && !string.IsNullOrEmpty(sCert))
                {
                    result = CryptoHelper.EncEnvStr4BC(sData, sCert);

                    if (string.IsNullOrEmpty(result))
                    {
                        errMsg = "加密失败";
                    }
                }



                return result;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.ShowMsg("GGZY_EncryptDataByCert:" + ex.Message);
                return result;
            }
        }



        /// <summary>
        /// Decrypts with the key's SKF module and an empty PIN string. keyEntity is reloaded
        /// straight from ggzy.json without the certificate and RA checks of GetKeyCAEntity, and the
        /// reloaded value replaces the shared field used by later calls.
        /// </summary>
        public string GGZY_DecryptData(string sData)
        {
            errMsg = "";
            string result = "";
            try
            {

                if (string.IsNullOrEmpty(sData))
                {                    
                    errMsg = "待解密的密文为空!";
                }

                if (string.IsNullOrEmpty(sData))
                {
                    return result;
                }
                   

                LogHelper.ShowMsg("待解密密文:" + sData);
                keyEntity = USBHelper.GetKeyEntity(path);

                // An empty decrypted string is returned as is, without an error message, unlike
                // GGZY_DecryptDataByPin.
                result = CryptoHelper.DecStr(keyEntity.skfPath, sData,"");


                return result;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.ShowMsg("GGZY_DecryptData:" + ex.Message);
                return result;
            }
        }

        /// <summary>
        /// Same path as GGZY_DecryptData, but forwards sPin to the decryption helper and records
        /// 解密失败 when it returns empty.
        /// </summary>
        public string GGZY_DecryptDataByPin(string sData,string sPin)
        {
            errMsg = "";
            string result = "";
            try
            {

                if (string.IsNullOrEmpty(sData))
                {
                    errMsg = "待解密的密文为空!";
                }

                if (string.IsNullOrEmpty(sData))
                {
                    return result;
                }


                LogHelper.ShowMsg("待解密密文:" + sData);
                keyEntity = USBHelper.GetKeyEntity(path);

                result = CryptoHelper.DecStr(keyEntity.skfPath, sData,sPin);
                if (string.IsNullOrEmpty(result))
                {
                    errMsg = "解密失败";
                }


                return result;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.ShowMsg("GGZY_DecryptDataByPin:" + ex.Message);
                return result;
            }
        }


        /// <summary>
        /// 加密文件
        /// </summary>
        /// <param name="sCert">证书</param>
        /// <param name="sSrcFileName">原文件 </param>
        /// <param name="sDstFileName">加密后文件</param>
        /// <returns></returns>
        public bool GGZY_EncryptFile(string sCert, string sSrcFileName, string sDstFileName)
        {
            errMsg = "";
            bool result = false;
            try
            {
                if (string.IsNullOrEmpty(sCert))
                {                    
                    errMsg = "加密证书为空!";
                }
                if (string.IsNullOrEmpty(sSrcFileName))
                {
                    errMsg = "待加密文件路径为空!";
                }
                if (string.IsNullOrEmpty(sDstFileName))
                {                   
                    errMsg = "加密后的文件存储路径为空!";
                }
                // All three inputs must be present; the certificate string is passed to
                // CryptoHelper.EncryptFile unchanged.
                if (!string.IsNullOrEmpty(sCert) && !string.IsNullOrEmpty(sSrcFileName) && !string.IsNullOrEmpty(sDstFileName))
                {
                    result = CryptoHelper.EncryptFile(sCert, sSrcFileName, sDstFileName);
                }


            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.ShowMsg("GGZY_EncryptFile:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Two-certificate variant: both certificates and both paths are required, and the
        /// validation messages overwrite one another, so the last empty input checked is the one
        /// reported.
        /// </summary>
        public bool GGZY_EncryptFileEx1(string sTbrCert, string sZbrCert, string sSrcFileName, string sDstFileName)
        {
            errMsg = "";
            bool result = false;
            try
            {
                if (string.IsNullOrEmpty(sTbrCert))
                {
                    errMsg = "投标人加密证书为空!";
                }
                if (string.IsNullOrEmpty(sZbrCert))
                {
                    errMsg = "招标人加密证书为空!";
                }
                if (string.IsNullOrEmpty(sSrcFileName))
                {
                    errMsg = "待加密文件路径为空!";
                }
                if (string.IsNullOrEmpty(sDstFileName))
                {
                    errMsg = "加密后的文件存储路径为空!";
                }
                if (!string.IsNullOrEmpty(sTbrCert) && !string.IsNullOrEmpty(sZbrCert) && !string.IsNullOrEmpty(sSrcFileName) && !string.IsNullOrEmpty(sDstFileName))
                {
                    result = CryptoHelper.EncryptFile(sTbrCert, sZbrCert, sSrcFileName, sDstFileName);
                }


            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.ShowMsg("GGZY_EncryptFileEx1:" + ex.Message);
            }
            return result;
        }


        /// <summary>
        /// Same body as GGZY_EncryptFileEx1, calling the same two-certificate
        /// CryptoHelper.EncryptFile overload; only the log label differs.
        /// </summary>
        public bool GGZY_EncryptFileEx2(string sTbrCert, string sZbrCert, string sSrcFileName, string sDstFileName)
        {
            errMsg = "";
            bool result = false;
            try
            {
                if (string.IsNullOrEmpty(sTbrCert))
                {
                    errMsg = "投标人加密证书为空!";
                }
                if (string.IsNullOrEmpty(sZbrCert))
                {
                    errMsg = "招标人加密证书为空!";
                }
                if (string.IsNullOrEmpty(sSrcFileName))
                {
                    errMsg = "待加密文件路径为空!";
                }
                if (string.IsNullOrEmpty(sDstFileName))
                {
                    errMsg = "加密后的文件存储路径为空!";
                }
                if (!string.IsNullOrEmpty(sTbrCert) && !string.IsNullOrEmpty(sZbrCert) && !string.IsNullOrEmpty(sSrcFileName) && !string.IsNullOrEmpty(sDstFileName))
                {
                    result = CryptoHelper.EncryptFile(sTbrCert, sZbrCert, sSrcFileName, sDstFileName);
                }


            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.ShowMsg("GGZY_EncryptFileEx2:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 使用会话密钥解密文件
        /// </summary>
        /// <param name="SessionKey">会话密钥</param>
        /// <param name="sSrcFileName">要解密的文件</param>
        /// <param name="sDstFileName">解密后文件</param>
        /// <returns></returns>
        public bool GGZY_SymDecryptFile(string SessionKey, string sSrcFileName, string sDstFileName)
        {
            errMsg = "";
            bool result = false;
            try
            {
                if (string.IsNullOrEmpty(SessionKey))
                {
                    errMsg = "会话密钥为空!";
                }
                if (string.IsNullOrEmpty(sSrcFileName))
                {
                    errMsg = "待解密文件路径为空!";
                }
                if (string.IsNullOrEmpty(sDstFileName))
                {
                    errMsg = "解密后的文件存储路径为空!";
                }
                if (!string.IsNullOrEmpty(SessionKey) && !string.IsNullOrEmpty(sSrcFileName) && !string.IsNullOrEmpty(sDstFileName))
                {
                    string sKey = SessionKey;

                    // The session key must be Base64; it is decoded to UTF-8 text, and that text
                    // is what CryptoHelper.SymDecryptFile receives. A non-Base64 key returns false
                    // with 会话密钥不是BASE64值!.
                    if (Base64Utility.IsBase64(SessionKey))
                    {
                        sKey = Base64Utility.DecodeBase64("utf-8", SessionKey);
                    }
                    else
                    {
                        errMsg = "会话密钥不是BASE64值!";

                        return result;
                    }

                    result = CryptoHelper.SymDecryptFile(sKey, sSrcFileName, sDstFileName);
                }

            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.ShowMsg("GGZY_SymDecryptFile:" + ex.Message);
            }
            return result;
        }
        /// <summary>
        /// GGZY_DecryptFile
        /// </summary>
        /// <param name="sSrcFileName">要解密的文件</param>
        /// <param name="sDstFileName">解密后文件</param>
        /// <returns></returns>
        public bool GGZY_DecryptFile(string sSrcFileName, string sDstFileName)
        {
            errMsg = "";
            bool result = false;
            try
            {                
                if (string.IsNullOrEmpty(sSrcFileName))
                {
                    errMsg = "待解密文件路径为空!";
                }
                if (string.IsNullOrEmpty(sDstFileName))
                {
                    errMsg = "解密后的文件存储路径为空!";
                }
                if (!string.IsNullOrEmpty(sSrcFileName) && !string.IsNullOrEmpty(sDstFileName))
                {
                    // GGZY_GetCert(1) runs first because it refreshes keyEntity, whose skfPath the
                    // helper receives; its certificate, empty when the lookup failed, is passed
                    // along as is.
                    string tmpCert = GGZY_GetCert(1);

                    result = CryptoHelper.DecryptFile(tmpCert, keyEntity.skfPath, sSrcFileName, sDstFileName);
                }

            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.ShowMsg("GGZY_DecryptFile:" + ex.Message);
            }
            return result;
        }

        public string GGZY_GetNodeData(string sSrcFileName, string sNodeName)
        {
            errMsg = "";
           // No try/catch here: exceptions from CryptoHelper.GetNodeData reach the caller instead
           // of errMsg.
           return CryptoHelper.GetNodeData(sSrcFileName, sNodeName);
        }

        public string GGZY_ComputeHash(string sFilePath)
        {
            errMsg = "";
            // Returns whatever HashHelper.ComputeMD5 produces for the file at sFilePath; as above,
            // exceptions are not caught here.
            return HashHelper.ComputeMD5(sFilePath);
        }

        public string GGZY_QREncryptData(string AppId,string sCert)
        {
            errMsg = "";
            string result = "";
            try
            {
                // Generates a new SM4 key string and returns it encrypted to sCert with
                // CryptoHelper.EncStr4BC; the plain key is neither returned nor kept. An empty
                // certificate gives an empty result without an error message.
                string esyKey = SM4KeyUtils.SM4KeyGenerator();

                if (string.IsNullOrEmpty(esyKey) ||  string.IsNullOrEmpty(sCert))
                {
                    return result;
                }
                    

                result = CryptoHelper.EncStr4BC(esyKey, sCert);

                return result;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.ShowMsg("GGZY_QREncryptData:" + ex.Message);
                return result;
            }
        }

        /// <summary>
        /// Returns the whole text file with line breaks removed, since lines are appended without
        /// separators; a missing file or read error gives an empty string. The parameter shadows
        /// the path field, so ggzy.json is not involved.
        /// </summary>
        private string GetCache(string path)
        {
            errMsg = "";
            string result = "";
            try
            {
                if (!File.Exists(path))
                {
                    return result;
                }
                    

                using (var sr = new StreamReader(path))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        result += line;
                    }
                }
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Encrypts a file for an application listed in ggzyApp.json. AppId selects an entry whose
        /// dllPath must exist; a fresh SM4 key is Base64-encoded and encrypted through that library
        /// by AppHelper, and CryptoHelper.CreateXmlFile then writes the output from the source
        /// file, the certificate's public key, the encrypted key and the unencoded SM4 key. A
        /// certificate that fails to parse, an empty encrypted key and the ext check below return
        /// false without setting errMsg.
        /// </summary>
        public bool GGZY_QREncryptFile(string AppId,string sCert, string sSrcFileName, string sDstFileName,string ext1,string ext2)
        {
            errMsg = "";
            bool result = false;
            try
            {
                LogHelper.ShowMsg("GGZY_QREncryptFile:");
                LogHelper.ShowMsg("AppId=" + AppId);
                LogHelper.ShowMsg("sCert=" + sCert);
                LogHelper.ShowMsg("sSrcFileName=" + sSrcFileName);
                LogHelper.ShowMsg("sDstFileName=" + sDstFileName);
                LogHelper.ShowMsg("ext1=" + ext1);
                LogHelper.ShowMsg("ext2=" + ext2);

                // The messages overwrite each other; with every argument empty errMsg ends as
                // 加密后的文件存储路径为空!.
                if (string.IsNullOrEmpty(AppId))
                {
                    errMsg = "应用AppId为空!";
                }
                if (string.IsNullOrEmpty(sCert))
                {
                    errMsg = "加密证书为空!";
                }
                if (string.IsNullOrEmpty(sSrcFileName))
                {
                    errMsg = "待加密文件路径为空!";
                }
                if (string.IsNullOrEmpty(sDstFileName))
                {
                    errMsg = "加密后的文件存储路径为空!";
                }
                if (!string.IsNullOrEmpty(AppId) && !string.IsNullOrEmpty(sCert) && !string.IsNullOrEmpty(sSrcFileName) && !string.IsNullOrEmpty(sDstFileName))
                {
                    string JsonTxtPath = basePath + "\\ggzyApp.json";



                    // An empty file and a missing file look the same here; both are refused with
                    // ggzyApp数据不对.
                    string datastring = GetCache(JsonTxtPath);
                    if(string.IsNullOrEmpty(datastring))
                    {
                        errMsg = "ggzyApp数据不对";
                        LogHelper.ShowMsg("ggzyApp数据不对");
                        return result;
                    }
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    // A malformed file throws inside Deserialize and lands in the catch; the first
                    // entry whose appkey equals AppId exactly, with case-sensitive comparison, is
                    // used.
                    List<AppModel> appModelList = serializer.Deserialize<List<AppModel>>(datastring);


                    AppModel appModel= appModelList.Where(p => p.appkey == AppId).FirstOrDefault();

                    if(appModel==null)
                    {
                        errMsg = "AppId数据不对";
                        LogHelper.ShowMsg("AppId数据不对");
                        return result;
                    }
                    if (string.IsNullOrEmpty(appModel.dllPath))
                    {
                        errMsg = "dllPath为空";
                        LogHelper.ShowMsg("dllPath为空");
                        return result;
                    }
                    string dllPath = appModel.dllPath;

                    if (!File.Exists(dllPath))
                    {
                        errMsg = "dllPath找不到=" + dllPath;
                        LogHelper.ShowMsg("dllPath找不到=" + dllPath);
                        return result;
                    }

                    string esyKey = SM4KeyUtils.SM4KeyGenerator();
                    // The library receives the Base64 form of the key, while CreateXmlFile below
                    // receives the unencoded key.
                    string esyKeyB64 = Base64Utility.EncodeBase64("utf-8", esyKey);
                    CertificateX tmpCertEntity = X509Helper.GetCertInfo(sCert);
                    if (tmpCertEntity != null)
                    {
                        string encKey = "";
                      AppHelper api = new AppHelper();
                        // A dllPath containing the library name checked here selects HRECCEncrypt;
                        // when the certificate Subject also contains the literal below (compared
                        // after ToUpper), ext1 must equal ext2 or the method returns false. Any
                        // other library goes through ECCEncrypt, which also receives ext1 and
                        // ext2.
                        if(appModel.dllPath.IndexOf("GGZYApp.dll")>-1)
                        {
                            if(tmpCertEntity.Subject.ToUpper().Contains("JSHR"))
                            {
                                LogHelper.ShowMsg("HRECCEncrypt");
                                if (ext1 != ext2)
                                {
                                    return result;
                                }
                            }
                            encKey = api.HRECCEncrypt(dllPath, esyKeyB64, sCert);
                        }
                        else
                        {
                            LogHelper.ShowMsg("ECCEncrypt");
                            encKey = api.ECCEncrypt(dllPath, esyKeyB64, sCert,ext1,ext2);
                        }



                       

                        LogHelper.ShowMsg("encKey=" + encKey);
                        if (string.IsNullOrEmpty(encKey))
                        {
                            return result;
                        }
                        FileEncEntity entity = new FileEncEntity();
                        entity.PublicKey = X509Helper.GetPublicKey(sCert);
                        entity.EncKey = encKey;

                        // The output file is only written when both the public key and the
                        // encrypted key are non-empty; otherwise result stays false.
                        if (!string.IsNullOrEmpty(entity.PublicKey) && !string.IsNullOrEmpty(entity.EncKey))
                        {
                            result = CryptoHelper.CreateXmlFile(sSrcFileName, sDstFileName, entity, esyKey);
                        }
                    }

                    
                }


            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.ShowMsg("GGZY_QREncryptFile:" + ex.Message);
            }
            return result;
        }

        public string GGZY_GetLastError()
        {
            // Returns the message left by the most recent call on this instance; because nearly
            // every method clears it on entry, read it immediately after the call that failed.
            return errMsg;
        }

        /// <summary>
        /// 电子交易平台CA共享密钥生成接口
        /// </summary>
        /// <param name="sCert">证书</param>
        /// <param name="ORG_CODE">证书编码</param>
        /// <param name="ENCRYPTION_CERT_SN">证书序列号</param>
        /// <param name="lisFiles">文件列表</param>
        /// <param name="CA_ORG_CODE">颁发机构</param>
        /// <param name="sIdCardHash">身份证号hash值</param>
        /// <param name="sEncryptionUserType">加密用户类型</param>
        /// <param name="sTradingSystemCode">交易系统编码</param>
        /// <param name="sZipFilePath">最终输出文件</param>
        /// <returns></returns>
        public bool CAShare_EncryptFile(string sCert, string ORG_CODE, string ENCRYPTION_CERT_SN, List<string> lisFiles, string CA_ORG_CODE, string sIdCardHash, string sEncryptionUserType, string sTradingSystemCode, string sZipFilePath)
        {
            errMsg = "";
            bool result = false;
            try
            {


                // Every argument except lisFiles is written to the log before validation.
                LogHelper.ShowMsg(sCert);
                LogHelper.ShowMsg(ORG_CODE);
                LogHelper.ShowMsg(ENCRYPTION_CERT_SN);
                LogHelper.ShowMsg(CA_ORG_CODE);
                LogHelper.ShowMsg(sIdCardHash);
                LogHelper.ShowMsg(sEncryptionUserType);
                LogHelper.ShowMsg(sTradingSystemCode);

         
                  LogHelper.ShowMsg(sZipFilePath);

                // Each required argument is checked in turn and the first empty one returns false;
                // these checks log but leave errMsg empty.
                if (string.IsNullOrEmpty(sCert))
                {
                    LogHelper.ShowMsg("sCert为空");
                    return result;
                }


                if (string.IsNullOrEmpty(CA_ORG_CODE))
                {                  
                    LogHelper.ShowMsg("CA_ORG_CODE为空");
                    return result;
                }

                if (string.IsNullOrEmpty(sIdCardHash))
                {
                    LogHelper.ShowMsg("sIdCardHash为空");
                    return result;
                }
                if (string.IsNullOrEmpty(sEncryptionUserType))
                {
                    LogHelper.ShowMsg("sEncryptionUserType为空");
                    return result;
                }
                if (string.IsNullOrEmpty(sTradingSystemCode))
                {
                    LogHelper.ShowMsg("sTradingSystemCode为空");
                    return result;
                }
                if (string.IsNullOrEmpty(ORG_CODE))
                {
                    LogHelper.ShowMsg("sCert=" + sCert);
                    LogHelper.ShowMsg("ORG_CODE为空");
                    return result;
                }
                if (string.IsNullOrEmpty(ENCRYPTION_CERT_SN))
                {
                    LogHelper.ShowMsg("sCert=" + sCert);
                    LogHelper.ShowMsg("ENCRYPTION_CERT_SN为空");
                    return result;
                }

                // Only SM2 certificates pass; this is the one refusal in the validation chain that
                // also sets errMsg.
                if (!X509Helper.IsSm2Cert(sCert))
                {
                    errMsg = "非SM2证书";
                    LogHelper.ShowMsg("非SM2证书");
                    return result;
                }

                List<ENCRYPTED_KEY_DATA_ENVELOPE> ENCRYPTED_KEY_DATA_ENVELOPE_LIST = new List<ENCRYPTED_KEY_DATA_ENVELOPE>();

                List<string> encryptFilesPath = new List<string>();


                // Encrypted files and the envelope XML are staged in a CAShare folder under the
                // user's temp directory, the same folder for every CAShare_ method and every call.
                string sBasePath = Path.GetTempPath() + "CAShare\\";
                if (!Directory.Exists(sBasePath))
                {
                    Directory.CreateDirectory(sBasePath);
                }

                // An empty lisFiles skips the loop, so result stays false and nothing is written.
                foreach (var item in lisFiles)
                {
                    FileInfo fi = new FileInfo(item);

                    // The staged name is the source file name plus .enc; a file of that name left
                    // by an earlier run is deleted first.
                    string sMiWenPath = sBasePath + fi.Name + ".enc";
                    if (File.Exists(sMiWenPath))
                    {
                        File.Delete(sMiWenPath);
                    }

                    // Each file gets its own SM4 key: it goes, wrapped by
                    // CryptoHelper.EncEnvStr4BC, into the FileEncEntity for CreateXmlFile, and
                    // separately into the SM2 envelope entry built below.
                    string sm4key = SM4KeyUtils.SM4KeyGenerator();



                    FileEncEntity entity = new FileEncEntity();
                    entity.PublicKey = X509Helper.GetPublicKey(sCert);
                    entity.EncKey = CryptoHelper.EncEnvStr4BC(sm4key, sCert);

                    // CreateXmlFile is skipped when either the public key or the wrapped key comes
                    // back empty.
                    if (!string.IsNullOrEmpty(entity.PublicKey) && !string.IsNullOrEmpty(entity.EncKey))
                    {
                        result = CryptoHelper.CreateXmlFile(item, sMiWenPath, entity, sm4key);
                    }
                    // The first failure stops the loop; with result false neither envelope nor
                    // archive is built, though staged files from earlier iterations stay in the
                    // temp folder.
                    if (!result)
                    {                        
                        break;
                    }

                    EncryptBean encryptBean = new EncryptBean();
                    encryptBean.Password = sm4key;
                    encryptBean.EncryptionAlgorithm = "01";

                    FileInfo fname = new FileInfo(sMiWenPath);
                    encryptBean.EncryptFilePath = fname.FullName;
                    // Collects the full staged paths; this list is what MakeXmlEnvelope and
                    // CompressFiles receive.
                    encryptFilesPath.Add(encryptBean.EncryptFilePath);

                    ENCRYPTED_KEY_DATA_ENVELOPE keyDataEnvelope = new ENCRYPTED_KEY_DATA_ENVELOPE();
                    keyDataEnvelope.SOURCE_FILE = fi.Name;
                    keyDataEnvelope.ENCRYPTED_FILE = fname.Name;
                    keyDataEnvelope.ENCRYPTION_CERT_SN = ENCRYPTION_CERT_SN;
                    keyDataEnvelope.CA_ORG_CODE = CA_ORG_CODE;
                    // A GUID with its dashes removed gives a 32-character hexadecimal id for each
                    // entry.
                    keyDataEnvelope.ENCRYPTED_KEY_DATA_ENVELOPE_ID = Guid.NewGuid().ToString().Replace("-", "");
                    keyDataEnvelope.SYMMETRIC_KEY_ALGORITHM = encryptBean.EncryptionAlgorithm;
                    keyDataEnvelope.PUBLIC_KEY_ALGORITHM = "00";
                    keyDataEnvelope.ENCRYPTION_KEY = SM2Utils.EnvelopData(sCert, sm4key);
                    // The hash is taken of the original file, not of the staged ciphertext.
                    keyDataEnvelope.AWAITING_ENCRYPTION_FILE_HASH = SM3Utils.ComputeSM3(item);
                    ENCRYPTED_KEY_DATA_ENVELOPE_LIST.Add(keyDataEnvelope);
                }

                // The envelope repeats the caller's organisation code, user type and ID hash;
                // MakeXmlEnvelope is given the staged file list and the temp folder, and only when
                // it succeeds are the staged files compressed into sZipFilePath.
                if (result)
                {
                    ENCRYPTED_KEY_ENVELOPE_XML envelop_XMLData = new ENCRYPTED_KEY_ENVELOPE_XML();
                    envelop_XMLData.ORG_CODE = ORG_CODE;
                    envelop_XMLData.ID_CARD_HASH = sIdCardHash;
                    envelop_XMLData.ENCRYPTION_USER_TYPE = sEncryptionUserType;
                    envelop_XMLData.TRADING_SYSTEM_CODE = sTradingSystemCode;
                    envelop_XMLData.ENCRYPTED_KEY_DATA_ENVELOPE_LIST = ENCRYPTED_KEY_DATA_ENVELOPE_LIST;


                    EnvelopBean envelope = new EnvelopBean();
                    envelope.ORG_CODE = envelop_XMLData.ORG_CODE;
                    envelope.ENCRYPTION_USER_TYPE = envelop_XMLData.ENCRYPTION_USER_TYPE;
                    envelope.ID_CARD_HASH = envelop_XMLData.ID_CARD_HASH;
                    FileInfo finfo = new FileInfo(sZipFilePath);


                    result = XMLUtils.MakeXmlEnvelope(encryptFilesPath, envelope, envelop_XMLData, sBasePath);



                    if (result)
                    {
                        result = FileUtils.CompressFiles(encryptFilesPath, sZipFilePath);
                    }
                }

            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.ShowMsg("CAShare_EncryptFile:" + ex.Message);
                result = false;
            }
            return result;
        }


        /// <summary>
        /// 电子交易平台CA共享密钥生成接口
        /// </summary>
        /// <param name="sCert">证书</param>
        /// <param name="ORG_CODE">证书编码</param>
        /// <param name="ENCRYPTION_CERT_SN">证书序列号</param>
        /// <param name="lisFiles">文件列表</param>
        /// <param name="CA_ORG_CODE">颁发机构</param>
        /// <param name="sIdCardHash">身份证号hash值</param>
        /// <param name="sEncryptionUserType">加密用户类型</param>
        /// <param name="sTradingSystemCode">交易系统编码</param>
        /// <param name="sZipFilePath">最终输出文件</param>
        /// <returns></returns>
        public bool CAShare_EncryptFileEx  (string sCert, string ORG_CODE, string ENCRYPTION_CERT_SN, List<string> lisFiles, string CA_ORG_CODE, string sIdCardHash, string sEncryptionUserType, string sTradingSystemCode, string sZipFilePath,string  sBdbh)
        {
            // Same flow as CAShare_EncryptFile with an extra check of sIdCardHash against sBdbh;
            // unlike that method it does not log its arguments first.
            errMsg = "";
            bool result = false;
            try
            {
                

                if (string.IsNullOrEmpty(sCert))
                {
                    LogHelper.ShowMsg("sCert为空");
                    return result;
                }


                if (string.IsNullOrEmpty(CA_ORG_CODE))
                {
                    LogHelper.ShowMsg("CA_ORG_CODE为空");
                    return result;
                }

                if (string.IsNullOrEmpty(sIdCardHash))
                {
                    LogHelper.ShowMsg("sIdCardHash为空");
                    return result;
                }
                if (string.IsNullOrEmpty(sEncryptionUserType))
                {
                    LogHelper.ShowMsg("sEncryptionUserType为空");
                    return result;
                }
                if (string.IsNullOrEmpty(sTradingSystemCode))
                {
                    LogHelper.ShowMsg("sTradingSystemCode为空");
                    return result;
                }
                if (string.IsNullOrEmpty(ORG_CODE))
                {
                    LogHelper.ShowMsg("sCert=" + sCert);
                    LogHelper.ShowMsg("ORG_CODE为空");
                    return result;
                }
                if (string.IsNullOrEmpty(ENCRYPTION_CERT_SN))
                {
                    LogHelper.ShowMsg("sCert=" + sCert);
                    LogHelper.ShowMsg("ENCRYPTION_CERT_SN为空");
                    return result;
                }

                if (!X509Helper.IsSm2Cert(sCert))
                {
                    errMsg = "非SM2证书";
                    LogHelper.ShowMsg("非SM2证书");
                    return result;
                }


                // An sIdCardHash starting with SZT in any case must contain the uppercased SM3
                // digest of sBdbh, and is then cut to the 64 characters after the prefix; for
                // example "SZT" followed by 70 characters keeps characters 4 to 67. A value of one
                // or two characters, or with fewer than 64 after the prefix, makes Substring
                // throw, which the catch turns into false with errMsg set.
                if (sIdCardHash.Substring(0, 3).ToUpper() == "SZT")
                {
                    string tmpSm3Bdbh = SM3Utils.ComputeStringSM3(sBdbh).ToUpper();
                    if (!sIdCardHash.ToUpper().Contains(tmpSm3Bdbh))
                    {


                        errMsg = "标段编号不对";
                        LogHelper.ShowMsg("sIdCardHash=" + sIdCardHash);
                        LogHelper.ShowMsg("sBdbh=" + sBdbh);

                        LogHelper.ShowMsg("标段编号不对");
                        return result;
                    }
                    sIdCardHash = sIdCardHash.Substring(3, 64);
                }

                List<ENCRYPTED_KEY_DATA_ENVELOPE> ENCRYPTED_KEY_DATA_ENVELOPE_LIST = new List<ENCRYPTED_KEY_DATA_ENVELOPE>();

                List<string> encryptFilesPath = new List<string>();


                string sBasePath = Path.GetTempPath() + "CAShare\\";
                if (!Directory.Exists(sBasePath))
                {
                    Directory.CreateDirectory(sBasePath);
                }

                foreach (var item in lisFiles)
                {
                    FileInfo fi = new FileInfo(item);

                    // Staged path and cleanup follow CAShare_EncryptFile: source file name plus
                    // .enc in the shared temp folder, any older copy deleted.
                    string sMiWenPath = sBasePath + fi.Name + ".enc";
                    if (File.Exists(sMiWenPath))
                    {
                        File.Delete(sMiWenPath);
                    }

                    string sm4key = SM4KeyUtils.SM4KeyGenerator();


                    FileEncEntity entity = new FileEncEntity();
                    entity.PublicKey = X509Helper.GetPublicKey(sCert);
                    // As in CAShare_EncryptFile, the fresh SM4 key is wrapped for the certificate
                    // and travels with the encrypted file produced by CreateXmlFile.
                    entity.EncKey = CryptoHelper.EncEnvStr4BC(sm4key, sCert);

                    if (!string.IsNullOrEmpty(entity.PublicKey) && !string.IsNullOrEmpty(entity.EncKey))
                    {
                        result = CryptoHelper.CreateXmlFile(item, sMiWenPath, entity, sm4key);
                    }

                    // A failed file ends the loop with result false, so no envelope or archive is
                    // produced.
                    if (!result)
                    {
                        break;
                    }

                    EncryptBean encryptBean = new EncryptBean();
                    encryptBean.Password = sm4key;
                    encryptBean.EncryptionAlgorithm = "01";

                    FileInfo fname = new FileInfo(sMiWenPath);
                    encryptBean.EncryptFilePath = fname.FullName;
                    encryptFilesPath.Add(encryptBean.EncryptFilePath);

                    ENCRYPTED_KEY_DATA_ENVELOPE keyDataEnvelope = new ENCRYPTED_KEY_DATA_ENVELOPE();
                    keyDataEnvelope.SOURCE_FILE = fi.Name;
                    keyDataEnvelope.ENCRYPTED_FILE = fname.Name;
                    keyDataEnvelope.ENCRYPTION_CERT_SN = ENCRYPTION_CERT_SN;
                    keyDataEnvelope.CA_ORG_CODE = CA_ORG_CODE;
                    keyDataEnvelope.ENCRYPTED_KEY_DATA_ENVELOPE_ID = Guid.NewGuid().ToString().Replace("-", "");
                    keyDataEnvelope.SYMMETRIC_KEY_ALGORITHM = encryptBean.EncryptionAlgorithm;
                    keyDataEnvelope.PUBLIC_KEY_ALGORITHM = "00";
                    keyDataEnvelope.ENCRYPTION_KEY = SM2Utils.EnvelopData(sCert, sm4key);
                    keyDataEnvelope.AWAITING_ENCRYPTION_FILE_HASH = SM3Utils.ComputeSM3(item);
                    ENCRYPTED_KEY_DATA_ENVELOPE_LIST.Add(keyDataEnvelope);
                }

                // The envelope uses sIdCardHash after the optional prefix handling above, so the
                // stored ID hash drops the SZT prefix and anything past its 64 characters.
                if (result)
                {
                    ENCRYPTED_KEY_ENVELOPE_XML envelop_XMLData = new ENCRYPTED_KEY_ENVELOPE_XML();
                    envelop_XMLData.ORG_CODE = ORG_CODE;
                    envelop_XMLData.ID_CARD_HASH = sIdCardHash;
                    envelop_XMLData.ENCRYPTION_USER_TYPE = sEncryptionUserType;
                    envelop_XMLData.TRADING_SYSTEM_CODE = sTradingSystemCode;
                    envelop_XMLData.ENCRYPTED_KEY_DATA_ENVELOPE_LIST = ENCRYPTED_KEY_DATA_ENVELOPE_LIST;


                    EnvelopBean envelope = new EnvelopBean();
                    envelope.ORG_CODE = envelop_XMLData.ORG_CODE;
                    envelope.ENCRYPTION_USER_TYPE = envelop_XMLData.ENCRYPTION_USER_TYPE;
                    envelope.ID_CARD_HASH = envelop_XMLData.ID_CARD_HASH;
                    FileInfo finfo = new FileInfo(sZipFilePath);


                    result = XMLUtils.MakeXmlEnvelope(encryptFilesPath, envelope, envelop_XMLData, sBasePath);



                    if (result)
                    {
                        result = FileUtils.CompressFiles(encryptFilesPath, sZipFilePath);
                    }
                }

            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.ShowMsg("CAShare_EncryptFileEx:" + ex.Message);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 电子交易平台CA共享密钥生成接口
        /// </summary>
        /// <param name="sCert">证书</param>
        /// <param name="ORG_CODE">证书编码</param>
        /// <param name="ENCRYPTION_CERT_SN">证书序列号</param>
        /// <param name="lisFiles">文件列表</param>
        /// <param name="CA_ORG_CODE">颁发机构</param>
        /// <param name="sIdCardHash">身份证号hash值</param>
        /// <param name="sEncryptionUserType">加密用户类型</param>
        /// <param name="sTradingSystemCode">交易系统编码</param>
        /// <param name="sZipFilePath">最终输出文件</param>
        /// <returns></returns>
        public bool CAShare_EncryptFileCEB(string sCert, string ORG_CODE, string ENCRYPTION_CERT_SN, List<string> lisFiles, string CA_ORG_CODE, string sIdCardHash, string sEncryptionUserType, string sTradingSystemCode, string sZipFilePath, string sBdbh)
        {
            // Same checks as CAShare_EncryptFileEx, but each file is encrypted straight to its
            // staged path by SM4EncryptFile with its generated key, instead of through
            // CreateXmlFile and a FileEncEntity.
            errMsg = "";
            bool result = false;
            try
            {


                if (string.IsNullOrEmpty(sCert))
                {
                    LogHelper.ShowMsg("sCert为空");
                    return result;
                }


                if (string.IsNullOrEmpty(CA_ORG_CODE))
                {
                    LogHelper.ShowMsg("CA_ORG_CODE为空");
                    return result;
                }

                if (string.IsNullOrEmpty(sIdCardHash))
                {
                    LogHelper.ShowMsg("sIdCardHash为空");
                    return result;
                }
                if (string.IsNullOrEmpty(sEncryptionUserType))
                {
                    LogHelper.ShowMsg("sEncryptionUserType为空");
                    return result;
                }
                if (string.IsNullOrEmpty(sTradingSystemCode))
                {
                    LogHelper.ShowMsg("sTradingSystemCode为空");
                    return result;
                }
                if (string.IsNullOrEmpty(ORG_CODE))
                {
                    LogHelper.ShowMsg("sCert=" + sCert);
                    LogHelper.ShowMsg("ORG_CODE为空");
                    return result;
                }
                if (string.IsNullOrEmpty(ENCRYPTION_CERT_SN))
                {
                    LogHelper.ShowMsg("sCert=" + sCert);
                    LogHelper.ShowMsg("ENCRYPTION_CERT_SN为空");
                    return result;
                }

                if (!X509Helper.IsSm2Cert(sCert))
                {
                    errMsg = "非SM2证书";
                    LogHelper.ShowMsg("非SM2证书");
                    return result;
                }


                if (sIdCardHash.Substring(0, 3).ToUpper() == "SZT")
                {
                    string tmpSm3Bdbh = SM3Utils.ComputeStringSM3(sBdbh).ToUpper();
                    if (!sIdCardHash.ToUpper().Contains(tmpSm3Bdbh))
                    {
                        errMsg = "标段编号不对";
                        LogHelper.ShowMsg("sIdCardHash=" + sIdCardHash);
                        LogHelper.ShowMsg("sBdbh=" + sBdbh);
                        LogHelper.ShowMsg("标段编号不对");
                        return result;
                    }
                    sIdCardHash = sIdCardHash.Substring(3, 64);

                }

                // One SM4EncryptFile instance serves every file in the list.
                SM4EncryptFile sm4EncryptFile = new SM4EncryptFile();

                List<ENCRYPTED_KEY_DATA_ENVELOPE> ENCRYPTED_KEY_DATA_ENVELOPE_LIST = new List<ENCRYPTED_KEY_DATA_ENVELOPE>();

                List<string> encryptFilesPath = new List<string>();


                string sBasePath = Path.GetTempPath() + "CAShare\\";
                if (!Directory.Exists(sBasePath))
                {
                    Directory.CreateDirectory(sBasePath);
                }

                foreach (var item in lisFiles)
                {
                    FileInfo fi = new FileInfo(item);

                    string sMiWenPath = sBasePath + fi.Name + ".enc";
                    if (File.Exists(sMiWenPath))
                    {
                        File.Delete(sMiWenPath);
                    }

                    string sm4key = SM4KeyUtils.SM4KeyGenerator();
                    // Here the key is recorded only in the SM2 envelope entry built below.
                    result = sm4EncryptFile.EncryptFile(item, sMiWenPath, sm4key); 

                    if (!result)
                    {
                        break;
                    }

                    EncryptBean encryptBean = new EncryptBean();
                    encryptBean.Password = sm4key;
                    encryptBean.EncryptionAlgorithm = "01";

                    FileInfo fname = new FileInfo(sMiWenPath);
                    encryptBean.EncryptFilePath = fname.FullName;
                    encryptFilesPath.Add(encryptBean.EncryptFilePath);

                    ENCRYPTED_KEY_DATA_ENVELOPE keyDataEnvelope = new ENCRYPTED_KEY_DATA_ENVELOPE();
                    keyDataEnvelope.SOURCE_FILE = fi.Name;
                    keyDataEnvelope.ENCRYPTED_FILE = fname.Name;
                    keyDataEnvelope.ENCRYPTION_CERT_SN = ENCRYPTION_CERT_SN;
                    keyDataEnvelope.CA_ORG_CODE = CA_ORG_CODE;
                    keyDataEnvelope.ENCRYPTED_KEY_DATA_ENVELOPE_ID = Guid.NewGuid().ToString().Replace("-", "");
                    keyDataEnvelope.SYMMETRIC_KEY_ALGORITHM = encryptBean.EncryptionAlgorithm;
                    keyDataEnvelope.PUBLIC_KEY_ALGORITHM = "00";
                    keyDataEnvelope.ENCRYPTION_KEY = SM2Utils.EnvelopData(sCert, sm4key);
                    keyDataEnvelope.AWAITING_ENCRYPTION_FILE_HASH = SM3Utils.ComputeSM3(item);
                    ENCRYPTED_KEY_DATA_ENVELOPE_LIST.Add(keyDataEnvelope);
                }

                // Envelope building and compression follow CAShare_EncryptFile unchanged.
                if (result)
                {
                    ENCRYPTED_KEY_ENVELOPE_XML envelop_XMLData = new ENCRYPTED_KEY_ENVELOPE_XML();
                    envelop_XMLData.ORG_CODE = ORG_CODE;
                    envelop_XMLData.ID_CARD_HASH = sIdCardHash;
                    envelop_XMLData.ENCRYPTION_USER_TYPE = sEncryptionUserType;
                    envelop_XMLData.TRADING_SYSTEM_CODE = sTradingSystemCode;
                    envelop_XMLData.ENCRYPTED_KEY_DATA_ENVELOPE_LIST = ENCRYPTED_KEY_DATA_ENVELOPE_LIST;


                    EnvelopBean envelope = new EnvelopBean();
                    envelope.ORG_CODE = envelop_XMLData.ORG_CODE;
                    envelope.ENCRYPTION_USER_TYPE = envelop_XMLData.ENCRYPTION_USER_TYPE;
                    envelope.ID_CARD_HASH = envelop_XMLData.ID_CARD_HASH;
                    FileInfo finfo = new FileInfo(sZipFilePath);


                    result = XMLUtils.MakeXmlEnvelope(encryptFilesPath, envelope, envelop_XMLData, sBasePath);



                    if (result)
                    {
                        result = FileUtils.CompressFiles(encryptFilesPath, sZipFilePath);
                    }
                }

            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.ShowMsg("CAShare_EncryptFileCEB:" + ex.Message);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 电子交易平台CA共享密钥生成接口
        /// </summary>
        /// <param name="sCert">证书</param>        
        /// <param name="lisFiles">文件列表</param>        
        /// <param name="sIdCardHash">身份证号hash值</param>
        /// <param name="sEncryptionUserType">加密用户类型</param>
        /// <param name="sTradingSystemCode">交易系统编码</param>
        /// <param name="sZipFilePath">最终输出文件</param>
        /// <returns></returns>
        public bool CAShare_EncryptFile2(string sCert, List<string> lisFiles, string sIdCardHash, string sEncryptionUserType, string sTradingSystemCode, string sZipFilePath)
        {
            // Variant that derives ORG_CODE and the serial from the certificate: GGZY_GetCertInfo
            // type 144 runs the ggzyRegex.json rules of type 03, type 2 returns the serial number,
            // and the fixed code 010001 is written as CA_ORG_CODE. Files are encrypted with
            // SM4EncryptFile as in CAShare_EncryptFileCEB, and there is no SM2 certificate check.
            errMsg = "";
            bool result = false;
            try
            {

                string ORG_CODE = "";
                string ENCRYPTION_CERT_SN = "";
                string sOrgCode = "010001";
                if (string.IsNullOrEmpty(sCert))
                {
                    return result;
                }

                // Each call resets errMsg, so after both only the serial lookup's error can
                // remain.
                ORG_CODE = GGZY_GetCertInfo(sCert, 144);
                ENCRYPTION_CERT_SN = GGZY_GetCertInfo(sCert, 2);
                // All three names are logged whichever value was empty; sOrgCode is a constant and
                // is never empty here.
                if (string.IsNullOrEmpty(ORG_CODE) || string.IsNullOrEmpty(ENCRYPTION_CERT_SN) || string.IsNullOrEmpty(sOrgCode))
                {
                    LogHelper.ShowMsg("ORG_CODE为空");
                    LogHelper.ShowMsg("ENCRYPTION_CERT_SN为空");
                    LogHelper.ShowMsg("CA_ORG_CODE为空");
                    return result;
                }


                SM4EncryptFile sm4EncryptFile = new SM4EncryptFile();

                List<ENCRYPTED_KEY_DATA_ENVELOPE> ENCRYPTED_KEY_DATA_ENVELOPE_LIST = new List<ENCRYPTED_KEY_DATA_ENVELOPE>();

                List<string> encryptFilesPath = new List<string>();


                string sBasePath = Path.GetTempPath() + "CAShare\\";
                if (!Directory.Exists(sBasePath))
                {
                    Directory.CreateDirectory(sBasePath);
                }

                foreach (var item in lisFiles)
                {
                    FileInfo fi = new FileInfo(item);

                    string sMiWenPath = sBasePath + fi.Name + ".enc";
                    if (File.Exists(sMiWenPath))
                    {
                        File.Delete(sMiWenPath);
                    }

                    string sm4key = SM4KeyUtils.SM4KeyGenerator();
                    result = sm4EncryptFile.EncryptFile(item, sMiWenPath, sm4key);
                    if (!result)
                    {
                        break;
                    }

                    EncryptBean encryptBean = new EncryptBean();
                    encryptBean.Password = sm4key;
                    encryptBean.EncryptionAlgorithm = "01";

                    FileInfo fname = new FileInfo(sMiWenPath);
                    encryptBean.EncryptFilePath = fname.FullName;
                    encryptFilesPath.Add(encryptBean.EncryptFilePath);

                    ENCRYPTED_KEY_DATA_ENVELOPE keyDataEnvelope = new ENCRYPTED_KEY_DATA_ENVELOPE();
                    keyDataEnvelope.SOURCE_FILE = fi.Name;
                    keyDataEnvelope.ENCRYPTED_FILE = fname.Name;
                    keyDataEnvelope.ENCRYPTION_CERT_SN = ENCRYPTION_CERT_SN;
                    keyDataEnvelope.CA_ORG_CODE = sOrgCode;
                    keyDataEnvelope.ENCRYPTED_KEY_DATA_ENVELOPE_ID = Guid.NewGuid().ToString().Replace("-", "");
                    keyDataEnvelope.SYMMETRIC_KEY_ALGORITHM = encryptBean.EncryptionAlgorithm;
                    keyDataEnvelope.PUBLIC_KEY_ALGORITHM = "00";
                    keyDataEnvelope.ENCRYPTION_KEY = SM2Utils.EnvelopData(sCert, sm4key);
                    keyDataEnvelope.AWAITING_ENCRYPTION_FILE_HASH = SM3Utils.ComputeSM3(item);
                    ENCRYPTED_KEY_DATA_ENVELOPE_LIST.Add(keyDataEnvelope);
                }

                if (result)
                {
                    ENCRYPTED_KEY_ENVELOPE_XML envelop_XMLData = new ENCRYPTED_KEY_ENVELOPE_XML();
                    envelop_XMLData.ORG_CODE = ORG_CODE;
                    envelop_XMLData.ID_CARD_HASH = sIdCardHash;
                    envelop_XMLData.ENCRYPTION_USER_TYPE = sEncryptionUserType;
                    envelop_XMLData.TRADING_SYSTEM_CODE = sTradingSystemCode;
                    envelop_XMLData.ENCRYPTED_KEY_DATA_ENVELOPE_LIST = ENCRYPTED_KEY_DATA_ENVELOPE_LIST;


                    EnvelopBean envelope = new EnvelopBean();
                    envelope.ORG_CODE = envelop_XMLData.ORG_CODE;
                    envelope.ENCRYPTION_USER_TYPE = envelop_XMLData.ENCRYPTION_USER_TYPE;
                    envelope.ID_CARD_HASH = envelop_XMLData.ID_CARD_HASH;
                    FileInfo finfo = new FileInfo(sZipFilePath);


                    result = XMLUtils.MakeXmlEnvelope(encryptFilesPath, envelope, envelop_XMLData, sBasePath);



                    if (result)
                    {
                        result = FileUtils.CompressFiles(encryptFilesPath, sZipFilePath);
                    }
                }

            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.ShowMsg("CAShare_EncryptFile2:" + ex.Message);
            }
            return result;
        }



        public bool CAShare_DecryptFile(string sSessionKey, string sSrcFileName, string sDstFileName)
        {
            errMsg = "";
            bool result = false;
            try
            {
                if (string.IsNullOrEmpty(sSessionKey))
                {
                    errMsg = "对称密钥为空!";
                }
                if (string.IsNullOrEmpty(sSrcFileName))
                {
                    errMsg = "待解密文件路径为空!";
                }
                if (string.IsNullOrEmpty(sDstFileName))
                {
                    errMsg = "解密后的文件存储路径为空!";
                }
                // Decrypts one staged file with the SM4 session key passed as is; unlike
                // GGZY_SymDecryptFile there is no Base64 check or decoding.
                if (!string.IsNullOrEmpty(sSrcFileName) && !string.IsNullOrEmpty(sDstFileName) && !string.IsNullOrEmpty(sSessionKey))
                {
                    result = SM4EncryptFile.DecryptFile(sSrcFileName, sDstFileName, sSessionKey);
                }

            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.ShowMsg("CAShare_DecryptFile:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Writes a chunked SM4 file that GGZY_DecryptFile2 reads back. Layout, with each integer
        /// as 4 BitConverter bytes in machine byte order: marker, length of the encrypted key, the
        /// encrypted key bytes, marker, marker, then, for each plaintext chunk of up to 81,920
        /// bytes, its ciphertext length followed by the ciphertext.
        /// </summary>
        public bool GGZY_EncryptFile2(string sSrcFileName, string sDstFileName)
        {
            errMsg = "";
            bool result = false;
            try
            {
                if (string.IsNullOrEmpty(sSrcFileName))
                {
                    errMsg = "待加密文件路径为空!";
                }
                if (string.IsNullOrEmpty(sDstFileName))
                {
                    errMsg = "加密后的文件存储路径为空!";
                }
                // Either empty path returns false after logging the message the checks above left
                // in errMsg.
                if (string.IsNullOrEmpty(sSrcFileName) || string.IsNullOrEmpty(sDstFileName))
                {
                    LogHelper.ShowMsg(errMsg);
                    return result;
                }
                // The encryption certificate comes from the inserted key, so a key must be present
                // even to encrypt; this also refreshes keyEntity.
                string sCert = GGZY_GetCert(1);

                if (string.IsNullOrEmpty(sCert))
                {
                    errMsg = "获取加密正式失败!";
                    LogHelper.ShowMsg(errMsg);
                    return result;
                }

          
                // Deleted first because FileMode.OpenOrCreate below does not truncate; without
                // this, a shorter output would leave old bytes at the end of an existing file.
                if (File.Exists(sDstFileName))
                {
                    File.Delete(sDstFileName);
                }


                // Marker value checked three times by GGZY_DecryptFile2; both methods must keep
                // the same constant.
                int head = 827606834;
                byte[] headBytes = BitConverter.GetBytes(head);

                // The same SM4 key is used two ways: its Encoding.Default bytes encrypt the
                // chunks, and its Base64 form is encrypted to the certificate by
                // CryptoHelper.EncStr, whose Base64 result is stored as raw bytes in the header.
                string esyKey = SM4KeyUtils.SM4KeyGenerator();
                byte[] esyKeyByte = Encoding.Default.GetBytes(esyKey);
                esyKey = Base64Utility.EncodeBase64("utf-8", esyKey);
                string esyKeyPkcs7 = CryptoHelper.EncStr(esyKey, sCert);
                byte[] esyKeyPkcs7Byte = Convert.FromBase64String(esyKeyPkcs7);
                // The length prefix lets the reader know where the encrypted key ends and the
                // second and third markers begin.
                byte[] esyKeyPkcs7Len = BitConverter.GetBytes(esyKeyPkcs7Byte.Length);


                    int bufferSize = 81920;//80k
                using (FileStream fsw = new FileStream(sDstFileName, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    fsw.Write(headBytes, 0, headBytes.Length);
                    fsw.Write(esyKeyPkcs7Len, 0, esyKeyPkcs7Len.Length);
                    fsw.Write(esyKeyPkcs7Byte, 0, esyKeyPkcs7Byte.Length);
                    fsw.Write(headBytes, 0, headBytes.Length);
                    fsw.Write(headBytes, 0, headBytes.Length);
                    // FileShare.None keeps other handles from opening the source while it is read.
                    using (FileStream fsr = new FileStream(sSrcFileName, FileMode.Open, FileAccess.Read,FileShare.None))
                    {                        
                        
                        // Chunk sizes for a 200,000-byte source are 81,920, 81,920 and 36,160;
                        // readLength grows by the full buffer size each pass (81,920, 163,840,
                        // 245,760), which ends the loop after the short last chunk. An empty
                        // source writes only the header.
                        int fileLength = (int)fsr.Length;
                        int readLength = 0;
                        while (readLength < fileLength)
                        {
                            int tmpBufferSize = bufferSize;
                            if (fileLength - readLength < bufferSize)
                            {
                                tmpBufferSize = fileLength - readLength;
                            }    
                            byte[] fbytes = new byte[tmpBufferSize];
                            fsr.Read(fbytes, 0, fbytes.Length);
                            // Each chunk is encrypted on its own with the same key and
                            // SMCrypto.ivBytes, and its length prefix lets the reader split the
                            // chunks without knowing the plaintext size.
                            byte[] encFileBytes = SMCrypto.Sm4Encrypt(fbytes, esyKeyByte, SMCrypto.ivBytes);

                            byte[] encFileBytesLen = BitConverter.GetBytes(encFileBytes.Length);
                            fsw.Write(encFileBytesLen, 0, encFileBytesLen.Length);
                            fsw.Write(encFileBytes, 0, encFileBytes.Length);
                            readLength += bufferSize;
                        }

                    }

                }

                // Success is only set after both streams have been closed by their using blocks.
                result = true;

            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.ShowMsg("GGZY_EncryptFile2:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Reads the layout written by GGZY_EncryptFile2, recovers the SM4 key through the USB key
        /// with GGZY_DecryptData, and decrypts chunk by chunk into sDstFileName. Every length read
        /// from the file is checked against the bytes left in the stream before an array is
        /// allocated.
        /// </summary>
        public bool GGZY_DecryptFile2(string sSrcFileName, string sDstFileName)
        {
            errMsg = "";
            bool result = false;
            // Declared outside try so finally can close them on every exit path, including the
            // early format-error returns.
            FileStream fileStream = null;
            BinaryReader binaryReader = null;
            try
            {
                if (string.IsNullOrEmpty(sSrcFileName))
                {
                    errMsg = "待解密文件路径为空!";
                }
                if (string.IsNullOrEmpty(sDstFileName))
                {
                    errMsg = "解密后的文件存储路径为空!";
                }
                if (string.IsNullOrEmpty(sSrcFileName) || string.IsNullOrEmpty(sDstFileName))
                {
                    LogHelper.ShowMsg(errMsg);
                    return result;
                }

                
                // Deleted first because OpenOrCreate below does not truncate an existing file.
                if (File.Exists(sDstFileName))
                {
                    File.Delete(sDstFileName);
                }
                int head = 827606834;
                fileStream = File.OpenRead(sSrcFileName);
                binaryReader = new BinaryReader(fileStream);
                int headLength = 4;
                int headValue;

                byte[] buffer = new byte[headLength];
                binaryReader.Read(buffer, 0, headLength);
                headValue = BitConverter.ToInt32(buffer, 0);
                // A wrong first marker means the file was not written by GGZY_EncryptFile2, and
                // nothing else is read.
                if (headValue != head)
                {
                    errMsg = "文件格式错误";
                    LogHelper.ShowMsg(errMsg);
                    return result;
                }


                binaryReader.Read(buffer, 0, headLength);
                int esyKeyPkcsLen = BitConverter.ToInt32(buffer, 0);
                // Rejects negative lengths and lengths larger than the rest of the file before
                // allocating the key buffer.
                if (esyKeyPkcsLen < 0 || esyKeyPkcsLen > fileStream.Length - fileStream.Position)
                {
                    errMsg = "文件格式错误";
                    LogHelper.ShowMsg(errMsg);
                    return result;
                }
                byte[] esyKeyPkcs = new byte[esyKeyPkcsLen];
                binaryReader.Read(esyKeyPkcs, 0, esyKeyPkcsLen);
                // The encrypted key is turned back into the Base64 text that CryptoHelper.EncStr
                // produced, the string form GGZY_DecryptData passes to the decryption helper.
                string tmpEsyKeyPkcs = Convert.ToBase64String(esyKeyPkcs);

                binaryReader.Read(buffer, 0, headLength);
                headValue = BitConverter.ToInt32(buffer, 0);
                // The two markers after the key must both match before any chunk is read.
                if (headValue != head)
                {
                    errMsg = "文件格式错误";
                    LogHelper.ShowMsg(errMsg);
                    return result;
                }
                binaryReader.Read(buffer, 0, headLength);
                headValue = BitConverter.ToInt32(buffer, 0);
                if (headValue != head)
                {
                    errMsg = "文件格式错误";
                    LogHelper.ShowMsg(errMsg);
                    return result;
                }



                // Decrypting the key reloads keyEntity and resets errMsg; an empty result means
                // the key could not be recovered.
                string tmpEsyKey = GGZY_DecryptData(tmpEsyKeyPkcs);
                if(string.IsNullOrEmpty(tmpEsyKey))
                {
                    errMsg = "解密密钥失败";
                    LogHelper.ShowMsg(errMsg);
                    return false;
                }
                // The writer stored the key Base64-encoded, so valid Base64 is decoded back to the
                // key text; other text is used as is.
                if (Base64Utility.IsBase64(tmpEsyKey))
                {
                    tmpEsyKey = Base64Utility.DecodeBase64("utf-8",tmpEsyKey);
                }
                
                byte[] key = Encoding.UTF8.GetBytes(tmpEsyKey);


                int fileLength = (int)fileStream.Length;
                
                // Bytes left for chunks after the header: the total minus four 4-byte fields and
                // the encrypted key. Example: a 1,000-byte file with a 120-byte key leaves 1,000 −
                // 16 − 120 = 864 bytes, consumed as a 4-byte length plus ciphertext per chunk.
                int remainFileLength = fileLength - headLength - headLength - esyKeyPkcsLen - headLength - headLength;

                
                int readValueLength= 0;

                using (FileStream fsw = new FileStream(sDstFileName, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    int tmpWriteBufferSize = 0;
                    // Each pass adds 4 plus the chunk length, so the loop ends once the counted
                    // bytes reach remainFileLength; a length pointing past the end stops with
                    // 文件格式错误.
                    while (tmpWriteBufferSize < remainFileLength)
                    {
                        binaryReader.Read(buffer, 0, headLength);
                        readValueLength = BitConverter.ToInt32(buffer, 0);
                        if (readValueLength < 0 || readValueLength > fileStream.Length - fileStream.Position)
                        {
                            errMsg = "文件格式错误";
                            LogHelper.ShowMsg(errMsg);
                            return result;
                        }
                        byte[] encFileBytes = new byte[readValueLength];
                        binaryReader.Read(encFileBytes, 0, readValueLength);


                        // Each chunk is decrypted on its own with the recovered key and appended
                        // in file order.
                        byte[] decFileBytes = SMCrypto.Sm4Decrypt(encFileBytes, key);
                        fsw.Write(decFileBytes, 0, decFileBytes.Length);

                        tmpWriteBufferSize = tmpWriteBufferSize + headLength + readValueLength;
                    }
                        
                }           
                


                result = true;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                LogHelper.ShowMsg("GGZY_DecryptFile2:" + ex.Message);
            }
            finally
            {
                // Closing the reader and then the stream releases the source file even when the
                // method returned early or threw.
                if(binaryReader!=null)
                {
                    binaryReader.Close();
                    binaryReader = null;
                }
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream = null;
                }
            }
                
            return result;
        }
    }
}
