/*
 * Hosts a local HTML page in the embedded browser and lets that page's script call this control's
 * public methods, while the control answers by invoking named script functions in the page. A user
 * either proves a phone number with a four-digit code (SendYzm, then Cx) or verifies a key PIN,
 * after which CxDW may load unit data; both paths fill the shared retUserEntity list. The
 * certificate then comes either from an inserted key (GetUkeyInfo) or from a mobile app through a
 * polled QR code (GetQrCode, then timer1_Tick). SaveHuiYuan finishes by writing member and CA
 * records and registering seal images. Fields such as jhlx, model, appJhResModel, msg and the
 * stored code carry state from call to call, so the order of calls matters.
 */
using GGZYCryptLib;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using JalteNor.Api;
using JalteNor.Model;
using JalteNor.Utilities;

namespace JalteNor.Main
{
    [ComVisible(true)]
    public partial class UC_JHNew : UserControl
    {
        /// <summary>
        /// Certificate, serial and seal data read from the hardware key by GetUkeyInfo; later read
        /// by JHDWCert, JHGrCert, SaveHuiYuan and JHSeal when jhlx is 1.
        /// </summary>
        private JHUKeyModel model;
        /// <summary>
        /// Set only by GetUkeyInfo from the signing certificate's key algorithm, then copied into
        /// the member record; it stays empty for the app path unless an earlier key read set it.
        /// </summary>
        private string publickey_algorithm = "";
        /// <summary>
        /// Chosen in GetUkeyInfo from the file name of the seal-reading DLL that supplied seal
        /// data; cleared at the start of each key read.
        /// </summary>
        private string signature_unit = "";
        /// <summary>
        /// Chosen in GetUkeyInfo from a keyword in the certificate issuer name; empty when neither
        /// keyword matches.
        /// </summary>
        private string authority_unit = "";

        /// <summary>
        /// Last code generated by SendYzm; Cx and SaveHuiYuan compare against it and blank it after
        /// one successful match, so each code can be used only once.
        /// </summary>
        private string yzmStr = "";
        /// <summary>
        /// Phone number the last code was sent to; a code entered with any other number is rejected
        /// even when the digits match.
        /// </summary>
        private string yzmTel = "";
        /// <summary>
        /// Candidate users returned by Cx or CxDW, shared by GetUkeyInfo, JHDWCert, JHGrCert and
        /// SaveHuiYuan, which all look up the chosen entry by usercode. It starts with no data, so
        /// those callers need a successful Cx or CxDW first.
        /// </summary>
        RetEntity<List<UserModel>> retUserEntity = new RetEntity<List<UserModel>>();

        public UC_JHNew()
        {
            // The browser must exist before Bind sets its URL and scripting object.
            InitializeComponent();
            // Loading the page here means it opens as soon as the control is built.
            Bind();
        }

        /// <summary>
        /// Fetches the unit records for a fixed code and reads the guid of the first one, then
        /// fetches the member records for that code and user guid. ret.data[0] needs at least one
        /// unit in the reply, or indexing throws.
        /// </summary>
        public void CxHuiYuan()
        {
            string LEGAL_CODE = "91000000MA00000001";
            string userguid = "1000000001";
            // The reply's data list is indexed directly, so an empty or null list throws here.
            RetEntity<List<UserDwModel>> ret = JHApi.GetDwUserListByCode(LEGAL_CODE);
            string danweiguid = ret.data[0].DANWEIGUID;

            // The results are kept only in locals of this method.
            RetEntity<List<HuiYuanInfoModel>> ret2 = JHApi.GetHuiYuanListByCode(LEGAL_CODE, userguid);
            var huiYuanInfoModels = ret2.data;
        }

        /// <summary>
        /// Copies the unit guid for a fixed code onto every member record of that code, then
        /// retires all but the newest record whose auditstatus is "3". Failures do not stop the
        /// loops; they only set the shared msg, which is shown at the end.
        /// </summary>
        public void UpdateDanweiguid()
        {
            string LEGAL_CODE = "91000000MA00000002";
            string userguid = "1000000002";
            RetEntity<int> retData;
            // The first unit in the reply supplies the guid that every member record will receive.
            RetEntity<List<UserDwModel>> ret = JHApi.GetDwUserListByCode(LEGAL_CODE);
            string danweiguid = ret.data[0].DANWEIGUID;

            RetEntity<List<HuiYuanInfoModel>> ret2 = JHApi.GetHuiYuanListByCode(LEGAL_CODE, userguid);
            // Sorted oldest first by operatedate so the loop further down can leave the last,
            // newest entry untouched.
            var m3Models = ret2.data.Where(u => u.auditstatus == "3").OrderBy(u=>u.operatedate).ToList();
            // Each record is updated by rowguid with only danweiguid in the body, so its other
            // fields stay as they are on the server.
            foreach (var item in ret2.data)
            {
                UpdateBodyModel body = new UpdateBodyModel();
                body.query = new HuiYuanInfoModel() { rowguid = item.rowguid };
                body.body = new HuiYuanInfoModel() { danweiguid = danweiguid };
                retData = JHApi.UpdateHuiYuan(body);
                // Success requires both a "200" code and at least one affected row; either alone
                // counts as failure.
                if (retData.code == "200" && retData.data > 0)
                {
                }
                else
                {
                    msg = "auditstatus更新失败!";
                }
            }

            // With a single record in status "3" there is nothing to retire.
            if (m3Models.Count > 1)
            {
                // Stopping at Count - 1 keeps the newest record; e.g. three records sorted oldest
                // first have indexes 0 and 1 set to auditstatus "6" and statuscode "1", and index
                // 2 stays.
                for (int i = 0; i < m3Models.Count - 1; i++)
                {
                    UpdateBodyModel body = new UpdateBodyModel();
                    body.query = new HuiYuanInfoModel() { rowguid = m3Models[i].rowguid };
                    body.body = new HuiYuanInfoModel() { auditstatus = "6", statuscode = "1" };
                    retData = JHApi.UpdateHuiYuan(body);
                    if (retData.code == "200" && retData.data > 0)
                    {
                    }
                    else
                    {
                        msg = "auditstatus更新失败!";
                    }
                }

            }

            // msg is the shared field, so it may still hold text from an earlier call when no
            // update in this run failed.
            MessageBox.Show(msg);
        }

        /// <summary>
        /// Runs the page's qx function; the null-conditional skips the call while no document is
        /// loaded.
        /// </summary>
        public void Refresh()
        {
            webBrowser1.Document?.InvokeScript("qx", null);
        }

        /// <summary>
        /// Points the browser at h5/jhnew.html under the program folder and makes this control the
        /// scripting object, so the page reaches the public methods through window.external;
        /// ComVisible on the class is needed for that.
        /// </summary>
        public void Bind()
        {
            webBrowser1.Url = new Uri(AppDomain.CurrentDomain.BaseDirectory + "h5/jhnew.html");
            webBrowser1.ObjectForScripting = this;
        }

        /// <summary>
        /// Opens the login route of the configured ZTKUrl2 address in an outside browser through
        /// BrowserHelper.
        /// </summary>
        public void OpenZtk()
        {
            var url = Program.configEntity.ZTKUrl2 + "/jsztk/#/login";
            BrowserHelper.OpenBrowserUrl(url);
        }

        /// <summary>
        /// 获取UKey数量入口
        /// </summary>
        public void GetUkeyNum()
        {
            // Exactly one key lets the page ask for the PIN; zero or several keys close the page's
            // loading overlay and show a warning instead, so the PIN step never starts with an
            // ambiguous key.
            int num = cryptApi.GGZY_GetKeyNum();
            if (num == 1)
            {
                webBrowser1.Document.InvokeScript("showPin", new object[] { "" });
            }
            else if (num == 0)
            {
                webBrowser1.Document.InvokeScript("closeLoading", new object[] { "" });
                FormHelper.ShowWarning("未读取到UKey，请检查UKey是否插好!", "UKey检测");
            }
            else
            {
                webBrowser1.Document.InvokeScript("closeLoading", new object[] { "" });
                FormHelper.ShowWarning("检测到多把UKey，请只插入一把UKey!", "UKey检测");
            }

        }

