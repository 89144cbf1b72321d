/*
 * Appends timestamped lines to a per-day file in the Log folder under the application base
 * directory. All public overloads go through Write at level INFO, except the Exception overload,
 * which writes ERROR and adds the exception's full text on a new line.
 */
using System;
using System.IO;

namespace JalteNor.Utilities
{
    /// <summary>
    /// 日志：写到程序目录下 Log\yyyy-MM-dd.log（JalteNor 与 GGZYCryptLib 共用）
    /// </summary>
    public static class LogHelper
    {
        private static readonly object locker = new object();

        public static void WriteLog(string msg)
        {
            Write("INFO", msg);
        }

        public static void WriteLog(string msg, string source)
        {
            Write("INFO", source + " " + msg);
        }

        public static void WriteLog(string msg, Exception ex)
        {
            Write("ERROR", msg + Environment.NewLine + ex);
        }

        public static void ShowMsg(string msg)
        {
            Write("INFO", msg);
        }

        public static void WriteMsg(string msg)
        {
            Write("INFO", msg);
        }

        private static void Write(string level, string msg)
        {
            try
            {
                string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
                // The lock serialises writers in this process, so two threads cannot interleave
                // their lines or race on creating the folder.
                lock (locker)
                {
                    Directory.CreateDirectory(dir);
                    // The file name comes from the current date, so messages after midnight go
                    // into a new file.
                    File.AppendAllText(Path.Combine(dir, DateTime.Now.ToString("yyyy-MM-dd") + ".log"),
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + msg + Environment.NewLine);
                }
            }
            catch
            {
                // 写日志失败不影响调用方
            }
        }
    }
}
