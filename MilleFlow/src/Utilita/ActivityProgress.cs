/*
 * Wraps a message label and two progress bars whose maxima and values callers set directly. Each
 * update calls Refresh, so the change is painted at once instead of waiting for the message loop.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MilleFlow.Utilita
{
    /// <summary>
    /// Progress of a long job over two levels, e.g. patients (bar 1) and each patient's services
    /// (bar 2), with a message about the current item.
    /// </summary>
    public class ActivityProgress : Form
    {
        private Label lblMessaggio;
        private ProgressBar prgBar1;
        private ProgressBar prgBar2;

        public ActivityProgress()
        {
            InitializeComponent();
        }

        /// <summary>
        /// If the maximum is lowered below the current value, ProgressBar pulls the value down with
        /// it.
        /// </summary>
        public int ProgressBar_1_Max
        {
            get { return prgBar1.Maximum; }
            set { prgBar1.Maximum = value; }
        }

        public int ProgressBar_2_Max
        {
            get { return prgBar2.Maximum; }
            set { prgBar2.Maximum = value; }
        }

        /// <summary>
        /// Only the values and the message are cleared, so both maxima keep what callers set.
        /// </summary>
        public void Reset()
        {
            prgBar1.Value = 0;
            prgBar2.Value = 0;
            lblMessaggio.Text = string.Empty;
        }

        public void Set_message(string message)
        {
            lblMessaggio.Text = message;
            lblMessaggio.Refresh();
        }

        /// <summary>Moves bar 1 or bar 2 to value, never past its maximum.</summary>
        public void Perform_step(int bar, int value)
        {
            // Any number other than 1 selects bar 2, e.g. 0 or 3.
            ProgressBar progressBar = (bar == 1) ? prgBar1 : prgBar2;
            // Only the top is clamped: with Maximum 10, a value of 15 shows 10. A value below
            // Minimum (0 by default) is passed on, and the ProgressBar setter rejects it with
            // ArgumentOutOfRangeException.
            progressBar.Value = System.Math.Min(value, progressBar.Maximum);
            progressBar.Refresh();
        }

        private void InitializeComponent()
        {
            this.lblMessaggio = new Label();
            this.prgBar1 = new ProgressBar();
            this.prgBar2 = new ProgressBar();
            this.SuspendLayout();
            this.lblMessaggio.Location = new Point(12, 12);
            this.lblMessaggio.Size = new Size(360, 20);
            this.prgBar1.Location = new Point(12, 40);
            this.prgBar1.Size = new Size(360, 18);
            this.prgBar2.Location = new Point(12, 66);
            this.prgBar2.Size = new Size(360, 18);
            this.ClientSize = new Size(384, 96);
            this.ControlBox = false;
            this.Controls.AddRange(new Control[] { this.lblMessaggio, this.prgBar1, this.prgBar2 });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "ActivityProgress";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "MilleFlow";
            this.ResumeLayout(false);
        }
    }
}
