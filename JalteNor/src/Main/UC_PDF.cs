/*
 * Runs a one-click check of several signing tools and, where failed rows carry a repair, runs
 * those repairs right away. A click on the start image switches to the results panel and calls
 * OnitTest, which runs Test or Repair on a BackgroundWorker according to currentState. Test
 * reloads the plug and plug-file lists, clears the result panel, then runs the three Test methods,
 * which add a title and result rows through AddTitle and AddInfo. Rows that carry a method name
 * are kept in ErrorLabelList, and Repair calls those names on YjjcHelper by reflection.
 * Program.configEntity.IsJc stays true while a run is in progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using JalteNor.Api;
using JalteNor.Model;
using JalteNor.Utilities;
namespace JalteNor.Main
{
    public partial class UC_PDF : UserControl
    {
        //错误信息集合
        List<JalteNor.UC.JcInfo> ErrorLabelList = new List<UC.JcInfo>();
        /// <summary>
        /// 当前的状态
        /// </summary>
        public ButtonState currentState = ButtonState.Test;


        /// <summary>
        /// Plug definitions matched by substring of setup in Test1 and TestDriverByCode; the list
        /// is replaced from CacheApi at the start of every Test run.
        /// </summary>
        List<PlugsModel> lisPlugs = new List<PlugsModel>();
        /// <summary>
        /// File entries looked up by plugId in IsNormal; the list is reloaded from ZhuShouApi at
        /// the start of every Test run.
        /// </summary>
        List<PlugFileEntity> lisPlugFile = new List<PlugFileEntity>();

        public UC_PDF()
        {
            InitializeComponent();
            // Starts on the index panel; btnStart_Click later brings panStart to the front to show
            // the results.
            panIndex.BringToFront();
            panJc.AutoScroll = true;
        }
        public void ShowIndex() {
            panIndex.BringToFront();
        }

        /// <summary>
        /// Runs after DoWork returns, whether Test or Repair ran, so the bar ends full and the busy
        /// flag is cleared even on paths that skipped Test's finally.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            SetProcessPercent(100);
            Program.configEntity.IsJc = false;
        }

        private void SetProcessPercent(int percent)
        {
            // Callers are mostly on the worker thread, so the ProgressBar is only touched through
            // Invoke on its owning thread.
            processBar.Invoke(new System.Action(() =>
            {
                processBar.Value = percent;
            }));
        }


        /// <summary>
        /// Adds to the current value, and ProgressBar.Value above its Maximum (left at the default
        /// 100) throws. A full run adds up to twelve rows at 4 each, so from the starting 5 the bar
        /// reaches at most 53 before Test sets 80 or 100; with IsHide set, Test1 is skipped and
        /// eight rows reach 37.
        /// </summary>
        private void SetProcessPercentAdder(int percent)
        {
            processBar.Invoke(new System.Action(() =>
            {
                processBar.Value = processBar.Value + percent;
            }));
        }

        /// <summary>
        /// The id becomes the control's Name so the Test methods can later find their title with
        /// panJc.Controls[id] and call ShowOpen.
        /// </summary>
        private void AddTitle(string txt, string id)
        {
            SetProcessPercentAdder(4);
            panJc.Invoke(new System.Action(() =>
            {
                JalteNor.UC.JcTitle item = new JalteNor.UC.JcTitle(txt);
                item.Name = id;
                panJc.Controls.Add(item);
                item.Dock = DockStyle.Top;
                // Docked controls are laid out in reverse z-order, so moving the new Top-docked
                // row to index 0 places it below the rows already added, keeping the list in the
                // order of the checks; the scroll then jumps to the newest row.
                panJc.Controls.SetChildIndex(item, 0);
                panJc.VerticalScroll.Value = panJc.VerticalScroll.Maximum;

            }));
        }

        /// <summary>
        /// A non-empty methodName marks the row as repairable: it is stored on the row and kept in
        /// ErrorLabelList for Repair. Rows added with an empty name, such as a missing .NET 3.5 or
        /// an unconfigured plug, show an error but never trigger Repair.
        /// </summary>
        private void AddInfo(string info, string jcInfo, int showType, string methodName)
        {
            SetProcessPercentAdder(4);
            panJc.Invoke(new System.Action(() =>
            {
                JalteNor.UC.JcInfo item = new JalteNor.UC.JcInfo(info, jcInfo, showType);

                if (!string.IsNullOrEmpty(methodName))
                {
                    item.MethodName = methodName;
                    ErrorLabelList.Add(item);
                }

                panJc.Controls.Add(item);
                item.Dock = DockStyle.Top;
                panJc.Controls.SetChildIndex(item, 0);
                panJc.VerticalScroll.Value = panJc.VerticalScroll.Maximum;

            }));
        }

        private void Test1() {
            bool t = true;
            AddTitle("南京公共资源云签章工具", "Seal1");

            System.Threading.Thread.Sleep(500);
            // TestDriverByCode below looks up the plug with the same predicate, so when it returns
            // true this model is non-null and model.id in the process rows is available.
            var model = lisPlugs.Where(u => u.setup.Contains("eSignClient")).FirstOrDefault();

            // The tool counts as installed when either of two COM class registrations exists in
            // the 32-bit registry view; otherwise a single error row is added and the version and
            // process checks are skipped.
            bool issetup = RegistryHelper.ClassesRootIsExsit(@"WOW6432Node\CLSID\{7017318C-BC50-4DAF-9E4A-10AC8364C315}\InprocServer32") || RegistryHelper.ClassesRootIsExsit(@"WOW6432Node\CLSID\{7017318C-BC50-4DAF-9E4A-10AC8364C364}\InprocServer32");
            if (issetup)
            {
                t = TestDriverByCode("eSignClient", "南京公共资源云签章工具");
                if (t)
                {
                    System.Threading.Thread.Sleep(500);
                    bool isKGClientServerOpen = ProcessHelper.IsExsitProcess("KGClientServer");
                    bool isKGSignatureServiceOpen = ProcessHelper.IsExsitProcess("KGSignatureService");


                    // Both processes must be running; when either is missing, the branch below
                    // adds one row per process and marks the section as failed.
                    if (isKGClientServerOpen & isKGSignatureServiceOpen)
                    {
                        AddInfo("KGClientServer.exe", "检测正常", 0, "");
                        System.Threading.Thread.Sleep(500);
                        AddInfo("KGSignatureService.exe", "检测正常", 0, "");
                    }
                    else
                    {
                        // Each row shows its own process. One reinstall repairs both, so the
                        // repair goes with the first row that failed.
                        AddInfo("KGClientServer.exe", isKGClientServerOpen ? "检测正常" : "检测异常", isKGClientServerOpen ? 0 : 1, isKGClientServerOpen ? "" : "DownloadPlug|" + model.id);
                        System.Threading.Thread.Sleep(500);
                        AddInfo("KGSignatureService.exe", isKGSignatureServiceOpen ? "检测正常" : "检测异常", isKGSignatureServiceOpen ? 0 : 1, isKGClientServerOpen ? "DownloadPlug|" + model.id : "");
                        t = false;
                    }


                }

            }
            else
            {
                t = false;
                // A repair is attached only when a matching plug is configured; otherwise the row
                // is shown with nothing for Repair to do.
                AddInfo("南京公共资源云签章工具", "检测异常", 1, model != null ? "DownloadPlug|" + model.id : "");
            }

            System.Threading.Thread.Sleep(500);
            // t stays true only if every row of this section passed, and only then does the
            // section title get its open action.
            if (t)
            {
                ((UC.JcTitle)panJc.Controls["Seal1"]).ShowOpen();
            }
        }

        private void Test2() {
            bool t = true;
            AddTitle("江苏公共资源签章工具", "Seal2");
            System.Threading.Thread.Sleep(500);

            // The product code is matched as a substring of each plug's setup field in
            // TestDriverByCode.
            string productCode = "{A5DEC20D-1893-46AD-84F1-72431B06DBD7}";
            
            // Checks run as a chain: .NET 3.5, then the VC runtime, then the signing tool, then
            // its two processes, and any failing link stops the chain after adding its row.
            if (InstallHelper.IsNet35Installed())
            {
                AddInfo(".NET Framework 3.5", "检测正常", 0, "");
                    if (TestDriverByCode("Microsoft.VS.VC_RuntimeAdditionalVSU_x86,v12", "VC2013运行库"))
                    {
                        System.Threading.Thread.Sleep(500);
                        t = TestDriverByCode(productCode, "江苏公共资源签章工具");
                        System.Threading.Thread.Sleep(500);
                        if (t)
                        {
                            if (ProcessHelper.IsExsitProcess("NetSealClientCNGGuardService") && ProcessHelper.IsExsitProcess("NetSealClientCNG"))
                            {
                                AddInfo("NetSealClientCNG.exe", "检测正常", 0, "");
                                System.Threading.Thread.Sleep(500);
                                AddInfo("NetSealClientCNGGuardService.exe", "检测正常", 0, "");
                                System.Threading.Thread.Sleep(500);
                            }
                            else
                            {
                                // A single error row covers both missing processes, and its method
                                // name has no '|', so Repair calls
                                // YjjcHelper.StartNetSealClientCNG with just the row.
                                AddInfo("NetSealClientCNGGuardService.exe", "检测异常", 1, "StartNetSealClientCNG");
                                System.Threading.Thread.Sleep(500);
                                t = false;
                            }

                        }
                    }
                    else
                    {
                        // TestDriverByCode has already added the VC runtime row with its own
                        // status and repair, so only the section result is set here.
                        t = false;
                    }
            }
            else {
                // No repair method is given, so this failure never leads to Repair.
                AddInfo(".NET Framework 3.5", "检测异常", 3, "");
                t = false;
            }

            if (t)
            {
                ((UC.JcTitle)panJc.Controls["Seal2"]).ShowOpen();
            }

           

        }

        /// <summary>
        /// Adds one result row for the first plug whose setup contains productCode and returns
        /// whether it passed. A plug passes when its setup registry entry exists, its installed
        /// version is not below the configured one, and IsNormal finds its files in order; a low
        /// version, a missing install or a file check failure attach the DownloadPlug repair for
        /// that plug id.
        /// </summary>
        private bool TestDriverByCode(string productCode,string title)
        {
            string value = "检测正常";
            bool result = true;
            try
            {

                var model = lisPlugs.Where(u => u.setup.Contains(productCode)).FirstOrDefault();

                if (model != null)
                {
                    if (RegistryHelper.IsExsit(model.setup))
                    {
                        if (!string.IsNullOrEmpty(model.versionpath))
                        {
                            // versionpath holds two parts split on '@', passed to the registry
                            // read as its first and second arguments; a value without '@' throws
                            // here and ends in the catch row.
                            var retversion = RegistryHelper.GetValue((model.versionpath.Split('@'))[0], (model.versionpath.Split('@'))[1]);
                            var rversion = new Version(retversion);
                            var sversion = new Version(model.version);

                            // Example: configured version 2.5.0 against installed 2.4.1 makes
                            // sversion greater, so the row reads a low version and the repair is
                            // attached; equal or newer installed versions pass.
                            if (sversion > rversion) {
                                value = "版本较低";
                                result = false;
                            }
                        }
                    }
                    else
                    {
                        value = "未安装";
                        result = false;
                    }

                    if (result)
                    {
                        if (IsNormal(model.id))
                        {
                            AddInfo(title, value, 0, "");
                        }
                        else
                        {
                            value = "检测异常";
                            AddInfo(title, value, 1, "DownloadPlug|" + model.id);
                            result = false;
                        }
                    }
                    else {
                        AddInfo(title, value, 1, "DownloadPlug|" + model.id);
                    }

                }
                else
                {                    
                    result = false;
                    // With no matching plug configured there is nothing to download, so no repair
                    // is attached.
                    AddInfo(title, "未配置" , 1, "");
                }

               
            }
            catch (Exception err)
            {
                // Any exception, such as an unreadable version string, becomes an error row
                // showing the message, with no repair attached.
                AddInfo(title, err.Message, 1, "");
                result = false;
            }
            return result;
        }

        private void Test3() {
            bool t = true;
            AddTitle("南京公共资源金格签章工具2.5", "Seal3");
            System.Threading.Thread.Sleep(500);

            string productCode = "iSignature 8.0";

            // This section is one TestDriverByCode row, and its title gets the open action only
            // when that row passed.
            t = TestDriverByCode(productCode, "南京公共资源金格签章工具2.5");

            if (t)
            {
                ((UC.JcTitle)panJc.Controls["Seal3"]).ShowOpen();
            }
        }

       

        /// <summary>
        /// Runs on the worker thread started by OnitTest. The three sections run in order, each in
        /// its own try so one throwing does not stop the others; their failures are only logged.
        /// </summary>
        public void Test()
        {

            try {
                SetProcessPercent(5);
                // Cleared here so only rows from this run are repaired.
                ErrorLabelList.Clear();
                Program.configEntity.IsJc = true;

                lisPlugFile = ZhuShouApi.GetPlugFileList().data;
                panJc.Invoke(new System.Action(() =>
                {
                    // The list is copied first because disposing a child control removes it from
                    // panJc.Controls, which would change the collection while it is being
                    // enumerated.
                    foreach (Control item in panJc.Controls.Cast<Control>().ToList())
                    {
                        item.Dispose();
                    }
                    panJc.Controls.Clear();
                }));
                lisPlugs = CacheApi.GetPlugsList().data;
                
                // With IsHide set, the first section is skipped, so its title and rows never
                // appear.
                if (!Program.configEntity.IsHide)
                {
                    try
                    {
                        Test1();
                    }
                    catch (Exception err1)
                    {
                        LogHelper.WriteLog("Test1=" + err1.Message);
                    }
                }
                
                try
                {
                    Test2();
                }
                catch (Exception err2)
                {
                    LogHelper.WriteLog("Test2=" + err2.Message);
                }

                try
                {
                    Test3();
                }
                catch (Exception err3)
                {
                    LogHelper.WriteLog("Test3=" + err3.Message);
                }

                // Only repairable rows count here, so a run whose failures have no repair method
                // goes straight to the retest state.
                if (ErrorLabelList.Count > 0)
                {
                    currentState = ButtonState.Repair;
                    labJc.Invoke(new System.Action(() =>
                    {
                        labJc.Text = "正在修复";
                    }));

                    btnJc.Invoke(new System.Action(() =>
                    {
                        btnJc.Text = "正在修复";
                    }));
                    SetProcessPercent(80);
                    // Runs the repairs on this same worker thread, before the finally below
                    // reports completion.
                    Repair();

                }
                else
                {
                    currentState = ButtonState.Retest;

                    btnJc.Invoke(new System.Action(() =>
                    {
                        btnJc.Text = "重新检测";
                    }));
                }
            }
            catch (Exception errTest)
            {
                LogHelper.WriteLog("Test", errTest);
            }
            finally
            {
                SetProcessPercent(100);
                labJc.Invoke(new System.Action(() =>
                {
                    labJc.Text = "检测完成";
                }));
                Program.configEntity.IsJc = false;
            }
        }

        /// <summary>
        /// 修复
        /// </summary>
        private void Repair()
        {
            try
            {
                // The try is outside the loop, so the first repair that throws ends the remaining
                // repairs for this run, and the finally still resets the state.
                foreach (UC.JcInfo label in ErrorLabelList)
                {
                    string methodName = label.MethodName;
                    if (string.IsNullOrEmpty(methodName))
                    {
                        continue;
                    }
                    else
                    {
                        Type type = typeof(YjjcHelper);
                        // "Name|arg" calls YjjcHelper.Name(arg, row), for example "DownloadPlug|"
                        // plus a plug id calls DownloadPlug with that id; a name without '|' is
                        // called with the row alone. The test is greater than zero, so a name
                        // starting with '|' takes the second form.
                        if (methodName.IndexOf("|") > 0)
                        {
                            string[] methodNameGroup = methodName.Split(new char[] { '|' });
                            // Only public static methods on YjjcHelper are found, and a name or
                            // argument count that does not match throws into the catch below.
                            type.InvokeMember(methodNameGroup[0], System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.InvokeMethod, null, null, new object[] { methodNameGroup[1], label });
                        }
                        else
                        {
                            type.InvokeMember(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.InvokeMethod, null, null, new object[] { label });
                        }
                    }
                }
            }
            catch (Exception err)
            {
                LogHelper.WriteLog("Repaire=" + err.Message, err);
            }
            finally
            {
                SetProcessPercent(100);
                // Leaves the control ready for a full new test on the next button click.
                currentState = ButtonState.Retest;
                btnJc.Invoke(new System.Action(() =>
                {
                    btnJc.Text = "重新检测";
                }));
            }

        }



        /// <summary>
        /// Sets IsJc before starting the worker so btnJc_Click ignores clicks until the run ends.
        /// The labels are updated through Invoke because DoWork runs off the UI thread.
        /// </summary>
        public void OnitTest()
        {
            SetProcessPercent(5);
            Program.configEntity.IsJc = true;
            var worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += (s1, s2) =>
            {
                labJc.Invoke(new System.Action(() =>
                {
                    labJc.Text = "检测中...";
                }));
                switch (currentState)
                {
                    // Test and Retest both run a full Test.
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

            // Clears IsJc and fills the bar once the worker finishes, even if the branch that ran
            // did not reach a finally.
            worker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
            worker.RunWorkerAsync(this);
        }


        private void btnJc_Click(object sender, EventArgs e)
        {
            // IsJc is set when OnitTest starts a run and cleared when the run ends, which keeps
            // runs from overlapping.
            if (!Program.configEntity.IsJc)
                OnitTest();
            
        }

        /// <summary>
        /// Switches from the index panel to the results panel and always starts with a full test.
        /// </summary>
        private void btnStart_Click(object sender, EventArgs e)
        {
            panStart.BringToFront();
            currentState = ButtonState.Test;
            ErrorLabelList.Clear();
            OnitTest();
        }

        /// <summary>
        /// Returns false as soon as one file entry for the plug fails FileHelper.CheckFile. A plug
        /// with no file entries counts as normal, and an exception also returns true, because
        /// result is still true when one is thrown.
        /// </summary>
        private bool IsNormal(string plugid) {

            bool result = true;
            try
            {
                List<PlugFileEntity> lisPlugFileItem = lisPlugFile.Where(u => u.plugId == plugid).ToList();

                if (lisPlugFileItem.Count > 0) {
                    foreach (var model in lisPlugFileItem) {
                        if (!FileHelper.CheckFile(model)) {
                            result = false;
                            break;
                        }
                    }
                }

                return result;
            }
            catch (Exception) {
                return result;
            }
        }

        private void pictureBox1_MouseEnter(object sender, EventArgs e)
        {
            // The start image swaps between two icons on hover and restores the first when the
            // pointer leaves.
            pictureBox1.Image = Properties.Resources.icon_137;
        }

        private void pictureBox1_MouseLeave(object sender, EventArgs e)
        {
            pictureBox1.Image = Properties.Resources.icon_136;
        }
    }
}
