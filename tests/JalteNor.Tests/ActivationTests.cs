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
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using JalteNor.Api;
using JalteNor.Main;
using JalteNor.Model;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Pkcs;
using Xunit;

namespace JalteNor.Tests
{
    /// <summary>
    /// The activation screen UC_JHNew driven through its public methods in the order its page (h5/jhnew.html)
    /// calls them, against the server stand-in, the soft tokens and a tester in the phone's place.
    /// Mono's WebBrowser has no HTML engine: its Document stays null, so every InvokeScript throws and most
    /// flows stop before their work. The test gives the WebBrowser a document that records the page
    /// functions called (Page) instead.
    /// </summary>
    [Collection("UsbKey")]
    public class ActivationTests : IClassFixture<CenterServerFixture>, IDisposable
    {
        private const string Tel = "13800000001";
        private const string IdCard = "320102199003071239";
        private const string Uninstall = "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\";
        // the plug-ins GetUkeyInfo and timer1_Tick check for (CA interop control, seal plug-in, mobile-CA app)
        private static readonly string[] plugIns = { "{C4A16E3A-4999-4828-8052-D4B87251917D}", "{96F003A3-DBEB-49EE-A3C0-2183C22AC635}_is1", "MobileCA_is1" };
        private readonly List<string> installed = new List<string>();
        private readonly CenterServerFixture center;
        private readonly string dir = Path.Combine(Path.GetTempPath(), "ActivationTests_" + Guid.NewGuid().ToString("N"));
        private UC_JHNew uc;
        private readonly Page page = new Page();
        private readonly Completions completions = new Completions();
        private readonly List<string> dialogs = new List<string>();
        private readonly System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 200 };

        /// <summary>The page's side of InvokeScript: Mono's HtmlDocument passes "eval ('name(args)');" to it.</summary>
        private class Page : RealProxy
        {
            public readonly List<string> Calls = new List<string>();

            public Page() : base(Type.GetType("Mono.WebBrowser.DOM.IDocument, Mono.WebBrowser, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756"))
            {
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                if (call.MethodName == "InvokeScript")
                    lock (Calls) Calls.Add((string)call.Args[0]);
                Type ret = ((MethodInfo)call.MethodBase).ReturnType;
                return new ReturnMessage(ret.IsValueType && ret != typeof(void) ? Activator.CreateInstance(ret) : null, null, 0, call.LogicalCallContext, call);
            }

            /// <summary>The first page call that starts with start ("name(" or "name(args"), or null.</summary>
            public string Called(string start)
            {
                lock (Calls) return Calls.FirstOrDefault(c => c.StartsWith("eval ('" + start));
            }
        }

        /// <summary>
        /// The UI thread's queue for the workers' completions, run in Wait: Mono's Windows Forms context posts to
        /// the thread that first used it, which need not be this test's. It drops, as Mono's BeginInvoke does, the
        /// exception of SaveHuiYuan's last call, InvokeScript("qx", null): Mono's HtmlDocument takes no null args.
        /// </summary>
        private class Completions : SynchronizationContext
        {
            private readonly Queue<Action> queue = new Queue<Action>();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (queue) queue.Enqueue(() => d(state));
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }

            public void Run()
            {
                Action next;
                while ((next = Next()) != null)
                {
                    try
                    {
                        next();
                    }
                    catch (NullReferenceException ex) when (ex.StackTrace.Contains("HtmlDocument.InvokeScript"))
                    {
                    }
                }
            }

