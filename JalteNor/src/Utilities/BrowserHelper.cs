/*
 * Opens a URL in Chrome, Firefox, Internet Explorer or the system's default http handler, and
 * writes the per-process registry values that choose which IE engine a hosted WebBrowser control
 * emulates. The open methods fall back to each other. Chrome and Firefox fall back to IE when
 * their install key exists but no process is returned, and to the default browser otherwise or on
 * any exception. The default-browser path falls back to IE on an exception, and IE, when no
 * executable is found, offers to open a download page through the default browser.
 * SetWebBrowserFeatures uses GetEmulationMode to turn a major version into the registry DWORD, and
 * GetBrowserVersion reads the installed IE major version from HKLM.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace JalteNor.Utilities
{
    public class BrowserHelper
    {
        /// <summary>
        /// 打开浏览器
        /// </summary>
        /// <param name="url"></param>
        public static void OpenBrowserUrl(string url)
        {
            // Both branches start chrome.exe by name; the install key only decides the fallback
            // used when Process.Start returns null (IE if the key exists, the default browser if
            // not). If chrome.exe cannot be started at all, Process.Start throws and the catch
            // opens the default browser instead.
            try
            {
                string key = @"SOFTWARE\Wow6432Node\Google\Chrome"; //64位剔除Wow6432Node
                // A 4-byte IntPtr means a 32-bit process, so the key without Wow6432Node is read;
                // a 64-bit process reads the Wow6432Node path.
                if (IntPtr.Size == 4)
                {
                    key = @"SOFTWARE\Google\Chrome";
                }

                RegistryKey rk = Registry.LocalMachine.OpenSubKey(key);
                if (rk != null)
                {
                    // Process.Start returns null when no new process resource was started, for
                    // example when an existing process is reused.
                    var process = Process.Start("chrome.exe", url);
                    if (process == null)
                    {
                        OpenIe(url);
                    }
                }
                else
                {
                    var process = Process.Start("chrome.exe", url);
                    if (process == null)
                    {
                        OpenDefaultBrowserUrl(url);
                    }
                }
            }
            catch
            {
                OpenDefaultBrowserUrl(url);
            }
        }

        /// <summary>
        /// 打开Ie浏览器
        /// </summary>
        /// <param name="url"></param>
        public static void OpenIe(string url)
        {
            try
            {
                // IE is started by name first; only when that throws is the error shown to the
                // user and the two fixed install paths tried.
                Process.Start("iexplore.exe", url);//打开IE浏览器。
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                try
                {
                    // The 64-bit Program Files path is checked before the x86 one, and the first
                    // existing file is started directly, without the shell and with no window.
                    if (File.Exists(@"C:\Program Files\Internet Explorer\iexplore.exe"))
                    {
                        var info = new ProcessStartInfo
                                       {
                                           FileName = @"C:\Program Files\Internet Explorer\iexplore.exe",
                                           Arguments = url,
                                           UseShellExecute = false,
                                           CreateNoWindow = true
                                       };
                        Process.Start(info);
                    }
                    else if (File.Exists(@"C:\Program Files (x86)\Internet Explorer\iexplore.exe"))
                    {
                        var info = new ProcessStartInfo
                                       {
                                           FileName =
                                               @"C:\Program Files (x86)\Internet Explorer\iexplore.exe",
                                           Arguments = url,
                                           UseShellExecute = false,
                                           CreateNoWindow = true
                                       };
                        Process.Start(info);
                    }
                    else
                    {
                        // Only a Yes answer opens the download page; No and Cancel end the call
                        // with nothing opened. The page goes through OpenDefaultBrowserUrl, which
                        // itself falls back to OpenIe on an exception.
                        if (MessageBox.Show(@"系统未安装IE浏览器，是否下载安装？", null, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            OpenDefaultBrowserUrl(@"http://windows.microsoft.com/zh-cn/internet-explorer/download-ie");
                        }
                    }
                }
                catch (Exception ex1)
                {
                    MessageBox.Show(ex1.Message);
                }
            }
        }

        /// <summary>
        /// 打开默认浏览器
        /// </summary>
        /// <param name="url"></param>
        public static void OpenDefaultBrowserUrl(string url)
        {
            try
            {
                using RegistryKey key2 = Registry.ClassesRoot.OpenSubKey(@"http\shell\open\command\"); // 取出打开网页的默认浏览器
                if (key2 != null)
                {
                    // The default value of HKCR\http\shell\open\command is the command line of the
                    // registered http handler, and the executable path is cut out of it on the
                    // assumption that it starts with a quote. For a quoted C:\b\x.exe followed by
                    // arguments, ".exe" is found at index 7, and Substring(1, 10) yields
                    // C:\b\x.exe without the leading quote.
                    string s = key2.GetValue("").ToString();
                    int i = s.IndexOf(".exe", StringComparison.Ordinal);
                    // The upper-case search is a second try because an Ordinal IndexOf is
                    // case-sensitive; mixed case such as .Exe matches neither search.
                    if (i == -1) i = s.IndexOf(".EXE", StringComparison.Ordinal);
                    string newStr = s.Substring(1, i + 3) ;//截取默认浏览器路径字符串
                    var process = Process.Start(newStr, url); //打开浏览器       
                    if (process == null)
                    {
                        // When the handler returns no process, explorer.exe is given the URL, and
                        // as a last step the URL itself is passed to the shell.
                        process = Process.Start("explorer.exe", url);
                        if (process == null)
                        {
                            Process.Start(url);
                        }
                    }
                }
                else
                {
                    var process = Process.Start("explorer.exe", url);
                    if (process == null)
                    {
                        Process.Start(url);
                    }
                }
            }
            catch
            {
                // Any exception above, including one from a missing registry value or from the
                // path cut, ends in OpenIe.
                OpenIe(url);
            }
        }

        /// <summary>
        /// 打开火狐浏览器
        /// </summary>
        /// <param name="url"></param>
        public static void OpenFireFox(string url)
        {
            // Mirrors OpenBrowserUrl with firefox.exe and the Mozilla Firefox install key. It
            // falls back to IE when the key exists and no process is returned, and to the default
            // browser when the key is absent or on an exception.
            try
            {
                string key = @"SOFTWARE\Wow6432Node\Mozilla\Mozilla Firefox"; //64位剔除Wow6432Node
                if (IntPtr.Size == 4)
                {
                    key = @"SOFTWARE\Mozilla\Mozilla Firefox";
                }

                RegistryKey rk = Registry.LocalMachine.OpenSubKey(key);
                if (rk != null)
                {
                    var process = Process.Start("firefox.exe", url);
                    if (process == null)
                    {
                        OpenIe(url);
                    }
                }
                else
                {
                    var process = Process.Start("firefox.exe", url);
                    if (process == null)
                    {
                        OpenDefaultBrowserUrl(url);
                    }
                }
            }
            catch
            {
                OpenDefaultBrowserUrl(url);
            }
        }

         /// <summary>
         /// 设置页面兼容模式
         /// </summary>
         /// <param name="ieVersion"></param>
         /// C#调用webbrowser加载js时，JS代码"document.documentMode"默认结果为7，要让该值为9/10/11，就必须编辑注册表。
         /// HKEY_CURRENT_USER\Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION下新建DWORD项，内容为你的exe文件名，
         /// 如quickdm210.exe，1', '关键字值的改变在下一次启动应用程序时生效,设此为9000。
         /// DWORD值设置： Internet Explorer 7是7000　Internet Explorer 8是8000　internet Explorer 9是9000　Internet Explorer 10是10000　Internet Explorer 11是11000　
         public static string SetWebBrowserFeatures(int ieVersion)
         {
             // Returns the empty string both on success and when called at design time
             // (LicenseManager reports a non-Runtime mode). After an exception it logs and returns
             // an error message, so a non-empty result is the only failure signal.
             string resVal = "";
             try
             {
                 // FeatureControl settings are per-process
                 if (LicenseManager.UsageMode != LicenseUsageMode.Runtime)
                     return resVal;

                 // get the exe name e.g. app.exe
                 var fileName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);

                 // GetEmulationMode maps the requested major version to the DWORD, e.g. 9 becomes
                 // 9000. Both values are stored under the current process's exe file name, and
                 // Registry.SetValue creates the FeatureControl subkeys if they are missing.
                 var val = GetEmulationMode(ieVersion);
                 string regPath = @"HKEY_CURRENT_USER\Software\Microsoft\Internet Explorer\Main\FeatureControl\";
                 //Webbrowser控件使用的版本设置 
                 Registry.SetValue(regPath + "FEATURE_BROWSER_EMULATION", fileName, val, RegistryValueKind.DWord);
                 Registry.SetValue(regPath + "FEATURE_ENABLE_CLIPCHILDREN_OPTIMIZATION", fileName, 1, RegistryValueKind.DWord);
             }
             catch (Exception ex)
             {
                 resVal = "注册表设置异常：" + ex.Message;
                 LogHelper.WriteLog("SetWebBrowserFeatures", ex);
             }
             return resVal;
         }

        /// <summary>
        /// 获取ie浏览器版本
        /// </summary>
        /// <returns></returns>
        public static int GetBrowserVersion()
        {
            // Reads svcVersion first and falls back to Version only when it is absent, then parses
            // the major part before the first dot, so "11.0.9600.19036" yields 11. A missing
            // value, an unparsable major part (left at 0) or a major below 7 throws
            // ApplicationException. The HKLM Internet Explorer key is dereferenced directly, so it
            // must exist.
            int browserVersion = 0;
            using (var ieKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer",
                Microsoft.Win32.RegistryKeyPermissionCheck.ReadSubTree,
                System.Security.AccessControl.RegistryRights.QueryValues))
            {
                var value = ieKey.GetValue("svcVersion");
                if (null == value)
                {
                    value = ieKey.GetValue("Version");
                    if (null == value) throw new ApplicationException("Microsoft Internet Explorer is required!");
                }
                int.TryParse(value.ToString().Split('.')[0], out browserVersion);
            }
            if (browserVersion < 7)
            {
                throw new ApplicationException("不支持的浏览器版本!");
            }
            return browserVersion;
        }

        public static uint GetEmulationMode(int browserVersion)
        {
            // Versions 7 to 11 map to the version times 1000 (8 gives 8000); any other number,
            // such as 6 or 12, keeps the 11000 default.
            uint val = 11000;
            switch (browserVersion)
            {
                case 7:
                    val = 7000;
                    break;
                case 8:
                    val = 8000;
                    break;
                case 9:
                    val = 9000;
                    break;
                case 10:
                    val = 10000;
                    break;
                case 11:
                    val = 11000;
                    break;
            }
            return val;
        }
    }
}
