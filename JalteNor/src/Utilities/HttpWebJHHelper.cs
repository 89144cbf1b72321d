/*
 * Sends HTTP requests with HttpWebRequest and returns the body as a stream or as UTF-8 text,
 * sending an appId and signature header pair instead of a bearer token. GetReqData prefixes
 * relative URLs with the ApiUrl setting, reads the stream from GetReqStream, and reports failure
 * as a single-quoted text with code 500.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace JalteNor.Utilities
{
    /// <summary>
    /// http/https请求操作类
    /// </summary>
    internal class HttpWebJHHelper
    {
        /// <summary>
        ///POST请求URL  
        /// </summary> 
        /// <param name="url"></param>
        /// <param name="param"></param>
        /// <param name="reqMethod">POST/GET</param>
        /// <param name="contentType">请求类型如：application/json; charset=utf-8</param>
        /// <returns></returns> 
        public static Stream GetReqStream(string url, string param, string reqMethod = "POST", string appkeyid = "", string signature = "", string contentType = "application/json")
        {
            // Same as HttpWebHelper.GetReqStream, but it signs with appId and signature headers.
            try
            {
                HttpWebRequest reqst = WebRequest.Create(url) as HttpWebRequest;
                reqst.Method = reqMethod; reqst.ContentType = contentType;
                // Both headers are sent only when signature is non-empty; appkeyid on its own is
                // never sent.
                if (!string.IsNullOrEmpty(signature))
                {
                    reqst.Headers.Add("appId", appkeyid);
                    reqst.Headers.Add("signature", signature);
                }
                // The body is written, as UTF-8, only for a non-empty param.
                if (!string.IsNullOrEmpty(param))
                {
                    byte[] postData = Encoding.UTF8.GetBytes(param);
                    using (Stream reqStream = reqst.GetRequestStream())
                    {
                        reqStream.Write(postData, 0, postData.Length);
                        reqStream.Close();
                    }
                }
                // Non-success status codes throw WebException and end in the catch, which closes
                // the error response and returns null; the caller disposes the returned stream.
                return reqst.GetResponse().GetResponseStream();
            }
            catch (Exception ex)
            {
                (ex as WebException)?.Response?.Close();
                LogHelper.WriteLog(ex.Message, ex);
                return null;
            }
        }

        /// <summary>
        /// 获取Web返回数据
        /// </summary>
        /// <param name="url">请求url</param>
        /// <param name="param">参数</param>
        /// <param name="reqMethod">POST/GET</param>
        /// <returns></returns>
        public static string GetReqData(string url, string param, string reqMethod = "POST", string appkeyid = "", string signature = "")
        {
            string data = "";
            try
            {
                // A URL not starting with "http" is joined directly to ApiUrl, with no separator
                // added.
                if (!url.StartsWith("http"))
                {//当不是绝对路径的时候加上api绝对路径
                    url = ConfigHelper.GetConfigValue("ApiUrl") + url;
                }
                var responseStream = GetReqStream(url, param, reqMethod, appkeyid, signature);
                if (responseStream != null)
                {
                    data = string.Empty;
                    using (StreamReader sr = new StreamReader(responseStream, Encoding.UTF8)) //将获取到的字符流转化为文本
                    {
                        data = sr.ReadToEnd();//获取最后信息的结果
                    }
                }
                else
                {
                    data = "{'msg':'接口请求失败，请重试！','code':500}";
                }
            }
            catch (Exception ex)
            {
                // Unlike HttpWebHelper.GetReqData, the exception is not logged here; its message
                // is inserted into the text unchanged.
                data = "{'msg':'" + ex.Message + "','code':500}";
            }
            return data;
        }
    }
}
