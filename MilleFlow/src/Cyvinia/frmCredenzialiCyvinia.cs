/*
 * Modal dialog for entering a username and password, optionally prefilled through the two-argument
 * constructor. OK copies both text boxes into the public fields and closes with DialogResult.OK;
 * Annulla closes with Cancel and leaves the fields unset. The checkbox toggles password masking.
 */
using System;
using System.Windows.Forms;

namespace MilleFlow.Cyvinia
{
    public partial class frmCredenzialiCyvinia : Form
    {
        public string Username;
        public string Pwd;

        public frmCredenzialiCyvinia()
        {
            InitializeComponent();
        }

        public frmCredenzialiCyvinia(string username, string pwd)
        {
            InitializeComponent();
            TxtUsername.Text = username;
            TxtPwd.Text = pwd;
        }

        private void BtnOk_Click(Object o, EventArgs p)
        {
            Username = TxtUsername.Text;
            Pwd = TxtPwd.Text;
            // Callers should read Username and Pwd only after ShowDialog returns OK.
            DialogResult = DialogResult.OK;
            this.Close();
        }

        private void BtnAnnulla_Click(Object o, EventArgs p)
        {
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void chkShowPassword_CheckedChanged(object sender, EventArgs e)
        {
            if (chkShowPassword.Checked)
                TxtPwd.UseSystemPasswordChar = false;
            else
                TxtPwd.UseSystemPasswordChar = true;
        }
    }
}
