namespace ObriVex
{
    partial class LoadingForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoadingForm));
            this.progBarStatus = new System.Windows.Forms.ProgressBar();
            this.tProgress = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // progBarStatus
            // 
            this.progBarStatus.ForeColor = System.Drawing.Color.Blue;
            this.progBarStatus.Location = new System.Drawing.Point(-4, -2);
            this.progBarStatus.Name = "progBarStatus";
            this.progBarStatus.Size = new System.Drawing.Size(280, 21);
            this.progBarStatus.Step = 100;
            this.progBarStatus.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progBarStatus.TabIndex = 0;
            // 
            // tProgress
            // 
            this.tProgress.Tick += new System.EventHandler(this.tProgress_Tick);
            // 
            // LoadingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(275, 18);
            this.ControlBox = false;
            this.Controls.Add(this.progBarStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoadingForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "資料載入中 請稍候...";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.LoadingForm_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ProgressBar progBarStatus;
        private System.Windows.Forms.Timer tProgress;
    }
}
