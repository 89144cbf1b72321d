/*
 * A home page control with two full-size stacked panels, one saying no key is present and one
 * saying a key was found. It shows one of them by bringing it to the front. It also lists, for
 * each configured key, whether its driver is installed and new enough, reading the registry
 * through the plugin data in Program.configEntity.lisKey. Both public methods move themselves onto
 * the UI thread, so callers on other threads can call them directly.
 */
using System;
using System.Text;
using System.Windows.Forms;
using JalteNor.Model;
using JalteNor.Utilities;

namespace JalteNor.Main
{
    /// <summary>
    /// 首页：UKey状态
    /// </summary>
    public partial class UC_Home : UserControl
    {
        public UC_Home()
        {
            InitializeComponent();
            // Both panels fill the control, and the no-key panel starts in front until ShowPan
            // reports a key.
            panNoKey.BringToFront();
        }

        /// <summary>
        /// 显示面板，1：未插入系统支持的UKey（显示msg），3：已插入UKey。主窗体从USB事件线程调用。
        /// </summary>
        public void ShowPan(int index, string msg)
        {
            if (this.InvokeRequired)
            {
                // Invoke blocks the calling thread until the re-entered call has run on the UI
                // thread.
                this.Invoke(new Action(() => ShowPan(index, msg)));
                return;
            }
            // Any index other than 1 or 3 leaves the display unchanged.
            if (index == 1)
            {
                labNoKey.Text = msg;
                panNoKey.BringToFront();
            }
            else if (index == 3)
            {
                panKey.BringToFront();
            }
        }

        /// <summary>
        /// 显示已插入UKey的名称、驱动及驱动是否安装（同一键诊断的UKey驱动检测）
        /// </summary>
        public void ShowDriverInfo()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(ShowDriverInfo));
                return;
            }
            StringBuilder sb = new StringBuilder();
            foreach (InfoKeyModel key in Program.configEntity.lisKey)
            {
                PlugsModel plugs = key.plugs;
                string msg = "已安装";
                // A key with no plugin entry, or whose setup registry entry is absent, counts as
                // not installed, and no version check is made.
                if (plugs == null || !RegistryHelper.IsExsit(plugs.setup))
                {
                    msg = "未安装";
                }
                else if (!string.IsNullOrEmpty(plugs.versionpath))
                {
                    // versionpath holds a registry key and a value name joined by '@'; e.g.
                    // "Key@Ver" reads value Ver under Key.
                    string version = RegistryHelper.GetValue(plugs.versionpath.Split('@')[0], plugs.versionpath.Split('@')[1]);
                    Version installed;
                    Version required;
                    // If either version string fails to parse, the status stays installed; e.g.
                    // required 2.1 against installed 2.0.5 gives the low-version message.
                    if (Version.TryParse(version, out installed) && Version.TryParse(plugs.version, out required) && required > installed)
                    {
                        msg = "版本较低";
                    }
                }
                sb.AppendLine(key.keyName + "    驱动：" + (plugs == null ? "" : plugs.name) + "    " + msg);
            }
            labDriver.Text = sb.ToString();
        }
    }
}
