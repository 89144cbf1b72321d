/*
 * Reports whether a TCP connection to the host and port of the ApiUrl setting opens within three
 * seconds. Any error, including a malformed URL, is logged and gives false.
 */
using System;
using System.Net.Sockets;

namespace JalteNor.Utilities
{
    /// <summary>
    /// 网络检测
    /// </summary>
    public class NetHelper
    {
        /// <summary>
        /// 检测网络是否连通：能否连上ApiUrl配置的服务器
        /// </summary>
        /// <returns></returns>
        public static bool CheckNetConnected()
        {
            try
            {
                Uri uri = new Uri(ConfigHelper.GetConfigValue("ApiUrl"));
                using (TcpClient client = new TcpClient())
                {
                    // Uri.Port falls back to the scheme's default when the URL names none, for
                    // example 80 for http. Wait returns false on timeout, which short-circuits the
                    // Connected check.
                    return client.ConnectAsync(uri.Host, uri.Port).Wait(3000) && client.Connected;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("CheckNetConnected：" + ex.Message, ex);
                return false;
            }
        }
    }
}
