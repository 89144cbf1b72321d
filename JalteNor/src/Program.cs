/*
 * Application entry point: configures log4net, fills the shared configEntity from app.config,
 * preloads two server lists, then runs MainForm on an STA thread. Init runs before any form is
 * built, because the forms read configEntity and the cached lists when they are created.
 */
using System;
using System.Windows.Forms;
using JalteNor.Api;
using JalteNor.Model;
using JalteNor.Utilities;

namespace JalteNor
{
    public static class Program
    {
        /// <summary>
        /// 应用配置，Main 从 app.config 读取
        /// </summary>
        public static ConfigEntity configEntity = new ConfigEntity();

        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Logging is configured before Init, so anything Init logs goes to the configured
            // appenders.
            log4net.Config.XmlConfigurator.Configure();
            Init();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }

        /// <summary>
        /// 读取配置，并在主窗体创建前缓存各页面创建时读取的列表
        /// </summary>
        public static void Init()
        {
            configEntity.APP_VERSION = ConfigHelper.GetConfigValue("APP_VERSION");
            configEntity.APP_VERSION_STR = ConfigHelper.GetConfigValue("APP_VERSION_STR");
            configEntity.APP_TITLE = ConfigHelper.GetConfigValue("APP_TITLE");
            configEntity.APP_NAME = ConfigHelper.GetConfigValue("APP_NAME");
            configEntity.APP_ID = ConfigHelper.GetConfigValue("APP_ID");
            configEntity.ApiUrl = ConfigHelper.GetConfigValue("ApiUrl");
            configEntity.FileUrl = ConfigHelper.GetConfigValue("FileUrl");
            configEntity.ZTKUrl = ConfigHelper.GetConfigValue("ZTKUrl");
            configEntity.ZTKUrl2 = ConfigHelper.GetConfigValue("ZTKUrl2");
            // bool.Parse throws if IsHide is missing or is not true or false, which stops startup
            // before MainForm is created.
            configEntity.IsHide = bool.Parse(ConfigHelper.GetConfigValue("IsHide"));

            //插件列表（一键诊断创建时读取）
            ZhuShouApi.GetZhuShouNewPlugList();
            //交易系统列表（一键诊断检测IE时读取）
            ZhuShouApi.GetZhuShouJyxtList();
        }
    }
}
