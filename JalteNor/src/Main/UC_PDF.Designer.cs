namespace JalteNor.Main
{
    partial class UC_PDF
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

        private void InitializeComponent()
        {
            this.panStart = new System.Windows.Forms.Panel();
            this.panJc = new System.Windows.Forms.Panel();
            this.panTop = new System.Windows.Forms.Panel();
            this.labJc = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnJc = new System.Windows.Forms.Button();
            this.processBar = new System.Windows.Forms.ProgressBar();
            this.picJc = new System.Windows.Forms.PictureBox();
            this.panIndex = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.picIndex = new System.Windows.Forms.PictureBox();
            this.panStart.SuspendLayout();
            this.panTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picJc)).BeginInit();
            this.panIndex.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picIndex)).BeginInit();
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
            this.btnJc.Image = global::JalteNor.Properties.Resources.icon_45;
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
            this.picJc.Image = global::JalteNor.Properties.Resources.检测2;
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
            // pictureBox1
            // 
            this.pictureBox1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox1.Image = global::JalteNor.Properties.Resources.icon_136;
            this.pictureBox1.Location = new System.Drawing.Point(349, 192);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(202, 152);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 48;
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
            this.label3.Size = new System.Drawing.Size(342, 21);
            this.label3.TabIndex = 3;
            this.label3.Text = "为保证当前环境正常使用，建议点击开始检测...";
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
            this.picIndex.Image = global::JalteNor.Properties.Resources.检测2;
            this.picIndex.Location = new System.Drawing.Point(94, 20);
            this.picIndex.Name = "picIndex";
            this.picIndex.Size = new System.Drawing.Size(110, 110);
            this.picIndex.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picIndex.TabIndex = 1;
            this.picIndex.TabStop = false;
            // 
            // UC_PDF
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panIndex);
            this.Controls.Add(this.panStart);
            this.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "UC_PDF";
            this.Size = new System.Drawing.Size(900, 460);
            this.panStart.ResumeLayout(false);
            this.panTop.ResumeLayout(false);
            this.panTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picJc)).EndInit();
            this.panIndex.ResumeLayout(false);
            this.panIndex.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picIndex)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panStart;
        private System.Windows.Forms.Panel panTop;
        private System.Windows.Forms.Panel panJc;
        private System.Windows.Forms.PictureBox picJc;
        private System.Windows.Forms.ProgressBar processBar;
        private System.Windows.Forms.Button btnJc;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panIndex;
        private System.Windows.Forms.PictureBox picIndex;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label labJc;
        private System.Windows.Forms.PictureBox pictureBox1;
    }
}
