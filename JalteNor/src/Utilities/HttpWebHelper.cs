/*
 * Sends HTTP requests with HttpWebRequest and returns the response body as a stream or as UTF-8
 * text. GetReqStream builds and sends the request and logs its failures. GetReqData and
 * GetZTKReqData read that stream to the end and differ in what they return on failure: a
 * single-quoted JSON-like text with code 500, or an empty string. CheckPageUrl is a separate probe
 * that reports whether a GET answered 200.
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
    public static class HttpWebHelper
    {
        /// <summary>
        ///POST请求URL  
        /// </summary> 
        /// <param name="url"></param>
        /// <param name="param"></param>
        /// <param name="reqMethod">POST/GET</param>
        /// <param name="contentType">请求类型如：application/json; charset=utf-8</param>
        /// <returns></returns> 
        public static Stream GetReqStream(string url, string param, string reqMethod = "POST", string token = "", string contentType = "application/json")
        {
            // The request body is written only when param is non-empty, so a GET passes "" or
            // null; the body is always UTF-8 whatever charset contentType names.
            try
            {
                HttpWebRequest reqst = WebRequest.Create(url) as HttpWebRequest;
                reqst.Method = reqMethod; reqst.ContentType = contentType;
                if (!string.IsNullOrEmpty(token))
                {
                    // A non-empty token is sent as an Authorization header of the form "Bearer
                    // <token>".
                    reqst.Headers.Add("Authorization", "Bearer " + token);
                }
                if (!string.IsNullOrEmpty(param))
                {
                    byte[] postData = Encoding.UTF8.GetBytes(param);
                    using (Stream reqStream = reqst.GetRequestStream())
                    {
                        reqStream.Write(postData, 0, postData.Length);
                        reqStream.Close();
                    }
                }
                // HttpWebRequest throws WebException for non-success status codes, so an HTTP
                // error ends in the catch, which closes the error response and returns null
                // instead of an error body. The returned stream must be disposed by the caller,
                // which releases the connection.
                return reqst.GetResponse().GetResponseStream();
            }
            catch (Exception ex)
            {
                (ex as WebException)?.Response?.Close();
                // Exceptions are logged and turned into null, which callers must check for.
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
        public static string GetReqData(string url, string param, string reqMethod = "POST", string token = "")
        {
            string data = "";
            try
            {
                // A URL that does not start with "http" is treated as relative and prefixed with
                // the ApiUrl setting.
                if (!url.StartsWith("http"))
                {//当不是绝对路径的时候加上api绝对路径
                    url = ConfigHelper.GetConfigValue("ApiUrl") + url;
                }
                var responseStream = GetReqStream(url, param, reqMethod, token);
                if (responseStream != null)
                {
                    data = string.Empty;
                    using (StreamReader sr = new StreamReader(responseStream, Encoding.UTF8)) //将获取到的字符流转化为文本
                    {
                        data = sr.ReadToEnd();//获取最后信息的结果
                    }
                }else
                {
                    // Failure is reported in-band as a text carrying msg and code 500 in single
                    // quotes, not by an exception.
                    data = "{'msg':'接口请求失败，请重试！','code':500}";
                }
            }
            catch (Exception ex)
            {
                data = "{'msg':'" + ex.Message + "','code':500}";
                LogHelper.WriteLog(ex.Message, ex);
            }
            return data;
        }

        /// <summary>
        /// 获取主体库（ZTK）返回数据
        /// </summary>
        /// <param name="url">请求url（绝对路径）</param>
        /// <param name="param">参数</param>
        /// <param name="reqMethod">POST/GET</param>
        /// <param name="token">Bearer令牌，为空时不发送</param>
        /// <returns>返回内容，请求失败时为空串</returns>
        public static string GetZTKReqData(string url, string param, string reqMethod, string token)
        {
            // Uses url as given, without the ApiUrl prefix, and returns "" when GetReqStream
            // failed; exceptions while reading the body are not caught here.
            Stream responseStream = GetReqStream(url, param, reqMethod, token);
            if (responseStream == null)
                return "";
            using (StreamReader sr = new StreamReader(responseStream, Encoding.UTF8))
            {
                return sr.ReadToEnd();
            }
        }

        /// <summary>
        /// 检查网页是否可用
        /// </summary>
        /// <param name="url">网页地址</param>
        /// <returns></returns>
        public static bool CheckPageUrl(string url)
        {
            //true表示可以连接，false表示不可以连接
            bool result = false;
            try
            {
                if (url.IndexOf("http").Equals(-1))
                {
                    url = "http://" + url;
                }

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);

                req.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64; Trident/7.0; rv:11.0) like Gecko";
                req.Method = "GET";

                // Only status 200 counts as available and other success codes give false; error
                // statuses, timeouts and name resolution failures throw and are caught as false.
                HttpWebResponse response = (HttpWebResponse)req.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    result = true;
                }
                response.Close();
            }
            catch
            {
                result = false;
            }
            return result;
        }
    }
}
