/*
 * Hosts a local HTML page in a WebBrowser and lets the page's script call this control's public
 * methods, while the control answers by calling script functions such as showList, setUkeyInfo,
 * setAppInfo and qx. Two activation paths set jhlx: GetUkeyInfo reads certificates and seals from
 * one inserted key through CryptApi, while GetQrCode shows a QR code and a one-second timer polls
 * for the mobile result. SaveHuiYuan then runs JHCert, which writes the member record and then
 * calls JHEX_CA, and afterwards JHSeal, which replaces the certificate's seals. Shared fields
 * carry state between these calls: the SMS code and phone, the user list fetched by Cx, the key
 * model, the mobile result and the msg error text. SaveHuiYuan looks users up in the list Cx
 * fetched, so Cx and one key path must run first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using GGZYCryptLib;
using JalteNor.Api;
using JalteNor.Model;
using JalteNor.Utilities;

namespace JalteNor.Main
{
    /// <summary>
    /// COM visibility is what allows the control to be assigned as the browser's
    /// ObjectForScripting, so that page script can reach its public methods and properties.
    /// </summary>
    [ComVisible(true)]
    public class UC_JH : UserControl
    {
        /// <summary>
        /// UKey信息
        /// </summary>
        private JHUKeyModel model;

        /// <summary>
        /// Hosts h5/jh.html; every call into page script goes through its Document, so those calls
        /// must run on the UI thread.
        /// </summary>
        private WebBrowser webBrowser1;
        /// <summary>
        /// Ticks every 1000 ms. GetQrCode enables it, and it is disabled when a QR result arrives
        /// or when GetUkeyInfo starts.
        /// </summary>
        private System.Windows.Forms.Timer timer1;

        /// <summary>
        /// 验证码及接收手机号
        /// </summary>
        private string yzmStr = "";
        /// <summary>
        /// Phone number the last code was sent to. Cx and SaveHuiYuan require both the code and the
        /// phone to match, then clear yzmStr; an empty entry is rejected before the comparison, so
        /// each code passes only once.
        /// </summary>
        private string yzmTel = "";

        /// <summary>
        /// 用户信息
        /// </summary>
        private RetEntity<List<UserModel>> retUserEntity = new RetEntity<List<UserModel>>();

        /// <summary>
        /// Gives the key count and the certificates on the key, and reads certificate fields by the
        /// numeric item codes passed to GGZY_GetCertInfo.
        /// </summary>
        private CryptApi cryptApi = new CryptApi();

        /// <summary>
        /// Activation path: 0 until a path is chosen, 1 after GetUkeyInfo, 2 after GetQrCode.
        /// JHCert, JHSeal and SaveHuiYuan branch on it; with 0, no certificate or seal branch runs.
        /// </summary>
        private int jhlx = 0;
        /// <summary>
        /// Plugin catalogue that TestDriverByCode searches. It is reloaded from CacheApi before
        /// each batch of driver tests.
        /// </summary>
        private List<PlugsModel> lisPlugs = new List<PlugsModel>();
        /// <summary>
        /// Download folder under the startup path. DownloadPlug and InstallPlug build the same file
        /// name inside it, so the two must stay in step.
        /// </summary>
        private string tmpDir = Application.StartupPath + "/chajian/";
        /// <summary>
        /// Id of the current QR session, which the timer passes to QueryQRResult.
        /// </summary>
        private string uuid = "";
        /// <summary>
        /// Mobile activation result parsed by the timer; JHCert takes its certificates and JHSeal
        /// takes its seals when jhlx is 2.
        /// </summary>
        private AppJhResModel appJhResModel = new AppJhResModel();
        /// <summary>
        /// Error text gathered by the background steps and shown when they complete. An empty value
        /// means no error so far.
        /// </summary>
        private string msg = "";

        private IContainer components = null;

        /// <summary>
        /// Bind must come after InitializeComponent because it uses webBrowser1, which
        /// InitializeComponent creates.
        /// </summary>
        public UC_JH()
        {
            InitializeComponent();
            Bind();
        }

        /// <summary>
        /// 视图刷新
        /// </summary>
        public void Refresh()
        {
            // Calls the page's qx function, the same reset that SaveHuiYuan runs after activation
            // finishes.
            this.webBrowser1.Document.InvokeScript("qx", null);
        }

        /// <summary>
        /// 视图绑定
        /// </summary>
        public void Bind()
        {
            // Builds the page path from the application base directory. Setting ObjectForScripting
            // to this control is what lets the page's script call its public methods.
            this.webBrowser1.Url = new Uri(AppDomain.CurrentDomain.BaseDirectory + "h5/jh.html");
            this.webBrowser1.ObjectForScripting = this;
        }

        /// <summary>
        /// 打开一体平台
        /// </summary>
        public void OpenYpt()
        {
            // The default login page is replaced by a registration page when the configured ApiUrl
            // contains "ca369"; BrowserHelper.OpenIe then opens whichever address was chosen.
            var url = "https://bidder-portal.example/epointbidder/memberLogin";
            if (Program.configEntity.ApiUrl.IndexOf("ca369") > -1)
            {
                url = "http://203.0.113.10:8180/TPBidder/huiyuaninfomis2/pages/huiyuanregister/register";
            }
            BrowserHelper.OpenIe(url);
        }

        /// <summary>
        /// 获取验证码
        /// </summary>
        /// <returns></returns>
        private string GenYzm()
        {
            // Takes four independent digits from NextDigit and concatenates them as text, so
            // leading zeros are kept: digits 0, 7, 3, 9 give "0739".
            string str = "";
            using (RandomNumberGenerator rand = RandomNumberGenerator.Create())
            {
                int i = NextDigit(rand);
                int j = NextDigit(rand);
                int k = NextDigit(rand);
                int t = NextDigit(rand);
                int[] arr = new int[] { i, j, k, t };
                for (int x = 0; x < arr.Length; x++)
                {
                    str += arr[x].ToString();
                }
            }
            return str;
        }

        /// <summary>
        /// 获取0-9的随机数字
        /// </summary>
        private static int NextDigit(RandomNumberGenerator rand)
        {
            // Draws single random bytes and discards 250–255, so 0–249 remain, which is 25 values
            // for each digit and keeps the result uniform. For example, byte 137 gives 7, while
            // byte 252 is drawn again.
            byte[] buffer = new byte[1];
            do
            {
                rand.GetBytes(buffer);
            }
            while (buffer[0] >= 250);
            return buffer[0] % 10;
        }

        /// <summary>
        /// 发送验证码
        /// </summary>
        /// <param name="tel"></param>
        public void SendYzm(string tel, string id)
        {
            // Stops at once if the phone fails validation. Otherwise it calls the page's showDjs
            // with the given id before the send begins.
            if (!FormHelper.ValidateValue(tel, ValidateHelper.enumValidateType.HandSet, "手机号码")) { return; }

            this.webBrowser1.Document.InvokeScript("showDjs", new object[] { id });

            var retEntity = new RetEntity<object>();

            BackgroundWorker worker = new BackgroundWorker();

            // The code and phone are stored before the send, so yzmStr holds the new code even if
            // the send fails.
            worker.DoWork += (s, e) =>
            {
                yzmStr = GenYzm();
                yzmTel = tel;
                retEntity = JHApi.SendYzm(tel, yzmStr);
            };

            // BackgroundWorker raises completion on the UI thread, so the warning can be shown
            // here directly. Any code other than "200" shows the server's message.
            worker.RunWorkerCompleted += (s, e) =>
            {
                if (retEntity.code != "200")
                {
                    FormHelper.ShowWarning(retEntity.msg, "验证码");
                }
            };

            worker.RunWorkerAsync();
        }

        /// <summary>
        /// 查询用户信息
        /// </summary>
        /// <param name="tel"></param>
        public void Cx(string tel, string yzm)
        {
            // Requires a valid phone plus a code that matches both the last generated code and the
            // phone it was sent to.
            if (!FormHelper.ValidateValue(tel, ValidateHelper.enumValidateType.HandSet, "手机号码")) { return; }
            if (String.IsNullOrEmpty(yzm))
            {
                FormHelper.ShowWarning("验证码错误，请重新输入！", "验证码");
                return;
            }
            if (yzm != yzmStr || tel != yzmTel)
            {
                FormHelper.ShowWarning("验证码错误，请重新输入！", "验证码");
                return;
            }
            // Consumes the code, so SaveHuiYuan for usertype "1" needs a newly sent one.
            yzmStr = "";

            this.webBrowser1.Document.InvokeScript("showLoading", new object[] { "数据查询中，请稍后。。。" });

            BackgroundWorker worker = new BackgroundWorker();

            worker.DoWork += (s, e) =>
            {
                // Runs on the worker thread and replaces the shared user list that JHCert and
                // SaveHuiYuan later search.
                retUserEntity = JHApi.GetUserList(tel);
            };

            worker.RunWorkerCompleted += (s, e) =>
            {

                // "200" passes the user list as JSON to showList. "440" passes an empty string,
                // meaning no users were found. Any other code shows the server's message instead.
                if (retUserEntity.code == "200")
                {
                    this.webBrowser1.Document.InvokeScript("showList", new object[] { Newtonsoft.Json.JsonConvert.SerializeObject(this.retUserEntity.data) });
                }
                else if (retUserEntity.code == "440")
                {
                    this.webBrowser1.Document.InvokeScript("showList", new object[] { "" });
                    return;
                }
                else
                {
                    FormHelper.ShowWarning(this.retUserEntity.msg, "数据查询");
                    return;
                }
            };

            worker.RunWorkerAsync();

            // Runs right after the worker starts, so it overlaps the user query rather than
            // following it.
            CacheApi.SetZhuShouCache();
        }

        /// <summary>
        /// JSON of the key model, passed to the page by GetUkeyInfo. It stays empty when any check
        /// fails, and the error handler sets it to an empty model.
        /// </summary>
        public string KeyModelStr { get; set; }

        /// <summary>
        /// 测试驱动配置信息
        /// </summary>
        /// <param name="productCode"></param>
        /// <returns>true-兼容 false-不兼容</returns>
        private bool TestDriverByCode(string productCode)
        {
            // Returns true only when three things hold: a catalogue entry's setup contains
            // productCode, that setup exists in the registry, and either no versionpath is set or
            // the installed version is at least the required one. For example, required 2.1.0 with
            // 2.0.5 installed gives false. Any exception also gives false, such as a missing '@'
            // or an unparsable version.
            bool rst = true;
            try
            {
                //配置信息
                var item = lisPlugs.Where(u => u.setup.Contains(productCode)).FirstOrDefault();
                if (item != null)
                {
                    //判断驱动是否安装
                    if (RegistryHelper.IsExsit(item.setup))
                    {
                        //判断驱动是否要求检测版本
                        if (!String.IsNullOrEmpty(item.versionpath))
                        {
                            //获取当前版本
                            string curVer = RegistryHelper.GetValue(item.versionpath.Split('@')[0], item.versionpath.Split('@')[1]);
                            // versionpath is split at '@' into the registry path and the value
                            // name, and the stored text is parsed as a Version.
                            Version curVersion = new Version(curVer);

                            //获取版本
                            Version reqVersion = new Version(item.version);

                            if (reqVersion > curVersion)
                            {
                                rst = false;
                            }
                        }
                    }
                    else
                    {
                        rst = false;
                    }
                }
                else
                {
                    rst = false;
                }
            }
            catch (Exception)
            {
                rst = false;
            }
            return rst;
        }

        /// <summary>
        /// 下载移动CA相关驱动
        /// </summary>
        /// <param name="item"></param>
        /// <returns>是否安装成功</returns>
        public bool DownloadPlug(PlugsModel item)
        {
            // A null item returns false. The file extension is everything from the URL's last '.',
            // and the name is id(version). For example, id "abc", version "1.2" and a URL ending
            // ".msi" download to "abc(1.2).tmp.msi" and keep "abc(1.2).msi". An existing final
            // file skips the download and installs directly.
            bool isSuccess = false;
            try
            {
                if (item == null) { return isSuccess; }

                if (!Directory.Exists(tmpDir))
                {
                    Directory.CreateDirectory(tmpDir);
                }

                string downUrl = item.downurl;
                string fileExtension = downUrl.Substring(downUrl.LastIndexOf("."));

                string savePathTmp = tmpDir + item.id + "(" + item.version + ").tmp" + fileExtension;
                string savePath = tmpDir + item.id + "(" + item.version + ")" + fileExtension;

                if (!File.Exists(savePath))
                {
                    using (WebClient downClient = new WebClient())
                    {
                        downClient.DownloadFile(downUrl, savePathTmp);
                    }
                    // The downloaded file is kept only if its hash matches item.fileHash. A
                    // mismatch deletes it and returns false without installing.
                    Thread.Sleep(500);
                    //校验文件哈希
                    if (FileHelper.CheckFileHash(savePathTmp, item.fileHash))
                    {
                        // The temporary file is copied to the final name before deletion, so the
                        // final file only exists after a passed hash check. Later calls then reuse
                        // it.
                        File.Copy(savePathTmp, savePath, true);
                        File.Delete(savePathTmp);
                        isSuccess = InstallPlug(item);
                    }
                    else
                    {
                        File.Delete(savePathTmp);
                    }
                }
                else
                {
                    isSuccess = InstallPlug(item);
                }
            }
            catch (Exception)
            {

            }
            // Exceptions are swallowed, and the method then returns false.
            return isSuccess;
        }

        /// <summary>
        /// 安装插件
        /// </summary>
        /// <param name="item"></param>
        public bool InstallPlug(PlugsModel item)
        {
            // Rebuilds the same path as DownloadPlug. Type "1" runs the exe silently with
            // item.command, and success follows its result. Type "2" returns true whatever the
            // installer reports. Any other type returns false.
            bool isSuccess = false;
            try
            {
                string downUrl = item.downurl;
                string fileExtension = downUrl.Substring(downUrl.LastIndexOf("."));
                string savePath = tmpDir + item.id + "(" + item.version + ")" + fileExtension;

                //exe安装包
                if (item.type == "1")
                {
                    bool result = ProcessHelper.SilentInstall(savePath, item.command, true, false);

                    if (!result)
                    {
                        return isSuccess;
                    }
                    else
                    {
                        isSuccess = true;
                    }
                }
                //msi安装包
                else if (item.type == "2")
                {
                    string result = "";
                    if (RegistryHelper.IsExsit(item.setup))
                    {
                        var name = item.setup.Replace("\\", "/");
                        // The uninstall name is the last path segment of setup after backslashes
                        // become slashes, so "a\b\c" gives "c". A one-second pause separates the
                        // uninstall from the new install.
                        string setupName = name.Substring(name.LastIndexOf("/") + 1);
                        InstallHelper.Uninstall4MicrosoftWindowsInstaller("", setupName, ref result);
                        Thread.Sleep(1000);
                    }
                    // Forward slashes from tmpDir are turned into backslashes before the msi path
                    // is handed to the installer.
                    savePath = savePath.Replace("/", "\\");
                    InstallHelper.Install4MicrosoftWindowsInstaller(savePath, "", ref result);

                    isSuccess = true;
                }
            }
            catch (Exception)
            {

            }

            return isSuccess;
        }


        /// <summary>
        /// 获取ukey信息
        /// </summary>
        public void GetUkeyInfo(string username, string usercode)
        {
            // Switches to the key path and disables QR polling. It also clears the model,
            // KeyModelStr and msg so no earlier result leaks into this run. BackWorkHelper.Run
            // receives three delegates: the work, a completion step and an exception handler.
            jhlx = 1;
            timer1.Enabled = false;
            model = new JHUKeyModel();
            KeyModelStr = "";
            msg = "";

            BackWorkHelper.Run(
                new Action(() =>
                {
                    // Reloads the catalogue before the tests, because TestDriverByCode reads
                    // lisPlugs.
                    lisPlugs = CacheApi.GetPlugsList().data;
                    //测试签章/安装所需驱动是否安装
                    bool tssq64Flag = TestDriverByCode("{C4A16E3A-4999-4828-8052-D4B87251917D}");
                    bool tssq86Flag = TestDriverByCode("{A5DEC20D-1893-46AD-84F1-72431B06DBD7}");
                    //测试互联互通签章组件
                    bool plugin = TestDriverByCode("{96F003A3-DBEB-49EE-A3C0-2183C22AC635}_is1");

                    // When neither the x86 component nor the plugin component is present, the
                    // plugin is downloaded and installed. The code then waits two seconds and
                    // tests again, and a second failure stops with a message. Separately, the
                    // 64-bit component is always required.
                    if (!tssq86Flag && !plugin)
                    {
                        var plug = CacheApi.GetPlugsList().data.Where(u => u.setup.Contains("{96F003A3-DBEB-49EE-A3C0-2183C22AC635}_is1")).FirstOrDefault();

                        DownloadPlug(plug);

                        //检测是否安装成功
                        Thread.Sleep(2000);

                        //重新检测一次
                        plugin = TestDriverByCode("{96F003A3-DBEB-49EE-A3C0-2183C22AC635}_is1");
                        if (!plugin)
                        {
                            msg = "安装异常，请到插件管理安装互联互通签章组件后再试！";
                            return;
                        }
                    }
                    if (!tssq64Flag)
                    {
                        msg = "检测异常，请到证书检测中进行检测修复！";
                        return;
                    }

                    //先检测读取驱动
                    int SMT_EnumCtx_nums = cryptApi.GGZY_GetKeyNum();
                    if (SMT_EnumCtx_nums == 0)
                    {
                        msg = "未检测到UKey，请插入UKey";
                        return;
                    }
                    else if (SMT_EnumCtx_nums > 1)
                    {
                        msg = "检测到" + SMT_EnumCtx_nums + "个UKey，请只插入一把UKey";
                        return;
                    }
                    else
                    {
                        // Index 0 is stored as the signing certificate and index 1 as the
                        // encryption certificate, and an empty read of either stops the run.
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

                        model.serialNumber = cryptApi.GGZY_GetCertInfo(model.signcert, 2);

                        //判断证书是否过期
                        var siginEnd = cryptApi.GGZY_GetCertInfo(model.signcert, 54);
                        // Item 54 of the signing certificate is parsed as a date, and activation
                        // is refused once the current time is past it.
                        if (DateTime.Now > DateTime.Parse(siginEnd))
                        {
                            msg = "当前证书已过期，无法激活！";
                            return;
                        }

                        //用户判断
                        var usernameKey = cryptApi.GGZY_GetCertInfo(model.signcert, 146);
                        var usercodeKey = cryptApi.GGZY_GetCertInfo(model.signcert, 144);
                        if (usernameKey != username)
                        {
                            msg = "UKey内用户名称是：" + usernameKey + "\r\n当前用户名称是：" + username + "\r\n两者信息不匹配！";
                            return;
                        }
                        if (usercodeKey != usercode)
                        {
                            msg = "UKey内证件号码为：" + usercodeKey + "\r\n当前证件号码是：" + usercode + "\r\n两者信息不匹配！";
                            return;
                        }

                        model.keySN = cryptApi.GGZY_GetKeySN();
                        if (string.IsNullOrEmpty(model.keySN))
                        {
                            msg = "硬件序列号读取失败！";
                            return;
                        }

                        //获取印章列表
                        SealToolHelper sealToolHelper = new SealToolHelper();

                        // Candidate seal libraries are tried in order and the first one
                        // GGZY_IsExist accepts is used. JSZY_SealTool.dll always comes first. The
                        // rest depend on tssq86Flag: either two files under the x86 Program Files
                        // "PDF签章工具" folder, or a bare JSZY_SealTool_GX.dll and one file under
                        // "互联互通签章组件".
                        var programFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);

                        List<string> lisSealFile = new List<string>();
                        lisSealFile.Add("JSZY_SealTool.dll");
                        if (tssq86Flag)
                        {
                            lisSealFile.Add(programFilesX86 + "\\PDF签章工具\\JSZY_SealTool_GX.dll");
                            lisSealFile.Add(programFilesX86 + "\\PDF签章工具\\KG_ReadSealInfo.dll");
                        }
                        else
                        {
                            lisSealFile.Add("JSZY_SealTool_GX.dll");
                            lisSealFile.Add(programFilesX86 + "\\互联互通签章组件\\KG_ReadSealInfo.dll");
                        }

                        string rightSealTool = "";
                        bool isExistFile = false;
                        foreach (var item in lisSealFile)
                        {
                            isExistFile = sealToolHelper.GGZY_IsExist(item);
                            if (isExistFile)
                            {
                                rightSealTool = item;
                                break;
                            }
                        }

                        // When no library is found, sealList stays null, and SaveHuiYuan then
                        // counts the key activation as complete without seals.
                        if (isExistFile)
                        {
                            //获取印章列表
                            string seals = sealToolHelper.GGZY_ReadSealsData(rightSealTool);
                            model.sealList = Newtonsoft.Json.JsonConvert.DeserializeObject<SealListModel>(seals);
                        }

                        // Only reached when every check passed; each early return leaves
                        // KeyModelStr empty.
                        KeyModelStr = Newtonsoft.Json.JsonConvert.SerializeObject(model);
                    }

                }),
                new Action(() =>
                {
                    //UI
                    if (!string.IsNullOrEmpty(msg))
                    {
                        // The page always receives KeyModelStr, even when a warning was shown, so
                        // it gets an empty string after a failed check.
                        FormHelper.ShowTopWarning(msg, "UKey检测");
                    }
                    //返回json
                    this.webBrowser1.Document.InvokeScript("setUkeyInfo", new object[] { KeyModelStr });
                }),
                new Action<Exception>(ex =>
                {
                    // Resets the model and KeyModelStr to an empty model. setUkeyInfo is not
                    // called on this route.
                    model = new JHUKeyModel();

                    KeyModelStr = Newtonsoft.Json.JsonConvert.SerializeObject(model);
                    FormHelper.ShowTopWarning(ex.Message, "UKey检测");
                })
            );
        }

        /// <summary>
        /// 生成二维码
        /// </summary>
        public void GetQrCode()
        {
            // Switches to the app path. If AppHelper returns null, nothing is shown and the timer
            // stays off.
            jhlx = 2;
            AppQrModel qrModel = AppHelper.GetQrCode("09", "");

            if (qrModel != null)
            {
                uuid = qrModel.uuid.ToString();

                var jsonStr = Newtonsoft.Json.JsonConvert.SerializeObject(qrModel);

                // The whole QR model is serialized to JSON and encoded into the image, which
                // reaches the page as a base64 data URI.
                var byteArray = AppHelper.GenByZXingNet(jsonStr);

                var uriPic = "data:image/jpeg;base64," + AppHelper.ToBase64(byteArray);

                this.webBrowser1.Document.InvokeScript("showQrCode", new object[] { uriPic });

                timer1.Enabled = true;
            }
        }

        /// <summary>
        /// Each tick queries the session in uuid, and an empty result leaves the timer running for
        /// the next second.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            var result = AppHelper.QueryQRResult(uuid);

            if (!String.IsNullOrEmpty(result))
            {
                msg = "";

                // Disabling the timer first means a result is handled once, even though the steps
                // below may download and wait.
                timer1.Enabled = false;

                try
                {
                    appJhResModel = Newtonsoft.Json.JsonConvert.DeserializeObject<AppJhResModel>(result);


                    // Each failure below sends setAppInfo the raw result and msg, so the page can
                    // reset. Before the certificate is read, name and code are sent empty; after
                    // that, the certificate's values are sent.
                    if (String.IsNullOrEmpty(appJhResModel.certBase64))
                    {
                        msg = "签名证书为空，无法激活！";
                        //重置页面
                        this.webBrowser1.Document.InvokeScript("setAppInfo", new object[] { result, "", "", msg });
                        return;
                    }

                    if (String.IsNullOrEmpty(appJhResModel.encryptCertBase64))
                    {
                        msg = "加密证书为空，无法激活！";

                        //重置页面
                        this.webBrowser1.Document.InvokeScript("setAppInfo", new object[] { result, "", "", msg });
                        return;
                    }

                    //获取证书提供者
                    var caname = cryptApi.GGZY_GetCertInfo(appJhResModel.certBase64, 5);

                    //获取ou
                    var ou = cryptApi.GGZY_GetCertInfo(appJhResModel.certBase64, 7);


                    //匹配证书源
                    var infoRaJsonPath = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86) + "\\ggzyRegex.json";
                    var infoRaJson = File.ReadAllText(infoRaJsonPath);
                    List<InfoRaModel> lisInfoRaModel = Newtonsoft.Json.JsonConvert.DeserializeObject<List<InfoRaModel>>(infoRaJson);

                    InfoRaModel infoRaModel = null;
                    foreach (var item in lisInfoRaModel)
                    {
                        if (!String.IsNullOrEmpty(item.raKeyword))
                        {
                            if (caname.ToUpper().Contains(item.raKeyword.ToUpper()))
                            {
                                //同一发证方有多张证书时需判断OU
                                if (!String.IsNullOrEmpty(item.userKeyword))
                                {
                                    if (ou.ToUpper().Contains(item.userKeyword.ToUpper()))
                                    {
                                        infoRaModel = item;
                                        break;
                                    }
                                }
                                else
                                {
                                    infoRaModel = item;
                                    break;
                                }
                            }
                        }
                    }

                    if (infoRaModel == null)
                    {
                        msg = "不支持的颁发者，无法激活！";
                        //重置页面
                        this.webBrowser1.Document.InvokeScript("setAppInfo", new object[] { result, "", "", msg });
                        return;
                    }

                    //获取证书相关信息
                    var username = cryptApi.GGZY_GetCertInfo(appJhResModel.certBase64, 146);
                    var userCode = cryptApi.GGZY_GetCertInfo(appJhResModel.certBase64, 144);

                    //判断证书是否过期
                    var siginEnd = cryptApi.GGZY_GetCertInfo(appJhResModel.certBase64, 54);
                    if (DateTime.Now > DateTime.Parse(siginEnd))
                    {
                        msg = "当前证书已过期，无法激活！";
                        //重置页面
                        this.webBrowser1.Document.InvokeScript("setAppInfo", new object[] { result, username, userCode, msg });
                        return;
                    }

                    // The app entry is chosen by appkey equal to the result's appKeyId and must
                    // have a dllPath. Its driver goes through the same test, download, two-second
                    // wait and retest as the key path. A failure only sets msg, and setAppInfo is
                    // still called at the end.
                    lisPlugs = CacheApi.GetPlugsList().data;
                    var lisAppCa = ZhuShouApi.GetZhuShouAppList().data;

                    AppModel appModel = lisAppCa.Where(u => u.appkey == appJhResModel.appKeyId).FirstOrDefault();
                    if (appModel != null && !String.IsNullOrEmpty(appModel.dllPath))
                    {
                        //测试所需驱动是否安装
                        var flag = TestDriverByCode(appModel.setup);

                        //不兼容
                        if (!flag)
                        {
                            var item = CacheApi.GetPlugsList().data.Where(u => u.setup.Contains(appModel.setup)).FirstOrDefault();

                            DownloadPlug(item);

                            //检测是否安装成功
                            Thread.Sleep(2000);

                            //重新检测一次
                            flag = TestDriverByCode(appModel.setup);

                            if (!flag)
                            {
                                // Names the catalogue plugin when one matched, and the app
                                // otherwise.
                                msg = "安装异常，请到插件管理安装" + (item != null ? item.name : appModel.name) + "后再试！";
                            }
                        }
                    }
                    else
                    {
                        msg = "移动CA证书配置异常！";
                    }

                    //重置页面
                    this.webBrowser1.Document.InvokeScript("setAppInfo", new object[] { result, username, userCode, msg });
                }
                catch (Exception ex)
                {
                    // Any exception shows a warning. It covers bad JSON, a missing rules file and
                    // an unparsable date. The timer stays disabled, so polling does not resume.
                    FormHelper.ShowWarning(ex.Message, "发生错误");
                }
            }

        }

        #region CA
        /// <summary>
        /// 线下CA证书操作
        /// </summary>
        private CAModel JHEX_CA(HuiYuanInfoModel infoModel)
        {
            // Code "500" from the CA query aborts. Every existing record with auditstatus "3" is
            // set to "6" by rowguid, and any update without code "200" and a positive count
            // aborts. A new record is then built from the member model and added. Every failure
            // returns null and leaves its reason in msg.
            try
            {
                //查询是否存在
                var retCAEntity = JHApi.GetCAList(infoModel);
                if (retCAEntity.code == "500")
                {
                    msg = "线下CA查询获取失败!";
                    return null;
                }
                else
                {
                    RetEntity<int> retCaEntity2 = new RetEntity<int>();
                    //update
                    if (retCAEntity.data != null)
                    {
                        foreach (var item in retCAEntity.data)
                        {
                            if (item.auditstatus != "3") continue;
                            var updateBody = new UpdateBodyCAModel();
                            var bodyQuery = item;
                            updateBody.query = new CAModel()
                            {
                                rowguid = bodyQuery.rowguid
                            };
                            var bodyModel = new CAModel();
                            bodyModel.auditstatus = "6";
                            updateBody.body = bodyModel;

                            retCaEntity2 = JHApi.UpdateCA(updateBody);
                            if (retCaEntity2.code == "200" && retCaEntity2.data > 0)
                            {

                            }
                            else
                            {
                                msg = "线下CAauditstatus更新失败!";
                                return null;
                            }
                        }
                    }

                    // dogsender_unit becomes the first cached raKeyword found in issuer item 5,
                    // matched case-sensitively, unlike the timer's matching. If none matches, it
                    // stays unset.
                    var lisRaCacheInfo = CacheApi.GetCARegCacheList().data;

                    CAModel model = new CAModel();
                    model.userguid = infoModel.userguid;
                    model.dognum = infoModel.dognum;
                    model.username = infoModel.operateusername;
                    model.mobilephone = infoModel.phone_number;

                    var caname = cryptApi.GGZY_GetCertInfo(infoModel.signcert, 5);

                    foreach (var item in lisRaCacheInfo)
                    {
                        if (caname.Contains(item.raKeyword))
                        {
                            model.dogsender_unit = item.raKeyword;
                            break;
                        }
                    }

                    model.caname = infoModel.caname;
                    model.signcert = infoModel.signcert;
                    model.certsubjectkeyid = infoModel.certsubjectkeyid;
                    model.encryptiondognum = infoModel.encryptiondognum;
                    model.enccert = infoModel.enccert;
                    model.rowguid = infoModel.rowguid;
                    model.yearflag = infoModel.yearflag;
                    model.operatedate = infoModel.operatedate;
                    model.operateusername = infoModel.operateusername;
                    model.belongxiaqucode = infoModel.belongxiaqucode;
                    model.data_source = infoModel.data_source;
                    // Reviewer and submitter names and dates are all set to the operator and the
                    // operation date.
                    model.shr_name = infoModel.operateusername;
                    model.shr_date = infoModel.operatedate;
                    model.sbr_name = infoModel.operateusername;
                    model.sbr_date = infoModel.operatedate;
                    model.legal_code = infoModel.legal_code;
                    model.auditstatus = infoModel.auditstatus;
                    // For usertype "88", which JHCert assigns to every non-unit user, the legal
                    // code also fills idcard.
                    if (infoModel.usertype == "88")
                    {
                        model.idcard = infoModel.legal_code;
                    }

                    //insert
                    retCaEntity2 = JHApi.AddCA(model);
                    if (retCaEntity2.code == "200" && retCaEntity2.data > 0)
                    {
                        return model;
                    }
                    else
                    {
                        msg = "线下CA插入失败，" + retCaEntity2.msg;
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                msg = "线下CA操作失败，" + ex.Message;
                return null;
            }
        }
        #endregion

        #region 会员证书操作
        /// <summary>
        /// 会员证书激活
        /// </summary>
        private HuiYuanInfoModel JHCert(string serialNumber, string username, string usercode, string operateusername, string phone_number)
        {
            // Starts from the user list Cx fetched, and a usercode that is not in it fails the
            // check.
            try
            {
                // 检查用户编码是否存在
                var lisUserModel = retUserEntity.data;
                var userModel = lisUserModel.Where(u => u.usercode == usercode).FirstOrDefault();
                if (userModel == null)
                {
                    msg = "主体库校验失败!";
                    return null;
                }

                RetEntity<int> retEntity = new RetEntity<int>();
                HuiYuanInfoModel model = new HuiYuanInfoModel();

                string usercode2 = "";
                // Usertype "1" uses the unit guid both as danweiguid and as the lookup code.
                // Usertype "2" uses the person's idCard for the lookup. Any other type looks up
                // with an empty code.
                if (userModel.usertype == "1")
                {
                    model.danweiguid = userModel.userDw.DANWEIGUID;
                    usercode2 = model.danweiguid;
                }
                else if (userModel.usertype == "2")
                {
                    model.danweiguid = userModel.userPerson.danweiguid;
                    usercode2 = userModel.userPerson.idCard;
                }

                //检查该用户是否已注册 查询
                var retEntity2 = JHApi.GetHuiYuanList(usercode2, userModel.usertype);
                if (retEntity2.code == "500")
                {
                    msg = "会员查询获取失败!";
                    return null;
                }

                // addAddType 0 means insert a new record, and 1 means reuse the existing one.
                // Reuse happens only when exactly one record comes back and its dognum is empty.
                // Two records, or one with a dognum set, lead to an insert. Code "440" also leads
                // to an insert.
                var addAddType = 0;//没有
                if (retEntity2.code == "440")
                {
                    addAddType = 0;
                }
                else
                {
                    if (retEntity2.data.Count == 1 && String.IsNullOrEmpty(retEntity2.data[0].dognum))
                    {
                        //一条记录并且未激活
                        model = retEntity2.data[0];
                        addAddType = 1;
                    }
                    else
                    {
                        addAddType = 0;
                    }
                }


                // The certificates come from the key model when jhlx is 1 and from the mobile
                // result when jhlx is 2.
                var enccert = "";
                var signcert = "";
                if (jhlx == 1)
                {
                    enccert = this.model.enccert;
                    signcert = this.model.signcert;
                }
                else if (jhlx == 2)
                {
                    enccert = appJhResModel.encryptCertBase64;
                    signcert = appJhResModel.certBase64;
                }

                //对信息进行赋值

                #region         属性信息

                if (!String.IsNullOrEmpty(enccert))
                {
                    model.enccert = enccert;
                    var encryptiondognum = cryptApi.GGZY_GetCertInfo(enccert, 2);
                    model.encryptiondognum = encryptiondognum;

                    var certsubjectkeyid = cryptApi.GGZY_GetCertInfo(enccert, 55);
                    model.certsubjectkeyid = certsubjectkeyid;
                }
                model.signcert = signcert;

                string dognum = cryptApi.GGZY_GetCertInfo(signcert, 2);
                model.dognum = dognum;
                #endregion

                string tempDate = DateTime.Now.ToString();

                string userguid = "";
                // Before an insert, existing records with the same dognum (compared
                // case-insensitively) and auditstatus "3" are set to "6" with statuscode "1". A
                // fresh GUID then becomes both userguid and rowguid. A reused record keeps its
                // rowguid.
                if (addAddType == 0)
                {
                    //查询数据库中是否有dognum存在并且auditstatus==3;
                    if (retEntity2.data != null)
                    {
                        var retUserEntity3 = retEntity2.data.Where(u => u.dognum != null && u.dognum.ToUpper() == dognum.ToUpper() && u.auditstatus == "3").ToList();

                        foreach (var item in retUserEntity3)
                        {
                            var updateBody = new UpdateBodyModel();
                            var bodyQuery = item;
                            updateBody.query = new HuiYuanInfoModel()
                            {
                                rowguid = bodyQuery.rowguid
                            };
                            var bodyModel = new HuiYuanInfoModel();
                            bodyModel.auditstatus = "6";
                            bodyModel.statuscode = "1";
                            updateBody.body = bodyModel;

                            retEntity = JHApi.UpdateHuiYuan(updateBody);
                            if (retEntity.code == "200" && retEntity.data > 0)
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
                    userguid = retEntity2.data.FirstOrDefault().rowguid;
                }

                model.userguid = userguid;
                model.displayname = operateusername;
                if (userModel.usertype == "1")
                {
                    // Units take their legal role as usertype, and every other user gets "88",
                    // which JHEX_CA checks.
                    model.usertype = userModel.userDw.LEGAL_ROLE;
                }
                else
                {
                    model.usertype = "88";
                }
                model.statuscode = "2";
                model.dogtype = "1";
                model.dogsender_date = tempDate;
                if (jhlx == 1)
                {
                    model.devicenum = this.model.keySN;
                }
                model.zhengshutype = "";
                model.rowguid = userguid;
                model.yearflag = DateTime.Now.Year.ToString();
                if (userModel.usertype == "1")
                {
                    // Takes six characters from index 2 of the legal code: "91320100…" gives
                    // "320100". province_type is "1" when that value starts with "32", and "2"
                    // otherwise.
                    model.belongxiaqucode = userModel.userDw.LEGAL_CODE.Substring(2, 6);
                    model.province_type = model.belongxiaqucode.Substring(0, 2) == "32" ? "1" : "2";
                }
                //记录创建者版本号
                model.data_source = "CA助手" + Program.configEntity.APP_VERSION_STR;
                // The new or updated record gets auditstatus "3", the same status the insert route
                // and JHEX_CA move to "6" on older records.
                model.auditstatus = "3";
                if (userModel.usertype == "1")
                {
                    model.danweiname = username;
                    model.bidder_code_type = userModel.userDw.BIDDER_CODE_TYPE;
                }
                else
                {
                    model.danweiname = userModel.userPerson.danweiname;
                    model.bidder_code_type = "1";
                }
                model.caname = username;
                model.legal_code = usercode;
                model.operatedate = tempDate;
                model.operateusername = operateusername;

                model.phone_number = phone_number;

                //证书有效期
                var certyouxiaoqi = cryptApi.GGZY_GetCertInfo(signcert, 54);
                model.certyouxiaoqi = certyouxiaoqi;

                model.dogsender_date = tempDate;

                //插入或更新
                if (addAddType == 1)
                {
                    var retEntity3 = retEntity2.data.FirstOrDefault();
                    var updateBody = new UpdateBodyModel();
                    var bodyQuery = retEntity3;
                    updateBody.query = new HuiYuanInfoModel()
                    {
                        rowguid = bodyQuery.rowguid
                    };
                    updateBody.body = model;
                    retEntity = JHApi.UpdateHuiYuan(updateBody);
                }
                else
                {
                    retEntity = JHApi.AddHuiYuan(model);
                }

                // The member record is already written before JHEX_CA runs, so a CA failure
                // returns null with JHEX_CA's msg while that record remains.
                if (retEntity.code == "200" && retEntity.data > 0)
                {
                    //线下CA记录
                    var tempCaModel = JHEX_CA(model);
                    if (tempCaModel != null)
                    {
                        return model;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    msg = "证书激活失败，" + retEntity.msg;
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
        /// 印章保存
        /// </summary>
        public bool JHSeal(HuiYuanInfoModel infoModel, string username, string phone_number)
        {
            // Deletes the seals stored for the certificate's dognum before adding, so the new set
            // replaces the old one; the delete result is not checked.
            bool isSuccess = false;

            try
            {
                SealReqModel model = new SealReqModel();
                model.keySn = infoModel.dognum;

                JHApi.DelSeal(model);

                LogHelper.WriteLog("jhlx", jhlx.ToString());
                model.userName = username;
                model.phone = phone_number;
                model.certBase64 = infoModel.signcert;

                //实体文件
                if (jhlx == 1)
                {
                    // Key seals are sent with isVirtual "1" and extension "gif".
                    model.isVirtual = "1";
                    List<SealInfoVo> sealInfoVos = new List<SealInfoVo>();
                    foreach (SealItemModel item in this.model.sealList.seallist)
                    {
                        SealInfoVo sealInfoVo = new SealInfoVo();
                        sealInfoVo.signName = item.sealname;
                        sealInfoVo.signImg = item.sealpic;
                        sealInfoVo.signExt = "gif";

                        // Each size is divided by 10 at most twice while it exceeds 10: 400
                        // becomes 40 and then 4, 150 becomes 15 and then 1.5, and 9 is unchanged.
                        // A size that is not a number throws, and the catch below records it.
                        var d_width = decimal.Parse(item.picwidth);
                        var d_height = decimal.Parse(item.picheight);
                        if (d_width > 10)
                        {
                            d_width = d_width / 10;
                        }
                        if (d_width > 10)
                        {
                            d_width = d_width / 10;
                        }
                        if (d_height > 10)
                        {
                            d_height = d_height / 10;
                        }
                        if (d_height > 10)
                        {
                            d_height = d_height / 10;
                        }

                        sealInfoVo.signWidth = d_width.ToString();
                        sealInfoVo.signHeight = d_height.ToString();
                        sealInfoVo.signType = "1";
                        sealInfoVos.Add(sealInfoVo);
                        LogHelper.WriteLog("sealInfoVo", Newtonsoft.Json.JsonConvert.SerializeObject(sealInfoVo));
                    }
                    model.seals = sealInfoVos;
                }
                //app
                else if (jhlx == 2)
                {
                    //虚拟
                    model.isVirtual = "2";
                    List<SealInfoVo> sealInfoVos = new List<SealInfoVo>();
                    foreach (var item in appJhResModel.seals)
                    {
                        SealInfoVo sealInfoVo = new SealInfoVo();
                        sealInfoVo.signName = item.signName;
                        sealInfoVo.signImg = item.signImg;
                        sealInfoVo.signExt = item.signExt;
                        sealInfoVo.signWidth = item.signWidth;
                        sealInfoVo.signHeight = item.signHeight;
                        sealInfoVo.signType = item.signType;
                        sealInfoVos.Add(sealInfoVo);
                        LogHelper.WriteLog("sealInfoVo", Newtonsoft.Json.JsonConvert.SerializeObject(sealInfoVo));
                    }
                    model.seals = sealInfoVos;
                }

                var retEntity = JHApi.AddSeal(model);
                // Success needs HTTP-style code "200" and an inner code of "0"; any other outcome
                // records the inner message in msg.
                if (retEntity.code == "200" && retEntity.data.code == "0")
                {
                    isSuccess = true;
                }
                else
                {
                    msg = "签章激活失败，" + retEntity.data.message;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message, ex);
                msg = "签章激活失败，" + ex.Message;
            }

            return isSuccess;
        }

        /// <summary>
        /// 保存注册信息
        /// </summary>
        /// <param name="username"></param>
        /// <param name="usercode"></param>
        public void SaveHuiYuan(string serialNumber, string username, string usercode, string operateusername, string phone_number, string yzm)
        {
            // Looks the user up with usercode as passed in; the "证件号码：" prefix is stripped only
            // after this check, so JHCert and later steps see the stripped value.
            if (!FormHelper.ValidateValue(phone_number, ValidateHelper.enumValidateType.HandSet, "手机号码")) { return; }

            // 检查用户编码是否存在
            var lisUserModel = retUserEntity.data;
            var userModel = lisUserModel.Where(u => u.usercode == usercode).FirstOrDefault();
            if (userModel == null)
            {
                FormHelper.ShowWarning("主体库校验失败！", "主体库");
                return;
            }

            // Only unit users (usertype "1") must enter a fresh SMS code here, and a match
            // consumes it.
            if (userModel.usertype == "1")
            {
                if (String.IsNullOrEmpty(yzm))
                {
                    FormHelper.ShowWarning("验证码错误，请重新输入！", "验证码");
                    return;
                }
                if (yzm != yzmStr || phone_number != yzmTel)
                {
                    FormHelper.ShowWarning("验证码错误，请重新输入！", "验证码");
                    return;
                }
                yzmStr = "";
            }

            usercode = usercode.Replace("证件号码：", "");

            #region 数据处理

            msg = "";

            // DoWork runs off the UI thread, so its page updates are sent through
            // webBrowser1.Invoke. bSuccess is shared with the completion handler through the
            // closure.
            BackgroundWorker worker = new BackgroundWorker();

            bool bSuccess = false;

            worker.DoWork += (s, e) =>
            {

                this.webBrowser1.Invoke(new Action(() =>
                {
                    this.webBrowser1.Document.InvokeScript("showLoading2", new object[] { "证书激活中，请稍后。。。" });
                }));

                //处理证书
                var infoModel = JHCert(serialNumber, username, usercode, operateusername, phone_number);

                // A null result from JHCert leaves bSuccess false. The seal step is skipped as a
                // success when the key path found no seal list, or the mobile path has no seals.
                if (infoModel != null)
                {
                    if (jhlx == 1 && model.sealList == null)
                    {
                        bSuccess = true;
                    }
                    else if (jhlx == 2 && appJhResModel.seals.Count == 0)
                    {
                        bSuccess = true;
                    }
                    else
                    {
                        this.webBrowser1.Invoke(new Action(() =>
                        {
                            this.webBrowser1.Document.InvokeScript("showLoading2", new object[] { "签章激活中，请稍后。。。" });
                        }));

                        //处理印章
                        bSuccess = JHSeal(infoModel, username, phone_number);
                    }
                }
            };

            // Runs on the UI thread. It shows success or the collected msg in a modal MsgForm,
            // then resets the page with qx.
            worker.RunWorkerCompleted += (s, e) =>
            {
                if (bSuccess)
                {
                    var frmMsg = new MsgForm(true, "激活成功！");
                    frmMsg.ShowDialog();
                }
                else
                {
                    var frmMsg = new MsgForm(false, msg);
                    frmMsg.ShowDialog();
                }
                this.webBrowser1.Document.InvokeScript("qx", null);
            };

            worker.RunWorkerAsync();

            #endregion
        }
        #endregion

        /// <summary>
        /// The components container owns timer1, so disposing it stops and releases the timer.
        /// webBrowser1 is a child control and is disposed by the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the browser docked to fill the control, with the context menu off and script
        /// errors suppressed. It sets the timer's 1000 ms interval and wires its Tick event to
        /// timer1_Tick.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.ScriptErrorsSuppressed = true;
            this.webBrowser1.ScrollBarsEnabled = false;
            this.webBrowser1.Size = new System.Drawing.Size(900, 460);
            this.webBrowser1.TabIndex = 1;
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // UC_JH
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.webBrowser1);
            this.Name = "UC_JH";
            this.Size = new System.Drawing.Size(900, 460);
            this.ResumeLayout(false);
        }
    }
}
