/*
 * Calls four functions exported by a library whose path is given on each call, through the
 * delegate types declared at the end of the class. Each method creates a NotHostingDLLHandler for
 * dllPath, asks it for the named entry point cast to the matching delegate, calls it, and disposes
 * the handler when the using block ends. The notHostdll field only holds the handler of the call
 * in progress. GGZY_IsExist and GGZY_ReadSealsData catch and log errors, returning false or an
 * empty string; GGZY_Sign and GGZY_GetErrorCode let exceptions reach the caller.
 */
using System;
using System.Runtime.InteropServices;

namespace JalteNor.Utilities
{
    public class SealToolHelper
    {
        /// <summary>
        /// 卸载组件调用
        /// </summary>
        private NotHostingDLLHandler notHostdll;

        public SealToolHelper()
        {
        }

        /// <summary>
        /// 判断印章是否存在
        /// </summary>
        /// <returns></returns>
        public bool GGZY_IsExist(string dllPath)
        {
            bool bResult = false;
            try
            {
                using (notHostdll = new NotHostingDLLHandler(dllPath))
                {
                    // The string passed to Invoke is the export name and the type selects the
                    // delegate signature; both must agree with the cast.
                    IsExist isExist = (IsExist)notHostdll.Invoke("IsExist", typeof(IsExist));
                    bResult = isExist();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("GGZY_IsExist", ex.Message);
            }

            return bResult;
        }

        /// <summary>
        /// 读取签章信息
        /// </summary>
        /// <returns></returns>
        public string GGZY_ReadSealsData(string dllPath)
        {
            string str = "";
            try
            {
                using (notHostdll = new NotHostingDLLHandler(dllPath))
                {
                    ReadSealsData readSealsData = (ReadSealsData)notHostdll.Invoke("ReadSealsData", typeof(ReadSealsData));
                    str = readSealsData();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("GGZY_ReadSealsData", ex.Message);
            }

            return str;
        }

        /// <summary>
        /// 签名数据处理
        /// </summary>
        /// <returns></returns>
        public System.IntPtr GGZY_Sign(string bstrCertData, string bstrDigest, string dllPath)
        {
            var byteDataCache = IntPtr.Zero;
            // No catch here, unlike GGZY_IsExist: a failure to load or call the function throws to
            // the caller.
            using (notHostdll = new NotHostingDLLHandler(dllPath))
            {
                Sign sign = (Sign)notHostdll.Invoke("Sign", typeof(Sign));
                byteDataCache = sign(bstrCertData, bstrDigest);
            }
            return byteDataCache;
        }

        /// <summary>
        /// 获取错误代码
        /// </summary>
        /// <returns></returns>
        public int GGZY_GetErrorCode(string dllPath)
        {
            int result = 0;
            // As in GGZY_Sign, errors propagate; result stays 0 only when the call itself returns
            // 0.
            using (notHostdll = new NotHostingDLLHandler(dllPath))
            {
                GetErrorCode getErrorCode = (GetErrorCode)notHostdll.Invoke("GetErrorCode", typeof(GetErrorCode));
                result = getErrorCode();
            }

            return result;
        }

        internal delegate int GetErrorCode();

        internal delegate bool IsExist();

        /// <summary>
        /// The function's return value is marshalled from a BSTR into a managed string.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        internal delegate string ReadSealsData();

        internal delegate System.IntPtr Sign(string bstrCertData, string bstrDigest);
    }
}
