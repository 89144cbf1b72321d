using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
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
        private SynchronizationContext sync;

        private void Plug(string device)
        {
            File.WriteAllText(devices, "[" + Mouse + (device == null ? "" : "," + device) + "]");
        }

        /// <summary>Runs on the form's thread; a form stuck (as when shown from the watcher's thread) fails the test.</summary>
        private T Read<T>(Func<T> read)
        {
            IAsyncResult call = form.BeginInvoke(read);
            Assert.True(call.AsyncWaitHandle.WaitOne(10000), "the window does not answer");
            return (T)form.EndInvoke(call);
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

        /// <summary>Clicks c; gives whether the window is still visible.</summary>
        private bool Click(Control c)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { EventArgs.Empty });
            return form.Visible;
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
                sync = SynchronizationContext.Current;
                Application.Run(form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            try
            {
                SpinWait.SpinUntil(() => form != null && form.IsHandleCreated, 20000);
                // first scan (MainForm_Shown): only a mouse is plugged
                WaitFor(() => NoKey("请插入系统支持的UKey"));

                // the user is on another tab and closed the window to the tray
                Read(() => Click(Find("picYjjc")));
                Assert.False(Read(() => Click(Find("picClose"))));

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
                // bounded, so that a stuck window fails the test instead of hanging the run
                Task.Run(() =>
                {
                    // the watchers would go on scanning for the later tests' devices files
                    object helper = typeof(MainForm).GetField("watcherHelper", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                    foreach (string name in new[] { "insertWatcher", "removeWatcher" })
                        ((ManagementEventWatcher)typeof(USBWatcherHelper).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(helper)).Stop();
                    // first any message box that a tab left open (the test host's BaseDirectory has no trailing
                    // slash, so UC_ChaJian's page load warns), then the form's message loop
                    form.Invoke(new Action(() =>
                    {
                        foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                            f.Close();
                    }));
                    while (!ui.Join(300))
                        sync.Post(_ => Application.ExitThread(), null);
                }).Wait(20000);
                Environment.SetEnvironmentVariable("JALTENOR_DEVICES", null);
                File.Delete(devices);
            }
        }
    }
}
