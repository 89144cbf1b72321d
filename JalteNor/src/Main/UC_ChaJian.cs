/*
 * Shows a plug-in catalogue in an embedded browser and lets the page's script download, install,
 * upgrade, open and uninstall each entry by calling this control's public methods. Bind loads the
 * category list and the plug list off the UI thread, falling back to cached copies, and the
 * completion handler renders an HTML template with one card per plug whose buttons depend on
 * registry state and on whether a package sits in the local cache folder. The page then calls
 * DownFile, InstallFile and UninstallById with an id, and each looks the entry up in the list kept
 * by the last Bind, so a load must have finished first. Every method names cached packages as
 * id(version) plus the download extension under tmpDir, so that naming must match across all of
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.Text;
using Newtonsoft.Json;
using System.ComponentModel;
using JalteNor.Api;
using JalteNor.Utilities;
using JalteNor.Model;
using System.Net;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;using Microsoft.Win32;

namespace JalteNor.Main
{
    [ComVisible(true)]
    public partial class UC_ChaJian : UserControl
    {

        public UC_ChaJian()
        {
            InitializeComponent();
            Bind();
        }
        /// <summary>
        /// Plug list from the last Bind; every script callback finds its entry here by id, and
        /// Bind's worker replaces the whole object.
        /// </summary>
        private RetEntity<List<PlugsModel>> retEntity = new RetEntity<List<PlugsModel>>();
        /// <summary>
        /// Categories shown as the tab strip above the cards.
        /// </summary>
        private RetEntity<List<DicModel>> retDicEntity = new RetEntity<List<DicModel>>();
        /// <summary>
        /// Cache folder for downloaded packages; DownFile creates it when it is missing.
        /// </summary>
        private string tmpDir = Application.StartupPath + "/chajian/";

        /// <summary>
        /// Escapes backslashes first, then apostrophes, for a single-quoted JavaScript string, then
        /// HTML-encodes the result so it can sit inside a double-quoted onclick attribute. Example:
        /// a'b\c becomes a\'b\\c, then a\&amp;#39;b\\c; the browser decodes the attribute back to
        /// a\'b\\c, which the script reads as a'b\c. Doing the apostrophes first would double the
        /// backslashes they add. Null becomes an empty string.
        /// </summary>
        private static string JsArg(string value)
        {
            return WebUtility.HtmlEncode((value ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'"));
        }
        public void Bind()
        {
            try
            {
                // Placeholder text stays visible until the completion handler replaces the
                // document.
                webBrowser1.DocumentText = "<div style='color:#1890FF;font-family: Microsoft YaHei;font-weight:bold;size:15px;text-align:center;'>数据获取中。。。</div>";
                BackgroundWorker bw = new BackgroundWorker();
                // Runs on a thread-pool thread; a reply whose code is not "200" is swapped for the
                // cached copy, whatever code that copy carries.
                bw.DoWork += (object sender, DoWorkEventArgs e) =>
                {
                    retDicEntity = ZhuShouApi.GetDicList("pelbevo_plug");
                    if (retDicEntity.code != "200")
                    {
                        retDicEntity = CacheApi.GetDicList("pelbevo_plug");
                    }
                    retEntity = ZhuShouApi.GetZhuShouNewPlugList();
                    if (retEntity.code != "200")
                    {
                        retEntity = CacheApi.GetPlugsList();
                    }
                };
                // The worker is created on the UI thread, so its completion event runs there and
                // the handler may touch webBrowser1.
                bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(workerGetPlugList_RunWorkerCompleted);
                bw.RunWorkerAsync(this);
            }
            catch (Exception ex)
            {
                FormHelper.ShowWarning(ex.Message, "数据加载");
            }
        }

        private void workerGetPlugList_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // jQuery and the refresh icon are inlined into the template, so the page, loaded
                // from a string, needs no file paths relative to itself.
                string html = Properties.Resources.chajian;
                string imgDir = AppDomain.CurrentDomain.BaseDirectory + "h5/image/";
                string jqueryStr = File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "h5/js/jquery-1.11.3.min.js");
                string refreshStr = "data:image/png;base64," + ImageHelper.ImgToBase64String(imgDir + "refresh.png");
                StringBuilder liststr = new StringBuilder();
                // If both sources failed, no cards are built but the category strip is still
                // rendered.
                if (retEntity.code == "200")
                {
                    foreach (var item in retEntity.data)
                    {
                        // Entries with no download URL get no card at all.
                        if (string.IsNullOrEmpty(item.downurl))
                        {
                            continue;
                        }
                        // The divfl plus plugType class ties a card to the category whose li
                        // passes the same value to getlist; divdriver plus id lets the script
                        // address the card.
                        liststr.Append("<div id='divdriver" + WebUtility.HtmlEncode(item.id) + "' class='divfl divfl" + WebUtility.HtmlEncode(item.plugType) + "'  >");
                        liststr.Append("<div class=\"divlist\">");
                        liststr.AppendFormat("<div class=\"divimg\"><img src=\"{0}\" /></div>", WebUtility.HtmlEncode(Program.configEntity.FileUrl + item.img));
                        liststr.Append("<div class=\"divremark\">");
                        liststr.AppendFormat("<div>{0}</div>", WebUtility.HtmlEncode(item.name));
                        liststr.AppendFormat("<div>{0}</div>", WebUtility.HtmlEncode(item.memo));
                        liststr.Append("</div>");
                        liststr.AppendFormat("<div class=\"divversion\">{0}</div>", WebUtility.HtmlEncode(item.version));
                        liststr.AppendFormat("<div class=\"divsize\">{0}</div>", WebUtility.HtmlEncode(item.size));
                        liststr.Append("<div class=\"divcz\">");
                        string type = item.downurl.Substring(item.downurl.LastIndexOf("."));
                        // E.g. id 12, version 1.2.0 and .exe give chajian/12(1.2.0).exe under the
                        // startup folder.
                        string saveFile = tmpDir + item.id + "(" + item.version + ")" + type;


                        //判断是否安装
                        if (RegistryHelper.IsExsit(item.setup))
                        {
                            // versionpath holds a registry key and a value name joined by one @;
                            // any other shape skips the version check.
                            if (!string.IsNullOrEmpty(item.versionpath) && item.versionpath.Split('@').Length == 2)
                            {
                                string installversion = RegistryHelper.GetValue(item.versionpath.Split('@')[0], item.versionpath.Split('@')[1]);
                                Version v1;
                                // A server version that does not parse throws here and ends the
                                // render in the warning.
                                Version v2 = new Version(item.version);
                                // Installed 1.0 against server 1.2 offers an upgrade; a missing or
                                // unreadable installed version also counts as outdated.
                                if (!Version.TryParse(installversion, out v1) || v2 > v1)
                                {
                                    // The button chosen depends on File.Exists after the hash
                                    // check; updateFile gets 1 when the package is cached and 0
                                    // when it must be fetched.
                                    FileHelper.CheckFileHash(saveFile, item.fileHash);
                                    if (File.Exists(saveFile))
                                    {
                                        liststr.Append("<div>");
                                        liststr.AppendFormat("<div class=\"btn btn_update\" onclick=\"updateFile('{0}',1)\">", JsArg(item.id));
                                        liststr.AppendFormat("升级");
                                        liststr.Append("</div>");
                                        liststr.Append("</div>");
                                    }
                                    else
                                    {
                                        liststr.Append("<div>");
                                        liststr.AppendFormat("<div class=\"btn btn_update\" onclick=\"updateFile('{0}',0)\">", JsArg(item.id));
                                        liststr.AppendFormat("升级");
                                        liststr.Append("</div>");
                                        liststr.Append("</div>");
                                    }
                                }
                                else
                                {
                                    // Up to date: an open-location button appears only when
                                    // localpath is set, with backslashes turned to slashes.
                                    if (!string.IsNullOrEmpty(item.localpath))
                                    {
                                        liststr.Append("<div>");
                                        liststr.AppendFormat("<div class=\"btn btn_uninstall\" onclick=\"openPath('{0}')\">", JsArg(item.localpath.Replace("\\", "/")));
                                        liststr.AppendFormat("打开位置");
                                        liststr.Append("</div>");
                                        liststr.Append("</div>");
                                    }
                                }
                            }
                            // Independent of the version block above, so an installed entry can
                            // show an upgrade or open button and an uninstall button together. The
                            // else branch runs when uninstallpath is missing or not two parts, not
                            // when the registry value is empty.
                            if (!string.IsNullOrEmpty(item.uninstallpath) && item.uninstallpath.Split('@').Length == 2)
                            {
                                string uninstallstr = RegistryHelper.GetValue(item.uninstallpath.Split('@')[0], item.uninstallpath.Split('@')[1]).Replace("\\", "/");
                                if (!string.IsNullOrEmpty(uninstallstr))
                                {
                                    liststr.Append("<div>");
                                    liststr.AppendFormat("<div class=\"btn btn_uninstall\" onclick=\"uninstallById('{0}')\">", JsArg(item.id));
                                    liststr.AppendFormat("卸载");
                                    liststr.Append("</div>");
                                    liststr.Append("</div>");
                                }
                            }
                            else
                            {
                                // Reinstall runs the cached package when present, otherwise starts
                                // a download with the same id.
                                FileHelper.CheckFileHash(saveFile, item.fileHash);
                                if (File.Exists(saveFile))
                                {
                                    liststr.Append("<div>");
                                    liststr.AppendFormat("<div class=\"btn btn_install\" onclick=\"installFile('{0}',1)\">", JsArg(item.id));
                                    liststr.AppendFormat("重新安装");
                                    liststr.Append("</div>");
                                    liststr.Append("</div>");
                                }
                                else
                                {
                                    liststr.Append("<div>");
                                    liststr.AppendFormat("<div class=\"btn btn_install\" onclick=\"downFile('{0}','{1}')\">", JsArg(item.downurl), JsArg(item.id));
                                    liststr.AppendFormat("重新安装");
                                    liststr.Append("</div>");
                                    liststr.Append("</div>");
                                }
                            }
                        }
                        else
                        {
                            // Not installed: install from cache if the package exists, otherwise
                            // offer a download.
                            FileHelper.CheckFileHash(saveFile, item.fileHash);
                            if (File.Exists(saveFile))
                            {
                                liststr.Append("<div>");
                                liststr.AppendFormat("<div class=\"btn btn_install\"onclick=\"installFile('{0}')\">", JsArg(item.id));
                                liststr.AppendFormat("安装");
                                liststr.Append("</div>");
                                liststr.Append("</div>");
                            }
                            else
                            {
                                liststr.Append("<div>");
                                liststr.AppendFormat("<div class=\"btn btn_down\" onclick=\"downFile('{0}','{1}')\">", JsArg(item.downurl), JsArg(item.id));
                                liststr.AppendFormat("下载");
                                liststr.Append("</div>");
                                liststr.Append("</div>");
                            }
                        }

                        liststr.Append("</div>");
                        liststr.Append("</div>");
                        // Hidden progress container, one per card, addressed by divdown plus id.
                        liststr.Append("<div class=\"divdown hidden\" id='divdown" + WebUtility.HtmlEncode(item.id) + "' >");
                        liststr.Append("<div class=\"skills percent\">&nbsp;</div>");
                        liststr.Append(" </div>");
                        liststr.Append(" </div>");
                        liststr.Append("");
                        liststr.Append("");
                        liststr.Append("");
                    }
                }
                StringBuilder fl = new StringBuilder();
                // One li per category, its id and getlist argument built from dictValue.
                foreach (var item in retDicEntity.data)
                {
                    fl.Append("<li id=\"fl" + WebUtility.HtmlEncode(item.dictValue) + "\" onclick=\"getlist('" + JsArg(item.dictValue) + "')\">" + WebUtility.HtmlEncode(item.dictLabel) + "</li>");
                }
                // The placeholders and the refresh image path are replaced by plain text
                // substitution in the template.
                html = html.Replace("{{driverfl}}", fl.ToString());
                html = html.Replace("{{driverlist}}", liststr.ToString()).Replace("image/refresh.png", refreshStr).Replace("{{jquery.js}}", jqueryStr);
                webBrowser1.DocumentText = html;
                // Exposes this control's public methods to the page as window.external; the
                // class's ComVisible attribute is what allows that.
                webBrowser1.ObjectForScripting = this;
                var v = webBrowser1.Version;
            }
            catch (Exception ex)
            {
                FormHelper.ShowWarning(ex.Message, "数据加载");
            }
        }
        //打开当前位置
        public void OpenPath(string path)
        {
            try
            {
                // Hands the page-supplied string to the shell, so a folder opens in a window and a
                // file opens with its associated program.
                System.Diagnostics.Process.Start(path);
            }
            catch (Exception ex)
            {
                FormHelper.ShowWarning(ex.Message, "打开位置");
            }
        }
        //打开
        public void OpenPathById(string id)
        {
            try
            {
                // An unknown id gives null and a NullReferenceException, which the catch shows as
                // a warning.
                var entity = retEntity.data.Where(u => u.id == id).FirstOrDefault();
                System.Diagnostics.Process.Start(entity.localpath);
            }
            catch (Exception ex)
            {
                FormHelper.ShowWarning(ex.Message, "打开位置");
            }
        }

        //下载插件
        public void DownFile(string url, string id)
        {
            try
            {
                if (!Directory.Exists(tmpDir))
                {
                    Directory.CreateDirectory(tmpDir);
                }
                var entity = retEntity.data.Where(u => u.id == id).FirstOrDefault();
                // lisDown lives on the shared Program.configEntity, so an id already downloading
                // is refused; the completion handler removes it again.
                if (!Program.configEntity.lisDown.Contains(entity.id))
                {
                    Program.configEntity.lisDown.Add(entity.id);
                    // The url argument is replaced by the entry's own downurl.
                    url = entity.downurl;     //下载文件路径
                    string type = url.Substring(url.LastIndexOf("."));
                    // E.g. 12(1.2.0).tmp.exe; the final name appears only after the hash check, so
                    // the render's File.Exists test never sees a partial download.
                    string tmpfile = tmpDir + entity.id + "(" + entity.version + ").tmp" + type; //临时存放目录
                    string savefile = tmpDir + entity.id + "(" + entity.version + ")" + type;    //存放目录
                    WebClient wc = new WebClient();
                    //定义文件下载进度改变后触发的事件
                    wc.DownloadProgressChanged += ((sender, e) =>
                    {
                        // Forwards the percentage (0 to 100) and the id to the page's
                        // setProcessPercent script.
                        webBrowser1.Invoke(new Action(() =>
                        {
                            webBrowser1.Document.InvokeScript("setProcessPercent", new object[] { e.ProgressPercentage, id });
                        }));
                    });

                    //定义文件下载完成后触发的事件
                    wc.DownloadFileCompleted += (sender, e) =>
                    {
                        try
                        {
                            // The result is judged only by the hash of the temp file, not by
                            // e.Error or e.Cancelled.
                            if (FileHelper.CheckFileHash(tmpfile, entity.fileHash))
                            {
                                File.Copy(tmpfile, savefile, true);
                                File.Delete(tmpfile);
                                // Hands over to the page's installFile script with the same id.
                                webBrowser1.Document.InvokeScript("installFile", new object[] { id });
                            }
                            else
                            {
                                File.Delete(tmpfile);
                                FormHelper.ShowWarning("插件下载失败！","插件下载");
                                // On a hash mismatch the card's action area is reset to a download
                                // button through showInfo.
                                StringBuilder htmlb = new StringBuilder();
                                htmlb.Append("<div>");
                                htmlb.AppendFormat("<div class=\"btn btn_down\"onclick=\"downFile('{0}','{1}')\">", JsArg(entity.downurl), JsArg(entity.id));
                                htmlb.AppendFormat("下载");
                                htmlb.Append("</div>");
                                htmlb.Append("</div>");
                                webBrowser1.Document.InvokeScript("showInfo", new object[] { entity.id, htmlb.ToString() });
                            }
                        }
                        catch (Exception ex)
                        {
                            FormHelper.ShowWarning(ex.Message, "插件下载");
                        }
                        finally
                        {
                            // Runs on success and failure alike, so the same plug can be
                            // downloaded again afterwards.
                            Program.configEntity.lisDown.Remove(entity.id);
                            wc.Dispose();
                        }
                    };
                    // Starts the download and returns at once; everything else happens in the two
                    // handlers.
                    wc.DownloadFileAsync(new Uri(url), tmpfile);
                }
                else
                {
                    // Repeat request while downloading: waits on the calling thread, warns, then
                    // reloads and redraws the whole list.
                    Thread.Sleep(1000);
                    FormHelper.ShowWarning("已在下载中，不可重复下载", "插件下载");
                    Thread.Sleep(3000);
                    Bind();
                }
            }
            catch (Exception ex)
            {
                FormHelper.ShowWarning(ex.Message, "插件下载");
            }
        }

        //安装插件
        public void InstallFile(string id)
        {
            try
            {
                var entity = retEntity.data.Where(u => u.id == id).FirstOrDefault();
                // Same cache name as the render and DownFile, so it finds the package they saved.
                string type = entity.downurl.Substring(entity.downurl.LastIndexOf("."));
                string saveFile = tmpDir + entity.id + "(" + entity.version + ")" + type;
                //1为exe 2为msi;3为dll 4为其他
                //1,exe
                if (entity.type == "1")
                {
                    // The entry's command string is passed to the silent install together with the
                    // package path.
                    ProcessHelper.SilentInstall(saveFile, entity.command, true, false);
                }
                //2,msi
                else if (entity.type == "2")
                {
                    string code1 = "";
                    string setup = entity.setup.Replace("\\", "/");
                    // The product name is the last segment of the setup path, e.g.
                    // SOFTWARE\Vendor\Tool gives Tool; any installed copy by that name is removed
                    // first.
                    string name = setup.Substring(setup.LastIndexOf("/") + 1);
                    InstallHelper.Uninstall4MicrosoftWindowsInstaller("", name, ref code1);
                    // Pause between removing the old copy and installing the new one; code1 is
                    // cleared so the install starts with an empty code.
                    Thread.Sleep(1000);
                    code1 = "";
                    // The installer gets the package path with backslashes.
                    saveFile = saveFile.Replace("/", "\\");
                    InstallHelper.Install4MicrosoftWindowsInstaller(saveFile, "", ref code1);

                }
                //3,dll
                else if (entity.type == "3")
                {
                    ProcessHelper.RegisterDll(saveFile);

                }
                else if (entity.type == "4")
                {
                    // Starts the program only when no process named after the entry without .exe
                    // is running, copying the package to tmpDir under the entry name, e.g.
                    // tool.exe.
                    if (!ProcessHelper.IsExsitProcess(entity.name.Replace(".exe", "")))
                    {
                        string tmp = tmpDir + entity.name;
                        File.Copy(saveFile, tmp, true);
                        ProcessHelper.StartProcess(entity.name.Replace(".exe", ""), tmp, ProcessWindowStyle.Minimized);
                    }
                }


                // For an unrecognised type nothing is run, but the page is still sent the entry as
                // JSON with backslashes turned to slashes.
                string data = JsonConvert.SerializeObject(entity).Replace("\\", "/");
                webBrowser1.Document.InvokeScript("showNormalInfo", new object[] { data });
            }
            catch (Exception ex)
            {
                FormHelper.ShowWarning(ex.Message, "插件安装");
            }
        }


        public void Uninstall(string path)
        {
            try
            {
                // Case-sensitive match: a command containing MsiExec.exe goes through the command
                // helper; anything else is started directly.
                if (path.IndexOf("MsiExec.exe") > -1)
                {
                    string str = string.Empty;
                    ProcessHelper.RunCMDCommand(out str, new string[] { path });
                }
                else
                {
                    System.Diagnostics.Process.Start(path);
                }
            }
            catch (Exception ex)
            {

                FormHelper.ShowWarning(ex.Message, "卸载");
            }
        }
        //卸载插件
        public void UninstallById(string id)
        {
            try
            {
                var entity = retEntity.data.Where(u => u.id == id).FirstOrDefault();
                // No check on the @ split here; the render only offers this button when
                // uninstallpath has two parts, and otherwise the index error lands in the catch.
                string _uninstallstr = RegistryHelper.GetValue(entity.uninstallpath.Split('@')[0], entity.uninstallpath.Split('@')[1]).Replace("\\", "/");
                //1为exe 2为msi;3为dll 4为其他
                //1,exe
                if (entity.type == "1")
                {
                    // Type 1 runs the registry uninstall command silently with no extra arguments.
                    ProcessHelper.SilentInstall(_uninstallstr, "", true, false);
                }
                //2,msi
                else if (entity.type == "2")
                {
                    string str = string.Empty;
                    ProcessHelper.RunCMDCommand(out str, new string[] { _uninstallstr });
                }
                //3,dll
                else if (entity.type == "3")
                {
                    ProcessHelper.UninstallDll(_uninstallstr);

                }
                else if (entity.type == "4")
                {
                    ProcessHelper.KillProcess(entity.name);
                }
                // After the uninstall call returns, the card is rebuilt as install or download, as
                // for a plug that is not installed, without checking the uninstall's outcome.
                StringBuilder htmlb = new StringBuilder();
                string type = entity.downurl.Substring(entity.downurl.LastIndexOf("."));
                string saveFile = tmpDir + entity.id + "(" + entity.version + ")" + type;
                FileHelper.CheckFileHash(saveFile, entity.fileHash);
                if (File.Exists(saveFile))
                {
                    htmlb.Append("<div>");
                    htmlb.AppendFormat("<div class=\"btn btn_install\"onclick=\"installFile('{0}')\">", JsArg(entity.id));
                    htmlb.AppendFormat("安装");
                    htmlb.Append("</div>");
                    htmlb.Append("</div>");
                }
                else
                {
                    htmlb.Append("<div>");
                    htmlb.AppendFormat("<div class=\"btn btn_down\"onclick=\"downFile('{0}','{1}')\">", JsArg(entity.downurl), JsArg(entity.id));
                    htmlb.AppendFormat("下载");
                    htmlb.Append("</div>");
                    htmlb.Append("</div>");
                }
                webBrowser1.Document.InvokeScript("showInfo", new object[] { entity.id, htmlb.ToString() });
            }
            catch (Exception ex)
            {

                FormHelper.ShowWarning(ex.Message, "卸载");
            }
        }

    }
}
