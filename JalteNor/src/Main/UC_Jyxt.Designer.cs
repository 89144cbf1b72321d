namespace JalteNor.Main
{
    partial class UC_Jyxt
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
            this.wbJyxt = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // wbJyxt
            // 
            this.wbJyxt.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wbJyxt.IsWebBrowserContextMenuEnabled = false;
            this.wbJyxt.Location = new System.Drawing.Point(0, 0);
            this.wbJyxt.MinimumSize = new System.Drawing.Size(20, 20);
            this.wbJyxt.Name = "wbJyxt";
            this.wbJyxt.ScrollBarsEnabled = false;
            this.wbJyxt.Size = new System.Drawing.Size(900, 460);
            this.wbJyxt.TabIndex = 0;
            // 
            // UC_Jyxt
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.wbJyxt);
            this.Name = "UC_Jyxt";
            this.Size = new System.Drawing.Size(900, 460);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.WebBrowser wbJyxt;
    }
}