        /// <summary>
        /// 验证PIN
        /// </summary>
        /// <param name="pin"></param>
        public void VerifyPin(string pin)
        {
            // A wrong PIN only triggers the page's showPinMsg; the certificate is read only after
            // the PIN passes.
            if (cryptApi.GGZY_VerifyPin(pin))
            {
                // Certificate slot 0 is the signing certificate here, matching how GetUkeyInfo
                // reads index 0 as signcert.
                string signCert = cryptApi.GGZY_GetCert(0);
                string userNameStr = cryptApi.GGZY_GetCertInfo(signCert, 146);//证件所有人
                string certCodeStr = cryptApi.GGZY_GetCertInfo(signCert, 144);//企业（单位）统一社会信用代码
                string yxqStr = cryptApi.GGZY_GetCertInfo(signCert, 54);//有效期  
                // Every failure branch below closes both the PIN dialog and the loading overlay
                // before warning, so the page is not left blocked.
                if (string.IsNullOrEmpty(userNameStr))
                {
                    webBrowser1.Document.InvokeScript("closePin", new object[] { "" });
                    webBrowser1.Document.InvokeScript("closeLoading", new object[] { "" });
                    FormHelper.ShowWarning("用户名称读取失败，无法激活！", "UKey检测");
                    return;
                }
                if (string.IsNullOrEmpty(certCodeStr))
                {
                    webBrowser1.Document.InvokeScript("closePin", new object[] { "" });
                    webBrowser1.Document.InvokeScript("closeLoading", new object[] { "" });
                    FormHelper.ShowWarning("证件号码读取失败，无法激活！", "UKey检测");
                    return;
                }
                // DateTime.Parse throws on a string it cannot read as a date; that exception is
                // not caught here.
                if (DateTime.Now > DateTime.Parse(yxqStr))
                {
                    webBrowser1.Document.InvokeScript("closePin", new object[] { "" });
                    webBrowser1.Document.InvokeScript("closeLoading", new object[] { "" });
                    FormHelper.ShowWarning("当前证书已过期，无法激活！", "UKey检测");
                }
                else
                {
                    LogHelper.WriteLog("3", "VerifyPin");
                    webBrowser1.Document.InvokeScript("closePin", new object[] { "" });
                    // Hides divnew1 on the page before choosing the next view.
                    this.webBrowser1.Document.InvokeScript("hidediv", new object[] { "divnew1" });

                    // A code that passes the ID card check together with a name shorter than five
                    // characters takes the page's div1 view, while other certificates go to the
                    // unit lookup in CxDW. E.g. a three-character name with a valid ID number
                    // shows div1; a long unit name with a credit code calls CxDW.
                    if (IDCardValidation.CheckIDCard(certCodeStr) && userNameStr.Length < 5)
                    {
                        LogHelper.WriteLog("4", "VerifyPin");
                        webBrowser1.Document.InvokeScript("closeLoading", new object[] { "" });
                        webBrowser1.Document.InvokeScript("showdiv", new object[] { "div1" });
                    }
                    else
                    {
                        LogHelper.WriteLog("5", "VerifyPin");
                        // The unit list arrives later, through CxDW's background worker.
                        CxDW(certCodeStr);
                    }
                }
            }
            else
            {
                webBrowser1.Document.InvokeScript("showPinMsg", new object[] { "" });
            }
        }

        /// <summary>
        /// 生成4位验证码
        /// </summary>
        /// <returns></returns>
        private string GenYzm()
        {
            // Builds the code by joining four independent random digits, so leading zeros are
            // kept, e.g. 0, 4, 7, 1 gives "0471".
            string str = "";
            // The generator is disposed when the four digits are drawn.
            using (RandomNumberGenerator ran = RandomNumberGenerator.Create())
            {
                int a = NextDigit(ran);
                int b = NextDigit(ran);
                int c = NextDigit(ran);
                int d = NextDigit(ran);
                int[] list = { a, b, c, d };
                for (int i = 0; i < list.Length; i++)
                {
                    str += list[i].ToString();
                }
            }
            return str;
        }

        /// <summary>
        /// Draws four random bytes, reads them as an unsigned 32-bit number and keeps the remainder
        /// after dividing by 10, which yields 0 to 9; e.g. 4294967295 % 10 = 5.
        /// </summary>
        private static int NextDigit(RandomNumberGenerator ran)
        {
            // Four bytes match the size BitConverter.ToUInt32 reads from offset 0.
            byte[] buffer = new byte[4];
            ran.GetBytes(buffer);
            return (int)(BitConverter.ToUInt32(buffer, 0) % 10);
        }

