using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using GGZYServer;
using JalteNor.Api;
using JalteNor.Main;
using JalteNor.Model;
using JalteNor.UC;
using JalteNor.Utilities;
using Microsoft.Win32;
using Xunit;

namespace JalteNor.Tests
{
    /// <summary>
    /// The one-click diagnosis (UC_Yjjc) and the seal-tools check (UC_PDF), each started by its own
    /// start picture in a running form, with the RSA soft token plugged, the server stand-in, the
    /// local certificate service and the plug-ins' registry entries as their installers leave them.
    /// </summary>
    [Collection("UsbKey")]
    public class DiagnosisTests : IClassFixture<CenterServerFixture>, IDisposable
    {
        private const string Uninstall = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\";
        private const string Ie = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\";
        private readonly string sys = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86);
        private readonly string dir = Path.Combine(Path.GetTempPath(), "DiagnosisTests_" + Guid.NewGuid().ToString("N"));
        private readonly List<Action> undo = new List<Action>();
        private Form form;

        public DiagnosisTests()
        {
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(CenterServerFixture.Stubs, "UsbKey", "SoftTokenSKF_RSA.dll"), sys + "\\SoftTokenSKF_RSA.dll", true);
            string token = Path.Combine(CenterServerFixture.Stubs, "UsbKey", "tokens", "rsa.p12").Replace("\\", "\\\\");
            File.WriteAllText(Path.Combine(dir, "devices.json"), @"[{""PNPDeviceID"":""USB\\VID_A001&PID_0001\\RSA0001"",""token"":""" + token + @""",""pin"":""123456"",""serial"":""RSA0001""}]");
            Environment.SetEnvironmentVariable("JALTENOR_DEVICES", Path.Combine(dir, "devices.json"));
            // settings and cached lists as Program.Main has them, the key types as a key's arrival fetches them
            Program.Init();
            ZhuShouApi.GetZhuShouCAList();
            Plugged(true);
        }

        public void Dispose()
        {
            if (form != null)
                form.Invoke(new Action(form.Close));
            undo.Reverse();
            undo.ForEach(a => a());
            Plugged(false);
            Environment.SetEnvironmentVariable("JALTENOR_DEVICES", null);
            foreach (string json in new[] { "ggzy.json", "ggzyRegex.json", "ggzyApp.json" })
                File.Delete(sys + "\\" + json);
            Directory.Delete(dir, true);
        }

        /// <summary>What MainForm.USBJc keeps for the plugged RSA key, or for none.</summary>
        private static void Plugged(bool rsa)
        {
            Program.configEntity.KeyNum = rsa ? 1 : 0;
            Program.configEntity.lisKey = rsa ? CacheApi.GetCACacheList().data.Where(k => k.vid == "A001" && k.pid == "0001").ToList() : new List<InfoKeyModel>();
        }

        /// <summary>Writes a registry key with values (a key that was not there is removed again afterwards).</summary>
        private void Reg(RegistryKey root, string path, params object[] nameValues)
        {
            if (root.OpenSubKey(path) == null)
                undo.Add(() => root.DeleteSubKeyTree(path, false));
            Write(root, path, nameValues);
        }

        private static void Write(RegistryKey root, string path, object[] nameValues)
        {
            using (RegistryKey key = root.CreateSubKey(path))
                for (int i = 0; i < nameValues.Length; i += 2)
                    key.SetValue((string)nameValues[i], nameValues[i + 1]);
        }

        /// <summary>Removes a registry key for the test (one that was there, e.g. from stubs/plugins.sh, is written back afterwards).</summary>
        private void Absent(RegistryKey root, string path)
        {
            using (RegistryKey key = root.OpenSubKey(path))
                if (key != null)
                {
                    object[] nameValues = key.GetValueNames().SelectMany(n => new[] { n, key.GetValue(n) }).ToArray();
                    undo.Add(() => Write(root, path, nameValues));
                }
            root.DeleteSubKeyTree(path, false);
        }

        private void Installed(string product)
        {
            Reg(Registry.LocalMachine, Uninstall + product, "DisplayVersion", "1.0.0", "InstallLocation", dir + "/");
        }

        private void StoreCerts(params string[] tokens)
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            foreach (string t in tokens)
            {
                X509Certificate2 cert = new X509Certificate2(new X509Certificate2(Path.Combine(CenterServerFixture.Stubs, "UsbKey", "tokens", t), "123456").RawData);
                store.Add(cert);
                undo.Add(() => { store.Open(OpenFlags.ReadWrite); store.Remove(cert); store.Close(); });
            }
            store.Close();
        }

        private static string[] StoreSerials()
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            string[] serials = store.Certificates.Cast<X509Certificate2>().Select(c => c.SerialNumber).ToArray();
            store.Close();
            return serials;
        }

        private T Read<T>(Func<T> read)
        {
            return (T)form.Invoke(read);
        }

        /// <summary>Shows the tab's control in a running form and clicks its start picture.</summary>
        private void Start(UserControl tab)
        {
            // installers that the run's repairs download are removed again afterwards
            string chajian = Application.StartupPath + "/chajian";
            Func<string[]> files = () => Directory.Exists(chajian) ? Directory.GetFiles(chajian) : new string[0];
            string[] kept = files();
            undo.Add(() => files().Except(kept).ToList().ForEach(File.Delete));
            Thread ui = new Thread(() =>
            {
                Form f = new Form { Size = new System.Drawing.Size(920, 520) };
                tab.Dock = DockStyle.Fill;
                f.Controls.Add(tab);
                f.Shown += (s, e) => form = f;
                Application.Run(f);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            undo.Add(() => ui.Join(10000));
            Assert.True(SpinWait.SpinUntil(() => form != null, 20000));
            form.Invoke(new Action(() => typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(tab.Controls.Find("pictureBox1", true)[0], new object[] { EventArgs.Empty })));
            Label labJc = (Label)tab.Controls.Find("labJc", true)[0];
            Assert.True(SpinWait.SpinUntil(() => Read(() => labJc.Text) == "检测完成" && !Program.configEntity.IsJc, 120000));
            Assert.Equal(100, Read(() => ((ProgressBar)tab.Controls.Find("processBar", true)[0]).Value));
        }

        /// <summary>The result panel's lines in the order they were added: titles, and rows as "item=result".</summary>
        private string[] Rows(UserControl tab)
        {
            return Read(() => tab.Controls.Find("panJc", true)[0].Controls.Cast<Control>().Reverse().Select(c =>
                c is JcInfo row ? row.Controls.Find("labInfo", true)[0].Text + "=" + row.labJg.Text
                : c is JcTitle ? c.Controls.Find("labInfo", true)[0].Text : c.Text).ToArray());
        }

        [Fact]
        public void DiagnosisChecksKeyServiceAndCertificateThenRepairsPlugInAndIeSettings()
        {
            HttpServer service = new HttpServer();
            try
            {
                service.Start();
                undo.Add(service.Stop);
            }
            catch (Exception)
            {
                // a JalteNorService.exe that MainForm.StartRun started already answers on the port
            }
            Installed("SoftTokenRSA_is1");
            Installed("{00B6DFD2-A845-4F83-8470-93C73C3BF025}_is1");
            Installed("{C4A16E3A-4999-4828-8052-D4B87251917D}");
            Reg(Registry.ClassesRoot, @"WOW6432Node\CLSID\{D307DD68-2D7E-4EDE-943D-7A59C839740C}\InprocServer32", "", dir + "/CAControl.ocx");
            // component 2.5 is missing: repair downloads its installer
            Absent(Registry.LocalMachine, Uninstall + "{D150BEB1-9A02-4988-ACAE-5E16F535EC57}_is1");
            string installer = Application.StartupPath + "/chajian/4(1.0.0).exe";
            File.Delete(installer);
            Reg(Registry.CurrentUser, Ie + @"ZoneMap\Domains");
            Reg(Registry.CurrentUser, Ie + @"ZoneMap\RANGES");
            Registry.CurrentUser.DeleteSubKeyTree(Ie + @"ZoneMap\RANGES\127.0.0.1", false);
            Reg(Registry.CurrentUser, Ie + @"Zones\2", "1001", 1, "1004", 3, "1200", 0, "1201", 3, "1405", 0, "1406", 3, "1607", 3);
            // the key's own signing and encryption certificates, and one left from another key
            StoreCerts("rsa.p12", "rsa.enc.p12", "sm2.p12");

            UC_Yjjc yjjc = new UC_Yjjc();
            Start(yjjc);

            Assert.Equal(new[] {
                "UKey驱动相关检测", "RSA测试软证书=检测正常",
                "控件相关检测", "江苏公共资源CA控件=检测正常", "江苏公共资源CA服务=修复失败", "南京公共资源CA组件2.5=安装异常",
                "南京公共资源CA互联互通控件=检测正常", "南京公共资源CA互联互通服务=检测正常", "证书列表=检测正常", "证书有效期=检测正常",
                "数字签名=检测正常", "验证签名=检测正常", "残留证书=清理成功", "加密数据=检测正常", "解密数据=检测正常",
                "IE浏览器设置检测", "受信任站点=修复成功", "签名ActiveX控件=修复成功", "未签名ActiveX控件=修复成功",
                "运行ActiveX控件和插件=检测正常", "没有标记为安全的ActiveX控件进行初始化和脚本运行=修复成功",
                "对标记为可安全执行脚本的ActiveX控件执行脚本=检测正常", "通过域访问数据源设置不正确=修复成功", "跨域浏览子框架=修复成功" }, Rows(yjjc));
            Assert.Equal("重新检测", Read(() => yjjc.Controls.Find("btnJc", true)[0].Text));
            // the key's own certificates stay in the store, the other key's is removed
            Assert.Equal(new[] { "2A01", "2A02" }, StoreSerials().OrderBy(s => s));
            // the missing plug-in's installer came from the server and passed its MD5 check (it can't run here)
            Assert.Equal(CacheApi.GetPlugsList().data.Single(p => p.id == "4").fileHash, FileHelper.ComputeMD5(installer));
            // zone values and the trusted site (the server's address) written
            using (RegistryKey zone = Registry.CurrentUser.OpenSubKey(Ie + @"Zones\2"))
                Assert.All(new[] { "1001", "1004", "1200", "1201", "1405", "1406", "1607" }, v => Assert.Equal(0, zone.GetValue(v)));
            using (RegistryKey site = Registry.CurrentUser.OpenSubKey(Ie + @"ZoneMap\RANGES\127.0.0.1"))
            {
                Assert.Equal("127.0.0.1", site.GetValue(":Range"));
                Assert.Equal(2, site.GetValue("http"));
            }
        }

        [Fact]
        public void DiagnosisWithoutKeyAsksForItAndSkipsTheCertificateChecks()
        {
            Plugged(false);
            UC_Yjjc yjjc = new UC_Yjjc();
            Start(yjjc);

            string[] rows = Rows(yjjc);
            Assert.Equal(new[] { "UKey驱动相关检测", "UKey=请插入您的UKey", "控件相关检测" }, rows.Take(3));
            Assert.DoesNotContain(rows, r => r.StartsWith("证书列表"));
        }

        [Fact]
        public void SealToolsCheckShowsItsRowsAndOpensOnlyGroupsThatPassed()
        {
            Reg(Registry.ClassesRoot, @"WOW6432Node\CLSID\{7017318C-BC50-4DAF-9E4A-10AC8364C315}\InprocServer32", "", dir + "/eSign.dll");
            Installed("eSignClient");
            Reg(Registry.LocalMachine, @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v3.5", "Install", 1);
            Installed("iSignature 8.0");
            // the VC2013 runtime is missing
            Absent(Registry.LocalMachine, @"SOFTWARE\Classes\Installer\Dependencies\Microsoft.VS.VC_RuntimeAdditionalVSU_x86,v12");
            string installer = Application.StartupPath + "/chajian/8(1.0.0).exe";
            File.Delete(installer);

            UC_PDF pdf = new UC_PDF();
            Start(pdf);

            string[] rows = Rows(pdf);
            Assert.Equal(new[] {
                "南京公共资源云签章工具", "南京公共资源云签章工具=检测正常", "KGClientServer.exe=安装异常", "KGSignatureService.exe=检测异常",
                "江苏公共资源签章工具", ".NET Framework 3.5=检测正常" }, rows.Take(6));
            Assert.StartsWith("VC2013运行库=", rows[6]);
            Assert.Equal(new[] { "南京公共资源金格签章工具2.5", "南京公共资源金格签章工具2.5=检测正常" }, rows.Skip(7));
            // neither of the seal client's processes runs: its installer was fetched once, for the first row's repair
            Assert.Equal(CacheApi.GetPlugsList().data.Single(p => p.id == "8").fileHash, FileHelper.ComputeMD5(installer));
            // only the group whose checks all passed offers to open the sample PDF, with a button of the UI thread
            Control panJc = pdf.Controls.Find("panJc", true)[0];
            Func<string, Control> open = name => panJc.Controls[name].Controls.Find("picBtn", true)[0];
            Assert.Equal(new[] { false, false, true }, Read(() => new[] { "Seal1", "Seal2", "Seal3" }.Select(n => open(n).Visible).ToArray()));
            Assert.False(Read(() => open("Seal3").InvokeRequired));
        }

        [Fact]
        public void DownloadPlugReplacesAStaleInstallerWithOneThatPassesItsMd5()
        {
            ZhuShouApi.GetZhuShouNewPlugList();
            PlugsModel plug = CacheApi.GetPlugsList().data.Single(p => p.id == "3");
            string installer = Application.StartupPath + "/chajian/3(1.0.0).exe";
            Directory.CreateDirectory(Path.GetDirectoryName(installer));
            File.WriteAllText(installer, "an interrupted download");
            undo.Add(() => File.Delete(installer));
            JcInfo row = new JcInfo("江苏公共资源CA控件", "检测异常", 1);

            YjjcHelper.DownloadPlug(plug.id, row);

            Assert.Equal(plug.fileHash, FileHelper.ComputeMD5(installer));
            // the installer itself can't run here
            Assert.Equal("安装异常", row.labJg.Text);
            Assert.Empty(Program.configEntity.lisDown);
        }
    }
}
