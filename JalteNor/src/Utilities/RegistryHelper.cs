/*
 * Reads, tests and edits Windows registry keys and values under HKEY_LOCAL_MACHINE,
 * HKEY_CLASSES_ROOT and HKEY_CURRENT_USER through static methods. Most methods share one path
 * rule: on a 32-bit operating system the segments WOW6432Node\ and WOW6432NODE\ are cut from the
 * path, so a path written for the 32-bit view on 64-bit Windows reaches the native key there.
 * IsExsit and GetValue accept full paths with a hive prefix, strip that prefix and pick the hive;
 * GetValue hands the hive to GetLocalMachineValue as a type code. Most public methods catch
 * exceptions, log them and return a default, so failures show up as false or a fixed string
 * instead of an exception.
 */
using System;
using System.Collections.Generic;

namespace JalteNor.Utilities
{
    public class RegistryHelper
    {
        /// <summary>
        /// 判断驱动是否安装
        /// </summary>
        /// <param name="code">驱动版本</param>
        /// <returns></returns>
        public static bool DriverIsExsit(string code)
        {
            // Always builds a path under the WOW6432Node uninstall branch; on 32-bit Windows
            // LocalMachineIsExsit removes that segment, so code is then looked up under the native
            // Uninstall key. True only when a subkey named exactly code opens.
            return LocalMachineIsExsit("SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + code);
        }


        /// <summary>
        /// 获取ClassesRoot注册表值
        /// </summary>
        /// <param name="path"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetClassesRootValue(string path,string name)
        {
            string str = "";
            try
            {
                var Reg = Microsoft.Win32.Registry.ClassesRoot;
                // Only these two spellings are removed; any other casing of the segment passes
                // through unchanged. For example SOFTWARE\WOW6432Node\Classes\X becomes
                // SOFTWARE\Classes\X on 32-bit Windows.
                if (Environment.Is64BitOperatingSystem == false)
                {
                    path = path.Replace("WOW6432NODE\\", "");
                    path = path.Replace("WOW6432Node\\", "");
                }
                // OpenSubKey gives null for a missing key, which leaves the empty default; the
                // using declaration closes the key on every return path.
                using var myReg = Reg.OpenSubKey(path);
                if (myReg != null)
                {
                    if (myReg != null)
                    {
                        // If the key exists but holds no value called name, GetValue yields null
                        // and ToString throws; the catch logs it and the empty string is returned.
                        return myReg.GetValue(name).ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message, ex);
            }

            return str;
        }

        /// <summary>
        /// 判断是否存在
        /// </summary>
        /// <param name="path">完整路径：    HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\.NETFramework</param>
        /// <returns></returns>
        public static bool IsExsit(string path)
        {
            bool bResult = false;
            try
            {
                // Null or empty paths, and paths naming no handled hive such as HKEY_USERS, skip
                // every branch and return false.
                if (!string.IsNullOrEmpty(path))
                {
                    // The hive name is searched anywhere in the string, not only at the start, and
                    // only the prefix followed by a backslash is removed, so
                    // HKEY_LOCAL_MACHINE\SOFTWARE\X opens SOFTWARE\X under LocalMachine.
                    if (path.IndexOf("HKEY_LOCAL_MACHINE") > -1)
                    {
                        path = path.Replace("HKEY_LOCAL_MACHINE\\", "");
                        var Reg = Microsoft.Win32.Registry.LocalMachine;
                        if (Environment.Is64BitOperatingSystem == false)
                        {
                            path = path.Replace("WOW6432NODE\\", "");
                            path = path.Replace("WOW6432Node\\", "");
                        }
                        // Existence means the key opens for reading; a key that exists but refuses
                        // read access throws, which is logged and reported as false.
                        using var myReg = Reg.OpenSubKey(path);
                        if (myReg != null)
                        {
                            bResult = true;
                        }
                    }
                    else if (path.IndexOf("HKEY_CLASSES_ROOT") > -1)
                    {
                        path = path.Replace("HKEY_CLASSES_ROOT\\", "");
                        var Reg = Microsoft.Win32.Registry.ClassesRoot;
                        if (Environment.Is64BitOperatingSystem == false)
                        {
                            path = path.Replace("WOW6432NODE\\", "");
                            path = path.Replace("WOW6432Node\\", "");
                        }
                        using var myReg = Reg.OpenSubKey(path);
                        if (myReg != null)
                        {
                            bResult = true;
                        }
                    }
                    else if (path.IndexOf("HKEY_CURRENT_USER") > -1)
                    {
                        path = path.Replace("HKEY_CURRENT_USER\\", "");
                        var Reg = Microsoft.Win32.Registry.CurrentUser;
                        if (Environment.Is64BitOperatingSystem == false)
                        {
                            path = path.Replace("WOW6432NODE\\", "");
                            path = path.Replace("WOW6432Node\\", "");
                        }
                        using var myReg = Reg.OpenSubKey(path);
                        if (myReg != null)
                        {
                            bResult = true;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message, ex);
            }

            return bResult;
        }

        /// <summary>
        /// 判断注册表是否存在特定的值
        /// </summary>
        /// <param name="path"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetValue(string path, string name)
        {
            string str = "";
            try
            {
                // Type code for GetLocalMachineValue: 1 for HKEY_LOCAL_MACHINE and for any path
                // without a recognised prefix, 2 for HKEY_CLASSES_ROOT, 3 for HKEY_CURRENT_USER.
                var type = "1";
                if (path.IndexOf("HKEY_LOCAL_MACHINE") > -1)
                {
                    path = path.Replace("HKEY_LOCAL_MACHINE\\", "");
                }
                else if (path.IndexOf("HKEY_CLASSES_ROOT") > -1)
                {
                    path = path.Replace("HKEY_CLASSES_ROOT\\", "");
                    type = "2";
                }
                else if (path.IndexOf("HKEY_CURRENT_USER") > -1)
                {
                    path = path.Replace("HKEY_CURRENT_USER\\", "");
                    type = "3";
                }
                // GetLocalMachineValue handles its own exceptions and then returns 999.99; this
                // catch only sees errors from the prefix handling, such as a null path, and
                // returns the empty string.
                str = GetLocalMachineValue(path, name, type);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message, ex);
            }
            return str;
        }

        /// <summary>
        /// 判断本地注册表是否存在
        /// </summary>
        /// <param name="path">完整路径：    SOFTWARE\Microsoft\.NETFramework</param>
        /// <returns></returns>
        public static bool LocalMachineIsExsit(string path)
        {
            bool bResult = false;
            try
            {
                var Reg = Microsoft.Win32.Registry.LocalMachine;
                if (Environment.Is64BitOperatingSystem == false)
                {
                    path = path.Replace("WOW6432NODE\\", "");
                    path = path.Replace("WOW6432Node\\", "");
                }
                // The path is relative to HKEY_LOCAL_MACHINE and carries no hive prefix; true only
                // when the key opens.
                using var myReg = Reg.OpenSubKey(path);
                if (myReg != null)
                {
                    bResult = true;
                }

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message, ex);
            }

            return bResult;
        }
        /// <summary>
        /// 判断注册表是否存在
        /// </summary>
        /// <param name="path">完整路径：       SOFTWARE\Microsoft\.NETFramework</param>
        /// <returns></returns>
        public static bool ClassesRootIsExsit(string path)
        {
            bool bResult = false;
            try
            {
                var Reg = Microsoft.Win32.Registry.ClassesRoot;
                if (Environment.Is64BitOperatingSystem == false)
                {
                    path = path.Replace("WOW6432NODE\\", "");
                    path = path.Replace("WOW6432Node\\", "");
                }
                // Same test as LocalMachineIsExsit but rooted at HKEY_CLASSES_ROOT; the path must
                // carry no hive prefix.
                using var myReg = Reg.OpenSubKey(path);
                if (myReg != null)
                {
                    bResult = true;
                }

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message, ex);
            }

            return bResult;
        }

        /// <summary>
        /// 获取本地注册表值
        /// </summary>
        /// <param name="path"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetLocalMachineValue(string path, string name,string type = "1")
        {
            string str = "";
            try
            {
                // Any type other than 2 or 3, including the default 1, reads from
                // HKEY_LOCAL_MACHINE.
                var reg = Microsoft.Win32.Registry.LocalMachine;
                if(type == "2")
                {
                    reg = Microsoft.Win32.Registry.ClassesRoot;
                }
                else if (type == "3")
                {
                    reg = Microsoft.Win32.Registry.CurrentUser;
                }
                if (Environment.Is64BitOperatingSystem == false)
                {
                    path = path.Replace("WOW6432NODE\\", "");
                    path = path.Replace("WOW6432Node\\", "");
                }
                using var myReg = reg.OpenSubKey(path);
                if (myReg != null)
                {
                    // A missing value makes ToString throw, which sends control to the catch
                    // below.
                    return myReg.GetValue(name).ToString();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("GetLocalMachineValue：" + ex.Message, ex);
                // Failures return the fixed string 999.99, while a key that does not exist returns
                // the empty string, so the two outcomes stay distinct for callers.
                str = "999.99";
            }
            return str;
        }

        /// <summary>
        /// 判断本地注册表是否存在特定的值
        /// </summary>
        /// <param name="path"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool LocalMachineValueIsExsit(string path, string name,string value)
        {
            bool bResult = false;
            try
            {
                var Reg = Microsoft.Win32.Registry.LocalMachine;
                if (Environment.Is64BitOperatingSystem == false)
                {
                    path = path.Replace("WOW6432NODE\\", "");
                    path = path.Replace("WOW6432Node\\", "");
                }
                using var myReg = Reg.OpenSubKey(path);
                if (myReg != null)
                {
                    // Compares the value's string form to value with ordinal, case-sensitive
                    // equality, so a DWORD of 1 matches only the string 1. A missing value throws
                    // in ToString and yields false.
                    if (myReg.GetValue(name).ToString() == value)
                    {
                        bResult = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("LocalMachineValueIsExsit：" + ex.Message, ex);
            }

            return bResult;
        }

        /// <summary>
        /// 删除本地注册表特定值
        /// </summary>
        /// <param name="path"></param>
        /// <param name="lisName"></param>
        /// <returns></returns>
        public static bool DelLocalMachineValue(string path, List<string> lisName)
        {
            bool bResult = false;
            try
            {
                var Reg = Microsoft.Win32.Registry.LocalMachine;
                if (Environment.Is64BitOperatingSystem == false)
                {
                    path = path.Replace("WOW6432NODE\\", "");
                    path = path.Replace("WOW6432Node\\", "");
                }
                // Opened writable because DeleteValue needs write access; a missing key gives null
                // and skips the loop.
                using var myReg = Reg.OpenSubKey(path, true);
                if (myReg != null)
                {
                    foreach (var item in lisName)
                    {
                        // The false argument makes DeleteValue skip names that are not present
                        // instead of throwing, so lisName may list values that do not exist.
                        myReg.DeleteValue(item, false);
                    }
                }
                // True whenever no exception occurs, including when the key was missing and
                // nothing was deleted.
                bResult = true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("注册表修复异常：" + ex.Message, ex);
            }

            return bResult;
        }

        /// <summary>
        /// 清除注册信任站点
        /// </summary>
        /// <returns></returns>
        public static bool DelZoneMap()
        {
            bool bResult = false;
            try
            {
                // The marker file ZoneMap2.ini in the startup folder makes the reset happen once
                // per install folder: while it exists nothing is touched and false is returned.
                if(!System.IO.File.Exists(System.Windows.Forms.Application.StartupPath+ "\\ZoneMap2.ini"))
                {

                    Microsoft.Win32.RegistryKey currentUser = Microsoft.Win32.Registry.CurrentUser;   //HKEY_CURRENT_USER
                    using Microsoft.Win32.RegistryKey internetKey = currentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\ZoneMap", true);
                    // A missing ZoneMap key leaves internetKey null, so this throws and is logged;
                    // the marker is then not written and the next call tries again.
                    foreach (string s in internetKey.GetSubKeyNames())
                    {
                        // Matched case-insensitively, so Domains and Ranges are removed together
                        // with all their subkeys whatever their casing.
                        if (s.ToLower() == "Domains".ToLower() || s.ToLower() == "Ranges".ToLower())
                        {
                            internetKey.DeleteSubKeyTree(s);
                        }
                    }
                    // Recreates both keys empty, keeping the ZoneMap layout in place with no
                    // entries.
                    internetKey.CreateSubKey("Domains");
                    internetKey.CreateSubKey("Ranges");
                    internetKey.Close();
                    currentUser.Close();
                    bResult = true;
                    // The marker is written only after the registry work succeeded; the stream
                    // from Create is closed at once so the file is not held open.
                    System.IO.File.Create(System.Windows.Forms.Application.StartupPath + "\\ZoneMap2.ini").Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("信任站点注册表删除异常：" + ex.Message, ex);
            }

            return bResult;
        }

        /// <summary>
        /// Writes value as a REG_DWORD under HKEY_CURRENT_USER\registerPath, creating the key when
        /// absent. value must convert to a 32-bit integer, otherwise SetValue throws and false is
        /// returned.
        /// </summary>
        public static bool ModifyCurrentUserRegistryKey(string registerPath, string key, string value)
        {
            Microsoft.Win32.RegistryKey registryCurrentUser = null;
            Microsoft.Win32.RegistryKey subKey = null;
            try
            {
                registryCurrentUser = Microsoft.Win32.Registry.CurrentUser;
                subKey = GetSubKey(registryCurrentUser, registerPath);
                if (subKey != null)
                {
                    subKey.SetValue(key, value, Microsoft.Win32.RegistryValueKind.DWord);
                    // The subkey from GetSubKey is owned by this method, so it is closed here and
                    // again on the error path.
                    subKey.Close();
                    subKey.Dispose();
                }
            }
            catch (Exception)
            {
                subKey?.Close();
                subKey?.Dispose();
                return false;
            }
            registryCurrentUser?.Close();
            registryCurrentUser?.Dispose();
            return true;
        }

        /// <summary>
        /// Returns a writable key, opening it when present and otherwise creating the whole path
        /// with read-write rights; the caller must close it.
        /// </summary>
        private static Microsoft.Win32.RegistryKey GetSubKey(Microsoft.Win32.RegistryKey currentUserKey, string registerPath)
        {
            var subKey = currentUserKey.OpenSubKey(registerPath, true);
            if (subKey == null)
            {
                subKey = currentUserKey.CreateSubKey(registerPath, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);
            }
            return subKey;
        }
    }
}
