using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using JalteNor.Api;
using JalteNor.Main;
using JalteNor.Model;
using Microsoft.Win32;
using Org.BouncyCastle.Pkcs;
using Xunit;
using Xunit.Abstractions;

namespace JalteNor.Tests
{
    class PageProxy : RealProxy
    {
        public List<string> Calls = new List<string>();
        public PageProxy(Type t) : base(t) { }
        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            if (call.MethodName == "InvokeScript") lock (Calls) Calls.Add((string)call.Args[0]);
            var mi = call.MethodBase as MethodInfo;
            object ret = mi != null && mi.ReturnType.IsValueType && mi.ReturnType != typeof(void) ? Activator.CreateInstance(mi.ReturnType) : null;
            return new ReturnMessage(ret, null, 0, call.LogicalCallContext, call);
        }
    }

    [Collection("UsbKey")]
    public class ActivationTests : IClassFixture<CenterServerFixture>, IDisposable
    {
        private readonly ITestOutputHelper o;
        private readonly CenterServerFixture center;
        private readonly string sys = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86);
        private readonly string dir = Path.Combine(Path.GetTempPath(), "ActivationTests_" + Guid.NewGuid().ToString("N"));
        const string Uninstall = "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\";
        static readonly string[] plugKeys = { "{C4A16E3A-4999-4828-8052-D4B87251917D}", "{96F003A3-DBEB-49EE-A3C0-2183C22AC635}_is1", "MobileCA_is1" };
        List<string> dialogs = new List<string>();
        List<string> threadExc = new List<string>();

        public ActivationTests(ITestOutputHelper o, CenterServerFixture center)
        {
            this.o = o; this.center = center;
            Directory.CreateDirectory(dir);
            foreach (string driver in new[] { "SoftTokenSKF_RSA.dll", "SoftTokenSKF_SM2.dll" })
                File.Copy(Path.Combine(CenterServerFixture.Stubs, "UsbKey", driver), sys + "\\" + driver, true);
            File.Copy(Path.Combine(CenterServerFixture.Stubs, "UsbKey", "GGZYApp.dll"), sys + "\\GGZYApp.dll", true);
            Environment.SetEnvironmentVariable("JALTENOR_DEVICES", Path.Combine(dir, "devices.json"));
            o.WriteLine("CA " + ZhuShouApi.GetZhuShouCAList().code + " regex " + ZhuShouApi.GetZhuShouRegexList().code + " app " + ZhuShouApi.GetZhuShouAppList().code + " plugs " + ZhuShouApi.GetZhuShouNewPlugList().code);
            foreach (string k in plugKeys)
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Uninstall + k)) key.SetValue("DisplayVersion", "1.0.0");
        }

        public void Dispose()
        {
            foreach (string k in plugKeys) Registry.LocalMachine.DeleteSubKeyTree(Uninstall + k, false);
            Environment.SetEnvironmentVariable("JALTENOR_DEVICES", null);
            Directory.Delete(dir, true);
        }

        void Plug(string key)
        {
            string token = Path.Combine(CenterServerFixture.Stubs, "UsbKey", "tokens", key + ".p12");
            string serial = key.ToUpper() + "0001";
            File.WriteAllText(Path.Combine(dir, "devices.json"), $@"[{{""PNPDeviceID"":""USB\\VID_A001&PID_000{(key == "rsa" ? 1 : 2)}\\{serial}"",""token"":""{token}"",""pin"":""123456"",""serial"":""{serial}""}}]");
        }

        PageProxy Page(UC_JHNew uc)
        {
            WebBrowser wb = (WebBrowser)uc.Controls[0];
            Type idoc = Type.GetType("Mono.WebBrowser.DOM.IDocument, Mono.WebBrowser, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");
            PageProxy p = new PageProxy(idoc);
            object host = typeof(WebBrowserBase).GetField("webHost", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(wb);
            ConstructorInfo ctor = typeof(HtmlDocument).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic).Single(c => c.GetParameters().Length == 3);
            typeof(WebBrowser).GetField("document", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(wb, ctor.Invoke(new object[] { wb, host, p.GetTransparentProxy() }));
            return p;
        }

        void Pump(Func<bool> until, int ms = 30000)
        {
            var sw = Stopwatch.StartNew();
            while (!until() && sw.ElapsedMilliseconds < ms) { Application.DoEvents(); Thread.Sleep(20); }
        }

        UC_JHNew NewControl()
        {
            UC_JHNew uc = new UC_JHNew();
            Application.ThreadException += (s, e) => { lock (threadExc) threadExc.Add(e.Exception.ToString()); };
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 200 };
            t.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    FieldInfo mt = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    lock (dialogs) dialogs.Add(f.GetType().Name + ": " + f.Text + " | " + (mt != null ? mt.GetValue(f) : "") + string.Join(" | ", f.Controls.Cast<Control>().Select(c => c.Text)));
                    f.Close();
                }
            };
            t.Start();
            return uc;
        }

        string Get(string path) => new WebClient { Encoding = Encoding.UTF8 }.DownloadString(center.Server.BaseUrl + path);

        void Dump(PageProxy p)
        {
            if (p != null) foreach (var c in p.Calls) o.WriteLine("page: " + (c.Length > 300 ? c.Substring(0, 300) : c));
            foreach (var d in dialogs) o.WriteLine("dialog: " + d);
            foreach (var d in threadExc) o.WriteLine("threadexc: " + d);
        }

        [Fact]
        public void ScratchUnitKeyFlow()
        {
            Plug("rsa");
            UC_JHNew uc = NewControl();
            PageProxy p = Page(uc);
            uc.GetUkeyNum();
            uc.VerifyPin("123456");
            Pump(() => p.Calls.Any(c => c.Contains("showList")));
            uc.GetUkeyInfo("南京测试建设有限公司", "91320100MA1TE5T01Q");
            Pump(() => p.Calls.Any(c => c.Contains("setUkeyInfo")) || dialogs.Count > 0);
            o.WriteLine("KeyModelStr " + uc.KeyModelStr);
            uc.yzmStr = "1234";
            uc.SaveHuiYuan("", "南京测试建设有限公司", "91320100MA1TE5T01Q", "张三", "13800000001", "1234");
            var sw = Stopwatch.StartNew();
            Pump(() => { if (sw.ElapsedMilliseconds % 2000 < 25) o.WriteLine(sw.ElapsedMilliseconds + " forms " + Application.OpenForms.Count + " calls " + p.Calls.Count); return dialogs.Count > 0; }, 8000);
            Pump(() => false, 1000);
            Dump(p);
        }

        [Fact]
        public void ScratchPersonFlow()
        {
            Plug("sm2");
            UC_JHNew uc = NewControl();
            PageProxy p = Page(uc);
            string tel = "13800000001";
            uc.SendYzm(tel, "btn");
            Pump(() => Get("/dev-api/hlht/msg/list?tel=" + tel).Contains(uc.yzmStr) && uc.yzmStr != "");
            o.WriteLine("sms " + Get("/dev-api/hlht/msg/list?tel=" + tel));
            uc.Cx(tel, uc.yzmStr);
            Pump(() => p.Calls.Any(c => c.Contains("showList")));
            uc.GetUkeyNum();
            uc.VerifyPin("123456");
            uc.GetUkeyInfo("张三", "320102199003071239");
            Pump(() => p.Calls.Any(c => c.Contains("setUkeyInfo")) || dialogs.Count > 0);
            uc.SaveHuiYuan("", "张三", "320102199003071239", "张三", tel, "");
            Pump(() => dialogs.Count > 0);
            Pump(() => false, 1000);
            Dump(p);
            o.WriteLine(JsonConvertDump(JHApi.GetHuiYuanList("320102199003071239", "2")));
            o.WriteLine(JsonConvertDump(JHApi.GetCAList(new HuiYuanInfoModel { dognum = "3B01", legal_code = "320102199003071239" })));
        }

        static string JsonConvertDump(object x) => Newtonsoft.Json.JsonConvert.SerializeObject(x).Substring(0, Math.Min(1500, Newtonsoft.Json.JsonConvert.SerializeObject(x).Length));

        [Fact]
        public void ScratchMobileFlow()
        {
            UC_JHNew uc = NewControl();
            PageProxy p = Page(uc);
            string tel = "13800000001";
            uc.SendYzm(tel, "btn");
            Pump(() => uc.yzmStr != "" && Get("/dev-api/hlht/msg/list?tel=" + tel).Contains(uc.yzmStr));
            uc.Cx(tel, uc.yzmStr);
            Pump(() => p.Calls.Any(c => c.Contains("showList")));
            uc.GetQrCode();
            string list = Get("/dev-api/app/qrcode/list");
            o.WriteLine("qr list " + list.Substring(0, Math.Min(400, list.Length)));
            string uuid = Newtonsoft.Json.Linq.JObject.Parse(list)["data"].Last["uuid"].ToString();
            string sign = Cert("sm2.p12"), enc = Cert("sm2.enc.p12");
            string answer = Newtonsoft.Json.JsonConvert.SerializeObject(new { uuid, type = "09", code = "200", msg = "ok", data = new { appKeyId = "mobileca-test", certBase64 = sign, encryptCertBase64 = enc, seals = new[] { new { signName = "张三", signImg = "R0lGODlhAQABAAAAACw=", signExt = "gif", signWidth = "4", signHeight = "2", signType = "2" } } } });
            var wc = new WebClient { Encoding = Encoding.UTF8 };
            wc.Headers[HttpRequestHeader.ContentType] = "application/json";
            o.WriteLine("answer " + wc.UploadString(center.Server.BaseUrl + "/dev-api/app/qrcode/answer", answer));
            Pump(() => p.Calls.Any(c => c.Contains("setAppInfo")) || dialogs.Count > 0);
            uc.SaveHuiYuan("", "张三", "320102199003071239", "张三", tel, "");
            Pump(() => dialogs.Count > 0);
            Pump(() => false, 1000);
            Dump(p);
            o.WriteLine(JsonConvertDump(JHApi.GetHuiYuanList("320102199003071239", "2")));
            o.WriteLine(JsonConvertDump(JHApi.ListByKeySn("3B01")));
        }

        string Try(Action a) { try { a(); return "ok"; } catch (Exception ex) { return ex.GetType().Name + (ex.InnerException != null ? "/" + ex.InnerException.GetType().Name : "") + " " + ex.StackTrace.Split('\n').FirstOrDefault(l => l.Contains("UC_JHNew")); } }

        [Fact]
        public void ScratchNoPage()
        {
            Plug("rsa");
            UC_JHNew uc = NewControl();
            string tel = "13800000009";
            o.WriteLine("GetUkeyNum " + Try(uc.GetUkeyNum));
            o.WriteLine("VerifyPin " + Try(() => uc.VerifyPin("123456")));
            o.WriteLine("VerifyPin bad " + Try(() => uc.VerifyPin("000000")));
            o.WriteLine("SendYzm " + Try(() => uc.SendYzm(tel, "btn")) + " yzm='" + uc.yzmStr + "'");
            Pump(() => false, 2000);
            o.WriteLine("sms " + Get("/dev-api/hlht/msg/list?tel=" + tel));
            uc.yzmStr = "1234";
            o.WriteLine("Cx " + Try(() => uc.Cx("13800000001", "1234")));
            o.WriteLine("CxDW " + Try(() => uc.CxDW("91320100MA1TE5T01Q")));
            Pump(() => threadExc.Count > 0);
            o.WriteLine("GetUkeyInfo " + Try(() => uc.GetUkeyInfo("南京测试建设有限公司", "91320100MA1TE5T01Q")));
            Pump(() => threadExc.Count > 1);
            o.WriteLine("KeyModelStr " + (uc.KeyModelStr ?? "null").Length);
            o.WriteLine("SaveHuiYuan " + Try(() => uc.SaveHuiYuan("", "南京测试建设有限公司", "91320100MA1TE5T01Q", "张三", "13800000001", "1234")));
            Pump(() => dialogs.Count > 0);
            Pump(() => false, 1000);
            o.WriteLine("GetQrCode " + Try(uc.GetQrCode));
            var timer = (System.Windows.Forms.Timer)typeof(UC_JHNew).GetField("timer1", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(uc);
            o.WriteLine("timer " + timer.Enabled + " qr " + Get("/dev-api/app/qrcode/list"));
            UC_JHNew uc2 = new UC_JHNew();
            o.WriteLine("SaveHuiYuan person " + Try(() => uc2.SaveHuiYuan("", "张三", "320102199003071239", "张三", "13800000001", "")));
            Dump(null);
        }

        string Cert(string file)
        {
            var store = new Pkcs12StoreBuilder().Build();
            using (var fs = File.OpenRead(Path.Combine(CenterServerFixture.Stubs, "UsbKey", "tokens", file)))
                store.Load(fs, "123456".ToCharArray());
            string alias = store.Aliases.Cast<string>().First(store.IsKeyEntry);
            return Convert.ToBase64String(store.GetCertificate(alias).Certificate.GetEncoded());
        }
    }
}
