namespace JalteNor.Main
{
    partial class UC_Home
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
            this.panNoKey = new System.Windows.Forms.Panel();
            this.labNoKey = new System.Windows.Forms.Label();
            this.picNoKey = new System.Windows.Forms.PictureBox();
            this.panKey = new System.Windows.Forms.Panel();
            this.labDriver = new System.Windows.Forms.Label();
            this.labKey = new System.Windows.Forms.Label();
            this.picKey = new System.Windows.Forms.PictureBox();
            this.panNoKey.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picNoKey)).BeginInit();
            this.panKey.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picKey)).BeginInit();
            this.SuspendLayout();
            // 
            // panNoKey
            // 
            this.panNoKey.BackColor = System.Drawing.Color.White;
            this.panNoKey.Controls.Add(this.labNoKey);
            this.panNoKey.Controls.Add(this.picNoKey);
            this.panNoKey.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panNoKey.Location = new System.Drawing.Point(0, 0);
            this.panNoKey.Name = "panNoKey";
            this.panNoKey.Size = new System.Drawing.Size(900, 460);
            this.panNoKey.TabIndex = 0;
            // 
            // labNoKey
            // 
            this.labNoKey.Font = new System.Drawing.Font("微软雅黑", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.labNoKey.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(90)))), ((int)(((byte)(90)))));
            this.labNoKey.Location = new System.Drawing.Point(0, 320);
            this.labNoKey.Name = "labNoKey";
            this.labNoKey.Size = new System.Drawing.Size(900, 30);
            this.labNoKey.TabIndex = 1;
            this.labNoKey.Text = "请插入您的UKey";
            this.labNoKey.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // picNoKey
            // 
            this.picNoKey.Image = global::JalteNor.Properties.Resources.检测无锁;
            this.picNoKey.Location = new System.Drawing.Point(350, 80);
            this.picNoKey.Name = "picNoKey";
            this.picNoKey.Size = new System.Drawing.Size(200, 200);
            this.picNoKey.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picNoKey.TabIndex = 0;
            this.picNoKey.TabStop = false;
            // 
            // panKey
            // 
            this.panKey.BackColor = System.Drawing.Color.White;
            this.panKey.Controls.Add(this.labDriver);
            this.panKey.Controls.Add(this.labKey);
            this.panKey.Controls.Add(this.picKey);
            this.panKey.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panKey.Location = new System.Drawing.Point(0, 0);
            this.panKey.Name = "panKey";
            this.panKey.Size = new System.Drawing.Size(900, 460);
            this.panKey.TabIndex = 1;
            // 
            // labDriver
            // 
            this.labDriver.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.labDriver.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(90)))), ((int)(((byte)(90)))));
            this.labDriver.Location = new System.Drawing.Point(0, 340);
            this.labDriver.Name = "labDriver";
            this.labDriver.Size = new System.Drawing.Size(900, 110);
            this.labDriver.TabIndex = 2;
            this.labDriver.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // labKey
            // 
            this.labKey.Font = new System.Drawing.Font("微软雅黑", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.labKey.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(61)))), ((int)(((byte)(189)))), ((int)(((byte)(125)))));
            this.labKey.Location = new System.Drawing.Point(0, 300);
            this.labKey.Name = "labKey";
            this.labKey.Size = new System.Drawing.Size(900, 30);
            this.labKey.TabIndex = 1;
            this.labKey.Text = "已检测到UKey";
            this.labKey.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // picKey
            // 
            this.picKey.Image = global::JalteNor.Properties.Resources.检测有锁;
            this.picKey.Location = new System.Drawing.Point(350, 80);
            this.picKey.Name = "picKey";
            this.picKey.Size = new System.Drawing.Size(200, 200);
            this.picKey.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picKey.TabIndex = 0;
            this.picKey.TabStop = false;
            // 
            // UC_Home
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panKey);
            this.Controls.Add(this.panNoKey);
            this.Name = "UC_Home";
            this.Size = new System.Drawing.Size(900, 460);
            this.panNoKey.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picNoKey)).EndInit();
            this.panKey.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picKey)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel panNoKey;
        private System.Windows.Forms.Label labNoKey;
        private System.Windows.Forms.PictureBox picNoKey;
        private System.Windows.Forms.Panel panKey;
        private System.Windows.Forms.Label labDriver;
        private System.Windows.Forms.Label labKey;
        private System.Windows.Forms.PictureBox picKey;
    }
}
