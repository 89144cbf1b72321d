/*
 * Runs a one-click diagnostic of the local machine and shows each result as a row in panJc, with a
 * second flow that checks a phone certificate app through a QR code. btnStart_Click starts
 * OnitTest, which runs Test on a BackgroundWorker; Test calls TestUKey, TestDriver and TestIE in
 * that order. Each row that names a repair method is queued in ErrorLabelList, and Repair calls
 * the matching public static method on YjjcHelper by reflection. In the QR flow, btnQrCode_Click
 * shows the code and timer1_Tick polls the server each second, moving through result types 10, 11
 * and 12 and ending with type 13. The flows share currentState, jclx, ErrorLabelList and
 * Program.configEntity.IsJc, which is true while a check runs.
 */
using GGZYCryptLib;
using GGZYServer;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using JalteNor.Api;
using JalteNor.Model;
using JalteNor.Properties;
using JalteNor.UC;
using JalteNor.Utilities;

namespace JalteNor.Main
{
    /// <summary>
    /// 一键诊断
    /// </summary>
    public class UC_Yjjc : UserControl
    {
        /// <summary>
        /// Brings the start page to the front so it shows first, and loads the plug list once.
        /// TestDriver and TestDriverByCode search that list later, so plugs added after
        /// construction are not seen.
        /// </summary>
        public UC_Yjjc()
        {
            this.InitializeComponent();
            this.panIndex.BringToFront();
            this.panJc.AutoScroll = true;
            this.lisPlugs = CacheApi.GetPlugsList().data;
            if (Program.configEntity.IsHide)
            {
                this.pictureBox2.Visible = false;
                // These are the same location and visibility the designer already sets, so hiding
                // changes nothing for pictureBox1.
                this.pictureBox1.Location = new Point(349, 192);
            }
        }

        /// <summary>
        /// 应用列表
        /// </summary>
        private List<AppModel> lisApp;

        /// <summary>
        /// 插件列表
        /// </summary>
        private List<PlugsModel> lisPlugs = new List<PlugsModel>();

        /// <summary>
        /// 插件文件列表
        /// </summary>
        private List<PlugFileEntity> lisPlugFile = new List<PlugFileEntity>();

        /// <summary>
        /// Only its PORT is read here, to build the local address that TestDriver queries.
        /// </summary>
        private HttpServer webServer = new HttpServer();
        /// <summary>
        /// All three pages are Fill-docked in the same spot, so z-order alone decides which one is
        /// visible.
        /// </summary>
        public void ShowIndex()
        {
            this.panIndex.BringToFront();
        }

        /// <summary>
        /// Rows carrying a repair method, added by AddInfo and consumed by Repair. The list is
        /// cleared at the start of each run.
        /// </summary>
        private List<JcInfo> ErrorLabelList = new List<JcInfo>();
        /// <summary>
        /// 当前动作
        /// </summary>
        public ButtonState currentState = ButtonState.Test;

        /// <summary>
        /// 异步执行完之后触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs when OnitTest's worker ends, whichever state it ran, so the bar always ends at
            // 100 and IsJc is cleared even after an exception.
            this.SetProcessPercent(100);
            Program.configEntity.IsJc = false;
        }

        /// <summary>
        /// 设置进度
        /// </summary>
        /// <param name="percent"></param>
        private void SetProcessPercent(int percent)
        {
            // Callers run on worker threads, so the change is marshalled to the UI thread.
            // ProgressBar.Value throws ArgumentOutOfRangeException outside Minimum..Maximum, which
            // is 0..100 here.
            this.processBar.Invoke(new Action(() =>
            {
                this.processBar.Value = percent;
            }));
        }

        /// <summary>
        /// 设置进度值累加
        /// </summary>
        /// <param name="percent"></param>
        private void SetProcessPercentAdder(int percent)
        {
            // Adds to the current value on the UI thread. AddInfo adds 4 for each row, so a run
            // starting at 5 reaches 97 after 23 rows, and a value past 100 throws from the setter.
            this.processBar.Invoke(new Action(() =>
            {
                this.processBar.Value += percent;
            }));
        }

        /// <summary>
        /// 设置IE浏览器
        /// </summary>
        /// <param name="keyName"></param>
        public void SetActive(string keyName)
        {
            // Opens the zone 2 key under HKCU for writing and sets keyName to DWORD 0, the value
            // GetActiveInfo treats as normal. If the key is absent, OpenSubKey returns null and
            // SetValue throws.
            this.processBar.Value += 3;
            //修复IE浏览器
            //获取根注册表
            //变量Microsoft.Win32.Registry是注册表中关键类
            //里面包含了LocalMachine,RegistryHandle等属性和Property,DirectoryKey等方法。
            //所有对注册表的操作都可以通过这个类以及它包含的属性和方法来实现。
            RegistryKey rgkCurrentUser = Microsoft.Win32.Registry.CurrentUser;
            //查找机器软件名
            RegistryKey rgkSofeware = rgkCurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\2", true);
            rgkSofeware.SetValue(keyName, 0);
            rgkSofeware.Close();
            rgkCurrentUser.Close();
        }

