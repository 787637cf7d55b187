namespace MilleFlow.Cyvinia
{
    partial class frmCredenzialiCyvinia
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button BtnOk;
        private System.Windows.Forms.Label lblTitolo;
        private System.Windows.Forms.TextBox TxtUsername;
        private System.Windows.Forms.Label lblUsername;
        private System.Windows.Forms.TextBox TxtPwd;
        private System.Windows.Forms.Label lblPwd;
        private System.Windows.Forms.Button BtnAnnulla;
        private System.Windows.Forms.CheckBox chkShowPassword;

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
            this.BtnOk = new System.Windows.Forms.Button();
            this.lblTitolo = new System.Windows.Forms.Label();
            this.TxtUsername = new System.Windows.Forms.TextBox();
            this.lblUsername = new System.Windows.Forms.Label();
            this.TxtPwd = new System.Windows.Forms.TextBox();
            this.lblPwd = new System.Windows.Forms.Label();
            this.BtnAnnulla = new System.Windows.Forms.Button();
            this.chkShowPassword = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // BtnOk
            // 
            this.BtnOk.Location = new System.Drawing.Point(207, 152);
            this.BtnOk.Name = "BtnOk";
            this.BtnOk.Size = new System.Drawing.Size(75, 23);
            this.BtnOk.TabIndex = 0;
            this.BtnOk.Text = "OK";
            this.BtnOk.UseVisualStyleBackColor = true;
            this.BtnOk.Click += new System.EventHandler(this.BtnOk_Click);
            // 
            // lblTitolo
            // 
            this.lblTitolo.AutoSize = true;
            this.lblTitolo.Location = new System.Drawing.Point(12, 18);
            this.lblTitolo.Name = "lblTitolo";
            this.lblTitolo.Size = new System.Drawing.Size(323, 16);
            this.lblTitolo.TabIndex = 1;
            this.lblTitolo.Text = "Credenziali";
            // 
            // TxtUsername
            // 
            this.TxtUsername.Location = new System.Drawing.Point(120, 51);
            this.TxtUsername.Name = "TxtUsername";
            this.TxtUsername.Size = new System.Drawing.Size(182, 22);
            this.TxtUsername.TabIndex = 2;
            // 
            // lblUsername
            // 
            this.lblUsername.AutoSize = true;
            this.lblUsername.Location = new System.Drawing.Point(30, 54);
            this.lblUsername.Name = "lblUsername";
            this.lblUsername.Size = new System.Drawing.Size(71, 16);
            this.lblUsername.TabIndex = 3;
            this.lblUsername.Text = "Username";
            // 
            // TxtPwd
            // 
            this.TxtPwd.Location = new System.Drawing.Point(120, 87);
            this.TxtPwd.Name = "TxtPwd";
            this.TxtPwd.Size = new System.Drawing.Size(182, 22);
            this.TxtPwd.TabIndex = 4;
            this.TxtPwd.UseSystemPasswordChar = true;
            // 
            // lblPwd
            // 
            this.lblPwd.AutoSize = true;
            this.lblPwd.Location = new System.Drawing.Point(30, 90);
            this.lblPwd.Name = "lblPwd";
            this.lblPwd.Size = new System.Drawing.Size(68, 16);
            this.lblPwd.TabIndex = 5;
            this.lblPwd.Text = "Password";
            // 
            // BtnAnnulla
            // 
            this.BtnAnnulla.Location = new System.Drawing.Point(60, 152);
            this.BtnAnnulla.Name = "BtnAnnulla";
            this.BtnAnnulla.Size = new System.Drawing.Size(75, 23);
            this.BtnAnnulla.TabIndex = 6;
            this.BtnAnnulla.Text = "Annulla";
            this.BtnAnnulla.UseVisualStyleBackColor = true;
            this.BtnAnnulla.Click += new System.EventHandler(this.BtnAnnulla_Click);
            // 
            // chkShowPassword
            // 
            this.chkShowPassword.AutoSize = true;
            this.chkShowPassword.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkShowPassword.Location = new System.Drawing.Point(129, 115);
            this.chkShowPassword.Name = "chkShowPassword";
            this.chkShowPassword.Size = new System.Drawing.Size(120, 19);
            this.chkShowPassword.TabIndex = 7;
            this.chkShowPassword.Text = "Mostra password";
            this.chkShowPassword.UseVisualStyleBackColor = true;
            this.chkShowPassword.CheckedChanged += new System.EventHandler(this.chkShowPassword_CheckedChanged);
            // 
            // frmCredenzialiCyvinia
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(352, 187);
            this.Controls.Add(this.chkShowPassword);
            this.Controls.Add(this.BtnAnnulla);
            this.Controls.Add(this.lblPwd);
            this.Controls.Add(this.TxtPwd);
            this.Controls.Add(this.lblUsername);
            this.Controls.Add(this.TxtUsername);
            this.Controls.Add(this.lblTitolo);
            this.Controls.Add(this.BtnOk);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCredenzialiCyvinia";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Credenziali";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