        /// <summary>
        /// 发送验证码
        /// </summary>
        /// <param name="tel"></param>
        public void SendYzm(string tel, string id)
        {
            //手机号码格式判断
            if (!FormHelper.ValidateValue(tel, ValidateHelper.enumValidateType.HandSet, "手机号码"))
            {
                // FormHelper.ValidateValue is relied on to tell the user why the number was
                // rejected; this method returns silently.
                return;
            }
            // Starts the page's countdown for element id at once, before the send has finished.
            webBrowser1.Document.InvokeScript("showDjs", new object[] { id });
            // Captured by both lambdas so the completion handler can read what the worker
            // received.
            RetEntity<object> retEntity = new RetEntity<object>();
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (s, e) =>
            {
                // The code and phone are stored before the send is attempted, so a failed send
                // still replaces the previous code.
                yzmStr = GenYzm();
                yzmTel = tel;
                retEntity = JHApi.SendYzm(tel, yzmStr);
            };
            // Runs after DoWork ends; only a non-"200" reply is reported, and the message text
            // comes from the server.
            bw.RunWorkerCompleted += (s, e) =>
            {
                //验证码错误
                if (retEntity.code != "200")
                {
                    FormHelper.ShowWarning(retEntity.msg, "验证码");
                }
            };
            // The network call runs off the UI thread, so the page stays responsive during the
            // send.
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// 查询绑定关系
        /// </summary>
        /// <param name="yzm"></param>
        public void Cx(string tel, string yzm)
        {
            //手机号码格式判断
            if (!FormHelper.ValidateValue(tel, ValidateHelper.enumValidateType.HandSet, "手机号码"))
            {
                return;
            }
            //验证码判断
            if (string.IsNullOrEmpty(yzm))
            {
                FormHelper.ShowWarning("验证码错误，请重新输入！", "验证码");
                return;
            }
            else
            {
                // Both the code and the phone it was sent to must match what SendYzm stored.
                if (yzm != yzmStr || tel != yzmTel)
                {
                    FormHelper.ShowWarning("验证码错误，请重新输入！", "验证码");
                    return;
                }
                // Clearing the stored code after a match makes it single-use; a second Cx with the
                // same code fails.
                yzmStr = "";
            }
            webBrowser1.Document.InvokeScript("showLoading", new object[] { "数据查询中，请稍后。。。" });
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (s, e) =>
            {
                // Replaces the shared user list, which later calls look up by usercode.
                retUserEntity = JHApi.GetPersonList(tel);
            };
            bw.RunWorkerCompleted += (s, e) =>
            {
                //成功
                if (retUserEntity.code == "200")
                {
                    // A "200" reply passes the users to the page as JSON; "440" passes an empty
                    // string so the page shows an empty list; any other code shows the server
                    // message.
                    webBrowser1.Document.InvokeScript("showList", new object[] { JsonConvert.SerializeObject(retUserEntity.data) });
                }
                else if (retUserEntity.code == "440")
                {
                    webBrowser1.Document.InvokeScript("showList", new object[] { "" });
                }
                else
                {
                    FormHelper.ShowWarning(retUserEntity.msg, "数据查询");
                }
            };
            bw.RunWorkerAsync();
            // Runs right after the worker is started, without waiting for the query to finish.
            CacheApi.SetZhuShouCache();
        }

        /// <summary>
        /// Loads the unit list in the background and shows it on the page the same way as Cx,
        /// except that a failure also reloads the page's view through Refresh. The LEGAL_CODE
        /// argument is not used by this body.
        /// </summary>
        public void CxDW(string LEGAL_CODE)
        {
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (s, e) =>
            {
                // Forcing the code to "500" makes the following check pass every time, so the list
                // is fetched on each call and any earlier result is replaced.
                retUserEntity.code = "500";
                if (retUserEntity.code != "200")
                {
                    retUserEntity = JHApi.GetZTKDwList();
                }
            };
            bw.RunWorkerCompleted += (s, e) =>
            {
                //成功
                if (retUserEntity.code == "200")
                {
                    webBrowser1.Document.InvokeScript("showList", new object[] { JsonConvert.SerializeObject(retUserEntity.data) });
                }
                else if (retUserEntity.code == "440")
                {
                    webBrowser1.Document.InvokeScript("showList", new object[] { "" });
                }
                else
                {
                    FormHelper.ShowWarning(retUserEntity.msg, "数据查询");
                    // After a failed lookup the page's qx function runs, as in Refresh.
                    Refresh();
                }
            };
            bw.RunWorkerAsync();
            // Like Cx, this runs without waiting for the background query.
            CacheApi.SetZhuShouCache();
        }

        /// <summary>
        /// JSON of the key data built by GetUkeyInfo; reset to an empty string at the start of each
        /// read and handed to the page's setUkeyInfo.
        /// </summary>
        public string KeyModelStr { set; get; }

        /// <summary>
        /// Shared error text: worker code writes it, and completion handlers or later dialogs read
        /// it. An empty value means no error was recorded.
        /// </summary>
        string msg = "";
        /// <summary>
        /// One CryptApi instance serves every key and certificate call in this control.
        /// </summary>
        GGZYCryptLib.CryptApi cryptApi = new CryptApi();
        /// <summary>
        /// Decides where later steps take certificates and seals from: model for 1, appJhResModel
        /// for 2. GetUkeyInfo sets 1 and GetQrCode sets 2.
        /// </summary>
        int jhlx = 0;//1为ukey，2为app
        /// <summary>
        /// Plugin list reloaded from CacheApi before each driver check; TestDriverByCode searches
        /// it.
        /// </summary>
        List<PlugsModel> lisPlugs = new List<PlugsModel>();
        /// <summary>
        /// Returns true only when a plugin entry whose setup key contains productCode exists, that
        /// key is present in the registry, and any installed version recorded under versionpath is
        /// not older than the entry's version. A missing entry, a missing key or any exception
        /// gives false.
        /// </summary>
        private bool TestDriverByCode(string productCode)
        {
            bool bSuccess = true;
            try
            {
                //检测驱动的版本
                PlugsModel model = lisPlugs.Where(u => u.setup.Contains(productCode)).FirstOrDefault();
                if (model != null)
                {
                    if (RegistryHelper.IsExsit(model.setup))
                    {
                        // An entry without versionpath passes as soon as the registry key exists;
                        // no version is compared.
                        if (!string.IsNullOrEmpty(model.versionpath))
                        {
                            // versionpath holds two parts split on '@'; the first is passed as the
                            // registry location and the second as the value name. Without an '@'
                            // the [1] index throws, and the catch turns that into false.
                            string version = RegistryHelper.GetValue(model.versionpath.Split('@')[0], model.versionpath.Split('@')[1]);
                            var localVersion = new Version(version);
                            var targetVersion = new Version(model.version);
                            // E.g. target "2.1.0" against local "2.0.5" is newer, so the driver
                            // counts as outdated; equal versions pass.
                            if (targetVersion > localVersion)
                            {
                                bSuccess = false;
                            }
                        }
                    }
                    else
                    {
                        bSuccess = false;
                    }
                }
                else
                {
                    bSuccess = false;
                }
            }
            catch (Exception ex)
            {
                bSuccess = false;
            }
            return bSuccess;
        }

        /// <summary>
        /// Folder that holds downloaded installers; DownloadPlug and InstallPlug build the same
        /// file names in it.
        /// </summary>
        string tmpDir = Application.StartupPath + "/chajian/";
        /// <summary>
        /// 下载插件
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool DownloadPlug(PlugsModel item)
        {
            bool bSuccess = false;
            try
            {
                if (item == null)
                {
                    return bSuccess;
                }
                //存放路径没有则建立
                if (!Directory.Exists(tmpDir))
                {
                    Directory.CreateDirectory(tmpDir);
                }
                string url = item.downurl;
                // The extension is everything from the last dot of the URL, e.g. ".../setup.exe"
                // gives ".exe"; a URL with no dot makes Substring throw, which the catch logs.
                string fileExt = url.Substring(url.LastIndexOf("."));
                // E.g. id "p1" and version "2.0" give "p1(2.0).tmp.exe" for the download and
                // "p1(2.0).exe" for the checked file.
                string tmpPath = tmpDir + item.id + "(" + item.version + ").tmp" + fileExt;
                string exePath = tmpDir + item.id + "(" + item.version + ")" + fileExt;
                //下载
                if (!File.Exists(exePath))
                {
                    using (WebClient myWebClient = new WebClient())
                    {
                        // Downloading to the temporary name first means a partial or unchecked
                        // file never carries the final name that the existence check above looks
                        // for.
                        myWebClient.DownloadFile(url, tmpPath);
                    }
                    // A fixed half-second pause runs before the hash is read.
                    Thread.Sleep(500);
                    //判断文件hash
                    if (FileHelper.CheckFileHash(tmpPath, item.fileHash))
                    {
                        // Only a file whose hash matches reaches the final name; the temporary
                        // copy is removed either way.
                        File.Copy(tmpPath, exePath, true);
                        File.Delete(tmpPath);
                        //安装
                        bSuccess = InstallPlug(item);
                    }
                    else
                    {
                        File.Delete(tmpPath);
                    }
                }
                else
                {
                    //安装
                    bSuccess = InstallPlug(item);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message, ex);
            }
            return bSuccess;
        }

        /// <summary>
        /// Runs the installer at the path DownloadPlug builds: type "1" through a silent
        /// ProcessHelper install that reports success, type "2" as a Windows Installer package
        /// after removing any installed version. Other types, or any exception (logged), return
        /// false.
        /// </summary>
        public bool InstallPlug(PlugsModel item)
        {
            bool bSuccess = false;
            try
            {
                string url = item.downurl;
                string fileExt = url.Substring(url.LastIndexOf("."));
                // Must match the exePath formula in DownloadPlug, or the installer is not found.
                string exePath = tmpDir + item.id + "(" + item.version + ")" + fileExt;
                //Inno安装
                if (item.type == "1")
                {
                    //调用安装
                    var isSuccess = ProcessHelper.SilentInstall(exePath, item.command, true, false);
                    if (!isSuccess)
                    {
                    }
                    else
                    {
                        bSuccess = true;
                    }
                }
                else if (item.type == "2")
                {
                    string msg = "";
                    //先卸载已安装的版本
                    if (RegistryHelper.IsExsit(item.setup))
                    {
                        // The last path segment of setup becomes the uninstall name, e.g.
                        // "SOFTWARE\Vendor\{ABC}" becomes "{ABC}".
                        string setupPath = item.setup.Replace("\\", "/");
                        string subName = setupPath.Substring(setupPath.LastIndexOf("/") + 1);
                        InstallHelper.Uninstall4MicrosoftWindowsInstaller("", subName, ref msg);
                        // A one-second pause comes between uninstall and install.
                        Thread.Sleep(1000);
                    }
                    // Forward slashes from tmpDir are switched to backslashes before the path goes
                    // to the installer.
                    exePath = exePath.Replace("/", "\\");
                    InstallHelper.Install4MicrosoftWindowsInstaller(exePath, "", ref msg);
                    // Success here does not depend on the install outcome; msg from InstallHelper
                    // is not checked.
                    bSuccess = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message, ex);
            }
            return bSuccess;
        }

        /// <summary>
        /// 读取UKey信息
        /// </summary>
        public void GetUkeyInfo(string username, string usercode)
        {
            jhlx = 1;
            // Stops any QR polling left from the app path so it cannot overwrite state during the
            // key read.
            timer1.Enabled = false;
            model = new JHUKeyModel();
            KeyModelStr = "";
            msg = "";

            BackWorkHelper.Run(() =>
            {
                authority_unit = "";
                signature_unit = "";
                publickey_algorithm = "";
                // The plugin list must be loaded before TestDriverByCode, which searches it.
                lisPlugs = CacheApi.GetPlugsList().data;
                //加密锁插件驱动检测
                bool SEJMSuccess = TestDriverByCode("{C4A16E3A-4999-4828-8052-D4B87251917D}");
                bool KGDriverSuccess = TestDriverByCode("{A5DEC20D-1893-46AD-84F1-72431B06DBD7}");
                bool KGDriver2Success = TestDriverByCode("{96F003A3-DBEB-49EE-A3C0-2183C22AC635}_is1");
                // When neither signing driver is present, the third one is downloaded and
                // installed, then checked again after a two-second wait; if it is still missing
                // the read stops.
                if (!KGDriverSuccess && !KGDriver2Success)
                {
                    PlugsModel item = CacheApi.GetPlugsList().data.Where(u => u.setup.Contains("{96F003A3-DBEB-49EE-A3C0-2183C22AC635}_is1")).FirstOrDefault();
                    DownloadPlug(item);
                    Thread.Sleep(2000);
                    KGDriver2Success = TestDriverByCode("{96F003A3-DBEB-49EE-A3C0-2183C22AC635}_is1");
                    if (!KGDriver2Success)
                    {
                        msg = "安装异常，请到插件管理安装互联互通签章组件后再试！";
                        return;
                    }
                }
                // Checked after the signing drivers, so a missing first driver is reported only
                // when the signing-driver step did not already stop the read.
                if (!SEJMSuccess)
                {
                    this.msg = "检测异常，请到证书检测中进行检测修复！";
                    return;
                }

                // Zero or several keys set msg without returning, so this branch ends the worker
                // normally and KeyModelStr stays empty.
                int num = cryptApi.GGZY_GetKeyNum();
                if (num == 0)
                {
                    msg = "未检测到UKey，请插入UKey";
                }
                else if (num > 1)
                {
                    msg = "检测到" + num.ToString() + "个UKey，请只插入一把UKey";
                }
                else
                {
                    // Slot 0 is read as the signing certificate and slot 1 as the encryption
                    // certificate; an empty value from either stops the read.
                    model.signcert = cryptApi.GGZY_GetCert(0);
                    if (string.IsNullOrEmpty(model.signcert))
                    {
                        msg = "签名证书读取失败！";
                        return;
                    }
                    model.enccert = cryptApi.GGZY_GetCert(1);
                    if (string.IsNullOrEmpty(model.enccert))
                    {
                        msg = "加密证书读取失败！";
                        return;
                    }
                    model.serialNumber = cryptApi.GGZY_GetCertInfo(model.signcert, 2);//序列号

                    string yxqStr = cryptApi.GGZY_GetCertInfo(model.signcert, 54);//有效期  
                    if (DateTime.Now > DateTime.Parse(yxqStr))
                    {
                        msg = "当前证书已过期，无法激活！";
                        return;
                    }
                    string userNameStr = cryptApi.GGZY_GetCertInfo(model.signcert, 146);//证件所有人
                    string certCodeStr = cryptApi.GGZY_GetCertInfo(model.signcert, 144);//企业（单位）统一社会信用代码
                    
                    // Both the owner name and the code must equal the values the page passed for
                    // the chosen user; comparison is exact and case-sensitive.
                    if(userNameStr!= username)
                    {
                        msg = "UKey内用户名称是：" + userNameStr+"\r\n当前用户名称是："+username+ "\r\n两者信息不匹配！";
                        return;
                    }

                    if (certCodeStr != usercode)
                    {
                        msg = "UKey内证件号码为：" + certCodeStr + "\r\n当前证件号码是："+usercode+ "\r\n两者信息不匹配！";
                        return;
                    }

                    string keySn = cryptApi.GGZY_GetKeySN();//硬件序列号
                    model.keySN = keySn;
                    // The serial is stored on model before this emptiness check.
                    if (string.IsNullOrEmpty(keySn))
                    {
                        msg = "硬件序列号读取失败！";
                        return;
                    }

                    // signcert is Base64 of the certificate's bytes, which X509Certificate2 parses
                    // to expose the key algorithm and issuer.
                    System.Security.Cryptography.X509Certificates.X509Certificate2 cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(Convert.FromBase64String(model.signcert));
                    string keyAlgorithm = cert.GetKeyAlgorithm();
                    // The two values are the standard object identifiers for RSA and
                    // elliptic-curve public keys; any other algorithm leaves publickey_algorithm
                    // empty.
                    if (keyAlgorithm == "1.2.840.113549.1.1.1")
                    {
                        publickey_algorithm = "1";
                    }
                    else if (keyAlgorithm == "1.2.840.10045.2.1")
                    {
                        publickey_algorithm = "2";
                    }
                    string issuer = cert.Issuer;
                    // Matching is case-insensitive through ToUpper, and the first keyword is
                    // checked first.
                    if (issuer.ToUpper().IndexOf("CFCA") > -1)
                    {
                        authority_unit = "CFCA";
                    }
                    else if (issuer.ToUpper().IndexOf("GXCA") > -1)
                    {
                        authority_unit = "GXCA";
                    }

                    #region 获取印章图片
                    SealToolHelper sealTool = new SealToolHelper();

                    string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                    List<string> lisDlls = new List<string>();
                    // DLLs are tried in list order; the bare first name is resolved by the DLL
                    // lookup rules, while the others are full paths under Program Files (x86).
                    lisDlls.Add("JSZY_SealTool.dll");
                    // Which install folder supplies the reader DLLs depends on which signing
                    // driver passed earlier.
                    if (KGDriverSuccess)
                    {
                        lisDlls.Add(programFiles + "\\PDF签章工具\\JSZY_SealTool_GX.dll");
                        lisDlls.Add(programFiles + "\\PDF签章工具\\KG_ReadSealInfo.dll");
                    }
                    else
                    {
                        lisDlls.Add(programFiles + "\\互联互通签章组件\\KG_ReadSealInfo.dll");
                        lisDlls.Add("JSZY_SealTool_GX.dll");
                    }

                    string desDllPath = "";
                    string sealsDataStr = "";
                    bool sealFlag = false;
                    // The first DLL that reports seals and returns non-empty data wins; the rest
                    // are not tried.
                    foreach (var item in lisDlls)
                    {
                        bool hasSeals = sealTool.GGZY_IsExist(item);
                        if (hasSeals)
                        {
                            sealsDataStr = sealTool.GGZY_ReadSealsData(item);
                            if (!string.IsNullOrEmpty(sealsDataStr))
                            {
                                desDllPath = item;
                                sealFlag = true;
                                break;
                            }
                        }
                    }

                    if (sealFlag)
                    {
                        model.sealList = JsonConvert.DeserializeObject<SealListModel>(sealsDataStr);
                        // The _GX variant also contains "JSZY_SealTool", so it falls into the
                        // first branch too.
                        if (desDllPath.IndexOf("JSZY_SealTool") > -1)
                        {
                            signature_unit = "翔晟";
                        }
                        else if (desDllPath.IndexOf("KG_ReadSealInfo") > -1)
                        {
                            signature_unit = "金格";
                        }
                    }

                    #endregion
                    // Serialized only when every check above passed; earlier returns keep the
                    // empty value set at the start.
                    KeyModelStr = JsonConvert.SerializeObject(model);
                }
            }, () =>
            {
                // Runs after the background work; a recorded error is shown, but the page is still
                // updated.
                if (!string.IsNullOrEmpty(msg))
                {
                    FormHelper.ShowTopWarning(msg, "UKey检测");
                }
                // The user is looked up again by usercode; when no entry matches, user is null and
                // reading usertype throws.
                UserModel user = retUserEntity.data.Where(u => u.usercode == usercode).FirstOrDefault();
                if (user.usertype == "3")
                {
                    // Type "3" users also send the certificate owner and owner phone held on their
                    // unit record, so the page can fill those fields.
                    webBrowser1.Document.InvokeScript("setUkeyInfo", new object[] { KeyModelStr,user.userZTKDw.certModel.CERT_OWNER,user.userZTKDw.certModel.OWNER_PHONE });
                }
                else
                {
                    webBrowser1.Document.InvokeScript("setUkeyInfo", new object[] { KeyModelStr });
                }
            }, (ex) =>
            {
                // The third callback receives the exception: it resets the key data and sends an
                // empty model's JSON instead of an empty string.
                model = new JHUKeyModel();
                KeyModelStr = JsonConvert.SerializeObject(model);
                FormHelper.ShowTopWarning(ex.Message, "UKey检测");
            }
            );
        }

        /// <summary>
        /// 获取二维码
        /// </summary>
        public void GetQrCode()
        {
            jhlx = 2;
            AppQrModel model = AppHelper.GetQrCode("09", "");
            if (model != null)
            {
                // The uuid is what timer1_Tick polls with, so it must be stored before the timer
                // starts.
                uuid = model.uuid.ToString();
                // The QR encodes the whole session model as JSON; the image bytes become a base64
                // JPEG data URI the page can use as an image source.
                string codeImage = "data:image/jpeg;base64," + AppHelper.ToBase64(AppHelper.GenByZXingNet(JsonConvert.SerializeObject(model)));
                webBrowser1.Document.InvokeScript("showQrCode", new object[] { codeImage });
                timer1.Enabled = true;
            }
        }

        /// <summary>
        /// Session id of the current QR code; empty until GetQrCode succeeds.
        /// </summary>
        string uuid = "";
        /// <summary>
        /// Certificates and seals returned by the app; read by JHDWCert, JHGrCert, JHSeal and
        /// SaveHuiYuan when jhlx is 2.
        /// </summary>
        AppJhResModel appJhResModel = new AppJhResModel();

        /// <summary>
        /// Polls for the app's answer once per timer interval (1000 ms in the designer). The first
        /// non-empty reply stops the timer, so only one reply is processed; it is checked for both
        /// certificates, a supported issuer, expiry and the app's plugin, and the outcome is always
        /// reported through setAppInfo with msg empty on success.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            string content = AppHelper.QueryQRResult(uuid);
            if (!string.IsNullOrEmpty(content))
            {
                msg = "";
                // Polling stops before any check, so a rejected reply needs a new GetQrCode to try
                // again.
                timer1.Enabled = false;
                try
                {
                    appJhResModel = JsonConvert.DeserializeObject<AppJhResModel>(content);
                    if (string.IsNullOrEmpty(appJhResModel.certBase64))
                    {
                        msg = "签名证书为空，无法激活！";
                        webBrowser1.Document.InvokeScript("setAppInfo", new object[] { content, "", "", msg });
                        return;
                    }
                    if (string.IsNullOrEmpty(appJhResModel.encryptCertBase64))
                    {
                        msg = "加密证书为空，无法激活！";
                        webBrowser1.Document.InvokeScript("setAppInfo", new object[] { content, "", "", msg });
                        return;
                    }
                    // Two issuer texts from the signing certificate feed the rule match below: the
                    // short one is tested against raKeyword, the long one against userKeyword.
                    string issuerIdStrShort = cryptApi.GGZY_GetCertInfo(appJhResModel.certBase64, 5);
                    string issuerIdStrLong= cryptApi.GGZY_GetCertInfo(appJhResModel.certBase64, 7);

                    // Rules come from a JSON file in the 32-bit system folder; a missing or
                    // unreadable file throws into the catch below.
                    string certFile = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86) + "\\ggzyRegex.json";
                    string decContent = File.ReadAllText(certFile);
                    List<InfoRaModel> lisRaModel = JsonConvert.DeserializeObject<List<InfoRaModel>>(decContent);


                    InfoRaModel raModel = null;
                    // Rules with an empty raKeyword are skipped. A rule matches when raKeyword
                    // appears in the short text and, if userKeyword is set, userKeyword appears in
                    // the long text; both tests ignore case, and the first match wins.
                    foreach (var item in lisRaModel)
                    {
                        if (!string.IsNullOrEmpty(item.raKeyword))
                        {
                            if (issuerIdStrShort.ToUpper().Contains(item.raKeyword.ToUpper()))
                            {
                                if (!string.IsNullOrEmpty(item.userKeyword))
                                {
                                    if (issuerIdStrLong.ToUpper().Contains(item.userKeyword.ToUpper()))
                                    {
                                        raModel = item;
                                        break;
                                    }
                                }
                                else
                                {
                                    raModel = item;
                                    break;
                                }
                            }
                        }
                    }
                    if (raModel == null)
                    {
                        msg = "不支持的颁发者，无法激活！";
                        webBrowser1.Document.InvokeScript("setAppInfo", new object[] { content, "", "", msg });
                        return;
                    }

                    string username = cryptApi.GGZY_GetCertInfo(appJhResModel.certBase64, 146);//用户名称
                    string userCode = cryptApi.GGZY_GetCertInfo(appJhResModel.certBase64, 144);//用户编码
                    string yxq = cryptApi.GGZY_GetCertInfo(appJhResModel.certBase64, 54);//有效期  
                    // Past this point setAppInfo also receives the name and code read from the
                    // certificate.
                    if (DateTime.Now > DateTime.Parse(yxq))
                    {
                        msg = "当前证书已过期，无法激活！";
                        webBrowser1.Document.InvokeScript("setAppInfo", new object[] { content, username, userCode, msg });
                        return;
                    }
                    // Refreshed so TestDriverByCode sees the current plugin list.
                    lisPlugs = CacheApi.GetPlugsList().data;
                    List<AppModel> lis = ZhuShouApi.GetZhuShouAppList().data;
                    // The app reply's appKeyId selects its configuration entry; an entry without
                    // dllPath counts as not configured.
                    AppModel appModel = lis.Where(u => u.appkey == appJhResModel.appKeyId).FirstOrDefault();
                    if (appModel != null && !string.IsNullOrEmpty(appModel.dllPath))
                    {
                        bool SJMSuccess = TestDriverByCode(appModel.setup);
                        if (!SJMSuccess)
                        {
                            // As in GetUkeyInfo, a missing driver triggers one
                            // download-and-install, a two-second wait and a recheck; the result of
                            // DownloadPlug itself is overwritten by the recheck.
                            PlugsModel item = CacheApi.GetPlugsList().data.Where(u => u.setup.Contains(appModel.setup)).FirstOrDefault();
                            SJMSuccess = DownloadPlug(item);
                            Thread.Sleep(2000);
                            SJMSuccess = TestDriverByCode(appModel.setup);
                            if (!SJMSuccess)
                            {
                                // The message names the plugin entry when found, otherwise the app
                                // entry.
                                msg = "安装异常，请到插件管理安装" + (item != null ? item.name : appModel.name) + "后再试！";
                            }
                        }
                    }
                    else
                    {
                        msg = "移动CA证书配置异常！";
                    }
                    // Reached on success and on the plugin or configuration failures above; the
                    // page decides what to do from msg.
                    webBrowser1.Document.InvokeScript("setAppInfo", new object[] { content, username, userCode,msg });
                }
                catch (Exception ex)
                {
                    FormHelper.ShowWarning(ex.Message, "发生错误");
                }
            }
        }

