// Stand-in for the local certificate service JalteNorService.exe, which JalteNor starts from its
// own folder (MainForm.StartRun) and its diagnosis calls (UC_Yjjc): an HTTP listener on
// 127.0.0.1:PORT answering GET /ggzy?sn=...&total=1&sort=0&part=..., where part is the Base64 of a
// JSON request {"method": "...", <argument name>: <value>, ...}. The method is run on
// GGZYCryptLib.CryptApi: GGZY_X by its own name, SOF_X as GGZY_X (SOF_GetVersion is
// GGZY_GetVersion); arguments are matched to the method's parameters by name. The answer is
// {"ErrorCode": 0 or non-zero, "ErrorMsg": CryptApi's last error, "Result": the method's return}.
// A request comes in one part (total=1, as the diagnosis sends it).
using System;
using System.Collections.Generic;
using System.Linq;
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
            Dictionary<string, object> ret;
            if (context.Request.Url.AbsolutePath.TrimEnd('/') == "/ggzy")
            {
                ret = Call(context.Request.QueryString["part"]);
            }
            else
            {
                ret = Answer(404, "接口不存在", null);
            }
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
                // A '+' of the Base64 text arrives as a space when the query is not escaped.
                string json = Encoding.UTF8.GetString(Convert.FromBase64String(part.Replace(' ', '+')));
                Dictionary<string, object> request = serializer.Deserialize<Dictionary<string, object>>(json);
                object methodValue;
                string method = request.TryGetValue("method", out methodValue) ? methodValue as string : null;
                if (string.IsNullOrEmpty(method))
                {
                    return Answer(400, "缺少method", null);
                }
                if (method.StartsWith("SOF_"))
                {
                    method = "GGZY_" + method.Substring(4);
                }
                MethodInfo info = typeof(CryptApi).GetMethod(method, BindingFlags.Public | BindingFlags.Instance);
                if (info == null)
                {
                    return Answer(404, "不支持的方法：" + method, null);
                }
                ParameterInfo[] parameters = info.GetParameters();
                object[] args = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    string key = request.Keys.FirstOrDefault(k => string.Equals(k, parameters[i].Name, StringComparison.OrdinalIgnoreCase));
                    if (key == null)
                    {
                        return Answer(400, "缺少参数：" + parameters[i].Name, null);
                    }
                    args[i] = serializer.ConvertToType(request[key], parameters[i].ParameterType);
                }
                object result;
                lock (cryptApi)
                {
                    result = info.Invoke(cryptApi, args);
                    string lastError = cryptApi.GGZY_GetLastError();
                    return Answer(string.IsNullOrEmpty(lastError) ? 0 : 1, lastError, result);
                }
            }
            catch (Exception ex)
            {
                Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                return Answer(500, inner.Message, null);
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
