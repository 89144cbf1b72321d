/*
 * Hosts the main window: a row of header icons picks which of six pages fills the main panel, a
 * footer shows the version and computer details, and a tray icon keeps the app reachable while the
 * window is hidden. On load it places the pages in their panels, wires the icon clicks, starts a
 * WMI USB watcher, launches the companion service and registers autorun. Each USB insert or
 * removal, and the first showing of the window, runs USBJc. USBJc matches plugged devices against
 * the cached CA key list by vid and pid, stores the result in Program.configEntity and updates
 * uC_Home and uC_Yjjc. Which header icon is selected is tracked by selectedName and by each icon's
 * numeric Tag.
 */
using GGZYCryptLib;
using GGZYServer;
using log4net.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows.Forms;
using JalteNor.Api;
using JalteNor.Main;
using JalteNor.Model;
using JalteNor.Utilities;

namespace JalteNor
{
    public partial class MainForm : Form
    { 
        /// <summary>
        /// ReleaseCapture and SendMessage are used together by panHeader_MouseDown to turn a press
        /// on the header into a native window drag, since the form has no border or title bar.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();
  
        [DllImport("user32.dll")]
        public static extern bool SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);

        /// <summary>
        /// Reports USB arrival and removal; its callbacks arrive on the WMI event thread, not the
        /// UI thread.
        /// </summary>
        USBWatcherHelper watcherHelper = new USBWatcherHelper();

        #region 变量定义
        /// <summary>
        /// Sending WM_NCLBUTTONDOWN with HTCAPTION tells Windows the button went down on the
        /// caption, which starts a move of the borderless form.
        /// </summary>
        const int WM_NCLBUTTONDOWN = 0xA1;
        const int HTCAPTION = 2;
        /// <summary>
        /// Header icons that SetBackColor resets; each entry must match the Name of a control in
        /// panHeader.
        /// </summary>
        string[] picNames = new string[] { "picHome", "picYjjc", "picJyxt", "picQzyy", "picHelp", "picJH" };

        /// <summary>
        /// The six pages are created with the form and placed into their panels once, in BindPanel.
        /// </summary>
        public UC_Home uC_Home = new UC_Home(); 
        public UC_Yjjc uC_Yjjc = new UC_Yjjc();
        public UC_ChaJian uC_ChaJian = new UC_ChaJian();
        public UC_Help uC_Help = new UC_Help();
        public UC_JHNew uC_JH = new UC_JHNew();
        public UC_PDF uC_PDF = new UC_PDF();

        /// <summary>
        /// Name of the selected header icon. PicMenu_Click uses it to find the icon to unhighlight
        /// and to ignore a click on the icon already selected, so it must always name a control in
        /// panHeader.
        /// </summary>
        string selectedName = "picHome";

        #endregion

