namespace JalteNor
{
    partial class MsgVersionForm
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
            this.picMsg = new System.Windows.Forms.PictureBox();
            this.labMsg = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.picMsg)).BeginInit();
            this.SuspendLayout();
            // 
            // picMsg
            // 
            this.picMsg.Image = global::JalteNor.Properties.Resources.right;
            this.picMsg.Location = new System.Drawing.Point(30, 30);
            this.picMsg.Name = "picMsg";
            this.picMsg.Size = new System.Drawing.Size(48, 48);
            this.picMsg.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picMsg.TabIndex = 0;
            this.picMsg.TabStop = false;
            // 
            // labMsg
            // 
            this.labMsg.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labMsg.Location = new System.Drawing.Point(90, 20);
            this.labMsg.Name = "labMsg";
            this.labMsg.Size = new System.Drawing.Size(270, 70);
            this.labMsg.TabIndex = 1;
            this.labMsg.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(150, 105);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(90, 30);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "确定";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // MsgVersionForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(390, 150);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.labMsg);
            this.Controls.Add(this.picMsg);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MsgVersionForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "版本检测";
            ((System.ComponentModel.ISupportInitialize)(this.picMsg)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.PictureBox picMsg;
        private System.Windows.Forms.Label labMsg;
        private System.Windows.Forms.Button btnOk;
    }
}
