/*
 * Wraps System.Diagnostics.Process for four jobs: finding, killing and starting programs,
 * registering COM libraries through regsvr32, and feeding commands to a hidden cmd.exe.
 * RegisterDll and UninstallDll go through SilentInstall, which waits and maps exit code 0 to true.
 * The name-checking StartProcess overload consults IsExsitProcess before deferring to the
 * path-only overload. Errors are logged through LogHelper and become false or, in RunCMDCommand,
 * the exception message as output.
 */
using System;
using System.Diagnostics;

namespace JalteNor.Utilities
{
    /// <summary>
    /// 进程操作类
    /// </summary>
    public class ProcessHelper
    {
        /// <summary>
        /// 判断进程是否存在
        /// </summary>
        /// <param name="processName">进程名（不带.exe）</param>
        /// <returns></returns>
        public static bool IsExsitProcess(string processName)
        {
            // GetProcessesByName matches names without extension on the local machine, so a name
            // ending in ".exe" finds nothing.
            return Process.GetProcessesByName(processName).Length > 0;
        }

        /// <summary>
        /// 结束进程
        /// </summary>
        /// <param name="processName">进程名，可带.exe</param>
        public static void KillProcess(string processName)
        {
            try
            {
                // Callers pass the name with or without ".exe"; process names carry none.
                if (processName.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                {
                    // For example, "setup.EXE" becomes "setup"; the check ignores case.
                    processName = processName.Substring(0, processName.Length - 4);
                }
                foreach (Process process in Process.GetProcessesByName(processName))
                {
                    // Each process gets up to three seconds to exit. An exception on any process
                    // jumps to the catch, so processes later in the array are left running.
                    process.Kill();
                    process.WaitForExit(3000);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("KillProcess：" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 注册dll/ocx
        /// </summary>
        /// <param name="dllPath"></param>
        /// <returns></returns>
        public static bool RegisterDll(string dllPath)
        {
            // /s suppresses regsvr32's dialogs. SilentInstall waits with a hidden window, so true
            // means regsvr32 exited with 0.
            return SilentInstall("regsvr32.exe", "/s \"" + dllPath + "\"", true, false);
        }

        /// <summary>
        /// 卸载dll/ocx
        /// </summary>
        /// <param name="dllPath"></param>
        /// <returns></returns>
        public static bool UninstallDll(string dllPath)
        {
            // /u unregisters instead of registering; the result is read the same way as in
            // RegisterDll.
            return SilentInstall("regsvr32.exe", "/u /s \"" + dllPath + "\"", true, false);
        }

        /// <summary>
        /// 执行cmd命令
        /// </summary>
        /// <param name="output">命令输出</param>
        /// <param name="commands">命令列表</param>
        public static void RunCMDCommand(out string output, string[] commands)
        {
            output = "";
            try
            {
                using (Process process = new Process())
                {
                    process.StartInfo.FileName = "cmd.exe";
                    process.StartInfo.UseShellExecute = false;
                    // Commands go in through standard input. The trailing "exit" makes cmd end,
                    // without which ReadToEnd would block forever.
                    process.StartInfo.RedirectStandardInput = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.CreateNoWindow = true;
                    process.Start();
                    foreach (string command in commands)
                    {
                        process.StandardInput.WriteLine(command);
                    }
                    process.StandardInput.WriteLine("exit");
                    // Output is read fully before WaitForExit, so a full output pipe cannot stall
                    // cmd. Standard error is not redirected, so error text is not in output.
                    output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                output = ex.Message;
                LogHelper.WriteLog("RunCMDCommand：" + ex.Message, ex);
            }
        }

        /// <summary>
        /// 静默安装（或运行卸载程序）
        /// </summary>
        /// <param name="filePath">安装程序路径</param>
        /// <param name="arguments">安装参数</param>
        /// <param name="isWait">是否等待结束</param>
        /// <param name="showWindow">是否显示窗口</param>
        /// <returns>启动成功且（等待时）退出码为0返回true</returns>
        public static bool SilentInstall(string filePath, string arguments, bool isWait, bool showWindow)
        {
            try
            {
                // Uninstall strings read from the registry may come quoted.
                ProcessStartInfo startInfo = new ProcessStartInfo(filePath.Trim('"'), arguments);
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = !showWindow;
                startInfo.WindowStyle = showWindow ? ProcessWindowStyle.Normal : ProcessWindowStyle.Hidden;
                using (Process process = Process.Start(startInfo))
                {
                    // Without waiting, true only means the process started; its exit code is never
                    // seen.
                    if (isWait)
                    {
                        process.WaitForExit();
                        return process.ExitCode == 0;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("SilentInstall：" + filePath + " " + ex.Message, ex);
                return false;
            }
        }

        /// <summary>
        /// 启动进程（同名进程已在运行时不再启动）
        /// </summary>
        /// <param name="processName">进程名</param>
        /// <param name="filePath">程序路径</param>
        /// <param name="windowStyle">窗口样式</param>
        /// <returns></returns>
        public static bool StartProcess(string processName, string filePath, ProcessWindowStyle windowStyle)
        {
            // A running process with this name counts as success, whatever file it was started
            // from.
            if (IsExsitProcess(processName))
            {
                return true;
            }
            return StartProcess(filePath, windowStyle);
        }

        /// <summary>
        /// 启动进程
        /// </summary>
        /// <param name="filePath">程序路径</param>
        /// <param name="windowStyle">窗口样式</param>
        /// <returns></returns>
        public static bool StartProcess(string filePath, ProcessWindowStyle windowStyle)
        {
            try
            {
                // UseShellExecute keeps its default of true on .NET Framework, so WindowStyle is
                // honoured and any file the shell can open may be passed.
                ProcessStartInfo startInfo = new ProcessStartInfo(filePath);
                startInfo.WindowStyle = windowStyle;
                Process.Start(startInfo);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("StartProcess：" + filePath + " " + ex.Message, ex);
                return false;
            }
        }
    }
}