        /// <summary>
        /// Mirrors a member record into the CA records: existing CA entries in status "3" are first
        /// set to "6", then a new CA entry is added from infoModel's fields. Returns the added
        /// model, or null with msg set when the query, an update, the insert or anything else
        /// fails.
        /// </summary>
        private CAModel JHEX_CA(HuiYuanInfoModel infoModel)
        {
            try
            {
                RetEntity<List<CAModel>> retData;
                retData = JHApi.GetCAList(infoModel);
                // Only "500" counts as a failed query; other codes continue, and a null data list
                // skips the retirement loop.
                if (retData.code == "500")
                {
                    msg = "线下CA查询获取失败!";
                    return null;
                }
                RetEntity<int> retData2 = new RetEntity<int>();
                if (retData.data != null)
                {
                    foreach (var item in retData.data)
                    {
                        // Only entries in status "3" are retired; others are left as they are.
                        if (item.auditstatus != "3")
                        {
                            continue;
                        }

                        UpdateBodyCAModel body = new UpdateBodyCAModel();
                        body.query = new CAModel() { rowguid = item.rowguid };
                        body.body = new CAModel() { auditstatus = "6" };
                        retData2 = JHApi.UpdateCA(body);
                        // The first failed update aborts, so entries already set to "6" stay
                        // changed and no new entry is added.
                        if (retData2.code == "200" && retData2.data > 0)
                        {
                        }
                        else
                        {
                            msg = "线下CAauditstatus更新失败!";
                            return null;
                        }
                    }

                }
                List<InfoRaModel> lisRaModel = CacheApi.GetCARegCacheList().data;
                CAModel caModel = new CAModel();
                caModel.userguid = infoModel.userguid;
                caModel.dognum = infoModel.dognum;
                caModel.username = infoModel.operateusername;
                caModel.mobilephone = infoModel.phone_number;
                string issuerIdStrShort = cryptApi.GGZY_GetCertInfo(infoModel.signcert, 5);
                // The first rule whose raKeyword appears in the short issuer text sets the issuing
                // unit; this match is case-sensitive, unlike the one in timer1_Tick, and no match
                // leaves the field unset.
                foreach (var item in lisRaModel)
                {
                    if (issuerIdStrShort.Contains(item.raKeyword))
                    {
                        caModel.dogsender_unit = item.raKeyword;
                        break;
                    }
                }
                caModel.caname = infoModel.caname;
                caModel.signcert = infoModel.signcert;
                caModel.certsubjectkeyid = infoModel.certsubjectkeyid;
                caModel.encryptiondognum = infoModel.encryptiondognum;
                caModel.enccert = infoModel.enccert;
                caModel.rowguid = infoModel.rowguid;
                caModel.yearflag = infoModel.yearflag;
                caModel.operatedate = infoModel.operatedate;
                caModel.operateusername = infoModel.operateusername;
                caModel.belongxiaqucode = infoModel.belongxiaqucode;
                caModel.data_source = infoModel.data_source;
                // Reviewer and submitter names and dates all reuse the operator name and operation
                // date.
                caModel.shr_name = infoModel.operateusername;
                caModel.shr_date = infoModel.operatedate;
                caModel.sbr_name = infoModel.operateusername;
                caModel.sbr_date = infoModel.operatedate;
                caModel.legal_code = infoModel.legal_code;
                caModel.auditstatus = infoModel.auditstatus;
                // Records of type "88" also store the code as the ID card number.
                if(infoModel.usertype == "88")
                {
                    caModel.idcard = infoModel.legal_code;
                }

                retData2 = JHApi.AddCA(caModel);
                if (retData2.code == "200" && retData2.data > 0)
                {
                    return caModel;
                }
                else
                {
                    msg = "线下CA插入失败，" + retData2.msg;
                    return null;
                }
            }
            catch (Exception ex)
            {
                msg = "线下CA操作失败，" + ex.Message;
                return null;
            }
        }

