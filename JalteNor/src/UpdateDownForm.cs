/*
 * Update download dialog. When it is shown, it downloads the installer at entity.zsPath into the
 * chajian folder under the startup path and shows progress in the bar. It then checks the file
 * against entity.fileHash, launches it and exits the application. The download is asynchronous, so
 * Shown returns at once and the completion handler decides the outcome. Any failure shows a
 * warning and closes the dialog.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;
using JalteNor.Model;
using JalteNor.Utilities;

namespace JalteNor
{
    /// <summary>
    /// 下载新版本安装包（zsPath），校验fileHash后启动安装
    /// </summary>
    public partial class UpdateDownForm : Form
    {
        private string tmpDir = Application.StartupPath + "/chajian/";
        private ZhuShouEntity entity;

        public UpdateDownForm(RetEntity<ZhuShouEntity> ret)
        {
            InitializeComponent();
            entity = ret.data;
        }

        private void UpdateDownForm_Shown(object sender, EventArgs e)
        {
            try
            {
                if (!Directory.Exists(tmpDir))
                {
                    Directory.CreateDirectory(tmpDir);
                }
                string saveFile = tmpDir + entity.zsPath.Substring(entity.zsPath.LastIndexOf("/") + 1);
                WebClient wc = new WebClient();
                wc.DownloadProgressChanged += (s, ev) =>
                {
                    // WebClient raises this event through the synchronization context captured
                    // when the download started, so the bar is updated on the UI thread.
                    processBar.Value = ev.ProgressPercentage;
                };
                wc.DownloadFileCompleted += (s, ev) =>
                {
                    // A download error or a hash mismatch goes to the warning branch, and nothing
                    // is launched.
                    if (ev.Error == null && FileHelper.CheckFileHash(saveFile, entity.fileHash))
                    {
                        try
                        {
                            Process.Start(saveFile);
                            //安装程序会替换本程序，退出
                            Application.Exit();
                        }
                        catch (Exception ex)
                        {
                            FormHelper.ShowWarning(ex.Message, "版本更新");
                            Close();
                        }
                    }
                    else
                    {
                        FormHelper.ShowWarning("新版本下载失败！", "版本更新");
                        Close();
                    }
                };
                wc.DownloadFileAsync(new Uri(entity.zsPath), saveFile);
            }
            catch (Exception ex)
            {
                // Synchronous failures land here, such as directory creation, a bad URI or a null
                // zsPath.
                FormHelper.ShowWarning(ex.Message, "版本更新");
                Close();
            }
        }
    }
}