        /// <summary>
        /// 检测IE浏览器
        /// </summary>
        private void TestIE()
        {
            // Nothing, not even the title, is added unless the list call returns code "200".
            var retJyxt = CacheApi.GetJyxtCacheList();
            if (retJyxt.code == "200")
            {
                //受信站点没有配置IP地址,需要配置域名，企业网不通过IP访问
                List<IpModel> lisExpDomains = new List<IpModel>();
                //受信站点没有配置的IP地址
                List<IpModel> lisExpIps = new List<IpModel>();
                //整理后的受信站点
                List<IpModel> lisExp = new List<IpModel>();
                foreach (JyxtModel jyxt in retJyxt.data)
                {
                    string strProtocol = jyxt.jyUrl.IndexOf("https://") > -1 ? "https" : "http";
                    string domain = jyxt.jyUrl.Replace("https://", "").Replace("http://", "").Split('/')[0].Split(':')[0];
                    if (ValidateHelper.Validate(domain.Split('.')[0], ValidateHelper.enumValidateType.Number))
                    {
                        IpModel Ipmodel = new IpModel()
                        {
                            Domain = domain,
                            TopName = "",
                            Type = 0,
                            Protocol = strProtocol
                        };
                        lisExpIps.Add(Ipmodel);
                    }
                    else
                    {
                        // If the host has no dot, IndexOf returns -1 and Substring(0) keeps the
                        // whole host.
                        string strUrl = domain.Substring(domain.IndexOf(".") + 1);
                        IpModel model = new IpModel()
                        {
                            Domain = strUrl,
                            TopName = "*",
                            Type = 1,
                            Protocol = strProtocol
                        };
                        lisExpDomains.Add(model);
                    }
                }

                //检测受信站点
                this.AddTitle("IE浏览器设置检测");
                RegistryKey rgkCurrentUser = Microsoft.Win32.Registry.CurrentUser;
                // ZoneMap\Domains is opened read-only. Its subkey names are compared with each
                // expected domain by exact, case-sensitive string equality.
                RegistryKey rgkSofeware = rgkCurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap\Domains");

                string[] subKeysDomains = rgkSofeware.GetSubKeyNames();
                int domains = 0;
                // A domain is reported only when no subkey has its name, and lisExp keeps one
                // entry per Domain value, so duplicate URLs add one entry.
                foreach (IpModel ip in lisExpDomains)
                {
                    if (subKeysDomains.Where(s => s == ip.Domain).Count() == 0)
                    {
                        if (lisExp.Where(t => t.Domain == ip.Domain).Count() == 0)
                        {
                            lisExp.Add(ip);
                        }
                    }
                }
                rgkSofeware.Close();
                // IP entries are matched in the same way against the subkey names under RANGES,
                // and they share lisExp with the domains.
                rgkSofeware = rgkCurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap\RANGES");
                string[] subRanges = rgkSofeware.GetSubKeyNames();
                foreach (IpModel ip in lisExpIps)
                {
                    if (subRanges.Where(u => u == ip.Domain).Count() == 0)
                    {
                        if (lisExp.Where(t => t.Domain == ip.Domain).Count() == 0)
                        {
                            lisExp.Add(ip);
                        }
                    }
                }
                if (lisExp.Count == 0)
                {
                    this.AddInfo("受信任站点", "检测正常", 0, "");
                }
                else
                {
                    // The missing sites are handed to YjjcHelper before the row is added, so
                    // SetBelieveSite can read them when Repair runs.
                    YjjcHelper.lisDomainsExp = lisExp;
                    this.AddInfo("受信任站点", "检测异常", 1, "SetBelieveSite");
                }

                rgkSofeware.Close();
                // Each URL action value is checked only when it exists; an absent value adds no
                // row. The (int) cast expects a DWORD, and any other type throws
                // InvalidCastException, which ends TestIE through Test's catch.
                rgkSofeware = rgkCurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\2");
                if (rgkSofeware.GetValue("1001") != null)
                {
                    int v1001 = (int)rgkSofeware.GetValue("1001");
                    GetActiveInfo(v1001, "签名ActiveX控件", "SetActive|1001");
                }
                if (rgkSofeware.GetValue("1004") != null)
                {
                    int v1004 = (int)rgkSofeware.GetValue("1004");
                    GetActiveInfo(v1004, "未签名ActiveX控件", "SetActive|1004");
                }
                if (rgkSofeware.GetValue("1200") != null)
                {
                    int v1200 = (int)rgkSofeware.GetValue("1200");
                    GetActiveInfo(v1200, "运行ActiveX控件和插件", "SetActive|1200");
                }
                if (rgkSofeware.GetValue("1201") != null)
                {
                    int v1201 = (int)rgkSofeware.GetValue("1201");
                    GetActiveInfo(v1201, "没有标记为安全的ActiveX控件进行初始化和脚本运行", "SetActive|1201");
                }
                if (rgkSofeware.GetValue("1405") != null)
                {
                    int v1405 = (int)rgkSofeware.GetValue("1405");
                    GetActiveInfo(v1405, "对标记为可安全执行脚本的ActiveX控件执行脚本", "SetActive|1405");
                }
                if (rgkSofeware.GetValue("1406") != null)
                {
                    int v1406 = (int)rgkSofeware.GetValue("1406");
                    GetActiveInfo(v1406, "通过域访问数据源设置不正确", "SetActive|1406");
                }
                if (rgkSofeware.GetValue("1607") != null)
                {
                    int v1607 = (int)rgkSofeware.GetValue("1607");
                    GetActiveInfo(v1607, "跨域浏览子框架", "SetActive|1607");
                }
                rgkSofeware.Close();
                rgkCurrentUser.Close();
            }
            else
            {

            }
        }

        /// <summary>
        /// 获取IE信息
        /// </summary>
        /// <param name="subKeyValue"></param>
        /// <param name="normalInfo"></param>
        /// <param name="methodName"></param>
        private void GetActiveInfo(int subKeyValue, string normalInfo, string methodName)
        {
            // Only 0 counts as normal. Any other stored value, such as 1 or 3, adds an error row
            // whose method text Repair later splits at '|'.
            if (subKeyValue != 0)
            {
                this.AddInfo(normalInfo, "检测异常", 1, methodName);
            }
            else
            {
                this.AddInfo(normalInfo, "检测正常", 0, "");
            }
        }

        /// <summary>
        /// 添加标题
        /// </summary>
        /// <param name="txt"></param>
        private void AddTitle(string txt)
        {
            // Titles are the larger, darker rows that separate the sections of the result list.
            this.AddLabel(txt, Color.FromArgb(30, 30, 30), 12);
        }

        /// <summary>
        /// 添加标签
        /// </summary>
        /// <param name="txt"></param>
        /// <returns></returns>
        private Label AddLabel(string txt, Color color, int emSize = 10)
        {
            // The label is built on the calling thread but added on the UI thread. The left
            // padding of 110 indents its text past the panel's left edge.
            Label label = new Label()
            {
                Font = new Font("微软雅黑", emSize),
                ForeColor = color,
                Text = txt,
                Height = 40,
                Padding = new Padding(110, 10, 0, 0)
            };
            this.panJc.Invoke(new Action(() =>
            {
                this.panJc.Controls.Add(label);
                label.Dock = DockStyle.Top;
                // Top-docked controls are laid out from the end of the collection toward index 0.
                // Moving the new control to index 0 docks it after the earlier ones, so rows read
                // top to bottom in the order they were added.
                panJc.Controls.SetChildIndex(label, 0);
            }));
            return label;
        }

        /// <summary>
        /// 添加说明信息
        /// </summary>
        /// <param name="info"></param>
        /// <param name="jcInfo"></param>
        private void AddInfo(string info, string jcInfo, int showType, string methodName)
        {
            // The 500 ms pause runs on the calling thread and paces the rows. It also blocks the
            // UI when AddInfo is called from timer1_Tick.
            Thread.Sleep(500);
            SetProcessPercentAdder(4);
            this.panJc.Invoke(new Action(() =>
            {
                // The row is created inside Invoke so that the UI thread owns it, and showType is
                // passed to JcInfo unchanged.
                JcInfo jcinfo = new JcInfo(info, jcInfo, showType);
                // Only rows given a method are queued for Repair. A row with showType 1 and no
                // method is shown as an error but never repaired.
                if (!string.IsNullOrEmpty(methodName))
                {
                    jcinfo.MethodName = methodName;
                    ErrorLabelList.Add(jcinfo);
                }
                this.panJc.Controls.Add(jcinfo);
                jcinfo.Dock = DockStyle.Top;
                panJc.Controls.SetChildIndex(jcinfo, 0);
                // Scrolling to Maximum keeps the newest row, which sits at the bottom, in view.
                this.panJc.VerticalScroll.Value = this.panJc.VerticalScroll.Maximum;
            }));
        }

        /// <summary>
        /// 检测联网情况
        /// </summary>
        private void TestNet()
        {
            //联网环境测试
            this.AddTitle("联网检测");
            // Both rows come from the one connectivity check. The failure rows use showType 0 and
            // no method, so they are neither marked as errors nor repaired.
            SetProcessPercentAdder(5);
            if (NetHelper.CheckNetConnected())
            {
                this.AddInfo("是否能访问互联网", "检测正常", 0, "");
                this.AddInfo("是否能访问服务器", "检测正常", 0, "");
            }
            else
            {
                this.AddInfo("是否能访问互联网", "无法访问", 0, "");
                this.AddInfo("是否能访问服务器", "无法访问", 0, "");
            }
        }

        /// <summary>
        /// 检测本地服务是否正常
        /// </summary>
        private void TestInterface(int port, string param, string title)
        {
            // Queries the local service on the given port. ErrorCode 0 from the JSON reply means
            // normal, and a failure row has no method, so Repair skips it.
            string url = "http://127.0.0.1:" + port + "/njggzy?" + param;
            string res = HttpWebHelper.GetReqData(url, "", "get", "");
            ReturnModel retJc = JsonConvert.DeserializeObject<ReturnModel>(res);
            if (retJc.ErrorCode == 0)
            {
                this.AddInfo(title, "检测正常", 0, "");
            }
            else
            {
                this.AddInfo(title, "检测异常", 1, "");
            }
        }


