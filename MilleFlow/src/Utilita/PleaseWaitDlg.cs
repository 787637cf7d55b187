using System;
using System.Drawing;
using System.Windows.Forms;

namespace MilleFlow.Utilita
{
    /// <summary>
    /// A modal "please wait" window shown while a screen loads its data on another thread; it closes
    /// itself once ShouldCloseNow is set.
    /// </summary>
    public class PleaseWaitDlg : Form
    {
        private Label lblAttesa;
        private ProgressBar prgAttesa;
        private Timer tmrControllo;
        private volatile bool shouldCloseNow;

        public PleaseWaitDlg()
        {
            InitializeComponent();
        }

        public bool ShouldCloseNow
        {
            get { return shouldCloseNow; }
            set { shouldCloseNow = value; }
        }

        private void tmrControllo_Tick(object sender, EventArgs e)
        {
            // A message box shown before the window closes runs its own loop, where Close does
            // nothing: the timer goes on until the window really is closed.
            if (shouldCloseNow && Visible)
            {
                Close();
            }
        }

        private void InitializeComponent()
        {
            this.lblAttesa = new Label();
            this.prgAttesa = new ProgressBar();
            this.tmrControllo = new Timer();
            this.SuspendLayout();
            this.lblAttesa.Location = new Point(12, 12);
            this.lblAttesa.Size = new Size(260, 20);
            this.lblAttesa.Text = "Attendere prego...";
            this.lblAttesa.TextAlign = ContentAlignment.MiddleCenter;
            this.prgAttesa.Location = new Point(12, 40);
            this.prgAttesa.Size = new Size(260, 18);
            this.prgAttesa.Style = ProgressBarStyle.Marquee;
            this.tmrControllo.Interval = 100;
            this.tmrControllo.Tick += new EventHandler(this.tmrControllo_Tick);
            this.ClientSize = new Size(284, 70);
            this.ControlBox = false;
            this.Controls.Add(this.lblAttesa);
            this.Controls.Add(this.prgAttesa);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "PleaseWaitDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "MilleFlow";
            this.Load += (sender, e) => this.tmrControllo.Start();
            this.FormClosed += (sender, e) => this.tmrControllo.Stop();
            this.ResumeLayout(false);
        }
    }
}
