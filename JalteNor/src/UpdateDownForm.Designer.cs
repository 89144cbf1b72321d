namespace JalteNor
{
    partial class UpdateDownForm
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
            this.labDown = new System.Windows.Forms.Label();
            this.processBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // labDown
            // 
            this.labDown.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labDown.Location = new System.Drawing.Point(30, 25);
            this.labDown.Name = "labDown";
            this.labDown.Size = new System.Drawing.Size(330, 30);
            this.labDown.TabIndex = 0;
            this.labDown.Text = "正在下载新版本，请稍候……";
            this.labDown.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // processBar
            // 
            this.processBar.Location = new System.Drawing.Point(30, 70);
            this.processBar.Name = "processBar";
            this.processBar.Size = new System.Drawing.Size(330, 20);
            this.processBar.TabIndex = 1;
            // 
            // UpdateDownForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(390, 120);
            this.Controls.Add(this.processBar);
            this.Controls.Add(this.labDown);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateDownForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "版本更新";
            this.Shown += new System.EventHandler(this.UpdateDownForm_Shown);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Label labDown;
        private System.Windows.Forms.ProgressBar processBar;
    }
}
