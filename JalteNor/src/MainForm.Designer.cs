namespace JalteNor
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.panHeader = new System.Windows.Forms.Panel();
            this.picHelp = new System.Windows.Forms.PictureBox();
            this.picJyxt = new System.Windows.Forms.PictureBox();
            this.picJH = new System.Windows.Forms.PictureBox();
            this.labAPPNAME = new System.Windows.Forms.Label();
            this.labAppTitle = new System.Windows.Forms.Label();
            this.picClose = new System.Windows.Forms.PictureBox();
            this.picMin = new System.Windows.Forms.PictureBox();
            this.picQzyy = new System.Windows.Forms.PictureBox();
            this.picYjjc = new System.Windows.Forms.PictureBox();
            this.picHome = new System.Windows.Forms.PictureBox();
            this.panMain = new System.Windows.Forms.Panel();
            this.panJH = new System.Windows.Forms.Panel();
            this.panHome = new System.Windows.Forms.Panel();
            this.panHelp = new System.Windows.Forms.Panel();
            this.panYjjc = new System.Windows.Forms.Panel();
            this.panQzyy = new System.Windows.Forms.Panel();
            this.panJyxt = new System.Windows.Forms.Panel();
            this.panBottom = new System.Windows.Forms.Panel();
            this.labVersion = new System.Windows.Forms.Label();
            this.lblPC = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.components.Add(this.notifyIcon1); // Mono: NotifyIcon(IContainer) does not add itself, so it would outlive the form
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.panHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picJyxt)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picJH)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picClose)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picMin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picQzyy)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picYjjc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picHome)).BeginInit();
            this.panMain.SuspendLayout();
            this.panBottom.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panHeader
            // 
            this.panHeader.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(133)))), ((int)(((byte)(255)))));
            this.panHeader.Controls.Add(this.picHelp);
            this.panHeader.Controls.Add(this.picJyxt);
            this.panHeader.Controls.Add(this.picJH);
            this.panHeader.Controls.Add(this.labAPPNAME);
            this.panHeader.Controls.Add(this.labAppTitle);
            this.panHeader.Controls.Add(this.picClose);
            this.panHeader.Controls.Add(this.picMin);
            this.panHeader.Controls.Add(this.picQzyy);
            this.panHeader.Controls.Add(this.picYjjc);
            this.panHeader.Controls.Add(this.picHome);
            this.panHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.panHeader.Location = new System.Drawing.Point(0, 0);
            this.panHeader.Name = "panHeader";
            this.panHeader.Size = new System.Drawing.Size(900, 105);
            this.panHeader.TabIndex = 0;
            this.panHeader.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panHeader_MouseDown);
            // 
            // picHelp
            // 
            this.picHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picHelp.Dock = System.Windows.Forms.DockStyle.Left;
            this.picHelp.Image = global::JalteNor.Properties.Resources.icon_26;
            this.picHelp.Location = new System.Drawing.Point(525, 0);
            this.picHelp.Name = "picHelp";
            this.picHelp.Size = new System.Drawing.Size(105, 105);
            this.picHelp.TabIndex = 15;
            this.picHelp.TabStop = false;
            this.picHelp.Tag = "26";
            // 
            // picJyxt
            // 
            this.picJyxt.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picJyxt.Dock = System.Windows.Forms.DockStyle.Left;
            this.picJyxt.Image = global::JalteNor.Properties.Resources.icon_60;
            this.picJyxt.Location = new System.Drawing.Point(420, 0);
            this.picJyxt.Name = "picJyxt";
            this.picJyxt.Size = new System.Drawing.Size(105, 105);
            this.picJyxt.TabIndex = 14;
            this.picJyxt.TabStop = false;
            this.picJyxt.Tag = "60";
            // 
            // picJH
            // 
            this.picJH.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picJH.Dock = System.Windows.Forms.DockStyle.Left;
            this.picJH.Image = global::JalteNor.Properties.Resources.icon_151;
            this.picJH.Location = new System.Drawing.Point(315, 0);
            this.picJH.Name = "picJH";
            this.picJH.Size = new System.Drawing.Size(105, 105);
            this.picJH.TabIndex = 13;
            this.picJH.TabStop = false;
            this.picJH.Tag = "151";
            // 
            // labAPPNAME
            // 
            this.labAPPNAME.Font = new System.Drawing.Font("微软雅黑", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.labAPPNAME.ForeColor = System.Drawing.Color.White;
            this.labAPPNAME.Location = new System.Drawing.Point(641, 67);
            this.labAPPNAME.Name = "labAPPNAME";
            this.labAPPNAME.Size = new System.Drawing.Size(227, 25);
            this.labAPPNAME.TabIndex = 12;
            this.labAPPNAME.Text = "CA互联互通助手";
            this.labAPPNAME.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labAppTitle
            // 
            this.labAppTitle.Font = new System.Drawing.Font("微软雅黑", 26F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.labAppTitle.ForeColor = System.Drawing.Color.White;
            this.labAppTitle.Location = new System.Drawing.Point(641, 26);
            this.labAppTitle.Name = "labAppTitle";
            this.labAppTitle.Size = new System.Drawing.Size(227, 35);
            this.labAppTitle.TabIndex = 11;
            this.labAppTitle.Text = "南京公共资源交易";
            this.labAppTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // picClose
            // 
            this.picClose.Image = global::JalteNor.Properties.Resources.关闭;
            this.picClose.Location = new System.Drawing.Point(876, 0);
            this.picClose.Name = "picClose";
            this.picClose.Size = new System.Drawing.Size(18, 30);
            this.picClose.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picClose.TabIndex = 10;
            this.picClose.TabStop = false;
            this.picClose.Click += new System.EventHandler(this.picClose_Click);
            // 
            // picMin
            // 
            this.picMin.Image = global::JalteNor.Properties.Resources.最小化;
            this.picMin.Location = new System.Drawing.Point(846, 0);
            this.picMin.Name = "picMin";
            this.picMin.Size = new System.Drawing.Size(18, 30);
            this.picMin.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picMin.TabIndex = 9;
            this.picMin.TabStop = false;
            this.picMin.Click += new System.EventHandler(this.picMin_Click);
            // 
            // picQzyy
            // 
            this.picQzyy.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picQzyy.Dock = System.Windows.Forms.DockStyle.Left;
            this.picQzyy.Image = ((System.Drawing.Image)(resources.GetObject("picQzyy.Image")));
            this.picQzyy.Location = new System.Drawing.Point(210, 0);
            this.picQzyy.Name = "picQzyy";
            this.picQzyy.Size = new System.Drawing.Size(105, 105);
            this.picQzyy.TabIndex = 3;
            this.picQzyy.TabStop = false;
            this.picQzyy.Tag = "92";
            // 
            // picYjjc
            // 
            this.picYjjc.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picYjjc.Dock = System.Windows.Forms.DockStyle.Left;
            this.picYjjc.Image = global::JalteNor.Properties.Resources.icon_90;
            this.picYjjc.Location = new System.Drawing.Point(105, 0);
            this.picYjjc.Name = "picYjjc";
            this.picYjjc.Size = new System.Drawing.Size(105, 105);
            this.picYjjc.TabIndex = 1;
            this.picYjjc.TabStop = false;
            this.picYjjc.Tag = "90";
            // 
            // picHome
            // 
            this.picHome.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picHome.Dock = System.Windows.Forms.DockStyle.Left;
            this.picHome.Image = global::JalteNor.Properties.Resources.icon_17;
            this.picHome.Location = new System.Drawing.Point(0, 0);
            this.picHome.Name = "picHome";
            this.picHome.Size = new System.Drawing.Size(105, 105);
            this.picHome.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picHome.TabIndex = 0;
            this.picHome.TabStop = false;
            this.picHome.Tag = "17";
            // 
            // panMain
            // 
            this.panMain.BackColor = System.Drawing.Color.White;
            this.panMain.Controls.Add(this.panJH);
            this.panMain.Controls.Add(this.panHome);
            this.panMain.Controls.Add(this.panHelp);
            this.panMain.Controls.Add(this.panYjjc);
            this.panMain.Controls.Add(this.panQzyy);
            this.panMain.Controls.Add(this.panJyxt);
            this.panMain.Dock = System.Windows.Forms.DockStyle.Top;
            this.panMain.Location = new System.Drawing.Point(0, 105);
            this.panMain.Name = "panMain";
            this.panMain.Size = new System.Drawing.Size(900, 460);
            this.panMain.TabIndex = 1;
            // 
            // panJH
            // 
            this.panJH.Location = new System.Drawing.Point(351, 260);
            this.panJH.Name = "panJH";
            this.panJH.Size = new System.Drawing.Size(134, 129);
            this.panJH.TabIndex = 5;
            // 
            // panHome
            // 
            this.panHome.Location = new System.Drawing.Point(51, 83);
            this.panHome.Name = "panHome";
            this.panHome.Size = new System.Drawing.Size(134, 129);
            this.panHome.TabIndex = 3;
            // 
            // panHelp
            // 
            this.panHelp.Location = new System.Drawing.Point(715, 83);
            this.panHelp.Name = "panHelp";
            this.panHelp.Size = new System.Drawing.Size(134, 129);
            this.panHelp.TabIndex = 4;
            // 
            // panYjjc
            // 
            this.panYjjc.Location = new System.Drawing.Point(217, 83);
            this.panYjjc.Name = "panYjjc";
            this.panYjjc.Size = new System.Drawing.Size(134, 129);
            this.panYjjc.TabIndex = 5;
            // 
            // panQzyy
            // 
            this.panQzyy.Location = new System.Drawing.Point(549, 83);
            this.panQzyy.Name = "panQzyy";
            this.panQzyy.Size = new System.Drawing.Size(134, 129);
            this.panQzyy.TabIndex = 6;
            // 
            // panJyxt
            // 
            this.panJyxt.Location = new System.Drawing.Point(383, 83);
            this.panJyxt.Name = "panJyxt";
            this.panJyxt.Size = new System.Drawing.Size(134, 129);
            this.panJyxt.TabIndex = 8;
            // 
            // panBottom
            // 
            this.panBottom.Controls.Add(this.labVersion);
            this.panBottom.Controls.Add(this.lblPC);
            this.panBottom.Controls.Add(this.lblVersion);
            this.panBottom.Dock = System.Windows.Forms.DockStyle.Top;
            this.panBottom.Location = new System.Drawing.Point(0, 565);
            this.panBottom.Name = "panBottom";
            this.panBottom.Size = new System.Drawing.Size(900, 35);
            this.panBottom.TabIndex = 2;
            // 
            // labVersion
            // 
            this.labVersion.AutoSize = true;
            this.labVersion.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labVersion.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labVersion.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(133)))), ((int)(((byte)(255)))));
            this.labVersion.Location = new System.Drawing.Point(156, 9);
            this.labVersion.Name = "labVersion";
            this.labVersion.Size = new System.Drawing.Size(56, 17);
            this.labVersion.TabIndex = 10;
            this.labVersion.Text = "版本检测";
            this.labVersion.Click += new System.EventHandler(this.labVersion_Click);
            // 
            // lblPC
            // 
            this.lblPC.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblPC.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblPC.Location = new System.Drawing.Point(581, 9);
            this.lblPC.Name = "lblPC";
            this.lblPC.Size = new System.Drawing.Size(300, 17);
            this.lblPC.TabIndex = 9;
            this.lblPC.Text = "电脑名";
            this.lblPC.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblVersion.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblVersion.Location = new System.Drawing.Point(20, 9);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(95, 17);
            this.lblVersion.TabIndex = 7;
            this.lblVersion.Text = "当前版本：1.0.1";
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "CA互联互通助手";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.DoubleClick += new System.EventHandler(this.notifyIcon1_DoubleClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1,
            this.toolStripMenuItem2});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(137, 48);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(136, 22);
            this.toolStripMenuItem1.Text = "显示主界面";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(136, 22);
            this.toolStripMenuItem2.Text = "退出";
            this.toolStripMenuItem2.Click += new System.EventHandler(this.toolStripMenuItem2_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(900, 600);
            this.Controls.Add(this.panBottom);
            this.Controls.Add(this.panMain);
            this.Controls.Add(this.panHeader);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "互联互通助手";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.panHeader.ResumeLayout(false);
            this.panHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picJyxt)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picJH)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picClose)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picMin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picQzyy)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picYjjc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picHome)).EndInit();
            this.panMain.ResumeLayout(false);
            this.panBottom.ResumeLayout(false);
            this.panBottom.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panHeader;
        private System.Windows.Forms.Panel panMain;
        private System.Windows.Forms.Panel panBottom;
        private System.Windows.Forms.Label lblPC;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.PictureBox picHome;
        private System.Windows.Forms.PictureBox picQzyy;
        private System.Windows.Forms.PictureBox picYjjc;
        private System.Windows.Forms.Panel panHome;
        private System.Windows.Forms.Panel panHelp;
        private System.Windows.Forms.Panel panYjjc;
        private System.Windows.Forms.Panel panQzyy;
        private System.Windows.Forms.Panel panJyxt;
        private System.Windows.Forms.PictureBox picClose;
        private System.Windows.Forms.PictureBox picMin;
        private System.Windows.Forms.Label labAppTitle;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.Label labAPPNAME;
        private System.Windows.Forms.PictureBox picJH;
        private System.Windows.Forms.Panel panJH;
        private System.Windows.Forms.PictureBox picHelp;
        private System.Windows.Forms.PictureBox picJyxt;
        private System.Windows.Forms.Label labVersion;
    }
}
