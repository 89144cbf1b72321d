// Stand-in for the trading centre's server (see Program.cs): the HTTP side. One HttpListener on
// 127.0.0.1; "/dev-api" and "/prod-api" lead to the same API, "/client/v1" is the subject database
// (ZTK), "/files" the downloadable files. Signed calls carry the headers appId and signature, the
// Base64 HMAC-SHA1 of the exact body sent ("" for GET) keyed with that app's secret from settings.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Server
{
    /// <summary>An answer: HTTP status, JSON text.</summary>
    public class Reply
    {
        public int Status = 200;
        public string Body;

        public static Reply Json(object value, int status = 200)
        {
            return new Reply { Status = status, Body = JsonConvert.SerializeObject(value) };
        }
        /// <summary>{"code":200,"msg":...,"data":...}</summary>
        public static Reply Ok(object data, string msg = "操作成功")
        {
            return Json(new JObject { ["code"] = 200, ["msg"] = msg, ["data"] = data == null ? JValue.CreateNull() : JToken.FromObject(data) });
        }
        public static Reply Code(int code, string msg)
        {
            return Json(new JObject { ["code"] = code, ["msg"] = msg });
        }
        /// <summary>An empty query result, as the callers expect it.</summary>
        public static Reply Empty(string msg = "暂无数据")
        {
            return Code(440, msg);
        }
    }

    public class CenterSettings
    {
        public int port { get; set; }
        public List<AppSecret> apps { get; set; }
        /// <summary>Where posted records are kept between runs, relative to the data folder; empty keeps them in memory only.</summary>
        public string stateFile { get; set; }
        public int ztkTokenMinutes { get; set; }
        public int qrSessionMinutes { get; set; }
    }

    public class AppSecret
    {
        public string appId { get; set; }
        public string appSecret { get; set; }
    }

    public class CenterServer
    {
        // Paths (after /dev-api or /prod-api) that unsigned callers use: what a tester calls on behalf
        // of the phone or to read the SMS sent.
        static readonly HashSet<string> UnsignedPaths = new HashSet<string>
        {
            "/app/qrcode/answer", "/app/qrcode/list", "/hlht/msg/list"
        };

        HttpListener listener;
        readonly CenterStore store;
        readonly ZtkService ztk;

        readonly string filesDir;

        public CenterSettings Settings { get; }
        public TextWriter Log { get; set; }
        public string BaseUrl => "http://127.0.0.1:" + Settings.port;
        public string FileUrl => BaseUrl + "/files";

        /// <param name="dataDir">the folder with settings.json and the data files; files/ is its sibling</param>
        /// <param name="port">0 takes the port from settings.json</param>
        /// <param name="keepState">false keeps posted records in memory only, whatever settings.json says</param>
        public CenterServer(string dataDir, int port, bool keepState)
        {
            dataDir = Path.GetFullPath(dataDir);
            filesDir = Path.Combine(Path.GetDirectoryName(dataDir), "files");
            Settings = JsonConvert.DeserializeObject<CenterSettings>(File.ReadAllText(Path.Combine(dataDir, "settings.json")));
            if (port > 0)
            {
                Settings.port = port;
            }
            string statePath = keepState && !string.IsNullOrEmpty(Settings.stateFile) ? Path.Combine(dataDir, Settings.stateFile) : null;
            store = new CenterStore(dataDir, statePath, () => FileUrl, () => BaseUrl, Settings.qrSessionMinutes);
            ztk = new ZtkService(store, Settings.ztkTokenMinutes);
        }

        public void Start()
        {
            listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            Thread thread = new Thread(Loop) { IsBackground = true, Name = "CenterServer" };
            thread.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    break;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            HttpListenerResponse res = ctx.Response;
            string method = req.HttpMethod.ToUpperInvariant();
            string raw = req.RawUrl;
            int q = raw.IndexOf('?');
            // JHApi writes "/dev-api//hlht/..." : runs of slashes count as one.
            string path = Regex.Replace(q < 0 ? raw : raw.Substring(0, q), "/{2,}", "/");
            Dictionary<string, string> query = ParseQuery(q < 0 ? "" : raw.Substring(q + 1));
            try
            {
                byte[] bodyBytes;
                using (MemoryStream ms = new MemoryStream())
                {
                    req.InputStream.CopyTo(ms);
                    bodyBytes = ms.ToArray();
                }
                if (path.StartsWith("/files/"))
                {
                    ServeFile(res, Uri.UnescapeDataString(path.Substring("/files/".Length)));
                    Log?.WriteLine(method + " " + raw + " -> " + res.StatusCode);
                    return;
                }
                Reply reply;
                string body = Encoding.UTF8.GetString(bodyBytes);
                if (path.StartsWith("/client/v1/"))
                {
                    reply = ztk.Handle(path.Substring("/client/v1".Length), body, req.Headers["Authorization"]);
                }
                else
                {
                    reply = HandleApi(method, path, query, body, bodyBytes, req.Headers["appId"], req.Headers["signature"]);
                }
                Log?.WriteLine(method + " " + raw + " -> " + reply.Status + " " + (reply.Body.Length > 120 ? reply.Body.Substring(0, 120) + "..." : reply.Body));
                byte[] outBytes = Encoding.UTF8.GetBytes(reply.Body);
                res.StatusCode = reply.Status;
                res.ContentType = "application/json; charset=utf-8";
                res.ContentLength64 = outBytes.Length;
                res.OutputStream.Write(outBytes, 0, outBytes.Length);
            }
            catch (Exception ex)
            {
                Log?.WriteLine(method + " " + raw + " -> 500 " + ex);
                try
                {
                    byte[] outBytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { code = 500, msg = ex.Message }));
                    res.StatusCode = 500;
                    res.ContentType = "application/json; charset=utf-8";
                    res.OutputStream.Write(outBytes, 0, outBytes.Length);
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                try { res.Close(); } catch (Exception) { }
            }
        }

        Reply HandleApi(string method, string path, Dictionary<string, string> query, string body, byte[] bodyBytes, string appId, string signature)
        {
            string route;
            if (path.StartsWith("/dev-api/"))
            {
                route = path.Substring("/dev-api".Length);
            }
            else if (path.StartsWith("/prod-api/"))
            {
                route = path.Substring("/prod-api".Length);
            }
            else
            {
                return Reply.Json(new { code = 404, msg = "接口不存在" }, 404);
            }

            if (!string.IsNullOrEmpty(signature))
            {
                AppSecret app = Settings.apps.FirstOrDefault(a => a.appId == appId);
                if (app == null)
                {
                    return Reply.Code(401, "未知的appId");
                }
                string expected;
                using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(app.appSecret)))
                {
                    expected = Convert.ToBase64String(hmac.ComputeHash(bodyBytes));
                }
                if (expected != signature)
                {
                    return Reply.Code(401, "签名验证失败");
                }
            }
            else if (!UnsignedPaths.Contains(route))
            {
                return Reply.Code(401, "缺少签名");
            }

            JObject json = null;
            if (method == "POST" || method == "PUT")
            {
                json = (JObject)CenterStore.Parse(body);
            }
            string key = method + " " + route;
            switch (key)
            {
                case "GET /system/key/zs/list":
                    return store.KeyTypes(Get(query, "updateTime"));
                case "GET /system/ra/zhengze/list":
                    return store.List("regex.json");
                case "GET /system/plugfile/all/list":
                    return store.List("plugfiles.json");
                case "GET /system/apiuser/query/plug/list":
                    return store.List("apps.json");
                case "GET /system/jy/zs/list":
                    return store.List("jyxt.json");
                case "GET /system/contact/zs/list":
                    return store.List("contacts.json");
                case "GET /system/newplug/zs/list":
                    return store.Plugs();
                case "GET /system/version/zs/list/new":
                    return store.LatestVersion();
                case "POST /hlht/msg/send":
                    return store.SendSms(json);
                case "GET /hlht/msg/list":
                    return store.SmsList(Get(query, "tel"));
                case "POST /hlht/jh/legalperson":
                    return store.Find("units", json, f => f.ToUpperInvariant());
                case "POST /hlht/jh/center/user":
                    return store.Find("persons", json, f => f == "tel" ? "phone" : f);
                case "POST /hlht/jh/huiyuanuser":
                    return store.Find("members", json, f => f);
                case "POST /hlht/jh/huiyuanuser/insert":
                    return store.Insert("members", json);
                case "PUT /hlht/jh/huiyuanuser/update":
                    return store.Update("members", json);
                case "POST /hlht/jh/exca":
                    return store.Find("caRecords", json, f => f);
                case "POST /hlht/jh/exca/insert":
                    return store.Insert("caRecords", json);
                case "PUT /hlht/jh/exca/update":
                    return store.Update("caRecords", json);
                case "POST /hlht/jg/addAndMakeGmSeals":
                    return store.AddSeals(json);
                case "POST /hlht/jg/deleteUser":
                    return store.DeleteSeals(json);
                case "POST /hlht/jg/listByKeySn":
                    return store.ListSeals(json);
                case "POST /app/qrcode/create":
                    return store.QrCreate(json);
                case "POST /app/qrcode/update":
                    return store.QrUpdate(json);
                case "POST /app/qrcode/answer":
                    return store.QrAnswer(json);
                case "GET /app/qrcode/list":
                    return store.QrList();
            }
            if (method == "GET" && route.StartsWith("/system/dict/data/type/new/"))
            {
                return store.Dict(Uri.UnescapeDataString(route.Substring("/system/dict/data/type/new/".Length)));
            }
            if (method == "GET" && route.StartsWith("/app/qrcode/result/"))
            {
                return store.QrResult(route.Substring("/app/qrcode/result/".Length));
            }
            return Reply.Json(new { code = 404, msg = "接口不存在" }, 404);
        }

        void ServeFile(HttpListenerResponse res, string relative)
        {
            string root = Path.GetFullPath(filesDir) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(Path.Combine(root, relative.TrimStart('/')));
            if (!full.StartsWith(root) || !File.Exists(full))
            {
                res.StatusCode = 404;
                return;
            }
            byte[] bytes = File.ReadAllBytes(full);
            switch (Path.GetExtension(full).ToLowerInvariant())
            {
                case ".png": res.ContentType = "image/png"; break;
                case ".html": res.ContentType = "text/html; charset=utf-8"; break;
                default: res.ContentType = "application/octet-stream"; break;
            }
            res.ContentLength64 = bytes.Length;
            res.OutputStream.Write(bytes, 0, bytes.Length);
        }

        static string Get(Dictionary<string, string> query, string name)
        {
            return query.TryGetValue(name, out string v) ? v : null;
        }

        static Dictionary<string, string> ParseQuery(string text)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (string part in text.Split('&'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                int eq = part.IndexOf('=');
                string name = eq < 0 ? part : part.Substring(0, eq);
                string value = eq < 0 ? "" : part.Substring(eq + 1);
                result[Uri.UnescapeDataString(name.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
            return result;
        }
    }
}
