/*
 * Shows a list of links in an embedded WebBrowser. Bind puts a loading notice on screen and
 * fetches the list from CacheApi on a BackgroundWorker, which stores the result in the retEntity
 * field. The completion handler then renders one clickable div per entry into the jyxt resource
 * template. After that it makes the control the page's scripting object, so page script can call
 * OpenUrl, which picks how a link is opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using JalteNor.Api;
using JalteNor.Model;
using JalteNor.Utilities;

namespace JalteNor.Main
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public partial class UC_Jyxt : UserControl
    {
        /// <summary>
        /// The worker lambda replaces this before the completion handler reads it.
        /// </summary>
        RetEntity<List<JyxtModel>> retEntity = new RetEntity<List<JyxtModel>>();
        public UC_Jyxt()
        {
            InitializeComponent();
            Bind();
        }

        public void Bind()
        {

            BrowserHelper.SetWebBrowserFeatures(BrowserHelper.GetBrowserVersion());

            string notice = "<div style='color:#1890FF;font-family: Microsoft YaHei;font-weight:bold;size:15px;text-align:center;'>数据获取中。。。</div>";
            wbJyxt.DocumentText = notice;

            var worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += (s1, s2) =>
            {    
                retEntity = CacheApi.GetJyxtCacheList();
            };

            worker.RunWorkerCompleted += workerGetJyxtList_RunWorkerCompleted;
            worker.RunWorkerAsync(this);
        }

        private void workerGetJyxtList_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // The handler updates wbJyxt directly, relying on RunWorkerCompleted being raised on
            // the UI thread that started the worker.
            StringBuilder sbhtml = new StringBuilder();

            // Any code other than "200" leaves the builder empty, but the template is still
            // rendered, with nothing in place of {{divjyxt}}.
            if (retEntity.code == "200")
            {
                foreach (JyxtModel jyxtModel in retEntity.data)
                {
                    string jyName = jyxtModel.jyName;
                    string jyUrl = jyxtModel.jyUrl;
                    string openType = jyxtModel.openType;
                    // The URL and open type go into a single-quoted JavaScript call inside an HTML
                    // attribute, so they get JsStringEncode; the visible name is HTML-encoded
                    // instead.
                    sbhtml.Append(" <div class=\"main1\" onclick=\"openUrl('" + JsStringEncode(jyUrl) + "', '" + JsStringEncode(openType) + "')\">" + System.Net.WebUtility.HtmlEncode(jyName) + "</div>");
                }
            }
            
            string html = Properties.Resources.jyxt.Replace("{{divjyxt}}", sbhtml.ToString());
            wbJyxt.DocumentText = html;

            // ComVisible on the class is what lets WebBrowser accept this instance as
            // ObjectForScripting; page script reaches its public methods through window.external.
            wbJyxt.ObjectForScripting = this;
        }
        private static string JsStringEncode(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9'))
                {
                    sb.Append(c);
                }
                else
                {
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                }
            }
            return sb.ToString();
        }

        public void OpenUrl(string url, string openBrowser)
        {
            // An open type of "1" goes to OpenIe; every other value uses OpenBrowserUrl.
            if (openBrowser.ToLower() == "1")
            {
                BrowserHelper.OpenIe(url);
            }
            else
            {
                BrowserHelper.OpenBrowserUrl(url);
            }
        }
    }


}