        /// <summary>
        /// 检测插件文件是否正常
        /// </summary>
        /// <param name="plugid"></param>
        /// <returns></returns>
        private bool IsNormal(string plugid)
        {
            // Returns true when lisPlugFile has no entry for plugid, and false at the first file
            // that FileHelper.CheckFile rejects. On an exception it returns the value held so far,
            // so a null lisPlugFile makes Where throw and the result is true.
            bool b = true;
            try
            {
                var lisPlugFileEntities = lisPlugFile.Where(u => u.plugId == plugid).ToList();
                if (lisPlugFileEntities.Count > 0)
                {
                    foreach (var file in lisPlugFileEntities)
                    {
                        if (!FileHelper.CheckFile(file))
                        {
                            b = false;
                            break;
                        }
                    }
                }
                return b;
            }
            catch (Exception)
            {
                return b;
            }
        }

        /// <summary>
        /// 检测UKey
        /// </summary>
        private void TestUKey()
        {
            // bUkey starts false and becomes true only when exactly one key passes every check.
            // TestDriver reads it, so this must run first in the same pass.
            bUkey = false;
            this.AddTitle("UKey驱动相关检测");
            if (Program.configEntity.KeyNum == 0)
            {
                AddInfo("UKey", "请插入您的UKey", 1, "");
            }
            else if (Program.configEntity.KeyNum > 1)
            {
                AddInfo("UKey", "检测到多把UKey", 1, "");
            }
            else
            {
                string msg = "检测正常";
                bool bUkey1 = true;
                // Only the first key's plug is checked, which is valid because this branch
                // requires KeyNum to be 1.
                PlugsModel plugsModel = Program.configEntity.lisKey[0].plugs;
                if (RegistryHelper.IsExsit(plugsModel.setup))
                {
                    //检测版本是否一致
                    if (!string.IsNullOrEmpty(plugsModel.versionpath))
                    {
                        // versionpath holds two parts separated by '@', and both go to
                        // RegistryHelper.GetValue. For example, an installed "2.1.0" against a
                        // configured "2.3" compares 2.3 > 2.1.0 and reports the version as low.
                        // new Version throws on a null or malformed string.
                        string version = RegistryHelper.GetValue(plugsModel.versionpath.Split('@')[0], plugsModel.versionpath.Split('@')[1]);
                        Version version1 = new Version(version);
                        Version version2 = new Version(plugsModel.version);
                        if (version2 > version1)
                        {
                            msg = "版本较低";
                            bUkey1 = false;
                        }
                    }
                }
                else
                {
                    msg = "未安装";
                    bUkey1 = false;
                }
                if (bUkey1)
                {
                    // Even when installed and current, the plug's files must pass IsNormal, or the
                    // row offers DownloadPlug.
                    if (IsNormal(plugsModel.id))
                    {
                        AddInfo(Program.configEntity.lisKey[0].keyName, msg, 0, "");
                    }
                    else
                    {
                        msg = "驱动异常";
                        // The "Name|arg" form makes Repair call YjjcHelper.DownloadPlug with the
                        // plug id and this row.
                        AddInfo(Program.configEntity.lisKey[0].keyName, msg, 1, "DownloadPlug|" + plugsModel.id);
                    }
                }
                else
                {
                    AddInfo(Program.configEntity.lisKey[0].keyName, msg, 1, "DownloadPlug|" + plugsModel.id);
                }
                bUkey = bUkey1;
            }
        }

        private void TestOld()
        {
        }

