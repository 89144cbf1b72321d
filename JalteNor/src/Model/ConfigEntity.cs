/*
 * Mutable settings bag that groups application identity strings, service URLs, key records and
 * screen size in one object. Initializers set the defaults: lisKey, lisDown and lisInstall start
 * empty, and KeyNum and the screen size start at 0. bInsert starts true, IsJc and IsHide start
 * false, and RaModel and every string start null.
 */
using System.Collections.Generic;

namespace JalteNor.Model
{
    public class ConfigEntity
    {
        public ConfigEntity() { }
        public string APP_VERSION { get; set; }
        public string APP_VERSION_STR { get; set; }
        public string APP_TITLE { get; set; }
        public string APP_NAME { get; set; }
        public string APP_ID { get; set; }
        public string ApiUrl { get; set; }
        public string FileUrl { get; set; }
        public string ZTKUrl { get; set; }
        public string ZTKUrl2 { get; set; }
        public bool IsJc { get; set; } = false;
        public List<InfoKeyModel> lisKey { get; set; } = new List<InfoKeyModel>();
        /// <summary>
        /// KeyNum is a separate counter that nothing here updates when lisKey changes, so it can
        /// differ from lisKey.Count.
        /// </summary>
        public int KeyNum { get; set; } = 0;
        public int ScreenWidth { get; set; } = 0;
        public int ScreenHeight { get; set; } = 0;
        public InfoRaModel RaModel { get; set; }
        public bool bInsert { get; set; } = true;
        public bool IsHide { get; set; } = false;
        public List<string> lisDown { get; set; } = new List<string>();
        public List<string> lisInstall { get; set; } = new List<string>();
    }
}
