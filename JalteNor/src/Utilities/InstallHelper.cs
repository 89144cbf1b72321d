/*
 * Starts installers and msiexec as child processes, waits for them to exit and turns the exit code
 * into a result. The two msi methods build an msiexec command line and share RunMsiExec.
 * RunMsiExec returns a Hashtable with ExitCode and Message and also writes the same message into
 * strInfo. Failures to start are logged through LogHelper and reported as false, or as exit code
 * -1.
 */
using System;
using System.Collections;
using System.Diagnostics;

namespace JalteNor.Utilities
{
    /// <summary>
    /// 安装程序操作类
    /// </summary>
    public class InstallHelper
    {
        /// <summary>
        /// 默认方式安装：运行安装程序并等待结束
        /// </summary>
        /// <param name="filePath">安装程序路径</param>
        /// <returns></returns>
        public static bool Install4Default(string filePath)
        {
            try
            {
                // If Process.Start returns null, WaitForExit throws, and the catch turns that into
                // false.
                using (Process process = Process.Start(filePath))
                {
                    process.WaitForExit();
                    // Only exit code 0 counts here, whereas RunMsiExec also reports 3010 as
                    // success.
                    return process.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("Install4Default：" + filePath + " " + ex.Message, ex);
                return false;
            }
        }

        /// <summary>
        /// msi安装
        /// </summary>
        /// <param name="msiPath">msi安装包路径</param>
        /// <param name="arguments">附加参数</param>
        /// <param name="strInfo">安装结果说明</param>
        /// <returns>ExitCode：msiexec退出码；Message：结果说明</returns>
        public static Hashtable Install4MicrosoftWindowsInstaller(string msiPath, string arguments, ref string strInfo)
        {
            // The package path is quoted. /qn runs with no UI and /norestart suppresses reboots.
            // The caller's extra arguments are appended unchanged.
            return RunMsiExec("/i \"" + msiPath + "\" /qn /norestart " + arguments, ref strInfo);
        }

        /// <summary>
        /// msi卸载
        /// </summary>
        /// <param name="msiPath">msi安装包路径（调用方均传空串，按产品代码卸载）</param>
        /// <param name="productCode">产品代码，如{A5DEC20D-1893-46AD-84F1-72431B06DBD7}</param>
        /// <param name="strInfo">卸载结果说明</param>
        /// <returns>ExitCode：msiexec退出码；Message：结果说明</returns>
        public static Hashtable Uninstall4MicrosoftWindowsInstaller(string msiPath, string productCode, ref string strInfo)
        {
            return RunMsiExec("/x " + productCode + " /qn /norestart", ref strInfo);
        }

        /// <summary>
        /// 是否安装了.NET Framework 3.5
        /// </summary>
        /// <returns></returns>
        public static bool IsNet35Installed()
        {
            return RegistryHelper.LocalMachineValueIsExsit(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v3.5", "Install", "1");
        }

        private static Hashtable RunMsiExec(string arguments, ref string strInfo)
        {
            Hashtable result = new Hashtable();
            // -1 stays when msiexec could not be started, so the Hashtable then pairs -1 with the
            // exception message.
            int exitCode = -1;
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo("msiexec.exe", arguments);
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                using (Process process = Process.Start(startInfo))
                {
                    process.WaitForExit();
                    exitCode = process.ExitCode;
                }
                // 3010: success, a restart is required.
                strInfo = (exitCode == 0 || exitCode == 3010) ? "成功" : "失败，错误码：" + exitCode;
            }
            catch (Exception ex)
            {
                strInfo = ex.Message;
                LogHelper.WriteLog("msiexec " + arguments + "：" + ex.Message, ex);
            }
            // Callers read the results back under the keys "ExitCode" (a boxed int) and "Message".
            result.Add("ExitCode", exitCode);
            result.Add("Message", strInfo);
            return result;
        }
    }
}
