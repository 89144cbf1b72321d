/*
 * Shows the contact page in an embedded browser from cached contact data, letting the page read
 * FileUrl and JsonStr through window.external.
 */
using System;
using System.Windows.Forms;
using JalteNor.Utilities;
using Newtonsoft.Json;
using JalteNor.Api;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Net.NetworkInformation;

namespace JalteNor.Main
{
    [ComVisible(true)]
    public partial class UC_Help : UserControl
    {
        public UC_Help()
        {
            InitializeComponent();
            Bind();
        }

        public string FileUrl { get; } = Program.configEntity.FileUrl;
        public string JsonStr { get; set; }
        public void Bind()
        {
            // The return value is not kept; the page gets its data from the cache read next, and
            // an empty cache leaves the browser blank.
            ZhuShouApi.GetZhuShouContactList();
            JsonStr = CacheApi.GetContactCacheList();
            if (!string.IsNullOrEmpty(JsonStr))
            {
                webBrowser1.Url = new Uri(AppDomain.CurrentDomain.BaseDirectory + "h5/contcat.html");
                webBrowser1.ObjectForScripting = this;
            }
        }
    }
}
