/*
 * Passes the typed credentials to the host connector's Autentica. A user found is stored in
 * Globals.User before the dialog closes with OK, while a null result or any exception only writes
 * its reason in the red label.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Beans;

namespace MilleFlow
{
    /// <summary>
    /// Asks for the practice user and password, prefilled from the command line. OK checks the pair
    /// against the host's users and keeps the dialog open while it is wrong; Annulla gives up.
    /// </summary>
    public class Login : Form
    {
        private Label lblUsername;
        private TextBox txtUsername;
        private Label lblPassword;
        private TextBox txtPassword;
        private Label lblErrore;
        private Button btnOk;
        private Button btnAnnulla;

        public Login(string username, string password)
        {
            InitializeComponent();
            txtUsername.Text = username;
            txtPassword.Text = password;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // A connector of another type, or none, throws here, and the catch shows the
                // message.
                IUser utente = ((DAO.Sylenor.Millewin)Globals.Millewin).Autentica(txtUsername.Text, txtPassword.Text);
                if (utente == null)
                {
                    lblErrore.Text = "Utente o password non validi";
                    return;
                }
                Globals.User = utente;
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                lblErrore.Text = ex.Message;
            }
        }

        /// <summary>
        /// Enter runs OK. Esc or Annulla closes a modal dialog with Cancel and needs no handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblUsername = new Label();
            this.txtUsername = new TextBox();
            this.lblPassword = new Label();
            this.txtPassword = new TextBox();
            this.lblErrore = new Label();
            this.btnOk = new Button();
            this.btnAnnulla = new Button();
            this.SuspendLayout();
            this.lblUsername.Location = new Point(12, 15);
            this.lblUsername.Size = new Size(80, 20);
            this.lblUsername.Text = "Utente";
            this.txtUsername.Location = new Point(100, 12);
            this.txtUsername.Name = "txtUsername";
            this.txtUsername.Size = new Size(180, 20);
            this.lblPassword.Location = new Point(12, 45);
            this.lblPassword.Size = new Size(80, 20);
            this.lblPassword.Text = "Password";
            this.txtPassword.Location = new Point(100, 42);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new Size(180, 20);
            this.txtPassword.UseSystemPasswordChar = true;
            this.lblErrore.ForeColor = Color.DarkRed;
            this.lblErrore.Location = new Point(12, 72);
            this.lblErrore.Name = "lblErrore";
            this.lblErrore.Size = new Size(268, 20);
            this.btnOk.Location = new Point(124, 98);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 23);
            this.btnOk.Text = "OK";
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            this.btnAnnulla.DialogResult = DialogResult.Cancel;
            this.btnAnnulla.Location = new Point(205, 98);
            this.btnAnnulla.Name = "btnAnnulla";
            this.btnAnnulla.Size = new Size(75, 23);
            this.btnAnnulla.Text = "Annulla";
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnAnnulla;
            this.ClientSize = new Size(292, 133);
            this.Controls.AddRange(new Control[] { this.lblUsername, this.txtUsername, this.lblPassword, this.txtPassword, this.lblErrore, this.btnOk, this.btnAnnulla });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Login";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "MilleFlow - Accesso";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
