/*
 * Shows a section title with a hidden image button that ShowOpen reveals. Clicking the button
 * reads a number from the control's Name and calls OpenPDF with it. OpenPDF first copies
 * pdf\test.pdf to a numbered copy in the same folder. For 1, it opens that copy with a viewer
 * found through a registry value. For any other number, it starts an executable from the startup
 * folder whose name ends in that number.
 */
namespace JalteNor.UC
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;
    using JalteNor.Properties;
    using JalteNor.Utilities;

    public class JcTitle : UserControl
    {
        private IContainer components = null;
        private Label labInfo;
        private PictureBox picBtn;
        private Panel panel1;

        public JcTitle(string info)
        {
            this.InitializeComponent();
            this.labInfo.Text = info;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        public void OpenPDF(int pdfType)
        {
            // The copy runs before either branch. A failed copy is only logged, and the open still
            // goes ahead.
            this.CopyPDF(pdfType);
            if (pdfType != 1)
            {
                // Both the process key and the file name end in the number, so 2 gives ...2 and
                // ...2.exe.
                ProcessHelper.StartProcess("UnionSeal" + pdfType.ToString(), Application.StartupPath + @"\UnionSeal" + pdfType.ToString() + ".exe", ProcessWindowStyle.Normal);
            }
            else
            {
                try
                {
                    string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                    string refRegEntry = @"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\eSignClient@Ref";
                    // The value is a semicolon-separated list, and the trailing ';' is trimmed so
                    // the last element isn't empty. For example, "a;b;" gives ["a","b"] and
                    // lastRef "b". Any exception here reaches the catch below and is shown as a
                    // warning.
                    string[] refValues = RegistryHelper.GetValue(refRegEntry.Split(new char[] { '@' })[0], refRegEntry.Split(new char[] { '@' })[1]).TrimEnd(new char[] { ';' }).Split(new char[] { ';' });
                    string lastRef = refValues[refValues.Length - 1];
                    string fileName = @"C:\Program Files (x86)\KingGrid\iSignature_" + lastRef + @"_V11\iStylePDF.exe";
                    // Replaces the fixed prefix with the actual 32-bit Program Files folder, which
                    // can be on another drive.
                    fileName = fileName.Replace(@"C:\Program Files (x86)", folderPath);
                    if (!System.IO.File.Exists(fileName.Replace(@"\", "/")))
                    {
                        FormHelper.ShowWarning(fileName + "不存在！", "");
                    }
                    else
                    {
                        using (Process process = new Process())
                        {
                            process.StartInfo.FileName = fileName;
                            string pdfDir = Application.StartupPath + @"\pdf\";
                            // The path is quoted so that spaces in the startup folder don't split
                            // the argument.
                            process.StartInfo.Arguments = "\"" + pdfDir + "test" + pdfType.ToString() + ".pdf\"";
                            process.Start();
                        }
                    }
                }
                catch (Exception exception)
                {
                    FormHelper.ShowWarning(exception.Message, "");
                }
            }
        }

        private void CopyPDF(int pdfType)
        {
            try
            {
                string pdfDir = Application.StartupPath + @"\pdf\";
                // The last argument true overwrites an existing numbered copy, so each open starts
                // from the current test.pdf.
                System.IO.File.Copy(pdfDir + "test.pdf", pdfDir + "test" + pdfType.ToString() + ".pdf", true);
            }
            catch (Exception exception)
            {
                LogHelper.WriteLog("CopyPDF", exception);
            }
        }

        private void InitializeComponent()
        {
            this.panel1 = new Panel();
            this.labInfo = new Label();
            this.picBtn = new PictureBox();
            this.panel1.SuspendLayout();
            ((ISupportInitialize) this.picBtn).BeginInit();
            base.SuspendLayout();
            this.panel1.BackColor = Color.White;
            this.panel1.Controls.Add(this.labInfo);
            this.panel1.Controls.Add(this.picBtn);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.ForeColor = Color.FromArgb(90, 90, 90);
            this.panel1.Location = new Point(0, 0);
            this.panel1.Margin = new Padding(2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(860, 40);
            this.panel1.TabIndex = 4;
            this.labInfo.AutoSize = true;
            this.labInfo.Font = new Font("微软雅黑", 12f);
            this.labInfo.ForeColor = Color.Black;
            this.labInfo.Location = new Point(100, 8);
            this.labInfo.Margin = new Padding(2, 0, 2, 0);
            this.labInfo.Name = "labInfo";
            this.labInfo.Size = new Size(0x37, 0x15);
            this.labInfo.TabIndex = 0;
            this.labInfo.Text = "label1";
            this.picBtn.Cursor = Cursors.Hand;
            this.picBtn.Image = Resources._122;
            this.picBtn.Location = new Point(0x2b4, 5);
            this.picBtn.Margin = new Padding(2);
            this.picBtn.Name = "picBtn";
            this.picBtn.Size = new Size(0x48, 30);
            this.picBtn.TabIndex = 2;
            this.picBtn.TabStop = false;
            this.picBtn.Visible = false;
            this.picBtn.Click += new EventHandler(this.picBtn_Click);
            base.AutoScaleDimensions = new SizeF(10f, 21f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.panel1);
            this.Font = new Font("微软雅黑", 12f, FontStyle.Regular, GraphicsUnit.Point, 0x86);
            this.Margin = new Padding(5);
            base.Name = "JcTitle";
            base.Size = new Size(860, 40);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((ISupportInitialize) this.picBtn).EndInit();
            base.ResumeLayout(false);
        }

        private void picBtn_Click(object sender, EventArgs e)
        {
            // Name must be "seal" plus digits in any case, so "Seal3" gives 3. Any other name
            // throws here, outside OpenPDF's try.
            int pdfType = int.Parse(this.Name.ToLower().Replace("seal", ""));
            this.OpenPDF(pdfType);
        }

        public void ShowOpen()
        {
            // Invoke lets this be called from a worker thread. It goes through the title, whose
            // handle exists once it is shown; the hidden button has none yet.
            this.Invoke(new Action(() => {
                this.picBtn.Visible = true;
            }));
        }
    }
}
