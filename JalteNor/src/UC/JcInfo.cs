/*
 * Shows one row with an item label and a result label, plus an image button that only appears for
 * some result types. The constructor builds the controls, fills both labels through SetJg and
 * picks the button image by showType. A positive showType is kept in a field, and picBtn_Click
 * uses it to choose the action. Types 3 and 5 start a download through the helper, and type 4
 * calls ShowJH on the open form named "MainForm".
 */
namespace JalteNor.UC
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Reflection;
    using System.Resources;
    using System.Windows.Forms;
    using JalteNor.Properties;

    public class JcInfo : UserControl
    {
        private IContainer components = null;
        private Label labInfo;
        public Label labJg;
        private PictureBox picBtn;
        private Panel panel1;
        /// <summary>
        /// Stays 0 when the constructor gets zero or a negative type, and then a click does
        /// nothing.
        /// </summary>
        private int showType = 0;

        public JcInfo(string info, string jcInfo, int showType)
        {
            this.InitializeComponent();
            this.labInfo.Text = info;
            this.SetJg(jcInfo, showType);
            if (showType > 0)
            {
                this.showType = showType;
                // Types 1 and 2 keep the designer image, but SetJg never shows the button for
                // them.
                if (showType == 3)
                {
                    this.picBtn.Image = this.GetResourceImage("icon-49");
                }
                else if (showType == 4)
                {
                    this.picBtn.Image = this.GetResourceImage("icon-123");
                }
                else if (showType == 5)
                {
                    this.picBtn.Image = this.GetResourceImage("icon-149");
                }
            }
        }

        private void SetJg(string jcInfo, int showType)
        {
            this.labJg.Text = jcInfo;
            // The result is green for 0 and 5, and orange for every other value, negatives
            // included.
            this.labJg.ForeColor = ((showType == 0) || (showType == 5)) ? Color.FromArgb(61, 189, 125) : Color.FromArgb(250, 144, 20);
            if ((showType == 3) || (showType == 4) || (showType == 5))
            {
                this.picBtn.Visible = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads the image by name from the assembly's Properties.Resources set, with a new
        /// ResourceManager on each call. An unknown name returns null, which leaves the box empty.
        /// </summary>
        private Image GetResourceImage(string imageName)
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            string name = executingAssembly.GetName().Name + ".Properties.Resources";
            ResourceManager manager = new ResourceManager(name, executingAssembly);
            return (Bitmap) manager.GetObject(imageName);
        }

        private void InitializeComponent()
        {
            this.labInfo = new Label();
            this.labJg = new Label();
            this.picBtn = new PictureBox();
            this.panel1 = new Panel();
            ((ISupportInitialize) this.picBtn).BeginInit();
            this.panel1.SuspendLayout();
            base.SuspendLayout();
            this.labInfo.AutoSize = true;
            this.labInfo.Location = new Point(130, 5);
            this.labInfo.Margin = new Padding(2, 0, 2, 0);
            this.labInfo.Name = "labInfo";
            this.labInfo.Size = new Size(50, 20);
            this.labInfo.TabIndex = 0;
            this.labInfo.Text = "label1";
            this.labJg.AutoSize = true;
            this.labJg.Location = new Point(0x264, 5);
            this.labJg.Margin = new Padding(2, 0, 2, 0);
            this.labJg.Name = "labJg";
            this.labJg.Size = new Size(50, 20);
            this.labJg.TabIndex = 1;
            this.labJg.Text = "label1";
            this.picBtn.Image = Resources.icon_149;
            this.picBtn.Location = new Point(0x2b4, 4);
            this.picBtn.Margin = new Padding(2);
            this.picBtn.Name = "picBtn";
            this.picBtn.Size = new Size(0x3f, 0x17);
            this.picBtn.SizeMode = PictureBoxSizeMode.CenterImage;
            this.picBtn.TabIndex = 2;
            this.picBtn.TabStop = false;
            this.picBtn.Visible = false;
            this.picBtn.Click += new EventHandler(this.picBtn_Click);
            this.panel1.Controls.Add(this.labInfo);
            this.panel1.Controls.Add(this.labJg);
            this.panel1.Controls.Add(this.picBtn);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.ForeColor = Color.FromArgb(90, 90, 90);
            this.panel1.Location = new Point(0, 0);
            this.panel1.Margin = new Padding(2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(0x35c, 0x1e);
            this.panel1.TabIndex = 3;
            base.AutoScaleDimensions = new SizeF(8f, 19f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            base.Controls.Add(this.panel1);
            this.Font = new Font("微软雅黑", 10f);
            this.Margin = new Padding(0);
            base.Name = "JcInfo";
            base.Size = new Size(0x35c, 30);
            ((ISupportInitialize) this.picBtn).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            base.ResumeLayout(false);
        }

        private void picBtn_Click(object sender, EventArgs e)
        {
            // For types 3 and 5 the button is hidden before this control is passed to the download
            // helper.
            if (this.showType == 3)
            {
                this.picBtn.Visible = false;
                Utilities.YjjcHelper.DownloadPlugByCode(@"NDP\v3.5", this);
            }
            else if (this.showType == 4)
            {
                ((MainForm) Application.OpenForms["MainForm"]).ShowJH();
            }
            else if (this.showType == 5)
            {
                this.picBtn.Visible = false;
                Utilities.YjjcHelper.DownloadPlugByCode("D150BEB1-9A02-4988-ACAE-5E16F535EC57", this);
            }
        }

        public string MethodName { get; set; }
    }
}
