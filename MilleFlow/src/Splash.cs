/*
 * Shows the MILLE resource image on a borderless, centred form, where Load starts a one-second
 * timer whose first tick stops it and closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MilleFlow
{
    /// <summary>
    /// Shows the program's picture while the menus load, and closes itself after a second.
    /// </summary>
    public class Splash : Form
    {
        private PictureBox picLogo;
        private Timer tmrChiudi;

        public Splash()
        {
            InitializeComponent();
            picLogo.Image = Properties.Resources.MILLE;
        }

        private void tmrChiudi_Tick(object sender, EventArgs e)
        {
            tmrChiudi.Stop();
            Close();
        }

        private void InitializeComponent()
        {
            this.picLogo = new PictureBox();
            this.tmrChiudi = new Timer();
            this.SuspendLayout();
            this.picLogo.Dock = DockStyle.Fill;
            this.picLogo.SizeMode = PictureBoxSizeMode.Zoom;
            this.tmrChiudi.Interval = 1000;
            this.tmrChiudi.Tick += new EventHandler(this.tmrChiudi_Tick);
            this.ClientSize = new Size(300, 150);
            this.Controls.Add(this.picLogo);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "Splash";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "MilleFlow";
            this.Load += (sender, e) => this.tmrChiudi.Start();
            this.ResumeLayout(false);
        }
    }
}