        /// <summary>
        /// 激活单位证书
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <param name="username"></param>
        /// <param name="usercode"></param>
        /// <param name="operateusername"></param>
        /// <param name="phone_number"></param>
        /// <returns></returns>
        private HuiYuanInfoModel JHDWCert(string serialNumber, string username, string usercode, string operateusername, string phone_number)
        {
            try
            {
                //验证主体库中是否存在数据
                UserModel userModel = retUserEntity.data.Where(u => u.usercode == usercode).FirstOrDefault();
                if (userModel == null)
                {
                    msg = "主体库校验失败!";
                    return null;
                }

                RetEntity<List<UserDwModel>> retDw = JHApi.GetDwUserListByCode(usercode);
                string danweiguidStr = "";
                if (retDw.code == "200")
                {
                    // Only the first unit in a "200" reply supplies the guid; other codes leave it
                    // empty, which falls back to the PID below.
                    danweiguidStr = retDw.data[0].DANWEIGUID;
                }

                HuiYuanInfoModel infoModel = new HuiYuanInfoModel();
                string enccertDataStr = "";
                string signcertDataStr = "";
                if (jhlx == 1)
                {
                    enccertDataStr = model.enccert;
                    signcertDataStr = model.signcert;
                }
                else if (jhlx == 2)
                {
                    enccertDataStr = appJhResModel.encryptCertBase64;
                    signcertDataStr = appJhResModel.certBase64;
                }
                if (!string.IsNullOrEmpty(enccertDataStr))
                {
                    infoModel.enccert = enccertDataStr;
                    // Field numbers 2 and 55 of the encryption certificate fill its serial and
                    // subject key id; an empty encryption certificate leaves all three fields
                    // unset.
                    infoModel.encryptiondognum = cryptApi.GGZY_GetCertInfo(enccertDataStr, 2);
                    infoModel.certsubjectkeyid = cryptApi.GGZY_GetCertInfo(enccertDataStr, 55);
                }

                infoModel.signcert = signcertDataStr;
                string dognum = cryptApi.GGZY_GetCertInfo(signcertDataStr, 2);
                infoModel.dognum = dognum;
                string operatedate = DateTime.Now.ToString();
                string userguid = "";
                // Existing records are searched by code and the signing certificate's serial.
                RetEntity<List<HuiYuanInfoModel>> retHuiYuan = JHApi.GetHuiYuanListByCode(usercode,dognum);
                if (retHuiYuan.code == "500")
                {
                    msg = "会员查询获取失败!";
                    return null;
                }

                int addTag = 0;
                // "440" means no record exists, so a new one is added; any other code except "500"
                // means records exist.
                if (retHuiYuan.code == "440")
                {
                    addTag = 0;
                }
                else
                {
                    addTag = 1;
                    // The newest record by operatedate becomes the model, while the guid below
                    // comes from the first record in reply order.
                    infoModel = retHuiYuan.data.OrderByDescending(u=>u.operatedate).FirstOrDefault();
                }
                if (addTag == 0)
                {
                    userguid = Guid.NewGuid().ToString();
                }
                else
                {
                    userguid = retHuiYuan.data.FirstOrDefault().rowguid;
                }
                infoModel.userguid = userguid;
                infoModel.displayname = operateusername;
                // Type "1" and "3" users take their legal role, and type "2" users get "88", which
                // JHEX_CA treats as an ID card code.
                if(userModel.usertype== "1")
                {
                    infoModel.usertype = userModel.userDw.LEGAL_ROLE;
                }
                else if (userModel.usertype == "2")
                {
                    infoModel.usertype = "88";
                }
                else if (userModel.usertype == "3")
                {
                    infoModel.usertype = userModel.userZTKDw.LEGAL_ROLE;
                }
                infoModel.statuscode = "2";
                infoModel.dogtype = "1";
                infoModel.dogsender_date = operatedate;
                if (jhlx == 1)
                {
                    infoModel.devicenum = model.keySN;
                }
                infoModel.zhengshutype = "";
                infoModel.rowguid = userguid;
                infoModel.yearflag = DateTime.Now.Year.ToString();
                if (userModel.usertype == "1")
                {
                    // Characters 2 to 7 of the legal code give the area code, and its first two
                    // characters pick province_type; e.g. "91320505..." gives "320505" and "1",
                    // while "91110000..." gives "110000" and "2". Codes shorter than eight
                    // characters throw.
                    infoModel.belongxiaqucode = userModel.userDw.LEGAL_CODE.Substring(2, 6);
                    infoModel.province_type = infoModel.belongxiaqucode.Substring(0, 2) == "32" ? "1" : "2";
                }
                else if (userModel.usertype == "3")
                {
                    infoModel.belongxiaqucode = userModel.userZTKDw.LEGAL_CODE.Substring(2, 6);
                    infoModel.province_type = infoModel.belongxiaqucode.Substring(0, 2) == "32" ? "1" : "2";
                }
                infoModel.data_source = "CA助手" + Program.configEntity.APP_VERSION_STR;
                infoModel.auditstatus = "3";
                if (userModel.usertype == "1")
                {
                    infoModel.danweiname = username;
                    infoModel.bidder_code_type = userModel.userDw.BIDDER_CODE_TYPE;
                }
                else if (userModel.usertype == "2")
                {
                    infoModel.danweiname = userModel.userPerson.danweiname;
                    infoModel.bidder_code_type = "1";
                }
                else if (userModel.usertype == "3")
                {
                    infoModel.danweiname = userModel.userZTKDw.LEGAL_NAME;
                    infoModel.bidder_code_type = userModel.userZTKDw.BIDDER_CODE_TYPE;
                }
                infoModel.caname = username;
                infoModel.legal_code = usercode;
                infoModel.operatedate = operatedate;
                infoModel.operateusername = operateusername;
                infoModel.phone_number = phone_number;
                infoModel.certyouxiaoqi = cryptApi.GGZY_GetCertInfo(signcertDataStr, 54);
                infoModel.dogsender_date = operatedate;
                infoModel.publickey_algorithm = publickey_algorithm;
                infoModel.signature_unit = signature_unit;
                infoModel.authority_unit = authority_unit;
                if (danweiguidStr != "")
                {
                    infoModel.danweiguid = danweiguidStr;
                }
                else
                {
                    // Without a unit guid from the lookup, the PID on the type "3" unit record is
                    // used; for other user types userZTKDw may be absent.
                    infoModel.danweiguid = userModel.userZTKDw.PID;
                }

                RetEntity<int> retData;
                // An update sends only auditstatus, phone and, when known, danweiguid; the rest of
                // infoModel is used only for the CA mirror below.
                if (addTag == 1)
                {
                    HuiYuanInfoModel m = new HuiYuanInfoModel();
                    m.auditstatus = "3";
                    m.phone_number = infoModel.phone_number;
                    if (danweiguidStr != "")
                    {
                        m.danweiguid = danweiguidStr;
                    }
                    UpdateBodyModel body = new UpdateBodyModel();
                    var t = retHuiYuan.data.FirstOrDefault();
                    body.query = new HuiYuanInfoModel() { rowguid = t.rowguid };
                    body.body = m;
                    retData = JHApi.UpdateHuiYuan(body);
                }
                else
                {
                    retData = JHApi.AddHuiYuan(infoModel);
                }
                // As elsewhere, success needs both a "200" code and at least one affected row.
                if (retData.code == "200" && retData.data > 0)
                {
                    // A failed CA mirror makes the whole activation return null even though the
                    // member record was already written.
                    CAModel retCA = JHEX_CA(infoModel);
                    if (retCA != null)
                    {
                        return infoModel;
                    }
                    return null;
                }
                else
                {
                    msg = "证书激活失败，" + retData.msg;
                    return null;
                }
            }
            catch (Exception ex)
            {
                msg = "证书激活失败，" + ex.Message;
                return null;
            }
        }

