namespace IQUpdateGoing9
{
    partial class RebootPromptDlg
    {
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.btYes = new System.Windows.Forms.Button();
            this.btNo = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("新細明體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label1.Location = new System.Drawing.Point(23, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(360, 60);
            this.label1.TabIndex = 0;
            this.label1.Text = "更新完成，需要重新開機才能生效。\n是否要立即重新開機?";
            // 
            // btYes
            // 
            this.btYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.btYes.Font = new System.Drawing.Font("新細明體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.btYes.Location = new System.Drawing.Point(155, 90);
            this.btYes.Name = "btYes";
            this.btYes.Size = new System.Drawing.Size(111, 27);
            this.btYes.TabIndex = 1;
            this.btYes.Text = "立即重新開機";
            this.btYes.UseVisualStyleBackColor = true;
            // 
            // btNo
            // 
            this.btNo.DialogResult = System.Windows.Forms.DialogResult.No;
            this.btNo.Font = new System.Drawing.Font("新細明體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.btNo.Location = new System.Drawing.Point(272, 90);
            this.btNo.Name = "btNo";
            this.btNo.Size = new System.Drawing.Size(111, 27);
            this.btNo.TabIndex = 2;
            this.btNo.Text = "稍後";
            this.btNo.UseVisualStyleBackColor = true;
            // 
            // RebootPromptDlg
            // 
            this.AcceptButton = this.btYes;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btNo;
            this.ClientSize = new System.Drawing.Size(406, 132);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btYes);
            this.Controls.Add(this.btNo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RebootPromptDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "線上更新";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btYes;
        private System.Windows.Forms.Button btNo;
    }
}
