/*
 * Writes info and error messages through a single log4net logger named JalteNor. A title is joined
 * to its message with a full-width colon, and log4net configuration decides where the output goes.
 */
using System;
using log4net;

namespace JalteNor.Utilities
{
    /// <summary>
    /// log4net 日志，配置在 app.config 的 log4net 节
    /// </summary>
    public static class Log4Helper
    {
        private static readonly ILog log = LogManager.GetLogger("JalteNor");

        public static void WriteLog(string msg)
        {
            log.Info(msg);
        }

        public static void WriteLog(string title, string msg)
        {
            log.Info(title + "：" + msg);
        }

        public static void WriteError(string title, string msg, Exception ex)
        {
            log.Error(title + "：" + msg, ex);
        }
    }
}