        /// <summary>
        /// 激活个人证书
        /// </summary>
        /// <param name="serialNumber"></param>
        /// <param name="username"></param>
        /// <param name="usercode"></param>
        /// <param name="operateusername"></param>
        /// <param name="phone_number"></param>
        /// <returns></returns>
        private HuiYuanInfoModel JHGrCert(string serialNumber, string username, string usercode, string operateusername, string phone_number)
        {
            try
            {
                //验证主体库中是否存在数据
                UserModel userModel = retUserEntity.data.Where(u => u.usercode == usercode).FirstOrDefault();
                if (userModel == null)
                {
                    msg = "主体库校验失败!";
                    return null;
                }
                RetEntity<int> retData;
                HuiYuanInfoModel infoModel = new HuiYuanInfoModel();
                string usertype = "";
                // The local named usertype holds the lookup key passed to GetHuiYuanList, not a
                // type.
                if (userModel.usertype == "1")
                {
                    infoModel.danweiguid = userModel.userDw.DANWEIGUID;
                    usertype = infoModel.danweiguid;
                }
                else if (userModel.usertype == "2")
                {
                    infoModel.danweiguid = userModel.userPerson.danweiguid;
                    usertype = userModel.userPerson.idCard;
                }
                else if (userModel.usertype == "3")
                {
                    infoModel.danweiguid = userModel.userZTKDw.PID;
                    usertype = infoModel.danweiguid;
                }
                RetEntity<List<HuiYuanInfoModel>> retDw = JHApi.GetHuiYuanList(usertype, userModel.usertype);
                if (retDw.code == "500")
                {
                    msg = "会员查询获取失败!";
                    return null;
                }
                int addTag = 0;
                if (retDw.code == "440")
                {
                    addTag = 0;
                }
                else
                {
                    // Only a lone record with an empty dognum is reused, so the certificate fills
                    // a placeholder record; several records, or one that already has a serial,
                    // lead to a new record.
                    if (retDw.data.Count == 1 && string.IsNullOrEmpty(retDw.data[0].dognum))
                    {
                        infoModel = retDw.data[0];
                        addTag = 1;
                    }
                }

                string enccertDataStr = "";
                string signcertDataStr = "";
                if (jhlx == 1)
                {
                    enccertDataStr = model.enccert;
                    signcertDataStr = model.signcert;
                }
                else if (jhlx == 2)
                {
                    enccertDataStr = appJhResModel.encryptCertBase64;
                    signcertDataStr = appJhResModel.certBase64;
                }
                if (!string.IsNullOrEmpty(enccertDataStr))
                {
                    infoModel.enccert = enccertDataStr;
                    infoModel.encryptiondognum = cryptApi.GGZY_GetCertInfo(enccertDataStr, 2);
                    infoModel.certsubjectkeyid = cryptApi.GGZY_GetCertInfo(enccertDataStr, 55);
                }

                infoModel.signcert = signcertDataStr;
                string dognum = cryptApi.GGZY_GetCertInfo(signcertDataStr, 2);
                infoModel.dognum = dognum;
                string operatedate = DateTime.Now.ToString();
                string userguid = "";
                if (addTag == 0)
                {
                    if (retDw.data != null)
                    {
                        // Records with the same signing serial (compared ignoring case) in status
                        // "3" are set to "6" with statuscode "1" before the new record is added;
                        // the first failed update aborts with msg set.
                        List<HuiYuanInfoModel> lisHuiYuan = retDw.data.Where(u => u.dognum != null && u.dognum.ToUpper() == dognum.ToUpper() && u.auditstatus == "3").ToList();
                        foreach (var item in lisHuiYuan)
                        {
                            UpdateBodyModel body = new UpdateBodyModel();
                            body.query = new HuiYuanInfoModel() { rowguid = item.rowguid };
                            body.body = new HuiYuanInfoModel() { auditstatus = "6", statuscode = "1" };
                            retData = JHApi.UpdateHuiYuan(body);
                            if (retData.code == "200" && retData.data > 0)
                            {
                            }
                            else
                            {
                                msg = "auditstatus更新失败!";
                                return null;
                            }
                        }
                    }

                    userguid = Guid.NewGuid().ToString();
                }
                else
                {
                    // In the update case the reply holds exactly one record, so the first one is
                    // the reused record.
                    userguid = retDw.data.FirstOrDefault().rowguid;
                }
                infoModel.userguid = userguid;
                infoModel.displayname = operateusername;
                if (userModel.usertype == "1")
                {
                    infoModel.usertype = userModel.userDw.LEGAL_ROLE;
                }
                else if (userModel.usertype == "2")
                {
                    infoModel.usertype = "88";
                }
                else if (userModel.usertype == "3")
                {
                    infoModel.usertype = userModel.userZTKDw.LEGAL_ROLE;
                }
                infoModel.statuscode = "2";
                infoModel.dogtype = "1";
                infoModel.dogsender_date = operatedate;
                if (jhlx == 1)
                {
                    infoModel.devicenum = model.keySN;
                }
                infoModel.zhengshutype = "";
                infoModel.rowguid = userguid;
                infoModel.yearflag = DateTime.Now.Year.ToString();
                if (userModel.usertype == "1")
                {
                    infoModel.belongxiaqucode = userModel.userDw.LEGAL_CODE.Substring(2, 6);
                    infoModel.province_type = infoModel.belongxiaqucode.Substring(0, 2) == "32" ? "1" : "2";
                }
                else if (userModel.usertype == "3")
                {
                    infoModel.belongxiaqucode = userModel.userZTKDw.LEGAL_CODE.Substring(2, 6);
                    infoModel.province_type = infoModel.belongxiaqucode.Substring(0, 2) == "32" ? "1" : "2";
                }
                infoModel.data_source = "CA助手" + Program.configEntity.APP_VERSION_STR;
                infoModel.auditstatus = "3";
                if (userModel.usertype == "1")
                {
                    infoModel.danweiname = username;
                    infoModel.bidder_code_type = userModel.userDw.BIDDER_CODE_TYPE;
                }
                else if (userModel.usertype == "2")
                {
                    infoModel.danweiname = userModel.userPerson.danweiname;
                    infoModel.bidder_code_type = "1";
                }
                else if (userModel.usertype == "3")
                {
                    infoModel.danweiname = userModel.userZTKDw.LEGAL_NAME;
                    infoModel.bidder_code_type = userModel.userZTKDw.BIDDER_CODE_TYPE;
                }
                infoModel.caname = username;
                infoModel.legal_code = usercode;
                infoModel.operatedate = operatedate;
                infoModel.operateusername = operateusername;
                infoModel.phone_number = phone_number;
                infoModel.certyouxiaoqi = cryptApi.GGZY_GetCertInfo(signcertDataStr, 54);
                infoModel.dogsender_date = operatedate;
                infoModel.publickey_algorithm = publickey_algorithm;
                infoModel.signature_unit = signature_unit;
                infoModel.authority_unit = authority_unit;
                // Unlike JHDWCert, the update here sends the whole filled-in model as the body.
                if (addTag == 1)
                {
                    UpdateBodyModel body = new UpdateBodyModel();
                    var t = retDw.data.FirstOrDefault();
                    body.query = new HuiYuanInfoModel() { rowguid = t.rowguid };
                    body.body = infoModel;
                    retData = JHApi.UpdateHuiYuan(body);
                }
                else
                {
                    retData = JHApi.AddHuiYuan(infoModel);
                }
                if (retData.code == "200" && retData.data > 0)
                {
                    CAModel retCA = JHEX_CA(infoModel);
                    if (retCA != null)
                    {
                        return infoModel;
                    }
                    return null;
                }
                else
                {
                    msg = "证书激活失败，" + retData.msg;
                    return null;
                }
            }
            catch (Exception ex)
            {
                msg = "证书激活失败，" + ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Replaces the seals stored for the record's signing serial: existing seals are deleted,
        /// then the key's or the app's seal list is sent with the certificate. Returns true only
        /// when the outer reply is "200" and the inner code is "0"; otherwise msg holds the reason.
        /// </summary>
        public bool JHSeal(HuiYuanInfoModel infoModel, string username, string phone_number)
        {
            bool bSuccess = false;
            try
            {
                //删除已存在的签章数据
                SealReqModel body = new SealReqModel();
                body.keySn = infoModel.dognum;
                // The delete result is not checked; the add below runs either way.
                JHApi.DelSeal(body);

                //业务系统签章激活操作
                LogHelper.WriteLog("jhlx", jhlx + "");
                // isVirtual marks the source of the seals: "1" for the key, "2" for the app.
                if (jhlx == 1)
                {
                    body.isVirtual = "1";
                }
                else if (jhlx == 2)
                {
                    body.isVirtual = "2";
                }

                body.userName = username;
                body.phone = phone_number;
                body.certBase64 = infoModel.signcert;
                if (jhlx == 1)
                {
                    List<SealInfoVo> seals = new List<SealInfoVo>();
                    // Key seals come from the DLL data read in GetUkeyInfo and are always sent as
                    // gif.
                    foreach (var item in model.sealList.seallist)
                    {
                        SealInfoVo sealInfoVo = new SealInfoVo();
                        sealInfoVo.signName = item.sealname;
                        sealInfoVo.signImg = item.sealpic;
                        sealInfoVo.signExt = "gif";
                        decimal picwidth = decimal.Parse(item.picwidth);
                        decimal picheight = decimal.Parse(item.picheight);

                        // Each size is divided by 10 at most twice while it stays above 10: e.g.
                        // 400 becomes 40 then 4, 55 becomes 5.5, and 1200 becomes 12 because a
                        // third division never happens.
                        if (picwidth > 10)
                        {
                            picwidth /= 10;
                        }
                        if (picwidth > 10)
                        {
                            picwidth /= 10;
                        }
                        if (picheight > 10)
                        {
                            picheight /= 10;
                        }
                        if (picheight > 10)
                        {
                            picheight /= 10;
                        }
                        sealInfoVo.signWidth = picwidth.ToString();
                        sealInfoVo.signHeight = picheight.ToString();
                        sealInfoVo.signType = "1";
                        seals.Add(sealInfoVo);

                        LogHelper.WriteLog("sealInfoVo", JsonConvert.SerializeObject(sealInfoVo));
                    }

                    body.seals = seals;
                }
                else if (jhlx == 2)
                {
                    List<SealInfoVo> seals = new List<SealInfoVo>();
                    // App seals are passed on field by field without any scaling.
                    foreach (var item in appJhResModel.seals)
                    {
                        SealInfoVo sealInfoVo = new SealInfoVo();
                        sealInfoVo.signName = item.signName;
                        sealInfoVo.signImg = item.signImg;
                        sealInfoVo.signExt = item.signExt;
                        sealInfoVo.signWidth = item.signWidth;
                        sealInfoVo.signHeight = item.signHeight;
                        sealInfoVo.signType = item.signType;
                        seals.Add(sealInfoVo);
                        LogHelper.WriteLog("sealInfoVo", JsonConvert.SerializeObject(sealInfoVo));
                    }

                    body.seals = seals;
                }
                RetEntity<SealResModel<SealReqModel>> ret = JHApi.AddSeal(body);
                if (ret.code == "200" && ret.data.code == "0")
                {
                    bSuccess = true;
                }
                else
                {
                    // When the outer call fails, data may be missing, and reading its message then
                    // throws into the catch below, which sets msg from the exception instead.
                    msg = "签章激活失败，" + ret.data.message;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message, ex);
                msg = "签章激活失败，" + ex.Message;
            }
            return bSuccess;
        }

        /// <summary>
        /// Checks the phone, the chosen user and, where required, the verification code, then
        /// activates in the background: type "2" users go through JHGrCert, type "3" users use
        /// their stored certificate serial, and seals are registered only when any exist. A dialog
        /// reports success or msg, and the page is reset through qx.
        /// </summary>
        public void SaveHuiYuan(string serialNumber, string username, string usercode, string operateusername, string phone_number,string yzm)
        {
            //手机号码格式判断
            if (!FormHelper.ValidateValue(phone_number, ValidateHelper.enumValidateType.HandSet, "手机号码"))
            {
                return;
            }

            // The lookup uses usercode as passed; the "证件号码：" prefix is stripped only further
            // down, for the calls in the worker.
            UserModel userModel = retUserEntity.data.Where(u => u.usercode == usercode).FirstOrDefault();
            if (userModel == null)
            {
                FormHelper.ShowWarning("主体库校验失败！", "主体库");
                return;
            }

            // Type "1" users are rejected here with a warning.
            if(userModel.usertype == "1")
            {
                FormHelper.ShowWarning("不是省主体库数据！", "主体库");
                return;
            }
            
            // With type "1" already rejected, only type "3" reaches the code check; type "2" users
            // skip it.
            if (userModel.usertype == "1" || userModel.usertype == "3")
            {
                if (string.IsNullOrEmpty(yzm))
                {
                    FormHelper.ShowWarning("验证码错误，请重新输入！", "验证码");
                    return;
                }
                else
                {
                    // The code must match the last one sent and the phone it was sent to, and is
                    // cleared after use, as in Cx.
                    if (yzm != yzmStr || phone_number != yzmTel)
                    {
                        FormHelper.ShowWarning("验证码错误，请重新输入！", "验证码");
                        return;
                    }
                    yzmStr = "";
                }
            }
            usercode = usercode.Replace("证件号码：", "");
            msg = "";

            BackgroundWorker bw = new BackgroundWorker();
            bool bSuccess = false;
            bw.DoWork += (s, e) =>
            {
                // DoWork runs off the UI thread, so page updates go through Invoke to the
                // browser's thread.
                webBrowser1.Invoke(new MethodInvoker(delegate ()
                {
                    webBrowser1.Document.InvokeScript("showLoading2", new object[] { "证书激活中，请稍后。。。" });
                }));
                // Starts non-null, so types other than "2" and "3" reach the seal step with an
                // empty record.
                HuiYuanInfoModel retCA = new HuiYuanInfoModel();

                if (userModel.usertype == "1")
                {
                }
                else if (userModel.usertype == "2")
                {
                    retCA = JHGrCert(serialNumber, username, usercode, operateusername, phone_number);
                }
                else if (userModel.usertype == "3")
                {
                    // Type "3" skips server-side activation and takes the serial from the stored
                    // certificate record and the certificate from the current source.
                    retCA.dognum = userModel.userZTKDw.certModel.SERIAL_NUMBER;
                    retCA.signcert = jhlx == 2 ? appJhResModel.certBase64 : model.signcert;
                }

                if (retCA != null)
                {
                    // No key seal data, or an empty app seal list, counts as success without
                    // calling JHSeal.
                    if (jhlx == 1 && model.sealList == null)
                    {
                        bSuccess = true;
                    }
                    else
                    if (jhlx == 2 && appJhResModel.seals.Count == 0)
                    {
                        bSuccess = true;
                    }
                    else
                    {
                        // Unlike the first update, this one is guarded by InvokeRequired, and
                        // inside DoWork that is the worker-thread case.
                        if (webBrowser1.InvokeRequired)
                        {
                            webBrowser1.Invoke(new MethodInvoker(delegate ()
                            {
                                webBrowser1.Document.InvokeScript("showLoading2", new object[] { "签章激活中，请稍后。。。" });
                            }));
                        }
                        // A null retCA from JHGrCert skips this branch, so bSuccess stays false
                        // and the dialog shows the msg JHGrCert set.
                        bSuccess = JHSeal(retCA, username, phone_number);
                    }
                }

            };
            bw.RunWorkerCompleted += (s, e) =>
            {
                if (bSuccess)
                {
                    MsgForm msgForm = new MsgForm(true, "激活成功！");
                    msgForm.ShowDialog();
                }
                else
                {
                    // msg holds the last error set by JHGrCert, JHEX_CA or JHSeal during this run,
                    // since it was cleared just before the worker started.
                    MsgForm msgForm = new MsgForm(false, msg);
                    msgForm.ShowDialog();
                }
                // The page's qx runs after the dialog closes, whether activation succeeded or not.
                this.webBrowser1.Document.InvokeScript("qx", null);
            };
            bw.RunWorkerAsync();
        }
    }
}
