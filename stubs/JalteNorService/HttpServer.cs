// Stand-in for the local certificate service JalteNorService.exe, which JalteNor starts from its
// own folder (MainForm.StartRun) and its diagnosis calls (UC_Yjjc): an HTTP listener on
// 127.0.0.1:PORT answering GET /ggzy?sn=...&total=1&sort=0&part=..., where part is the Base64 of a
// JSON request {"method": "SOF_X"}. The method, which takes no arguments, is run on
// GGZYCryptLib.CryptApi as GGZY_X (SOF_GetVersion, the one the diagnosis calls, is
// GGZY_GetVersion). The answer is {"ErrorCode": 0 or non-zero, "ErrorMsg":
// CryptApi's last error, "Result": the method's return}.
// A request comes in one part (total=1, as the diagnosis sends it).
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using GGZYCryptLib;

namespace GGZYServer
{
    public class HttpServer
    {
        /// <summary>
        /// 服务端口
        /// </summary>
        public int PORT { get; } = 8095;

        private HttpListener listener;
        private Thread thread;
        private readonly CryptApi cryptApi = new CryptApi();
        private readonly JavaScriptSerializer serializer = new JavaScriptSerializer();

        /// <summary>
        /// 开始监听（后台线程逐个处理请求）；端口被占用时抛出异常
        /// </summary>
        public void Start()
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + PORT + "/");
            listener.Start();
            thread = new Thread(Listen) { IsBackground = true, Name = "HttpServer" };
            thread.Start();
        }

        /// <summary>
        /// 停止监听
        /// </summary>
        public void Stop()
        {
            listener.Close();
            thread.Join();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    // The listener was closed.
                    return;
                }
                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            Dictionary<string, object> ret = Call(context.Request.QueryString["part"]);
            byte[] body = Encoding.UTF8.GetBytes(serializer.Serialize(ret));
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        /// <summary>
        /// 执行part所指的CryptApi方法
        /// </summary>
        private Dictionary<string, object> Call(string part)
        {
            try
            {
                string json = Encoding.UTF8.GetString(Convert.FromBase64String(part));
                string method = (string)serializer.Deserialize<Dictionary<string, object>>(json)["method"];
                MethodInfo info = typeof(CryptApi).GetMethod("GGZY_" + method.Substring("SOF_".Length));
                lock (cryptApi)
                {
                    object result = info.Invoke(cryptApi, null);
                    string lastError = cryptApi.GGZY_GetLastError();
                    return Answer(string.IsNullOrEmpty(lastError) ? 0 : 1, lastError, result);
                }
            }
            catch (Exception ex)
            {
                return Answer(500, ex.Message, null);
            }
        }

        private static Dictionary<string, object> Answer(int errorCode, string errorMsg, object result)
        {
            return new Dictionary<string, object>
            {
                { "ErrorCode", errorCode },
                { "ErrorMsg", errorMsg ?? "" },
                { "Result", result }
            };
        }
    }
}
