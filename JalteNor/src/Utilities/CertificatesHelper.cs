/*
 * Removes certificates from the current user's personal store, keeping those whose issuer contains
 * GlobalSign and those whose serial number is in the given keep list.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace JalteNor.Utilities
{
    public class CertificatesHelper
    {
        /// <summary>
        /// 清除电脑里所有的cache证书
        /// </summary>
        /// <param name="lisSerialNumber"></param>
        /// <returns></returns>
        public static bool ClearCacheCerts(List<string> lisSerialNumber)
        {
            // flag becomes true once any certificate is removed and is returned unchanged from the
            // catch, so a failure partway through still reports earlier removals. OpenExistingOnly
            // makes the open throw, and the method return false, when the store does not exist.
            bool flag = false;
            try
            {
                using X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);
                X509Certificate2Collection lissets = store.Certificates;
                foreach (X509Certificate2 cert in lissets)
                {
                    var issuer = cert.Issuer;
                    // The test is IndexOf(...) > 0, so only a match after the first character of
                    // the issuer string counts, as in a distinguished name like CN=GlobalSign.
                    if (issuer.IndexOf("GlobalSign") > 0)
                    {
                        continue;
                    }
                    else
                    {
                        // Serial numbers are lowered before the lookup, so entries in the list
                        // must be lower-case hex to match.
                        if (lisSerialNumber.Contains(cert.SerialNumber.ToLower()))
                        {
                            continue;
                        }
                        else
                        {
                            flag = true;
                            store.Remove(cert);
                        }
                    }
                }
                return flag;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("ClearIECerts=" + ex.Message, ex);
                return flag;
            }
        }
    }
}
