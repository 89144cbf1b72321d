using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using JalteNor.Main;
using JalteNor.Utilities;
using Xunit;

namespace JalteNor.Tests
{
    /// <summary>
    /// The program started as Program.Main starts it: settings and cached lists (Program.Init), then
    /// MainForm in a message loop.
    /// </summary>
    [Collection("UsbKey")]
    public class MainFormTests : IClassFixture<CenterServerFixture>
    {
        private MainForm form;

        public MainFormTests()
        {
            // Under Mono the test domain's BaseDirectory lacks the trailing '/' that the program's has;
            // UC_ChaJian appends "h5/js/..." to it and would stop at a warning box.
            AppDomainSetup setup = (AppDomainSetup)typeof(AppDomain).GetMethod("getSetup", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(AppDomain.CurrentDomain, null);
            setup.ApplicationBase = setup.ApplicationBase.TrimEnd('/') + "/";
        }

        private T Read<T>(Func<T> read)
        {
            return (T)form.Invoke(read);
        }

        private Control Find(string name)
        {
            return form.Controls.Find(name, true)[0];
        }

        private static void Click(Control c)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { EventArgs.Empty });
        }

        private ToolStripItem TrayItem(string text)
        {
            NotifyIcon icon = (NotifyIcon)typeof(MainForm).GetField("notifyIcon1", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            return icon.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == text);
        }

        [Fact]
        public void StartsWithSixTabsEachShowingItsScreenAndTheTrayMenuShowsAndExits()
        {
            // a USB mouse is plugged, no key
            string devices = Path.Combine(Path.GetTempPath(), "MainFormTests.devices.json");
            File.WriteAllText(devices, @"[{""PNPDeviceID"":""USB\\VID_046D&PID_C077\\5&1A2B3C4D&0&1""}]");
            Environment.SetEnvironmentVariable("JALTENOR_DEVICES", devices);
            Program.Init();
            ManualResetEvent shown = new ManualResetEvent(false);
            Thread ui = new Thread(() =>
            {
                form = new MainForm();
                form.Shown += (s, e) => shown.Set();
                Application.Run(form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            try
            {
                Assert.True(shown.WaitOne(20000));
                Assert.Equal("南京公共资源交易", Read(() => Find("labAppTitle").Text));
                Assert.Equal("CA互联互通助手", Read(() => Find("labAPPNAME").Text));
                Assert.Equal("当前版本：1.0.1", Read(() => Find("lblVersion").Text));
                // the first scan (MainForm_Shown) has ended on the home tab
                Assert.True(SpinWait.SpinUntil(() => Read(() => form.uC_Home.Controls.Find("labNoKey", true)[0].Text) == "请插入系统支持的UKey", 20000));

                // each header tab brings its panel to the front, holding its screen
                var tabs = new[] {
                    Tuple.Create("picYjjc", "panYjjc", typeof(UC_Yjjc)), Tuple.Create("picJyxt", "panJyxt", typeof(UC_ChaJian)),
                    Tuple.Create("picQzyy", "panQzyy", typeof(UC_PDF)), Tuple.Create("picHelp", "panHelp", typeof(UC_Help)),
                    Tuple.Create("picJH", "panJH", typeof(UC_JHNew)), Tuple.Create("picHome", "panHome", typeof(UC_Home)) };
                foreach (var tab in tabs)
                {
                    form.Invoke(new Action(() => Click(Find(tab.Item1))));
                    Control pan = Find(tab.Item2);
                    Assert.Equal(0, Read(() => pan.Parent.Controls.GetChildIndex(pan)));
                    Assert.IsType(tab.Item3, Read(() => pan.Controls[0]));
                }

                // closed to the tray, shown again from its menu, then ended from it
                form.Invoke(new Action(() => Click(Find("picClose"))));
                Assert.False(Read(() => form.Visible));
                form.Invoke(new Action(() => TrayItem("显示主界面").PerformClick()));
                Assert.True(Read(() => form.Visible));
                form.Invoke(new Action(() => TrayItem("退出").PerformClick()));
                Assert.True(ui.Join(10000));
                Assert.True(form.IsDisposed);
            }
            finally
            {
                Environment.SetEnvironmentVariable("JALTENOR_DEVICES", null);
                // the USB watchers would go on scanning for the later tests' devices files
                object helper = typeof(MainForm).GetField("watcherHelper", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                foreach (string name in new[] { "insertWatcher", "removeWatcher" })
                    ((ManagementEventWatcher)typeof(USBWatcherHelper).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(helper))?.Stop();
                if (ui.IsAlive)
                {
                    form.Invoke(new Action(form.Close));
                    ui.Join();
                }
            }
        }
    }
}
