/*
 * Switches start-at-logon for an application on or off, and reports it, through a named value
 * under the machine-wide Run key in HKEY_LOCAL_MACHINE. Both methods use the WOW6432Node branch of
 * Run on 64-bit Windows and the native Run key on 32-bit Windows, so SetAutoRun and IsAutoRun
 * always address the same key. The private constructor keeps the class from being instantiated.
 */
using System;

namespace JalteNor.Utilities
{
    /// <summary> 
    /// 系统帮助类 
    /// </summary> 
    public sealed class SystemHelper
    {

        #region 构造函数 
        /// <summary> 
        /// 系统帮助类构造函数 
        /// </summary> 
        private SystemHelper()
        {
        }
        #endregion

        #region 方法

        /// <summary> 
        /// 设置应用程序是否为开机启动 
        /// </summary> 
        /// <param name="strAppPath">应用程序执行路径</param> 
        /// <param name="strAppName">应用程序名称</param> 
        /// <param name="bIsAutoRun">是否开机启动该应用程序</param> 
        public static void SetAutoRun(string strAppPath, string strAppName, bool bIsAutoRun)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(strAppPath) ||
                    string.IsNullOrWhiteSpace(strAppName))
                {
                    // This is caught and logged below, like every failure in this method. An empty
                    // argument therefore leaves the registry unchanged and gives the caller no
                    // signal.
                    throw new Exception("应用程序路径或名称为空！");
                }
                // strAppPath is treated as relative to the startup folder: with startup folder D
                // and strAppPath a.exe the stored command is D\a.exe.
                strAppPath = System.Windows.Forms.Application.StartupPath + "\\" + strAppPath;
                Microsoft.Win32.RegistryKey localMachine = Microsoft.Win32.Registry.LocalMachine;
                var keyPath = "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Run";
                if (Environment.Is64BitOperatingSystem == false)
                {
                    keyPath = keyPath.Replace("WOW6432NODE\\", "");
                    keyPath = keyPath.Replace("WOW6432Node\\", "");
                }
                // CreateSubKey opens the key writable and creates it when missing; writing under
                // HKEY_LOCAL_MACHINE needs administrator rights, and a refusal is only logged.
                Microsoft.Win32.RegistryKey RK = localMachine.CreateSubKey(keyPath);
                if (bIsAutoRun)
                {
                    // An existing value with this name is overwritten.
                    RK.SetValue(strAppName, strAppPath);
                }
                else
                {
                    // Checked first because DeleteValue with a single argument throws when the
                    // name is absent.
                    if (RK.GetValue(strAppName) != null)
                    {
                        RK.DeleteValue(strAppName);
                    }
                }

                RK.Close();
                localMachine.Close();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("SetAutoRun", ex);
            }
        }

        /// <summary> 
        /// 判断应用程序是否为开机启动 
        /// </summary> 
        /// <param name="strAppName">应用程序名称</param> 
        /// <returns></returns> 
        public static bool IsAutoRun(string strAppName)
        {
            try
            {
                Microsoft.Win32.RegistryKey localMachine = Microsoft.Win32.Registry.LocalMachine;
                Microsoft.Win32.RegistryKey SoftWare = localMachine.OpenSubKey("SOFTWARE");
                var keyPath = "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Run";
                if (Environment.Is64BitOperatingSystem == false)
                {
                    keyPath = keyPath.Replace("WOW6432NODE\\", "");
                    keyPath = keyPath.Replace("WOW6432Node\\", "");
                }
                Microsoft.Win32.RegistryKey RegRun = localMachine.OpenSubKey(keyPath);
                // Any value stored under strAppName counts as enabled; its path is not compared
                // with the current install.
                var value = RegRun.GetValue(strAppName);
                SoftWare.Close();
                RegRun.Close();
                if (value == null)
                {
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                // Any failure, such as a missing Run key leaving RegRun null, finds no entry.
                return false;
            }

        }

        #endregion
    }
}