        #region 页面初始化赋值操作
        public MainForm()
        {
            InitializeComponent();
            try
            {
                LogHelper.WriteLog("MainForm", "Main");
                // Highlights picHome to match the starting value of selectedName, so some icon is
                // marked before the first switch.
                picHome.BackColor = Color.FromArgb(31, 106, 255);
                panHome.BringToFront();
                this.labAppTitle.Text = Program.configEntity.APP_TITLE;
                this.labAPPNAME.Text = Program.configEntity.APP_NAME;
                this.lblVersion.Text = "当前版本：" + Program.configEntity.APP_VERSION_STR;
                // The tray tooltip and the window title get the same text, the app title followed
                // by the app name.
                this.notifyIcon1.Text = this.Text = Program.configEntity.APP_TITLE + Program.configEntity.APP_NAME;

                // When IsHide is true the picJH page cannot be picked from the header, though
                // ShowJH can still select it.
                if (Program.configEntity.IsHide == true)
                {
                    this.picJH.Visible = false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("InitializeComponent", ex);
            }
        }

  
        private void MainForm_Load(object sender, EventArgs e)
        {
            LogHelper.WriteLog("MainForm_Load", "Main");
           
            try
            {
                // USBJc runs on the WMI event thread and on a background task and updates the
                // controls through Invoke, but the diagnosis repairs (YjjcHelper) still update
                // their rows from the worker thread. With this check on, those updates would throw.
                Control.CheckForIllegalCrossThreadCalls = false; 

                // Order matters: the panels must hold their pages before a click brings one to
                // front, and an exception here skips every later step, including the USB watcher
                // and StartRun.
                BindPanel();
                BindPicMouseHover();
                BindPicClick();
                GetComputerName();

                // One handler takes both the insert and the removal callbacks and branches on the
                // WMI event class.
                watcherHelper.AddUSBEventWatcher(USBEventHandler, USBEventHandler, new TimeSpan(0, 0, 3));
                CacheApi.SetZhuShouCache();

                CreateLog();

                StartRun();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("Load", ex);
            }
        }

        //启动证书服务
        private void StartRun()
        {
            // Any failure here is logged, so the form still finishes loading.
            try
            {
                //启动证书服务
                Process[] arrPro = Process.GetProcessesByName("JalteNorService");
                // The service is started only when no process with that name is running and the
                // exe sits in the startup folder; otherwise nothing happens.
                if (arrPro == null || arrPro.Length==0)
                {
                        string path = Application.StartupPath + "\\JalteNorService.exe";

                        if (File.Exists(path))
                        {
                            Process.Start(path);
                        }
                }
               
                //设置开机自启动
                if (SystemHelper.IsAutoRun("南京公共资源交易CA互联互通助手") == false)
                {
                    SystemHelper.SetAutoRun("JalteNor", "南京公共资源交易CA互联互通助手", true);
                }

                if (SystemHelper.IsAutoRun("南京公共资源交易CA互联互通助手服务") == false)
                {
                    SystemHelper.SetAutoRun("JalteNorService", "南京公共资源交易CA互联互通助手服务", true);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("StartRun", ex);
            }
        }


        private void CreateLog()
        {
            try
            {
                // The file is only created when the API address contains "evrora", and it goes
                // at the root of the system drive.
                if (Program.configEntity.ApiUrl.IndexOf("evrora") > -1)
                {
                    string sysDisk = Path.GetPathRoot(System.Environment.SystemDirectory);
                    string file = sysDisk + "ggzylog.dll";
                    if (File.Exists(file) == false)
                    {
                        File.Create(file).Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Log4Helper.WriteError("CreateLog", ex.Message, ex);
            }
        }
 

        private void MainForm_Shown(object sender, EventArgs e)
        {
            // Runs the first key scan off the UI thread once the window exists, so the Invoke
            // calls inside USBJc have a handle and the half-second wait and device enumeration do
            // not block the window.
            new Task(() =>
             {
                 USBJc(true, true);
             }).Start();
        }
         
        /// <summary>
        /// Events other than instance creation and deletion are ignored.
        /// </summary>
        private void USBEventHandler(object sender, EventArrivedEventArgs e)
        {
            //插入    
            if (e.NewEvent.ClassPath.ClassName == "__InstanceCreationEvent")
            {
                USBJc(true, true);
            }
            else if (e.NewEvent.ClassPath.ClassName == "__InstanceDeletionEvent")
            {
                USBJc(false, true);
            }
        } 
       /// <param name="insert">是否为插入</param>
       /// <param name="isjc">是否检测USBKey</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void USBJc(bool insert, bool isjc=true)
        {
            // MethodImplOptions.Synchronized locks on the form instance, so a WMI event and the
            // startup task never scan at the same time; a second call waits until the first
            // returns.
            Log4Helper.WriteLog("USBJc","insert="+ insert.ToString()+";isjc="+isjc.ToString());
            // The diagnosis page and RaModel are reset before the scan, and they stay reset even
            // when the scan later returns early.
            this.Invoke(new Action(uC_Yjjc.ShowIndex));
            Program.configEntity.RaModel = null;

            if (insert)
            {
                // Only an insert refreshes the CA list from the server before the cache is read.
                ZhuShouApi.GetZhuShouCAList();
            }

            // Pauses half a second before the device list is read.
            System.Threading.Thread.Sleep(500);

            int keyCount = 0;
            Log4Helper.WriteLog("B1");
            var list = USBHelper.GetAllUsbDevices();
            Log4Helper.WriteLog("B11");
            Log4Helper.WriteLog("B12");
            var caCache = CacheApi.GetCACacheList();
            Log4Helper.WriteLog("B13");

            var lisinfo = new List<InfoKeyModel>();
            Log4Helper.WriteLog("B14");
            // Example: with cached models A and B and two plugged devices matching A, keyCount
            // ends at 2 and lisinfo holds only A.
            foreach (var item_key in caCache.data)
            {
                var count = list.data.Where(t => t.vid == item_key.vid && t.pid == item_key.pid).Count();
                if (count > 0)
                {
                    Log4Helper.WriteLog("B15");
                    // keyCount counts plugged devices, while lisinfo counts key models. Two keys with
                    // the same vid and pid add 2 to keyCount but only one entry to lisinfo.
                    keyCount += count;
                    lisinfo.Add(item_key);
                    Log4Helper.WriteLog("Ukey",JsonConvert.SerializeObject(item_key));
                }
            }

            // Early return when detection is on, a key was already recorded, and exactly one model
            // matches one already in lisKey; the stored state and the home page are then left
            // unchanged, so detecting the same key again does not reset the page.
            if (isjc && Program.configEntity.KeyNum > 0 && lisinfo.Count==1)
            {
                var infokey=lisinfo[0];
                if (Program.configEntity.lisKey.Where(u => u.pid == infokey.pid && u.vid == infokey.vid).Count() > 0)
                {
                    return;
                }
            }
            Log4Helper.WriteLog("B16");
            // The stored state is replaced as a whole, so readers of lisKey and KeyNum see only
            // the latest scan.
            Program.configEntity.bInsert = insert;
            Program.configEntity.KeyNum = keyCount;
            Program.configEntity.lisKey = lisinfo;

            Log4Helper.WriteLog("A1");
            if (keyCount>0)
            {
                // Show and the page switch go through Invoke; the uC_Home calls after them run on
                // the calling thread and rely on the cross-thread check being off.
                this.Invoke(new Action(this.Show));

                this.Invoke(new Action(() => this.PicMenu_Click(picHome, new EventArgs())));
                this.uC_Home.ShowPan(3, "请插入您的UKey");
                this.uC_Home.ShowDriverInfo();
            }
            else
            {
                // With no matching key, an insert means the plugged device is not a supported key,
                // while a removal just asks for a key again.
                if (insert)
                {
                    this.uC_Home.ShowPan(1, "请插入系统支持的UKey");
                }
                else
                {
                    this.uC_Home.ShowPan(1, "请插入您的UKey");
                }
            }
            Log4Helper.WriteLog("A2");
        }

       

            
            /// <summary>
            /// 获取电脑名称
            /// </summary>
            private void GetComputerName()
        {
            // The IP shown is the first IPv4 address of the host, or empty when there is none.
            string strComName = System.Environment.GetEnvironmentVariable("computername");
            string strIP = "";
            IPHostEntry IPH;
            IPH = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress IPA in IPH.AddressList)
            {
                if (IPA.AddressFamily == AddressFamily.InterNetwork)
                {
                    strIP = IPA.ToString();
                    break;
                }
            }

            lblPC.Text = "电脑名：" + strComName + "      IP:" + strIP;

        }

        /// <summary>
        /// 默认显示首页
        /// </summary>
        private void BindPanel()
        {
            // Every page panel fills panMain, so only the one brought to front is visible.
            panHome.Dock = panYjjc.Dock = panJyxt.Dock = panQzyy.Dock = panHelp.Dock = panJH.Dock = DockStyle.Fill;
            uC_PDF.Dock = DockStyle.Fill;

            panHome.Controls.Add(this.uC_Home);
            panYjjc.Controls.Add(this.uC_Yjjc);
            panJyxt.Controls.Add(this.uC_ChaJian);
            panHelp.Controls.Add(this.uC_Help);
            panJH.Controls.Add(uC_JH);
            panQzyy.Controls.Add(uC_PDF);
        }
        private void BindPicMouseHover()
        { 
        }
        /// <summary>
        /// 头部图标点击切换面板
        /// </summary>
        private void BindPicClick()
        {
            // All six icons share one handler, which finds the target panel from the icon's name.
            picHome.Click += PicMenu_Click;
            picYjjc.Click += PicMenu_Click;
            picJyxt.Click += PicMenu_Click;
            picQzyy.Click += PicMenu_Click;
            picHelp.Click += PicMenu_Click;
            picJH.Click += PicMenu_Click; 
        }

        private void PicMenu_MouseHover(object sender, EventArgs e)
        {
            string name = ((PictureBox)sender).Name;
            SetBackColor(name);
        }



        private void PicMenu_Click(object sender, EventArgs e)
        {
            PictureBox pic = (PictureBox)sender;
            string curName = pic.Name;
            // Icon and panel names pair up by prefix, for example picYjjc maps to panYjjc; a name
            // with no matching panel makes the Controls lookup return null.
            string panName = curName.Replace("pic", "pan");
            if (selectedName != curName)
            {
                // Tag holds the number of the icon's current image, and the selected image is
                // numbered 5 below the plain one. Example: picHome starts selected with Tag 17;
                // leaving it loads icon-22 and sets Tag 22, and selecting it again loads icon-17
                // and sets Tag 17.
                PictureBox showPic = (PictureBox)panHeader.Controls[selectedName];
                showPic.BackColor = panHeader.BackColor;

                int tag1 = int.Parse(showPic.Tag.ToString());
                showPic.Image = GetResourceImage("icon-" + (tag1 + 5).ToString());
                showPic.Tag = tag1 + 5;

                pic.BackColor = Color.FromArgb(31, 106, 255);

                int tag2 = int.Parse(pic.Tag.ToString());
                pic.Image = GetResourceImage("icon-" + (tag2 - 5).ToString());
                pic.Tag = tag2 - 5;

                selectedName = curName;
                panMain.Controls[panName].BringToFront();

                // Only the picJH page is refreshed each time it is selected.
                if (curName == "picJH")
                {
                    this.uC_JH.Refresh();
                }
            }
        }

        /// <summary>
        /// Switches to the picJH page; it does nothing when that page is already selected.
        /// </summary>
        public void ShowJH()
        {
            PicMenu_Click(picJH, new EventArgs());
        }


        /// <summary>
        /// Builds a new ResourceManager on each call from the assembly's Properties.Resources; an
        /// unknown name returns null, which then becomes the icon image.
        /// </summary>
        private System.Drawing.Image GetResourceImage(string imageName)
        {
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            string assemblyName = myAssembly.GetName().Name;
            string fullName = assemblyName + ".Properties.Resources";
            ResourceManager rm = new ResourceManager(fullName, myAssembly);
            Bitmap bmp = (Bitmap)(rm.GetObject(imageName));
            return bmp;
        }

        /// <summary>
        /// Hover highlight: every listed icon except the selected one and the hovered one is reset
        /// to the header color, and then the hovered one is highlighted.
        /// </summary>
        public void SetBackColor(string name)
        {
            foreach (string item in picNames)
            {
                if (item == selectedName || item == name)
                {
                    continue;
                }
                panHeader.Controls[item].BackColor = panHeader.BackColor;
            }
            panHeader.Controls[name].BackColor = Color.FromArgb(31, 106, 255);
        }

        #endregion

        /// <summary>
        /// 最小化窗体按钮
        /// </summary>
        private void picMin_Click(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Minimized;
        }
        
        /// <summary>
        /// 关闭按钮，隐藏窗体
        /// </summary>
        private void picClose_Click(object sender, EventArgs e)
        {
            // Closing only hides the form; the app stays in the tray, and USBJc shows the form
            // again when a key is found.
            this.Hide();
        } 
        /// <summary>
        /// 窗体拖动事件
        /// </summary>
        private void panHeader_MouseDown(object sender, MouseEventArgs e)
        {
            ReleaseCapture();//释放鼠标捕获
            SendMessage(this.Handle, WM_NCLBUTTONDOWN, HTCAPTION, 0);//发送消息
        }

        private void notifyIcon1_Click(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Normal;
            Show();
        }

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Normal;
            Show();
        }

        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            // Unlike picClose, this closes the form instead of hiding it.
            Close();
        }


        private void notifyIcon1_DoubleClick(object sender, EventArgs e)
        {

            this.WindowState = FormWindowState.Normal;
            this.Show();
        }

        #region 版本更新操作
        /// <summary>
        /// 版本更新操作
        /// </summary>
        private void labVersion_Click(object sender, EventArgs e)
        {
            try
            {
                // A newer version is offered only when the reply has code "200" and status "1";
                // any other reply shows the up-to-date message.
                var ret = ZhuShouApi.GetZhuShouVersionInfo(Program.configEntity.APP_VERSION);
                if (ret.code == "200" && ret.data.status == "1")
                {
                    // Version compares each part as a number, so 1.0.9 counts as older than
                    // 1.0.10; a malformed version string throws, and the catch shows its message
                    // as a warning.
                    if (new Version(Program.configEntity.APP_VERSION_STR) < new Version(ret.data.versionNo))
                    {
                        UpdateForm form = new UpdateForm(ret);
                        form.ShowDialog();

                        // The download dialog opens only when the user confirms the update dialog
                        // with OK.
                        if (form.DialogResult == DialogResult.OK)
                        {
                            UpdateDownForm updateDownForm = new UpdateDownForm(ret);
                            updateDownForm.ShowDialog();
                        }
                    }else
                    { 
                        new MsgVersionForm().ShowDialog();
                    }
                }
                else
                { 
                    new MsgVersionForm().ShowDialog();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message, "GetZhuShouVersion");
                FormHelper.ShowWarning(ex.Message, "");
            }
        }
		#endregion
    }
}
