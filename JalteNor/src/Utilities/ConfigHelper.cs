/*
 * Reads a string from the appSettings section of the application configuration; a missing key
 * throws NullReferenceException when ToString is called on null.
 */
using System.Configuration;
using System.Windows.Forms;

namespace JalteNor.Utilities
{
    public static class ConfigHelper
    {
        /// <summary>
        /// 读取key值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetConfigValue(string key)
        {
            return (ConfigurationManager.AppSettings)[key].ToString();
        }
    }
}
