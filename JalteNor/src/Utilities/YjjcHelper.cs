/*
 * Repairs local components and reports each outcome in the labJg label of a JcInfo control. A
 * plugin is found in the cached plugin list, downloaded into the chajian folder as a .tmp file,
 * hash-checked, copied to its versioned name and handed to InstallPlug, which runs an exe setup or
 * a Windows Installer package, removing an installed copy first. Other methods register OCX files,
 * install packages shipped in that folder, start a program or service, and write Internet Settings
 * zone values. Shared state is tmpDir, lisDomainsExp and Program.configEntity.lisDown, which holds
 * ids of downloads in progress.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Collections;
using JalteNor.UC;
using JalteNor.Model;
using System.IO;
namespace JalteNor.Utilities
{
    public static class YjjcHelper
    {
        /// <summary>
        /// Built with forward slashes, while the OCX, PDF and NJ methods reach the same folder with
        /// backslashes; Windows file APIs accept both.
        /// </summary>
        private static string tmpDir= Application.StartupPath+ "/chajian/";
        /// <summary>
        /// Read only by SetBelieveSite; nothing in this class adds entries, so it must be filled
        /// before that call or no site is written.
        /// </summary>
        public static List<IpModel> lisDomainsExp = new List<IpModel>();
        #region 下载/安装插件
        /// <summary>
        /// 下载插件
        /// </summary>
        /// <param name="id"></param>
        /// <param name="jcInfo"></param>
        public static void DownloadPlug(string id, JcInfo jcInfo)
        {
            try
            {
                // FirstOrDefault gives null when no plugin has this id; the next use of item then
                // throws and the outer catch shows the install-error text.
                PlugsModel item = Api.CacheApi.GetPlugsList().data.Where(u => u.id == id).FirstOrDefault();
                if (!Directory.Exists(tmpDir))
                {
                    Directory.CreateDirectory(tmpDir);
                }
                string downUrl = item.downurl;
                // The extension is everything from the last dot of the URL: for downurl
                // ".../x.exe", id "7" and version "1.2" the temp file is "7(1.2).tmp.exe" and the
                // final file "7(1.2).exe". A URL with no dot makes Substring throw into the catch.
                string suffix = downUrl.Substring(downUrl.LastIndexOf("."));
                string o_path = tmpDir + item.id + "(" + item.version + ").tmp" + suffix;
                string gg_path = tmpDir + item.id + "(" + item.version + ")" + suffix;
                FileHelper.CheckFileHash(gg_path, item.fileHash);
                // An existing final file skips the download; within this class a file reaches that
                // name only after its temp copy passed the hash check.
                if (!File.Exists(gg_path))
                {
                    jcInfo.labJg.Text = "软件下载中。。。";
                    // lisDown acts as an in-progress set keyed by plugin id, so a second request
                    // for the same plugin during its download only reports that it is already
                    // downloading.
                    if (!Program.configEntity.lisDown.Contains(item.id))
                    {
                        Program.configEntity.lisDown.Add(item.id);
                        try
                        {
                            System.Net.WebClient web = new System.Net.WebClient();
                            web.DownloadFile(downUrl, o_path);
                            if (FileHelper.CheckFileHash(o_path, item.fileHash))
                            {
                                File.Copy(o_path, gg_path, true);
                                File.Delete(o_path);
                                InstallPlug(item, jcInfo);
                            }
                            else
                            {
                                jcInfo.labJg.Text = "下载失败";
                            }
                        }
                        finally
                        {
                            // Runs on success, hash mismatch and exception alike, so the id is
                            // never left marked and a later call can retry; an exception still
                            // reaches the outer catch.
                            Program.configEntity.lisDown.Remove(item.id);
                        }
                    }
                    else
                    {
                        jcInfo.labJg.Text = "下载中，不可重复下载";
                    }
                }
                else
                {
                    InstallPlug(item, jcInfo);
                }
            }
            catch (Exception ex)
            {
                jcInfo.labJg.Text = "安装异常";
            }
        }
        /// <summary>
        /// 下载插件
        /// </summary>
        /// <param name="code"></param>
        /// <param name="jcInfo"></param>
        public static void DownloadPlugByCode(string code, JcInfo jcInfo)
        {
            try
            {
                // Picks the first plugin whose setup contains code as a substring, so list order
                // decides between several matches; a null setup makes Contains throw into the
                // catch.
                PlugsModel item = Api.CacheApi.GetPlugsList().data.Where(u => u.setup.Contains(code)).FirstOrDefault();
                if (!Directory.Exists(tmpDir))
                {
                    Directory.CreateDirectory(tmpDir);
                }
                string downUrl = item.downurl;
                string suffix = downUrl.Substring(downUrl.LastIndexOf("."));
                string o_path = tmpDir + item.id + "(" + item.version + ").tmp" + suffix;
                string gg_path = tmpDir + item.id + "(" + item.version + ")" + suffix;
                FileHelper.CheckFileHash(gg_path, item.fileHash);
                if (!File.Exists(gg_path))
                {
                    jcInfo.labJg.Text = "软件下载中。。。";
                    System.Net.WebClient web = new System.Net.WebClient();
                    web.DownloadFile(downUrl, o_path);
                    if (FileHelper.CheckFileHash(o_path, item.fileHash))
                    {
                        File.Copy(o_path, gg_path, true);
                        File.Delete(o_path);
                        InstallPlug(item, jcInfo);
                    }
                    else
                    {
                        jcInfo.labJg.Text = "下载失败";
                    }
                }
                else
                {
                    InstallPlug(item, jcInfo);
                }
            }
            catch (Exception ex)
            {
                jcInfo.labJg.Text = "安装异常";
            }
        }
        /// <summary>
        /// 安装插件
        /// </summary>
        /// <param name="item"></param>
        /// <param name="jcInfo"></param>
        public static void InstallPlug(PlugsModel item, JcInfo jcInfo)
        {
            try
            {
                // Rebuilds the final path the download methods produce, so item must carry the
                // same downurl, id and version used for the download.
                string suffix = item.downurl.Substring(item.downurl.LastIndexOf("."));
                string gg_path = tmpDir + item.id + "(" + item.version + ")" + suffix;
                // Type "1" runs an executable through SilentInstall with item.command, type "2" a
                // Windows Installer package; any other value only reports the install-error text.
                if (item.type == "1")
                {
                    if (RegistryHelper.IsExsit(item.setup))
                    {
                        //修复
                        if (!string.IsNullOrEmpty(item.uninstallpath) && item.uninstallpath.Split('@').Length == 2)
                        {
                            // uninstallpath has the form key@valueName, e.g.
                            // "SOFTWARE\X@UninstallString" splits into key SOFTWARE\X and value
                            // name UninstallString; text with no '@' or with two skips the
                            // uninstall.
                            string uninstallpath = RegistryHelper.GetValue(item.uninstallpath.Split('@')[0], item.uninstallpath.Split('@')[1]).Replace("\\", "/");
                            if (!string.IsNullOrEmpty(uninstallpath))
                            {
                                jcInfo.labJg.Text = "软件卸载中。。。";
                                // Both named processes are ended before the uninstaller runs, and
                                // the three-second sleep separates uninstall from the new setup.
                                ProcessHelper.KillProcess("GarvedexCA");
                                ProcessHelper.KillProcess("GarvedexService");
                                ProcessHelper.SilentInstall(uninstallpath, item.command, true, false);
                                System.Threading.Thread.Sleep(3000);
                            }
                        }

                    }
                    jcInfo.labJg.Text = "软件安装中。。。";
                    // Success depends only on SilentInstall returning true; otherwise the
                    // install-error text is shown.
                    if (!ProcessHelper.SilentInstall(gg_path, item.command, true, false))
                    {
                        jcInfo.labJg.Text = "安装异常";
                    }
                    else
                    {
                        jcInfo.labJg.Text = "修复成功";
                        jcInfo.labJg.ForeColor = Color.FromArgb(61, 189, 125);
                    }


                }
                else if (item.type == "2")
                {
                    string strInfo = "";
                    if (RegistryHelper.IsExsit(item.setup))
                    {
                        //修复
                        string exepath = item.setup.Replace("\\", "/");
                        // The product code is the last segment of setup after backslashes become
                        // slashes, e.g. "SOFTWARE\...\Uninstall\{X}" yields "{X}"; the one-second
                        // sleep separates uninstall from install.
                        string guId = exepath.Substring(exepath.LastIndexOf("/") + 1);
                        InstallHelper.Uninstall4MicrosoftWindowsInstaller("", guId, ref strInfo);
                        System.Threading.Thread.Sleep(1000);
                    }
                    // tmpDir uses forward slashes, so the package path is turned to backslashes
                    // before going to the Windows Installer helper.
                    gg_path = gg_path.Replace("/","\\");
                    Hashtable hasReturn = InstallHelper.Install4MicrosoftWindowsInstaller(gg_path, "", ref strInfo);
                    // Exit code 0 is success and 3010 is the Windows Installer code for success
                    // with a restart required, so both count; a missing or non-int ExitCode makes
                    // the cast throw into the catch.
                    if ((int)hasReturn["ExitCode"] != 0 && (int)hasReturn["ExitCode"] != 3010)
                    {
                        jcInfo.labJg.Text = "安装异常";
                    }
                    else
                    {
                        jcInfo.labJg.Text = "修复成功";
                        jcInfo.labJg.ForeColor = Color.FromArgb(61, 189, 125);
                    }
                }
                else
                {
                    jcInfo.labJg.Text = "安装异常";
                }
            }
            catch (Exception ex)
            {
                jcInfo.labJg.Text = "安装异常";
            }
        }
        #endregion

        /// <summary>
        /// 安装驱动
        /// </summary>
        /// <param name="path"></param>
        /// <param name="jcInfo"></param>
        public static void InstallDriver(string path, JcInfo jcInfo)
        {
            try
            {
                // path is appended directly to the startup folder, so it must begin with a
                // separator, e.g. "\drv\setup.exe".
                path = Application.StartupPath + path;
                if (File.Exists(path))
                {
                    InstallHelper.Install4Default(path);
                    jcInfo.labJg.Text = "修复成功";
                    jcInfo.labJg.ForeColor = Color.FromArgb(61, 189, 125);
                }
                else
                {
                    // A missing file gets its own text and color, distinct from an exception,
                    // which shows the install-error text without changing the color.
                    jcInfo.labJg.Text = "未找到文件";
                    jcInfo.labJg.ForeColor = Color.FromArgb(250, 144, 20);
                }
            }
            catch (Exception ex)
            {
                jcInfo.labJg.Text = "安装异常";
            }
        }


        public static void InstallOcx(string filename, JcInfo jcInfo)
        {
            try
            {
                // Unlike the download methods, a failure here shows a warning dialog with the
                // exception message instead of label text.
                ProcessHelper.RegisterDll(Application.StartupPath + "\\chajian\\" + filename);
                jcInfo.labJg.Text = "修复成功";
                jcInfo.labJg.ForeColor = Color.FromArgb(61, 189, 125);
            }
            catch (Exception ex)
            {
                FormHelper.ShowWarning(ex.Message, "注册ocx");
            }
        }
        /// <summary>
        /// ocx修复
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="jcInfo"></param>
        public static void UpdateOcx(string filename, JcInfo jcInfo)
        {
            try
            {
                // The default value of InprocServer32 in this class registration holds the path of
                // the registered in-process server; an empty result, or a path with no file, sends
                // control to InstallOcx.
                string fullPath = "WOW6432Node\\CLSID\\{D307DD68-2D7E-4EDE-943D-7A59C839740C}\\InprocServer32";
                string dllpath = RegistryHelper.GetClassesRootValue(fullPath, "");
                if (!string.IsNullOrEmpty(dllpath))
                {
                    if (File.Exists(dllpath))
                    {
                        FileVersionInfo info = FileVersionInfo.GetVersionInfo(dllpath);
                        Version v1 = new Version(info.FileVersion.Replace(", ", "."));
                        string dllpath2 = Application.StartupPath + "\\chajian\\" + filename;
                        FileVersionInfo info2 = FileVersionInfo.GetVersionInfo(dllpath2);
                        Version v2 = new Version(info2.FileVersion.Replace(", ", "."));
                        if (v1 < v2)
                        {
                            ProcessHelper.UninstallDll(dllpath);
                            System.Threading.Thread.Sleep(1000);
                            ProcessHelper.RegisterDll(dllpath2);
                        }
                        jcInfo.labJg.Text = "修复成功";
                        jcInfo.labJg.ForeColor = Color.FromArgb(61, 189, 125);
                    }
                    else
                    {
                        InstallOcx(filename, jcInfo);
                    }

                }
                else
                {
                    InstallOcx(filename, jcInfo);
                }
            }
            catch (Exception ex)
            {
                FormHelper.ShowWarning(ex.Message, "修复ocx");
            }
        }
        /// <summary>
        /// 安装PDF包
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="jcInfo"></param>
        public static void InstallPDF(string filename, JcInfo jcInfo)
        {
            try
            {
                string strInfo = "";
                string PDFSetup = Application.StartupPath + "\\chajian\\" + filename;
                // The returned Hashtable is not read, so success is shown whenever the call
                // returns without throwing.
                InstallHelper.Install4MicrosoftWindowsInstaller(PDFSetup, "", ref strInfo);
                jcInfo.labJg.Text = "修复成功";
                jcInfo.labJg.ForeColor = Color.FromArgb(61, 189, 125);
            }
            catch (Exception ex)
            {
                FormHelper.ShowWarning(ex.Message, "安装PDF工具包");
            }

        }
        /// <summary>
        /// 修复PDF包
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="jcInfo"></param>
        public static void UpdatePDF(string filename, JcInfo jcInfo)
        {
            try
            {
                string strInfo = "";
                // A fixed product code is uninstalled first, and the one-second pause separates it
                // from reinstalling the bundled package; strInfo is shared by both calls.
                InstallHelper.Uninstall4MicrosoftWindowsInstaller("", "{A5DEC20D-1893-46AD-84F1-72431B06DBD7}", ref strInfo);
                System.Threading.Thread.Sleep(1000);
                string PDFSetup = Application.StartupPath + "\\chajian\\" + filename;
                InstallHelper.Install4MicrosoftWindowsInstaller(PDFSetup, "", ref strInfo);
                jcInfo.labJg.Text = "修复成功";
                jcInfo.labJg.ForeColor = Color.FromArgb(61, 189, 125);
            }
            catch (Exception ex)
            {
                FormHelper.ShowWarning(ex.Message, "修复PDF工具包");
            }
        }
        public static void InstallNJ(string filename, JcInfo jcInfo)
        {
            try
            {
                // Success is shown once Install4Default returns without throwing.
                string setupPath = Application.StartupPath + "\\chajian\\" + filename;
                InstallHelper.Install4Default(setupPath);
                jcInfo.labJg.Text = "修复成功";
                jcInfo.labJg.ForeColor = Color.FromArgb(61, 189, 125);
            }
            catch (Exception ex)
            {
                FormHelper.ShowWarning(ex.Message, "修复PDF工具包");
            }
        }
        /// <summary>
        /// 启动签章站点
        /// </summary>
        /// <param name="jcInfo"></param>
        public static void StartGxSerGGZY(JcInfo jcInfo)
        {
            try
            {
                // The executable name is appended directly to InstallLocation, so the stored
                // location must end with a separator for the file check to find it.
                string path = RegistryHelper.GetLocalMachineValue(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{00B6DFD2-A845-4F83-8470-93C73C3BF025}_is1", "InstallLocation", "1");
                path += "gxSerGGZY.exe";
                if (File.Exists(path))
                {
                    ProcessHelper.StartProcess(path, ProcessWindowStyle.Minimized);
                    // The process check runs right after StartProcess returns; no process named
                    // gxSerGGZY, like a missing file, gives the failure text.
                    if (ProcessHelper.IsExsitProcess("gxSerGGZY"))
                    {
                        jcInfo.labJg.Text = "修复成功";
                        jcInfo.labJg.ForeColor = Color.FromArgb(61, 189, 125);
                    }
                    else
                    {
                        jcInfo.labJg.Text = "修复失败";
                    }
                }
                else
                {
                    jcInfo.labJg.Text = "修复失败";
                }
            }
            catch (Exception ex)
            {
                FormHelper.ShowWarning(ex.Message, "启动签章服务");
            }
        }
        /// <summary>
        /// 启动签章服务
        /// </summary>
        /// <param name="jcInfo"></param>
        public static void StartNetSealClientCNG(JcInfo jcInfo)
        {
            try
            {
                // ServiceStart rethrows, so a missing service or failed start reaches this catch
                // and shows a warning dialog.
                ServiceStart("NetSealClientCNGGuardService");
                jcInfo.labJg.Text = "修复成功";
                jcInfo.labJg.ForeColor = Color.FromArgb(61, 189, 125);
            }
            catch (Exception ex)
            {
                FormHelper.ShowWarning(ex.Message, "启动签章服务");
            }
        }

        /// <summary>
        /// 启动服务
        /// </summary>
        public static void ServiceStart(string serviceName)
        {
            try
            {
                using (var serviceController = new System.ServiceProcess.ServiceController(serviceName))
                {
                    // Only a Stopped service is started; running, pending or paused states are
                    // left alone, and Start does not wait for Running. Reading Status for a
                    // service that is not installed throws InvalidOperationException.
                    if (serviceController.Status == System.ServiceProcess.ServiceControllerStatus.Stopped)
                    {
                        serviceController.Start();
                    }

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// 启用activex
        /// </summary>
        /// <param name="keyName"></param>
        /// <param name="jcInfo"></param>
        public static void SetActive(string keyName, JcInfo jcInfo)
        {
            try
            {
                Microsoft.Win32.RegistryKey registry1 = Microsoft.Win32.Registry.CurrentUser;
                // Zone 2 is the Trusted sites zone; 0 under the value name keyName allows that
                // action there for the current user. OpenSubKey returns null for an absent key,
                // and the resulting exception shows the repair-error text.
                Microsoft.Win32.RegistryKey registry2 = registry1.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\2", true);
                registry2.SetValue(keyName, 0);
                registry2.Close();
                registry1.Close();
                jcInfo.labJg.Text = "修复成功";
                jcInfo.labJg.ForeColor = Color.FromArgb(61, 189, 125);
            }
            catch (Exception ex)
            {
                jcInfo.labJg.Text = "修复异常";
            }
        }
        /// <summary>
        /// 信任站点
        /// </summary>
        /// <param name="jcInfo"></param>
        public static void SetBelieveSite(JcInfo jcInfo)
        {
            try
            {
                Microsoft.Win32.RegistryKey currentUser = Microsoft.Win32.Registry.CurrentUser;
                foreach (var item in lisDomainsExp)
                {
                    // Type 0 entries go under ZoneMap\Ranges, others under ZoneMap\Domains; in
                    // both, protocol value 2 maps the site to the Trusted sites zone. An empty
                    // list writes nothing but still reports success.
                    if (item.Type == 0)
                    {
                        using Microsoft.Win32.RegistryKey registry2 = currentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap\RANGES", true);
                        using Microsoft.Win32.RegistryKey registry3 = registry2.CreateSubKey(item.Domain);
                        registry3.SetValue(":Range", item.Domain, Microsoft.Win32.RegistryValueKind.String);
                        registry3.SetValue(item.Protocol, 2, Microsoft.Win32.RegistryValueKind.DWord);
                        registry2.Close();
                        currentUser.Close();
                    }
                    else
                    {
                        using Microsoft.Win32.RegistryKey registry2 = currentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap\Domains", true);
                        using Microsoft.Win32.RegistryKey registry3 = registry2.CreateSubKey(item.Domain);
                        using Microsoft.Win32.RegistryKey registry4 = registry3.CreateSubKey(item.TopName);
                        // For Domain "a.com", TopName "b" and Protocol "https", key
                        // Domains\a.com\b gets https = 2; CreateSubKey opens an existing key, so a
                        // repeated entry rewrites the same value.
                        registry4.SetValue(item.Protocol, 2, Microsoft.Win32.RegistryValueKind.DWord);
                        registry2.Close();
                        currentUser.Close();
                    }
                }
                jcInfo.labJg.Text = "修复成功";
                jcInfo.labJg.ForeColor = Color.FromArgb(61, 189, 125);
            }
            catch (Exception ex)
            {
                jcInfo.labJg.Text = "修复异常";
            }
        }
    }
}