            private Action Next()
            {
                lock (queue) return queue.Count > 0 ? queue.Dequeue() : null;
            }
        }

        public ActivationTests(CenterServerFixture center)
        {
            this.center = center;
            string sys = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86);
            Directory.CreateDirectory(dir);
            foreach (string driver in new[] { "SoftTokenSKF_RSA.dll", "SoftTokenSKF_SM2.dll" })
                File.Copy(Path.Combine(CenterServerFixture.Stubs, "UsbKey", driver), sys + "\\" + driver, true);
            Environment.SetEnvironmentVariable("JALTENOR_DEVICES", Path.Combine(dir, "devices.json"));
            // what the program fetches at start and on a key's arrival: key types, RA rules, plug-ins
            ZhuShouApi.GetZhuShouCAList();
            ZhuShouApi.GetZhuShouRegexList();
            ZhuShouApi.GetZhuShouNewPlugList();
            foreach (string plugIn in plugIns.Where(p => Registry.LocalMachine.OpenSubKey(Uninstall + p) == null).ToList())
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Uninstall + plugIn))
                    key.SetValue("DisplayVersion", "1.0.0");
                installed.Add(plugIn);
            }
        }

        /// <summary>The screen, with the page's document and the completions' queue, on this test's thread.</summary>
        private void Open()
        {
            uc = new UC_JHNew();
            SynchronizationContext.SetSynchronizationContext(completions);
            WebBrowser browser = (WebBrowser)uc.Controls[0];
            object host = typeof(WebBrowserBase).GetField("webHost", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(browser);
            ConstructorInfo ctor = typeof(HtmlDocument).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic).Single(c => c.GetParameters().Length == 3);
            typeof(WebBrowser).GetField("document", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(browser, ctor.Invoke(new[] { browser, host, page.GetTransparentProxy() }));
            // the user reads and closes each message box and MsgForm
            closer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    dialogs.Add(text != null ? (string)text.GetValue(form) : string.Join("|", form.Controls.Cast<Control>().Select(c => c.Text)));
                    form.Close();
                }
            };
            closer.Start();
        }

        public void Dispose()
        {
            closer.Dispose();
            uc?.Dispose();
            foreach (string plugIn in installed)
                Registry.LocalMachine.DeleteSubKeyTree(Uninstall + plugIn, false);
            Environment.SetEnvironmentVariable("JALTENOR_DEVICES", null);
            Directory.Delete(dir, true);
        }

        private void Plug(string key)
        {
            string token = Path.Combine(CenterServerFixture.Stubs, "UsbKey", "tokens", key + ".p12");
            string serial = key.ToUpper() + "0001";
            File.WriteAllText(Path.Combine(dir, "devices.json"), $@"[{{""PNPDeviceID"":""USB\\VID_A001&PID_000{(key == "rsa" ? 1 : 2)}\\{serial}"",""token"":""{token}"",""pin"":""123456"",""serial"":""{serial}""}}]");
        }

        /// <summary>Runs the UI thread's messages (the workers' completions, the timers) until done.</summary>
        private void Wait(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "timed out");
                Application.DoEvents();
                completions.Run();
                Thread.Sleep(20);
            }
        }

        private JToken Get(string path)
        {
            return JObject.Parse(new WebClient { Encoding = Encoding.UTF8 }.DownloadString(center.Server.BaseUrl + path))["data"];
        }

        /// <summary>The code is sent by the page's button; the tester reads it from the server.</summary>
        private string SendCode(string button)
        {
            Func<int> sent = () => Get("/dev-api/hlht/msg/list?tel=" + Tel)?.Count() ?? 0;
            int before = sent();
            uc.SendYzm(Tel, button);
            Wait(() => sent() > before);
            return Regex.Match(Get("/dev-api/hlht/msg/list?tel=" + Tel)[0]["message"].ToString(), "您的验证码([0-9]+)").Groups[1].Value;
        }

        /// <summary>The SMS step: the code is sent and the persons of the phone are listed.</summary>
        private string SmsCode()
        {
            string code = SendCode("btnYzm");
            uc.Cx(Tel, code);
            Wait(() => page.Called("showList(") != null);
            return code;
        }

        /// <summary>The phone app answers the screen's QR session with a token's certificates and a seal.</summary>
        private void Answer(string token)
        {
            JToken session = Get("/dev-api/app/qrcode/list")[0];
            Assert.Equal("09", session["type"].ToString());
            string answer = JsonConvert.SerializeObject(new
            {
                uuid = session["uuid"].ToString(), type = "09", code = "200", msg = "",
                data = new
                {
                    appKeyId = "mobileca-test", certBase64 = Cert(token + ".p12"), encryptCertBase64 = Cert(token + ".enc.p12"),
                    seals = new[] { new SealInfoVo { signName = "张三", signImg = "R0lGODlhAQABAAAAACw=", signExt = "gif", signWidth = "4", signHeight = "2", signType = "2" } }
                }
            });
            WebClient phone = new WebClient { Encoding = Encoding.UTF8 };
            phone.Headers[HttpRequestHeader.ContentType] = "application/json";
            phone.UploadString(center.Server.BaseUrl + "/dev-api/app/qrcode/answer", answer);
            Wait(() => page.Called("setAppInfo(") != null);
        }

        private HuiYuanInfoModel ActiveMember()
        {
            return Assert.Single(JHApi.GetHuiYuanList(IdCard, "2").data, m => m.auditstatus == "3");
        }

        private static string Cert(string token)
        {
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            using (FileStream fs = File.OpenRead(Path.Combine(CenterServerFixture.Stubs, "UsbKey", "tokens", token)))
                store.Load(fs, "123456".ToCharArray());
            return Convert.ToBase64String(store.GetCertificate(store.Aliases.Cast<string>().First(store.IsKeyEntry)).Certificate.GetEncoded());
        }

        [Fact]
        public void SmsCodeListsThePersonsOfItsPhoneOnce()
        {
            Open();
            string code = SendCode("btnYzm");
            Assert.NotNull(page.Called("showDjs(\"btnYzm\")"));
            // the code is refused for another phone, opens its own phone's list, and is then used up
            uc.Cx("13800000009", code);
            // the message box's loop left Mono's Windows Forms context on this thread
            SynchronizationContext.SetSynchronizationContext(completions);
            uc.Cx(Tel, code);
            Wait(() => page.Called("showList(") != null);
            uc.Cx(Tel, code);
            Assert.Equal(2, dialogs.Count(d => d.Contains("验证码错误")));
            Assert.Contains("\"usercode\":\"" + IdCard + "\"", page.Called("showList("));
            Assert.Contains("\"usertype\":\"2\"", page.Called("showList("));
        }

        [Fact]
        public void UnitKeyFoundInZtkAndRead()
        {
            Plug("rsa");
            Open();
            uc.GetUkeyNum();
            Assert.NotNull(page.Called("showPin("));
            uc.VerifyPin("123456");
            // a unit's certificate: CxDW lists its legal entity from the ZTK, with the certificate record
            Wait(() => page.Called("showList(") != null);
            Assert.Contains("\"usercode\":\"91320100MA1TE5T01Q\"", page.Called("showList("));
            Assert.Contains("\"SERIAL_NUMBER\":\"2A01\"", page.Called("showList("));

            uc.GetUkeyInfo("南京测试建设有限公司", "91320100MA1TE5T01Q");
            Wait(() => page.Called("setUkeyInfo(") != null);
            JObject key = JObject.Parse(uc.KeyModelStr);
            Assert.Equal("2A01", (string)key["serialNumber"]);
            Assert.Equal("RSA0001", (string)key["keySN"]);
            Assert.Equal(JTokenType.Null, key["sealList"].Type);
            Assert.EndsWith("\"张三\",\"13800000001\")');", page.Called("setUkeyInfo("));
            Assert.Empty(dialogs);

            // a later read that fails (the person's key for the unit) leaves the page no key
            Plug("sm2");
            uc.GetUkeyInfo("南京测试建设有限公司", "91320100MA1TE5T01Q");
            Wait(() => dialogs.Count > 0);
            Assert.Contains("两者信息不匹配", dialogs.Single());
            Assert.Equal("", uc.KeyModelStr);
        }

        [Fact]
        public void KeyWithoutReadableCodeGoesNoFurther()
        {
            // the RA rules give no certificate code (type 03, info 144)
            string rules = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86) + "\\ggzyRegex.json";
            string original = File.ReadAllText(rules);
            JArray ras = JArray.Parse(original);
            foreach (JToken ra in ras)
                ra["zzList"] = new JArray(ra["zzList"].Where(z => (string)z["type"] != "03"));
            File.WriteAllText(rules, ras.ToString());
            try
            {
                Plug("rsa");
                Open();
                uc.GetUkeyNum();
                uc.VerifyPin("123456");
                Assert.Contains("证件号码读取失败", dialogs.Single());
                Assert.Null(page.Called("hidediv("));
            }
            finally
            {
                File.WriteAllText(rules, original);
            }
        }

        [Fact]
        public void UnitFromZtkActivatedWithMobileCertificate()
        {
            Plug("rsa");
            Open();
            uc.GetUkeyNum();
            uc.VerifyPin("123456");
            Wait(() => page.Called("showList(") != null);
            // no key read: the unit's certificate comes from the phone
            uc.GetQrCode();
            Answer("rsa");
            Assert.EndsWith(",\"南京测试建设有限公司\",\"91320100MA1TE5T01Q\",\"\")');", page.Called("setAppInfo("));
            uc.SaveHuiYuan("", "南京测试建设有限公司", "91320100MA1TE5T01Q", "张三", Tel, SendCode("btnYzm2"));
            Wait(() => dialogs.Count > 0);
            Assert.Contains("激活成功！", dialogs.Single());
        }

        [Fact]
        public void PersonActivatedWithSm2Key()
        {
            Plug("sm2");
            Open();
            string code = SmsCode();
            uc.GetUkeyNum();
            uc.VerifyPin("123456");
            Assert.NotNull(page.Called("showdiv(\"div1\")"));
            uc.GetUkeyInfo("张三", IdCard);
            Wait(() => page.Called("setUkeyInfo(") != null);
            uc.SaveHuiYuan("3B01", "张三", IdCard, "张三", Tel, code);
            Wait(() => dialogs.Count > 0);

            Assert.Contains("激活成功！", dialogs.Single());
            HuiYuanInfoModel member = ActiveMember();
            Assert.Equal(new[] { "3B01", "SM20001", "88", "dw-0003", Tel }, new[] { member.dognum, member.devicenum, member.usertype, member.danweiguid, member.phone_number });
            CAModel ca = Assert.Single(JHApi.GetCAList(member).data, c => c.auditstatus == "3");
            Assert.Equal(member.rowguid, ca.rowguid);
            Assert.Equal("GGZY Test SM2 CA", ca.dogsender_unit);
        }

        [Fact]
        public void MobileCertificateFromThePhoneRegistered()
        {
            Open();
            string code = SmsCode();
            uc.GetQrCode();
            Assert.NotNull(page.Called("showQrCode("));
            // the phone app answers the session with its certificates and seals
            Answer("sm2");
            Assert.EndsWith(",\"张三\",\"" + IdCard + "\",\"\")');", page.Called("setAppInfo("));

            uc.SaveHuiYuan("", "张三", IdCard, "张三", Tel, code);
            Wait(() => dialogs.Count > 0);
            Assert.Contains("激活成功！", dialogs.Single());
            HuiYuanInfoModel member = ActiveMember();
            Assert.Equal(Cert("sm2.p12"), member.signcert);
            Assert.Null(member.devicenum);
            Assert.Equal("张三", Assert.Single(JHApi.ListByKeySn("3B01").data.data).signName);
        }
    }
}