        /// <summary>
        /// 通过注册表GUID查询是否安装
        /// </summary>
        /// <param name="productCode">产品GUID</param>
        /// <param name="title"></param>
        /// <returns></returns>
        private bool TestDriverByCode(string productCode, string title)
        {
            // For this product code only, the normal row uses showType 5 instead of 0. The error
            // rows still use 1.
            int jcStatus = 0;
            if (productCode == "{D150BEB1-9A02-4988-ACAE-5E16F535EC57}_is1")
            {
                jcStatus = 5;//组件2.5检测提示信息特殊化
            }
            string msg = "检测正常";
            bool bnormal = true;
            try
            {
                // The plug is matched when its setup text contains productCode, so a code without
                // the "_is1" suffix also matches a setup that has it. The first match wins.
                PlugsModel plugsModel = lisPlugs.Where(u => u.setup.Contains(productCode)).FirstOrDefault();
                if (plugsModel != null)
                {
                    if (RegistryHelper.IsExsit(plugsModel.setup))
                    {
                        //检测版本是否一致
                        if (!string.IsNullOrEmpty(plugsModel.versionpath))
                        {
                            string version = RegistryHelper.GetValue(plugsModel.versionpath.Split('@')[0], plugsModel.versionpath.Split('@')[1]);
                            Version version1 = new Version(version);
                            Version version2 = new Version(plugsModel.version);
                            if (version2 > version1)
                            {
                                msg = "版本较低";
                                bnormal = false;
                            }
                        }
                    }
                    else
                    {
                        msg = "未安装";
                        bnormal = false;
                    }

                    // The return value reflects only registration and version. A failed file check
                    // changes the row to an error but leaves bnormal true.
                    if (bnormal)
                    {
                        if (IsNormal(plugsModel.id))
                        {
                            this.AddInfo(title, msg, jcStatus, "");
                        }
                        else
                        {
                            this.AddInfo(title, "检测异常", 1, "DownloadPlug|" + plugsModel.id);
                        }
                    }
                    else
                    {
                        this.AddInfo(title, msg, 1, "DownloadPlug|" + plugsModel.id);
                    }
                }
                else
                {
                    // A code with no configured plug gives no method, so nothing is queued for
                    // repair.
                    bnormal = false;
                    this.AddInfo(title, "未配置", 1, "");
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a malformed version string, becomes an error row showing
                // its message, and the method returns false.
                this.AddInfo(title, ex.Message, 1, "");
                bnormal = false;
            }
            return bnormal;
        }

        private bool bJh = true;
        /// <summary>
        /// bUkey comes from TestUKey and bCA from the interconnect control check. Together they
        /// decide whether TestDriver runs the certificate, signing and encryption checks.
        /// </summary>
        private bool bUkey = true;
        private bool bCA = true;


        /// <summary>
        /// 检测控件
        /// </summary>
        private void TestDriver()
        {
            bJh = true;
            this.AddTitle("控件相关检测");
            //江苏公共资源CA控件
            string productCode = "{A5DEC20D-1893-46AD-84F1-72431B06DBD7}";
            //HKEY_CLASSES_ROOT\WOW6432Node\CLSID\{D307DD68-2D7E-4EDE-943D-7A59C839740C}
            bool bNjca = true;
            // The control counts as registered only when this InprocServer32 key exists under
            // HKEY_CLASSES_ROOT.
            if (RegistryHelper.ClassesRootIsExsit(@"WOW6432Node\CLSID\{D307DD68-2D7E-4EDE-943D-7A59C839740C}\InprocServer32"))
            {
            }
            else
            {
                bNjca = false;
            }
            PlugsModel plugsModel = lisPlugs.Where(u => u.setup.Contains("{00B6DFD2-A845-4F83-8470-93C73C3BF025}_is1")).FirstOrDefault();
            // The file check and the service check run only when the control is registered and its
            // plug is configured.
            if (bNjca && plugsModel != null)
            {
                if (IsNormal(plugsModel.id))
                {
                    this.AddInfo("江苏公共资源CA控件", "检测正常", 0, "");
                    // The service is checked by looking for a running process with this name. Its
                    // method has no '|', so Repair calls YjjcHelper.StartGxSerGGZY with the row
                    // alone.
                    if (ProcessHelper.IsExsitProcess("gxSerGGZY"))
                    {
                        this.AddInfo("江苏公共资源CA服务", "检测正常", 0, "");
                    }
                    else
                    {
                        bNjca = false;
                        this.AddInfo("江苏公共资源CA服务", "检测异常", 1, "StartGxSerGGZY");
                    }
                }
                else
                {
                    this.AddInfo("江苏公共资源CA控件", "检测异常", 1, "DownloadPlug|" + plugsModel.id);
                }
            }
            else
            {
                // When the control is unregistered but the plug is configured, the row offers a
                // download. When the plug is not configured at all, no repair is offered.
                if (plugsModel != null)
                {
                    this.AddInfo("江苏公共资源CA控件", "检测异常", 1, "DownloadPlug|" + plugsModel.id);
                }
                else
                {
                    this.AddInfo("江苏公共资源CA控件", "配置异常", 1, "");
                }
            }

            //江苏公共资源CA组件
            productCode = "{D150BEB1-9A02-4988-ACAE-5E16F535EC57}_is1";
            // Only the row matters for this component; its return value is discarded.
            TestDriverByCode(productCode, "南京公共资源CA组件2.5");

            //经手协议CA控件检测
            productCode = "{C4A16E3A-4999-4828-8052-D4B87251917D}";
            bCA = TestDriverByCode(productCode, "南京公共资源CA互联互通控件");
            // The crypto checks below need both a single valid UKey and the interconnect control.
            if (bUkey && bCA)
            {

                //测试本地端口的服务是否存在，及是否可以访问
                string url1 = "http://127.0.0.1:" + webServer.PORT + "/ggzy?sn=WHG78J1FWN6PMNXE&total=1&sort=0&part=eyJtZXRob2QiOiJTT0ZfR2V0VmVyc2lvbiJ9";
                // The query string is sent as written. The reply is read as a ReturnModel, and
                // only ErrorCode 0 counts as normal.
                string res1 = HttpWebHelper.GetReqData(url1, "", "get", "");
                ReturnModel retJc = JsonConvert.DeserializeObject<ReturnModel>(res1);
                if (retJc.ErrorCode == 0)
                {
                    this.AddInfo("南京公共资源CA互联互通服务", "检测正常", 0, "");
                }
                else
                {
                    this.AddInfo("南京公共资源CA互联互通服务", "检测异常", 1, "");
                }

                //签名原文
                string data = Guid.NewGuid().ToString().Replace("-", "");
                // An empty result means no certificate was read. The library's last error is then
                // shown and TestDriver returns, skipping the signing, cleanup and encryption
                // checks.
                var jrRes = cryptApi.GGZY_GetCert(0);
                string endCert = "";
                string jrCert = "";
                string endCertSn = "";
                if (!string.IsNullOrEmpty(jrRes))
                {
                    this.AddInfo("证书列表", "检测正常", 0, "");
                    var strExpireDate = cryptApi.GGZY_GetCertInfo(jrRes, 54);
                    // The text read with selector 54 is parsed as a date and compared with the
                    // local time. DateTime.Parse throws FormatException on text it cannot read,
                    // which ends TestDriver.
                    if (DateTime.Now > DateTime.Parse(strExpireDate))
                    {
                        this.AddInfo("证书有效期", "已过期", 1, "");
                    }
                    else
                    {
                        this.AddInfo("证书有效期", "检测正常", 0, "");
                    }
                    var orgCode = cryptApi.GGZY_GetCertInfo(jrRes, 144);
                    jrCert = cryptApi.GGZY_GetCertInfo(jrRes, 2);
                    // The values read with selectors 144 and 2 are passed to JHApi, and its answer
                    // is stored in bJh.
                    bJh = JHApi.IsExsitHuiYuan(orgCode, jrCert);
                    var endRes = cryptApi.GGZY_SignData(data);
                    if (!string.IsNullOrEmpty(endRes))
                    {
                        this.AddInfo("数字签名", "检测正常", 0, "");
                        // The signature is verified against the same certificate data that was
                        // read first, using the original plaintext.
                        if (cryptApi.GGZY_VerifySignData(jrRes, data, endRes))
                        {
                            this.AddInfo("验证签名", "检测正常", 0, "");
                        }
                        else
                        {
                            this.AddInfo("验证签名", "检测异常", 1, "");
                        }
                    }
                    else
                    {
                        this.AddInfo("数字签名", "检测异常", 1, "");
                    }
                }
                else
                {
                    var strLastError = cryptApi.GGZY_GetLastError();
                    this.AddInfo("证书列表", "检测异常", 1, "");
                    if (!string.IsNullOrEmpty(strLastError))
                    {
                        FormHelper.ShowTopWarning(strLastError, "证书");//程序异常
                    }
                    return;
                }
                //清理残留证书
                endCert = cryptApi.GGZY_GetCert(1);
                endCertSn = cryptApi.GGZY_GetCertInfo(endCert, 2);
                // Both values are lower-cased before being passed, as the helper compares the
                // store's serials lower-cased.
                List<string> jrCerts = new List<string>() { jrCert.ToLower(), endCertSn.ToLower() };
                bool bClearCert = CertificatesHelper.ClearCacheCerts(jrCerts);
                // Both outcomes are normal rows; true only changes the text to say that stale
                // certificates were removed.
                if (bClearCert)
                {
                    this.AddInfo("残留证书", "清理成功", 0, "");
                }
                else
                {
                    this.AddInfo("残留证书", "检测正常", 0, "");
                }

                //加密测试
                var resProxyEnc = cryptApi.GGZY_EncryptData(data, endCert);
                if (!string.IsNullOrEmpty(resProxyEnc))
                {
                    this.AddInfo("加密数据", "检测正常", 0, "");
                    //解密
                    var resPlainText = cryptApi.GGZY_DecryptData(resProxyEnc);
                    if (!string.IsNullOrEmpty(resPlainText))
                    {
                        if (resPlainText == data)
                        {
                            this.AddInfo("解密数据", "检测正常", 0, "");
                        }
                        else
                        {
                            this.AddInfo("解密数据", "检测异常", 1, "");
                        }
                    }
                    else
                    {
                        this.AddInfo("解密数据", "检测异常", 1, "");
                    }
                }
                else
                {
                    this.AddInfo("加密数据", "检测异常", 1, "");
                }
            }
        }

        /// <summary>
        /// 检测
        /// </summary>
        public void Test()
        {
            // The inner catch logs any failure, and the finally then completes the run for the
            // local flow whatever happened.
            try
            {
                try
                {
                    // Rows from the previous run are dropped here, so Repair acts only on this
                    // run's results.
                    this.SetProcessPercent(5);
                    //检测有没有不符合
                    ErrorLabelList.Clear();
                    Program.configEntity.IsJc = true;
                    try
                    {
                        // The helper executable is started minimized from the application folder.
                        // A failure to start it is logged and the checks go on.
                        ProcessHelper.StartProcess("RepaireBrower", System.Windows.Forms.Application.StartupPath + "\\RepaireBrower.exe", ProcessWindowStyle.Minimized);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteLog("RepaireChrome", ex);
                    }
                    // The plug file list is fetched again on every run, so IsNormal compares
                    // against current data.
                    lisPlugFile = ZhuShouApi.GetPlugFileList().data;
                    bJh = true;
                    this.panJc.Invoke(new Action(() =>
                    {
                        this.panJc.Controls.Clear();
                    }));

                    // Each check has its own try, so an exception in one still lets the later ones
                    // run. The order matters because TestDriver reads bUkey from TestUKey.
                    if (jclx == 0)
                    {
                        try
                        {
                            TestUKey();
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteLog("TestDriver=" + ex.Message);
                        }
                        try
                        {
                            TestDriver();
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteLog("TestDriver=" + ex.Message);
                        }
                        try
                        {
                            TestIE();
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteLog("TestIE=" + ex.Message);
                        }
                    }
                    else
                    {
                        //检测证书
                        this.AddTitle("移动CA证书检测");
                    }
                    //修复动作开始
                    if (this.ErrorLabelList.Count > 0)
                    {
                        // Collected repair rows trigger repairs at once, on this same worker
                        // thread. Repair then sets the state to Retest.
                        this.currentState = ButtonState.Repair;
                        this.labJc.Invoke(new Action(() =>
                        {
                            labJc.Text = "正在修复";
                        }));
                        this.btnJc.Invoke(new Action(() =>
                        {
                            btnJc.Text = "正在修复";
                        }));
                        SetProcessPercent(80);
                        Repair();
                    }
                    else
                    {
                        // With no repairable rows the button goes straight to Retest. Rows with
                        // showType 1 but no method do not count here.
                        this.currentState = ButtonState.Retest;
                        this.btnJc.Invoke(new Action(() =>
                        {
                            btnJc.Text = "重新检测";
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("Test", ex);
                }
            }
            finally
            {
                // This mirrors the end of Repair. For the QR flow (jclx 1), the bar and labels are
                // left to AppJcEnd.
                if (jclx == 0)
                {
                    this.SetProcessPercent(100);
                    this.labJc.Invoke(new Action(() =>
                    {
                        labJc.Text = "检测完成";
                    }));
                    Program.configEntity.IsJc = false;
                }
            }
        }

        /// <summary>
        /// Repair methods are looked up by name among YjjcHelper's public static methods, so the
        /// text after AddInfo's method argument must match a method name there exactly.
        /// </summary>
        private void Repair()
        {
            try
            {
                foreach (JcInfo jcInfo in ErrorLabelList)
                {
                    string methodName = jcInfo.MethodName;
                    if (string.IsNullOrEmpty(methodName))
                    {

                    }
                    else
                    {
                        Type type = typeof(YjjcHelper);
                        // "Name|arg" calls Name(arg, row), for example "DownloadPlug|abc" becomes
                        // DownloadPlug("abc", jcInfo). Without '|', the call is Name(row). IndexOf
                        // must be greater than 0, so a leading '|' takes the second branch. Split
                        // keeps only the first two parts.
                        if (methodName.IndexOf("|") > 0)
                        {
                            string[] methodNameGroup = methodName.Split('|');
                            type.InvokeMember(methodNameGroup[0],
                                BindingFlags.Static |
                                BindingFlags.Public |
                                BindingFlags.InvokeMethod,
                                null, null, new object[] { methodNameGroup[1], jcInfo });
                        }
                        else
                        {
                            type.InvokeMember(methodName,
                                BindingFlags.Static |
                                BindingFlags.Public |
                                BindingFlags.InvokeMethod,
                                null, null, new object[] { jcInfo });
                        }


                    }
                }
            }
            catch (Exception ex)
            {
                // The catch is outside the loop, so a method that throws, or is not found
                // (MissingMethodException), stops the rest of the queued repairs.
                LogHelper.WriteLog("Repaire=" + ex.Message, ex);
            }
            finally
            {
                // The QR flow calls Repair in the middle of its run, so the bar and button must
                // not be reset there.
                if (jclx == 0)
                {
                    this.SetProcessPercent(100);
                    currentState = ButtonState.Retest;
                    this.btnJc.Invoke(new Action(() =>
                    {
                        btnJc.Text = "重新检测";
                    }));
                }
            }
        }

        /// <summary>
        /// A new BackgroundWorker is created on every call. Its RunWorkerCompleted handler runs
        /// BackgroundWorker_RunWorkerCompleted on the UI thread, because the worker is created
        /// there.
        /// </summary>
        public void OnitTest()
        {
            SetProcessPercent(5);
            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += (s1, s2) =>
            {
                this.labJc.Invoke(new Action(() =>
                {
                    labJc.Text = "检测中...";
                }));
                // Test and Retest both run the full check. The Repair state runs Repair() again on the rows left
                // in ErrorLabelList.
                switch (currentState)
                {
                    case ButtonState.Test:
                        Test();
                        break;
                    case ButtonState.Repair:
                        Repair();
                        break;
                    case ButtonState.Retest:
                        Test();
                        break;
                    default:
                        break;
                }
            };
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
            backgroundWorker.RunWorkerAsync(this);
        }

        /// <summary>
        /// Both btnJc and btnFh use this handler, and polling stops first in every case.
        /// </summary>
        private void btnJc_Click(object sender, EventArgs e)
        {
            this.timer1.Enabled = false;
            if (jclx == 0)
            {
                // In the local flow the button returns to the start page only when no check is
                // running. During a run, a click does nothing else.
                if (!Program.configEntity.IsJc)
                {
                    this.panIndex.BringToFront();
                }
            }
            else if (jclx == 1)
            {
                // The caption decides btnJc's action. While it reads 取消检测, the phone session is
                // closed (type 13) off the UI thread, and the button stays hidden until AppJcEnd
                // restores it. btnFh goes back to the start page.
                if (sender == this.btnJc && this.btnJc.Text == "取消检测")
                {
                    this.btnJc.Visible = false;
                    BackgroundWorker backgroundWorker = new BackgroundWorker();
                    backgroundWorker.DoWork += (s1, s2) =>
                    {
                        AppEnd();
                        AddInfo("数据请求", "取消检测", 1, "");
                    };
                    backgroundWorker.RunWorkerCompleted += (s1, s2) =>
                    {
                        AppJcEnd();
                    };
                    backgroundWorker.RunWorkerAsync(this);
                }
                else
                {
                    this.panIndex.BringToFront();
                }

            }

        }

        /// <summary>
        /// The state is forced to Test and the queue is cleared before the worker starts, so a new
        /// start always runs a full check, whatever the previous state.
        /// </summary>
        private void btnStart_Click(object sender, EventArgs e)
        {
            CacheApi.SetZhuShouCache();
            this.labJc.Text = "检测中...";
            this.btnJc.Text = "取消检测";
            this.panStart.BringToFront();
            jclx = 0;
            this.timer1.Enabled = false;
            currentState = ButtonState.Test;
            ErrorLabelList.Clear();
            OnitTest();
        }

        /// <summary>
        /// 0 for the local one-click check, 1 for the QR phone flow. It decides what btnJc does and
        /// whether Test and Repair finish the bar.
        /// </summary>
        private int jclx = 0;

        /// <summary>
        /// Set from the QR model when the code is shown. Every poll and every status update of
        /// types 11, 12 and 13 sends it.
        /// </summary>
        private string uuid = "";

        private string appKeyId = "";

        /// <summary>
        /// One instance serves both flows: the local signing and encryption checks, and the QR
        /// hashing and file encryption and decryption.
        /// </summary>
        private CryptApi cryptApi = new CryptApi();

        /// <summary>
        /// The worker hashes pdf\test.pdf, Base64-encodes the hash as the type "10" plaintext,
        /// requests the QR model, and loads the app list that timer1_Tick searches later.
        /// </summary>
        private void btnQrCode_Click(object sender, EventArgs e)
        {
            this.labJc.Text = "检测中...";
            this.btnJc.Text = "取消检测";
            this.panQrCode.BringToFront();
            jclx = 1;
            bJh = true;
            AppQrModel appQrModel = null;
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (s1, s2) =>
            {
                //测试数据写入空的pdf生成一个哈希值
                string filePath = System.Windows.Forms.Application.StartupPath + @"\pdf\test.pdf";
                string hash = cryptApi.GGZY_ComputeHash(filePath);
                string strB64 = Base64Helper.EncodeBase64("utf-8", hash);
                AppLoginResModel http10Data = new AppLoginResModel() { plainText = strB64 };

                appQrModel = AppHelper.GetQrCode("10", JsonConvert.SerializeObject(http10Data));

                //应用列表
                lisApp = ZhuShouApi.GetZhuShouAppList().data;
            };
            // Runs on the UI thread. If the request failed or threw, appQrModel stays null, no
            // code is drawn and the timer never starts.
            bw.RunWorkerCompleted += (s1, s2) =>
            {
                if (appQrModel != null)
                {
                    this.uuid = appQrModel.uuid.ToString();
                    // The whole model, serialized to JSON, is encoded in the QR image.
                    this.picQrCode.Image = AppHelper.GenByZXingNet(JsonConvert.SerializeObject(appQrModel));
                    timer1.Enabled = true;
                }
            };
            bw.RunWorkerAsync(this);
        }

        /// <summary>
        /// 应用端结束
        /// </summary>
        private void AppEnd()
        {
            //结束流程
            try
            {
                // Type 13 closes the session for this uuid. Failures are only logged, so the
                // calling flow carries on.
                AppQrModel http13 = new AppQrModel()
                {
                    uuid = this.uuid,
                    type = "13",
                    data = ""
                };
                AppHelper.UpdateQRResult(http13);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("AppEnd=" + ex.Message);
            }
        }

        /// <summary>
        /// Sets controls directly, so it must run on the UI thread. In this file it is called from
        /// RunWorkerCompleted handlers and from timer1_Tick.
        /// </summary>
        private void AppJcEnd()
        {
            SetProcessPercent(100);
            this.labJc.Text = "检测完成";
            this.btnJc.Visible = true;
            this.btnJc.Text = "重新检测";
            Program.configEntity.IsJc = false;
        }

        /// <summary>
        /// The files encrypted and decrypted in the QR exchange. index selects the current one, and
        /// with a single entry index 0 is also the last, so step 12 treats it as final.
        /// </summary>
        private List<string> lisSrcFiles = new List<string>()
        {
             System.Windows.Forms.Application.StartupPath + @"\pdf\test.pdf"
        };
        private int index = 0;
        /// <summary>
        /// 扫码
        /// </summary>
        /// <param name="appModel"></param>
        /// <returns></returns>
        private bool TestAppDriver(AppModel appModel)
        {
            // Returns false when the app is not installed, when its version is low, or on an
            // exception, which adds no row. An uninstalled app leaves msg empty, so its row shows
            // no status text. A failed file check adds a DownloadPlug row but still returns true.
            bool bNormal = true;
            try
            {
                // The panel and the error rows are cleared first, so the second call after Repair
                // starts from a fresh list.
                ErrorLabelList.Clear();
                Program.configEntity.IsJc = true;
                this.panJc.Invoke(new Action(() =>
                {
                    this.panJc.Controls.Clear();
                }));

                //检测证书
                this.AddTitle("移动CA证书检测");
                string msg = "";

                if (RegistryHelper.IsExsit(appModel.setup))
                {
                    //检测版本是否一致
                    if (!string.IsNullOrEmpty(appModel.versionpath))
                    {
                        // The installed version is read and compared the same way as in TestUKey:
                        // a configured version higher than the installed one is reported as low.
                        string version = RegistryHelper.GetValue(appModel.versionpath.Split('@')[0], appModel.versionpath.Split('@')[1]);
                        Version version1 = new Version(version);
                        Version version2 = new Version(appModel.version);
                        if (version2 > version1)
                        {
                            msg = "版本较低";
                            bNormal = false;
                        }
                    }
                }
                else
                {
                    bNormal = false;
                }
                if (bNormal)
                {
                    if (IsNormal(appModel.id))
                    {
                        msg = "检测正常";
                        this.AddInfo(appModel.name, msg, 0, "");
                    }
                    else
                    {
                        msg = "驱动异常";
                        this.AddInfo(appModel.name, msg, 1, "DownloadPlug|" + appModel.id);
                    }
                }
                else
                {
                    this.AddInfo(appModel.name, msg, 1, "DownloadPlug|" + appModel.id);
                }
            }
            catch (Exception)
            {
                bNormal = false;
            }
            return bNormal;
        }
        /// <summary>
        /// 应用配置异常
        /// </summary>
        private void AppConfigError()
        {
            // Resets the result list, shows the configuration error as the only row, and ends the
            // phone session with type 13.
            ErrorLabelList.Clear();
            Program.configEntity.IsJc = true;
            this.panJc.Invoke(new Action(() =>
            {
                this.panJc.Controls.Clear();
            }));

            //检测证书
            this.AddTitle("移动CA证书检测");
            this.AddInfo("加密控件", "配置异常", 1, "");
            AppEnd();
        }
        /// <summary>
        /// Runs every 1000 ms on the UI thread while enabled, and the query call blocks the UI
        /// until it returns. Each step turns the timer off and turns it back on only after its
        /// worker succeeds, so steps never overlap.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            //查看结果
            string resType = "";
            string resCode = "";
            string resMsg = "";
            //uuid
            string res = AppHelper.QueryQRResult(uuid, out resType, out resCode, out resMsg);
            // A 504 code ends the flow, but the method does not return here. If res is also
            // non-empty, the type dispatch below still runs.
            if (resCode == "504")
            {
                //显示其他页，显示错误信息
                timer1.Enabled = false;
                panStart.BringToFront();
                AddInfo("数据请求", resMsg, 1, "");
                AppJcEnd();
            }
            if (!string.IsNullOrEmpty(res))
            {
                this.timer1.Enabled = false;
                if (resType == "10")
                {
                    this.panStart.BringToFront();
                    // Becomes true only when the server accepts the type 11 reply. The completion
                    // handler then restarts polling for the next step; otherwise it ends the flow.
                    bool bCheckResNormal = false;
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += (s1, s2) =>
                    {
                        SetProcessPercent(5);

                        //res
                        AppLoginResModel http10 = JsonConvert.DeserializeObject<AppLoginResModel>(res);
                        // The app is found by matching its appkey to the appKeyId in the reply. If
                        // lisApp is null, Where throws inside DoWork, the worker records the
                        // error, and the completion handler ends the flow.
                        AppModel appModel = lisApp.Where(u => u.appkey == http10.appKeyId).FirstOrDefault();
                        if (appModel != null)
                        {
                            SetProcessPercent(20);
                            // An app with no dllPath is treated as misconfigured and the phone
                            // session is closed.
                            if (string.IsNullOrEmpty(appModel.dllPath)) { AppConfigError(); }
                            else
                            {
                                // One repair attempt is made: on failure Repair runs, and after 3
                                // seconds the check is repeated once before giving up.
                                bool bOk = TestAppDriver(appModel);
                                if (!bOk)
                                {
                                    //如果不通过，先修复，然后再开始
                                    Repair();
                                    SetProcessPercent(30);
                                    System.Threading.Thread.Sleep(3000);
                                    bOk = TestAppDriver(appModel);
                                }

                                if (!bOk)
                                {
                                    AppEnd();
                                    AddInfo(appModel.name, "驱动异常", 1, "");
                                }
                                else
                                {
                                    AddInfo("签名", "检测正常", 0, "");
                                    SetProcessPercent(40);
                                    //验证签名
                                    //CertList
                                    string endCert = http10.cert;
                                    string endCertId = cryptApi.GGZY_GetCertInfo(endCert, 144);
                                    string endCertSn = cryptApi.GGZY_GetCertInfo(endCert, 2);
                                    //http11回复手机端已验证
                                    AppQrModel http11 = new AppQrModel()
                                    {
                                        uuid = this.uuid,
                                        type = "11",
                                        data = ""
                                    };
                                    bCheckResNormal = AppHelper.UpdateQRResult(http11);
                                }
                            }
                        }
                        else
                        {
                            AppConfigError();
                        }
                    };
                    bw.RunWorkerCompleted += (s1, s2) =>
                    {
                        timer1.Enabled = bCheckResNormal;
                        if (!bCheckResNormal)
                        {
                            AppJcEnd();
                        }
                    };
                    bw.RunWorkerAsync(this);
                }
                else if (resType == "11")
                {
                    //返回type11 http11时
                    //加密文件
                    bool bEncResNormal = false;
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += (s1, s2) =>
                    {
                        AppFileResModel http11 = JsonConvert.DeserializeObject<AppFileResModel>(res);
                        // The encrypted copy sits next to the source file, for example test.pdf
                        // becomes test.pdf.enc. Step 12 reads that same path back.
                        string strDstFile = lisSrcFiles[index] + ".enc";
                        bEncResNormal = cryptApi.GGZY_QREncryptFile(http11.appKeyId, http11.cert, lisSrcFiles[index], strDstFile, http11.ext, http11.ext);
                        if (bEncResNormal)
                        {
                            AddInfo("加密", "检测正常", 0, "");
                            SetProcessPercent(60);
                            // The EncKey node is read from the encrypted file and sent to the
                            // phone as cipherKey in the type 12 update. Polling resumes only if
                            // that update is accepted.
                            string strJson = cryptApi.GGZY_GetNodeData(strDstFile, "EncKey");
                            AppFileEncDataModel http12 = new AppFileEncDataModel()
                            {
                                cipherKey = strJson
                            };
                            //http12
                            AppQrModel http12Data = new AppQrModel()
                            {
                                uuid = this.uuid,
                                type = "12",
                                data = JsonConvert.SerializeObject(http12)
                            };
                            bEncResNormal = AppHelper.UpdateQRResult(http12Data);
                        }
                        else
                        {
                            AddInfo("加密", "检测异常", 1, "");
                            AppEnd();
                        }
                    };
                    bw.RunWorkerCompleted += (s1, s2) =>
                    {
                        timer1.Enabled = bEncResNormal;
                        if (!bEncResNormal)
                        {
                            AppJcEnd();
                        }
                    };
                    bw.RunWorkerAsync(this);
                }
                else if (resType == "12")
                {
                    //都走一遍
                    BackgroundWorker bw = new BackgroundWorker();
                    bw.DoWork += (s1, s2) =>
                    {
                        AppFileResModel retData = JsonConvert.DeserializeObject<AppFileResModel>(res);
                        //解密
                        //传入产生的密文
                        //文件获取后缀
                        string strSrcFileExt = Path.GetExtension(lisSrcFiles[index]);
                        // Every occurrence of the extension in the full path is replaced. For
                        // example, ...\pdf\test.pdf gives ...\pdf\test.dec.pdf.
                        string strDstFile = lisSrcFiles[index].Replace(strSrcFileExt, ".dec" + strSrcFileExt);
                        bool bEncResNormal12 = cryptApi.GGZY_SymDecryptFile(retData.sessionKey, lisSrcFiles[index] + ".enc", strDstFile);
                        if (bEncResNormal12)
                        {
                            // Only the last file in the list adds the success row and closes the
                            // session. With one file, that happens on the first pass.
                            if (index == lisSrcFiles.Count - 1)
                            {
                                AddInfo("解密", "检测正常", 0, "");
                                SetProcessPercent(80);
                                //检测完一轮后关掉
                                //http13
                                AppEnd();
                            }
                        }
                        else
                        {
                            AddInfo("解密", "检测异常", 1, "");
                            AppEnd();
                        }

                    };
                    // Polling is not restarted after step 12, so the flow always ends here.
                    bw.RunWorkerCompleted += (s1, s2) =>
                    {
                        AppJcEnd();
                    };
                    bw.RunWorkerAsync(this);
                }
            }
        }

        /// <summary>
        /// The hover image swaps between a resource pair while the pointer is over the start
        /// button.
        /// </summary>
        private void pictureBox1_MouseEnter(object sender, EventArgs e)
        {
            this.pictureBox1.Image = Resources.icon_133;
        }

        private void pictureBox1_MouseLeave(object sender, EventArgs e)
        {
            this.pictureBox1.Image = Resources.icon_131;
        }

        /// <summary>
        /// Works the same way as the start button's hover swap, but for the QR entry image.
        /// </summary>
        private void pictureBox2_MouseEnter(object sender, EventArgs e)
        {
            this.pictureBox2.Image = Resources.icon_134;
        }

        private void pictureBox2_MouseLeave(object sender, EventArgs e)
        {
            this.pictureBox2.Image = Resources.icon_132;
        }

        /// <summary>
        /// Holds timer1, so disposing the container also stops and disposes the timer.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The three pages (panIndex, panStart and panQrCode) are Fill-docked at the same size.
        /// pictureBox1 starts the local check, pictureBox2 starts the QR flow, and btnJc and btnFh
        /// share btnJc_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panStart = new System.Windows.Forms.Panel();
            this.panJc = new System.Windows.Forms.Panel();
            this.panTop = new System.Windows.Forms.Panel();
            this.labJc = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnJc = new System.Windows.Forms.Button();
            this.processBar = new System.Windows.Forms.ProgressBar();
            this.picJc = new System.Windows.Forms.PictureBox();
            this.panIndex = new System.Windows.Forms.Panel();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.picIndex = new System.Windows.Forms.PictureBox();
            this.panQrCode = new System.Windows.Forms.Panel();
            this.btnFh = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.picQrCode = new System.Windows.Forms.PictureBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.panStart.SuspendLayout();
            this.panTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picJc)).BeginInit();
            this.panIndex.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picIndex)).BeginInit();
            this.panQrCode.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picQrCode)).BeginInit();
            this.SuspendLayout();
            // 
            // panStart
            // 
            this.panStart.BackColor = System.Drawing.Color.White;
            this.panStart.Controls.Add(this.panJc);
            this.panStart.Controls.Add(this.panTop);
            this.panStart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panStart.Location = new System.Drawing.Point(0, 0);
            this.panStart.Name = "panStart";
            this.panStart.Size = new System.Drawing.Size(900, 460);
            this.panStart.TabIndex = 0;
            // 
            // panJc
            // 
            this.panJc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panJc.Location = new System.Drawing.Point(0, 150);
            this.panJc.Name = "panJc";
            this.panJc.Size = new System.Drawing.Size(900, 310);
            this.panJc.TabIndex = 1;
            // 
            // panTop
            // 
            this.panTop.Controls.Add(this.labJc);
            this.panTop.Controls.Add(this.label1);
            this.panTop.Controls.Add(this.btnJc);
            this.panTop.Controls.Add(this.processBar);
            this.panTop.Controls.Add(this.picJc);
            this.panTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panTop.Location = new System.Drawing.Point(0, 0);
            this.panTop.Name = "panTop";
            this.panTop.Size = new System.Drawing.Size(900, 150);
            this.panTop.TabIndex = 0;
            // 
            // labJc
            // 
            this.labJc.AutoSize = true;
            this.labJc.Font = new System.Drawing.Font("微软雅黑", 16F);
            this.labJc.ForeColor = System.Drawing.Color.FromArgb(30, 30, 30);
            this.labJc.Location = new System.Drawing.Point(242, 26);
            this.labJc.Name = "labJc";
            this.labJc.Size = new System.Drawing.Size(94, 30);
            this.labJc.TabIndex = 46;
            this.labJc.Text = "检测中...";
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.FromArgb(230, 230, 230);
            this.label1.Location = new System.Drawing.Point(25, 149);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(850, 1);
            this.label1.TabIndex = 45;
            this.label1.Text = "label1";
            // 
            // btnJc
            // 
            this.btnJc.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btnJc.FlatAppearance.BorderSize = 0;
            this.btnJc.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnJc.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.btnJc.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnJc.ForeColor = System.Drawing.Color.White;
            this.btnJc.Image = Resources.icon_45;
            this.btnJc.Location = new System.Drawing.Point(676, 55);
            this.btnJc.Name = "btnJc";
            this.btnJc.Size = new System.Drawing.Size(130, 40);
            this.btnJc.TabIndex = 44;
            this.btnJc.Text = "取消检测";
            this.btnJc.UseVisualStyleBackColor = true;
            this.btnJc.Click += new System.EventHandler(this.btnJc_Click);
            // 
            // processBar
            // 
            this.processBar.BackColor = System.Drawing.Color.White;
            this.processBar.Location = new System.Drawing.Point(240, 72);
            this.processBar.Name = "processBar";
            this.processBar.Size = new System.Drawing.Size(400, 6);
            this.processBar.TabIndex = 42;
            // 
            // picJc
            // 
            this.picJc.Image = Resources.检测2;
            this.picJc.Location = new System.Drawing.Point(94, 20);
            this.picJc.Name = "picJc";
            this.picJc.Size = new System.Drawing.Size(110, 110);
            this.picJc.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picJc.TabIndex = 0;
            this.picJc.TabStop = false;
            // 
            // panIndex
            // 
            this.panIndex.BackColor = System.Drawing.Color.White;
            this.panIndex.Controls.Add(this.pictureBox2);
            this.panIndex.Controls.Add(this.pictureBox1);
            this.panIndex.Controls.Add(this.label3);
            this.panIndex.Controls.Add(this.label2);
            this.panIndex.Controls.Add(this.picIndex);
            this.panIndex.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panIndex.Location = new System.Drawing.Point(0, 0);
            this.panIndex.Name = "panIndex";
            this.panIndex.Size = new System.Drawing.Size(900, 460);
            this.panIndex.TabIndex = 0;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox2.Image = Resources.icon_132;
            this.pictureBox2.Location = new System.Drawing.Point(676, 26);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(202, 152);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox2.TabIndex = 48;
            this.pictureBox2.TabStop = false;
            this.pictureBox2.Visible = false;
            this.pictureBox2.Click += new System.EventHandler(this.btnQrCode_Click);
            this.pictureBox2.MouseEnter += new System.EventHandler(this.pictureBox2_MouseEnter);
            this.pictureBox2.MouseLeave += new System.EventHandler(this.pictureBox2_MouseLeave);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox1.Image = Resources.icon_131;
            this.pictureBox1.Location = new System.Drawing.Point(349, 192);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(202, 152);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 47;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.btnStart_Click);
            this.pictureBox1.MouseEnter += new System.EventHandler(this.pictureBox1_MouseEnter);
            this.pictureBox1.MouseLeave += new System.EventHandler(this.pictureBox1_MouseLeave);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.ForeColor = System.Drawing.Color.FromArgb(30, 30, 30);
            this.label3.Location = new System.Drawing.Point(249, 97);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(394, 21);
            this.label3.TabIndex = 3;
            this.label3.Text = "为保证您的证书可以正常使用，请对电脑环境进行检测";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("微软雅黑", 16F);
            this.label2.ForeColor = System.Drawing.Color.FromArgb(30, 30, 30);
            this.label2.Location = new System.Drawing.Point(249, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(101, 30);
            this.label2.TabIndex = 2;
            this.label2.Text = "一键检测";
            // 
            // picIndex
            // 
            this.picIndex.Image = Resources.检测2;
            this.picIndex.Location = new System.Drawing.Point(94, 20);
            this.picIndex.Name = "picIndex";
            this.picIndex.Size = new System.Drawing.Size(110, 110);
            this.picIndex.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picIndex.TabIndex = 1;
            this.picIndex.TabStop = false;
            // 
            // panQrCode
            // 
            this.panQrCode.BackColor = System.Drawing.Color.White;
            this.panQrCode.Controls.Add(this.btnFh);
            this.panQrCode.Controls.Add(this.label4);
            this.panQrCode.Controls.Add(this.picQrCode);
            this.panQrCode.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panQrCode.Location = new System.Drawing.Point(0, 0);
            this.panQrCode.Name = "panQrCode";
            this.panQrCode.Size = new System.Drawing.Size(900, 460);
            this.panQrCode.TabIndex = 47;
            // 
            // btnFh
            // 
            this.btnFh.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.btnFh.FlatAppearance.BorderSize = 0;
            this.btnFh.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnFh.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.btnFh.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnFh.ForeColor = System.Drawing.Color.White;
            this.btnFh.Image = Resources.icon_45;
            this.btnFh.Location = new System.Drawing.Point(385, 365);
            this.btnFh.Name = "btnFh";
            this.btnFh.Size = new System.Drawing.Size(130, 40);
            this.btnFh.TabIndex = 45;
            this.btnFh.Text = "返回";
            this.btnFh.UseVisualStyleBackColor = true;
            this.btnFh.Click += new System.EventHandler(this.btnJc_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(347, 68);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(207, 21);
            this.label4.TabIndex = 1;
            this.label4.Text = "请使用移动CA证书APP扫码";
            // 
            // picQrCode
            // 
            this.picQrCode.Location = new System.Drawing.Point(330, 106);
            this.picQrCode.Name = "picQrCode";
            this.picQrCode.Size = new System.Drawing.Size(240, 240);
            this.picQrCode.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picQrCode.TabIndex = 0;
            this.picQrCode.TabStop = false;
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // UC_Yjjc
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panIndex);
            this.Controls.Add(this.panStart);
            this.Controls.Add(this.panQrCode);
            this.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "UC_Yjjc";
            this.Size = new System.Drawing.Size(900, 460);
            this.panStart.ResumeLayout(false);
            this.panTop.ResumeLayout(false);
            this.panTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picJc)).EndInit();
            this.panIndex.ResumeLayout(false);
            this.panIndex.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picIndex)).EndInit();
            this.panQrCode.ResumeLayout(false);
            this.panQrCode.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picQrCode)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panStart;
        private System.Windows.Forms.Panel panTop;
        /// <summary>
        /// Holds the result rows and titles added by AddLabel and AddInfo. It is cleared at the
        /// start of each run.
        /// </summary>
        private System.Windows.Forms.Panel panJc;
        private System.Windows.Forms.PictureBox picJc;
        private System.Windows.Forms.ProgressBar processBar;
        /// <summary>
        /// Its caption changes between 取消检测, 正在修复 and 重新检测. In the QR flow, btnJc_Click reads that
        /// caption to choose its action.
        /// </summary>
        private System.Windows.Forms.Button btnJc;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panIndex;
        private System.Windows.Forms.PictureBox picIndex;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label labJc;
        private System.Windows.Forms.Panel panQrCode;
        private System.Windows.Forms.PictureBox picQrCode;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Button btnFh;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
    }
}
