using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using JalteNor.Api;
using JalteNor.Utilities;
using Xunit;

namespace JalteNor.Tests
{
    /// <summary>
    /// MainForm's USB detection (USBEventHandler → USBJc → home tab), with keys plugged and unplugged
    /// through the devices file that the System.Management stand-in watches.
    /// </summary>
    [Collection("UsbKey")]
    public class UsbDetectionTests : IClassFixture<CenterServerFixture>
    {
        private const string Mouse = @"{""PNPDeviceID"":""USB\\VID_046D&PID_C077\\5&1A2B""}";
        private readonly string sys = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86);
        private readonly string devices = Path.Combine(Path.GetTempPath(), "UsbDetectionTests_" + Guid.NewGuid().ToString("N") + ".json");
        private MainForm form;

        private void Plug(string device)
        {
            File.WriteAllText(devices, "[" + Mouse + (device == null ? "" : "," + device) + "]");
        }

        private T Read<T>(Func<T> read)
        {
            return (T)form.Invoke(read);
        }

        /// <summary>A control of the form, or of the home tab (added to the form by MainForm_Load).</summary>
        private Control Find(string name)
        {
            Control[] found = form.Controls.Find(name, true);
            return found.Length > 0 ? found[0] : form.uC_Home.Controls.Find(name, true)[0];
        }

        private bool Front(string name)
        {
            return Read(() => Find(name).Parent.Controls.GetChildIndex(Find(name)) == 0);
        }

        private void WaitFor(Func<bool> shown)
        {
            // the watcher checks the devices file every 3 s, then USBJc fetches the key types
            Stopwatch watch = Stopwatch.StartNew();
            while (!shown())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "home tab not updated");
                Thread.Sleep(200);
            }
        }

        private bool NoKey(string msg)
        {
            return Front("panNoKey") && Read(() => Find("labNoKey").Text) == msg;
        }

        private static void Click(Control c)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void PluggedKeyShowsOnHomeAndUnpluggedOrUnknownAsksForAKey()
        {
            foreach (string driver in new[] { "SoftTokenSKF_RSA.dll", "SoftTokenSKF_SM2.dll" })
                File.Copy(Path.Combine(CenterServerFixture.Stubs, "UsbKey", driver), sys + "\\" + driver, true);
            Plug(null);
            Environment.SetEnvironmentVariable("JALTENOR_DEVICES", devices);
            // what Program.Init caches before the form is built
            ZhuShouApi.GetZhuShouNewPlugList();
            ZhuShouApi.GetZhuShouJyxtList();
            Thread ui = new Thread(() =>
            {
                form = new MainForm();
                Application.Run(form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            try
            {
                SpinWait.SpinUntil(() => form != null && form.IsHandleCreated, 20000);
                // first scan (MainForm_Shown): only a mouse is plugged
                WaitFor(() => NoKey("请插入系统支持的UKey"));

                // the user is on another tab and closed the window to the tray
                form.Invoke(new Action(() => Click(Find("picYjjc"))));
                form.Invoke(new Action(() => Click(Find("picClose"))));
                Assert.False(Read(() => form.Visible));

                string token = Path.Combine(CenterServerFixture.Stubs, "UsbKey", "tokens", "rsa.p12").Replace("\\", "\\\\");
                Plug(@"{""PNPDeviceID"":""USB\\VID_A001&PID_0001\\RSA0001"",""token"":""" + token + @""",""pin"":""123456"",""serial"":""RSA0001""}");
                WaitFor(() => Front("panKey"));
                Assert.True(Read(() => form.Visible));
                Assert.True(Front("panHome"));
                Assert.Matches(@"^RSA测试软证书\s+驱动：RSA软证书驱动\s+(已安装|未安装|版本较低)\s*$", Read(() => Find("labDriver").Text));

                Plug(null);
                WaitFor(() => NoKey("请插入您的UKey"));

                Plug(@"{""PNPDeviceID"":""USB\\VID_1234&PID_5678\\6&2B3C""}");
                WaitFor(() => NoKey("请插入系统支持的UKey"));
            }
            finally
            {
                // the watchers would go on scanning for the later tests' devices files
                object helper = typeof(MainForm).GetField("watcherHelper", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                foreach (string name in new[] { "insertWatcher", "removeWatcher" })
                    ((ManagementEventWatcher)typeof(USBWatcherHelper).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(helper)).Stop();
                form.Invoke(new Action(() => { foreach (Form f in Application.OpenForms) { string t = f.GetType().FullName + "|" + f.Text; foreach (Control c in f.Controls) t += "|" + c.GetType().Name + ":" + c.Text; File.AppendAllText("/tmp/usb5/forms.txt", t + "\n"); } }));
                form.Invoke(new Action(form.Close));
                ui.Join();
                Environment.SetEnvironmentVariable("JALTENOR_DEVICES", null);
                File.Delete(devices);
            }
        }
    }
}
