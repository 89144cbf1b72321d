/*
 * Starts an asynchronous WebClient download of a URL to a local file and attaches a completion
 * handler whose body is empty, so nothing runs when the download ends.
 */
using System;
using System.Net;
using System.ComponentModel;
using System.Windows.Forms;

namespace JalteNor.Utilities
{
    class DownLoadHelper
    {
        private void DownloadDriver(string url, string savefile)
        {
             WebClient client = new WebClient();
             client.DownloadFileCompleted += new AsyncCompletedEventHandler(Client_DownloadFileCompleted);
             client.DownloadFileAsync(new Uri(url), savefile);
        }

        private void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
        }
    }
}
