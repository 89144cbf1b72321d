/*
 * Starts CenterServer from the stubs/Server data on a free loopback port and points JalteNor's
 * config entity, its ApiUrl app setting and its signing credentials at it. The tests then call
 * ZhuShouApi, JHApi and CacheApi against that server. xUnit builds the fixture once for
 * CenterServerTests and disposes it after them, which restores ApiUrl and stops the server. The
 * server and the static Program.configEntity and AppHelper values are shared, so a test that
 * changes them puts them back in a finally block. Fresh serial numbers from NewSn keep each test's
 * records apart.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using JalteNor.Api;
using JalteNor.Model;
using JalteNor.Utilities;
using Stubs.Server;
using Xunit;

namespace JalteNor.Tests
{
    /// <summary>
    /// The centre's server stand-in (stubs/Server) on a free port, with JalteNor's settings pointed at it.
    /// </summary>
    public class CenterServerFixture : IDisposable
    {
        /// <summary>
        /// Resolved once per process by walking up from the test output folder.
        /// </summary>
        public static readonly string Stubs = FindStubs();
        public readonly CenterServer Server;
        /// <summary>
        /// Captured by the field initializer, before the constructor overwrites the setting, so
        /// Dispose can put it back. If the setting was absent this is null, and Dispose then only
        /// removes the key.
        /// </summary>
        private readonly string oldApiUrl = ConfigurationManager.AppSettings["ApiUrl"];

        public CenterServerFixture()
        {
            Server = new CenterServer(Path.Combine(Stubs, "Server", "data"), FreePort(), false);
            Server.Start();
            // All three URLs go to the same server, and ZTKUrl shares BaseUrl.
            Program.configEntity.ApiUrl = Server.BaseUrl;
            Program.configEntity.FileUrl = Server.FileUrl;
            Program.configEntity.ZTKUrl = Server.BaseUrl;
            // HttpWebJHHelper prefixes relative paths with the config file's ApiUrl; the test host has no such file.
            SetAppSetting("ApiUrl", Server.BaseUrl);
            // Requests are signed with these values. WrongSignatureIsRefused shows that any other
            // secret gets code 401.
            AppHelper.appkeyid = "jaltenor-test";
            AppHelper.appsecret = "jaltenor-test-secret";
        }

        public void Dispose()
        {
            SetAppSetting("ApiUrl", oldApiUrl);
            Server.Stop();
        }

        public static int FreePort()
        {
            // Binding port 0 makes the OS choose an unused port. The probe is stopped before
            // returning so that the caller can bind that port itself.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Mono builds ConfigurationManager.AppSettings anew at each call from the configuration it has
        /// loaded (ClientConfigurationSystem.cfg): the setting is changed there.
        /// </summary>
        private static void SetAppSetting(string key, string value)
        {
            // If the runtime lacks the private configSystem or cfg field, GetField returns null
            // and the GetValue call throws NullReferenceException.
            object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Configuration config = (Configuration)system.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(system);
            // Removing before adding replaces any existing entry. A null value leaves the key
            // absent.
            config.AppSettings.Settings.Remove(key);
            if (value != null)
                config.AppSettings.Settings.Add(key, value);
        }

        private static string FindStubs()
        {
            string d = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs one parent at a time until a folder holds stubs/Server. If no ancestor has
            // it, GetDirectoryName ends at null and Path.Combine throws.
            while (!Directory.Exists(Path.Combine(d, "stubs", "Server")))
                d = Path.GetDirectoryName(d.TrimEnd('/', '\\'));
            return Path.Combine(d, "stubs");
        }
    }

    /// <summary>
    /// JalteNor's own Api classes against the server stand-in. In the UsbKey collection: they write
    /// ggzy.json in the system folder and plug keys as CryptApiTests do.
    /// </summary>
    [Collection("UsbKey")]
    public class CenterServerTests : IClassFixture<CenterServerFixture>
    {
        private const string UnitCode = "91320100MA1TE5T01Q";
        private readonly CenterServerFixture center;

        public CenterServerTests(CenterServerFixture center)
        {
            this.center = center;
        }

        private static string NewSn()
        {
            // "T" plus the first 12 hex digits of a new GUID gives a 13-character serial that is
            // different on every call.
            return "T" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        [Fact]
        public void CatalogueListsAndPlugInDownload()
        {
            RetEntity<List<InfoKeyModel>> keys = ZhuShouApi.GetZhuShouCAList();
            Assert.Equal("200", keys.code);
            // Single throws unless exactly one key type has vid A001 and pid 0001. Its plugs.id is
            // used below to find the driver.
            InfoKeyModel rsa = keys.data.Single(k => k.vid == "A001" && k.pid == "0001");
            Assert.Equal("SoftTokenSKF_RSA.dll", rsa.skfPath);
            Assert.Equal("GGZY Test RSA CA", rsa.raList.Single().raKeyword);
            Assert.Contains(ZhuShouApi.GetZhuShouRegexList().data, r => r.raKeyword == "GGZY Test SM2 CA");
            Assert.Equal("200", ZhuShouApi.GetPlugFileList().code);
            Assert.Equal("200", ZhuShouApi.GetZhuShouAppList().code);
            Assert.Equal("200", ZhuShouApi.GetZhuShouJyxtList().code);
            Assert.Equal("200", ZhuShouApi.GetZhuShouContactList().code);
            Assert.Equal("200", ZhuShouApi.GetDicList("pelbevo_plug").code);
            // An unknown dictionary type gives "440", the same code the other lookups give when
            // nothing matches.
            Assert.Equal("440", ZhuShouApi.GetDicList("no_such_type").code);
            Assert.Equal("1", ZhuShouApi.GetZhuShouVersionInfo("101").data.status);

            // the key type's driver, downloaded as the plug-in manager does, passes its hash check
            PlugsModel driver = ZhuShouApi.GetZhuShouNewPlugList().data.Single(p => p.id == rsa.plugs.id);
            string file = Path.GetTempFileName();
            // The file is fetched from the URL the server lists for that driver, then hashed
            // against the fileHash from the same entry.
            new WebClient().DownloadFile(driver.downurl, file);
            Assert.True(FileHelper.CheckFileHash(file, driver.fileHash));
            File.Delete(file);
        }

        [Fact]
        public void EmptyReplyAndUnwrittenCacheGiveCode500()
        {
            // a server that answers every request with an empty body
            int port = CenterServerFixture.FreePort();
            // A listener that closes every response unread, so each reply has an empty body.
            HttpListener silent = new HttpListener();
            silent.Prefixes.Add("http://127.0.0.1:" + port + "/");
            silent.Start();
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    // Stop below makes GetContext throw. The catch ends the loop so the pool
                    // thread exits quietly.
                    while (true)
                        silent.GetContext().Response.Close();
                }
                catch (Exception)
                {
                }
            });
            // Only configEntity.ApiUrl is redirected. The finally block restores it so that later
            // tests reach CenterServer again.
            Program.configEntity.ApiUrl = "http://127.0.0.1:" + port;
            try
            {
                Assert.Equal("500", ZhuShouApi.GetZhuShouJyxtList().code);
            }
            finally
            {
                Program.configEntity.ApiUrl = center.Server.BaseUrl;
                silent.Stop();
            }

            // the lists' caches before the program's start has written them
            foreach (string name in new[] { "JyxtList", "pelbevo_plug", "ZhuShouNewPlugList" })
                File.Delete(System.Windows.Forms.Application.StartupPath + "/Cache/" + name + ".txt");
            // With the cache files deleted, each CacheApi read gives "500".
            Assert.Equal("500", CacheApi.GetJyxtCacheList().code);
            Assert.Equal("500", CacheApi.GetDicList("pelbevo_plug").code);
            Assert.Equal("500", CacheApi.GetPlugsList().code);
            // These return values are not checked. The calls fetch the three lists afresh from the
            // server after their cache files were deleted.
            ZhuShouApi.GetZhuShouJyxtList();
            ZhuShouApi.GetDicList("pelbevo_plug");
            ZhuShouApi.GetZhuShouNewPlugList();
        }

        [Fact]
        public void UnitsAndPersonsByPhone()
        {
            RetEntity<List<UserModel>> users = JHApi.GetUserList("13800000001");
            // The order matters: the unit ("1") comes before the person ("2"), and the first entry
            // carries UnitCode.
            Assert.Equal(new[] { "1", "2" }, users.data.Select(u => u.usertype));
            Assert.Equal(UnitCode, users.data[0].usercode);
            Assert.Equal("440", JHApi.GetUserList("13900000000").code);
        }

        [Fact]
        public void MemberAddedFoundAndUpdated()
        {
            string dognum = NewSn();
            // The record is added with auditstatus "3". After the update below sets it to "6",
            // IsExsitHuiYuan reports false, so the existence check depends on audit status.
            HuiYuanInfoModel member = new HuiYuanInfoModel { legal_code = UnitCode, dognum = dognum, danweiguid = "dw-0003", auditstatus = "3", phone_number = "13800000001" };
            RetEntity<int> added = JHApi.AddHuiYuan(member);
            Assert.Equal("200", added.code);
            Assert.Equal(1, added.data);
            Assert.True(JHApi.IsExsitHuiYuan(UnitCode, dognum));

            HuiYuanInfoModel row = Assert.Single(JHApi.GetHuiYuanListByCode(UnitCode, dognum).data);
            UpdateBodyModel update = new UpdateBodyModel();
            // The query part picks the row by rowguid, and the body part holds the fields to
            // change.
            update.query.rowguid = row.rowguid;
            update.body.auditstatus = "6";
            Assert.Equal(1, JHApi.UpdateHuiYuan(update).data);
            Assert.False(JHApi.IsExsitHuiYuan(UnitCode, dognum));
            Assert.Equal("440", JHApi.GetHuiYuanListByCode(UnitCode, NewSn()).code);
        }

        [Fact]
        public void CARecordAddedFoundAndUpdated()
        {
            // Only legal_code and dognum are set, because GetCAList looks records up by them.
            HuiYuanInfoModel key = new HuiYuanInfoModel { legal_code = UnitCode, dognum = NewSn() };
            // The rowguid is chosen here, so the update can target it without reading it back.
            CAModel ca = new CAModel { legal_code = key.legal_code, dognum = key.dognum, rowguid = Guid.NewGuid().ToString(), auditstatus = "3", dogsender_unit = "GGZY Test RSA CA" };
            Assert.Equal(1, JHApi.AddCA(ca).data);
            Assert.Equal("3", Assert.Single(JHApi.GetCAList(key).data).auditstatus);

            UpdateBodyCAModel update = new UpdateBodyCAModel();
            update.query.rowguid = ca.rowguid;
            update.body.auditstatus = "6";
            Assert.Equal(1, JHApi.UpdateCA(update).data);
            Assert.Equal("6", Assert.Single(JHApi.GetCAList(key).data).auditstatus);
        }

        [Fact]
        public void SealsMadeListedAndDeleted()
        {
            string keySn = NewSn();
            SealReqModel req = new SealReqModel
            {
                keySn = keySn, userName = "张三", phone = "13800000001", isVirtual = "1",
                seals = new List<SealInfoVo> { new SealInfoVo { signName = "公章", signImg = "R0lGODlhAQABAAAAACw=", signExt = "gif", signWidth = "4", signHeight = "4", signType = "1" } }
            };
            RetEntity<SealResModel<SealReqModel>> added = JHApi.AddSeal(req);
            // There are two codes: the reply's code "200" and the seal result's own code "0"
            // inside data.
            Assert.Equal("200", added.code);
            Assert.Equal("0", added.data.code);
            Assert.Equal("公章", Assert.Single(JHApi.ListByKeySn(keySn).data.data).signName);

            Assert.Equal("0", JHApi.DelSeal(new SealReqModel { keySn = keySn }).data.code);
            // Once the seals are deleted, listing by the same keySn gives "440".
            Assert.Equal("440", JHApi.ListByKeySn(keySn).code);
        }

        [Fact]
        public void SmsIsSentAndKept()
        {
            // Next has an exclusive upper bound, so the suffix has 8 digits. For example, 12345678
            // makes the 11-digit 13912345678.
            string tel = "139" + new Random().Next(10000000, 99999999);
            Assert.Equal("200", JHApi.SendYzm(tel, "654321").code);
            // The server's message log is read over plain HTTP. UTF-8 decoding is needed so that
            // the Chinese text compares correctly.
            string kept = new WebClient { Encoding = Encoding.UTF8 }.DownloadString(center.Server.BaseUrl + "/dev-api/hlht/msg/list?tel=" + tel);
            Assert.Contains("您的验证码654321", kept);
        }

        [Fact]
        public void ZtkTokenSignedWithThePluggedKey()
        {
            // CryptApi loads drivers and ggzy.json from the 32-bit system folder.
            string sys = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86);
            string dir = Path.Combine(Path.GetTempPath(), "CenterServerTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                File.Copy(Path.Combine(CenterServerFixture.Stubs, "UsbKey", "SoftTokenSKF_RSA.dll"), sys + "\\SoftTokenSKF_RSA.dll", true);
                // Backslashes are doubled so that the path stays valid inside the JSON string
                // written below.
                string token = Path.Combine(CenterServerFixture.Stubs, "UsbKey", "tokens", "rsa.p12").Replace("\\", "\\\\");
                // One plugged device whose VID A001 and PID 0001 match the RSA key type, with its
                // token file, PIN and serial.
                File.WriteAllText(Path.Combine(dir, "devices.json"), @"[{""PNPDeviceID"":""USB\\VID_A001&PID_0001\\RSA0001"",""token"":""" + token + @""",""pin"":""123456"",""serial"":""RSA0001""}]");
                Environment.SetEnvironmentVariable("JALTENOR_DEVICES", Path.Combine(dir, "devices.json"));
                // the key types (ggzy.json) that CryptApi reads come from the server, as on a key's arrival
                Assert.Equal("200", ZhuShouApi.GetZhuShouCAList().code);

                RetEntity<List<UserModel>> units = JHApi.GetZTKDwList();
                UserModel unit = Assert.Single(units.data);
                Assert.Equal(UnitCode, unit.usercode);
                // The certificate's serial and the device serial RSA0001 both come from the
                // plugged token.
                Assert.Equal("2A01", unit.userZTKDw.certModel.SERIAL_NUMBER);
                Assert.Equal("RSA0001", unit.userZTKDw.certModel.HARD_WARE_KEY);
            }
            finally
            {
                // The variable is cleared even on failure, so later tests do not see this device
                // file.
                Environment.SetEnvironmentVariable("JALTENOR_DEVICES", null);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void WrongSignatureIsRefused()
        {
            // The secret is swapped only for this call and restored in the finally block.
            string secret = AppHelper.appsecret;
            AppHelper.appsecret = "not-the-secret";
            try
            {
                RetEntity<List<JyxtModel>> ret = ZhuShouApi.GetZhuShouJyxtList();
                Assert.Equal("401", ret.code);
                Assert.Null(ret.data);
            }
            finally
            {
                AppHelper.appsecret = secret;
            }
        }
    }
}
