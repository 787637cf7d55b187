/*
 * Lets the user pick a date range, turns the doctor's prescriptions in that range into panoramic
 * lines, shows them one a row in a read-only monospaced box, and writes the same lines to a file
 * in a chosen folder. SetMedico must supply the doctor before extraction, since Estrai reads
 * medico. The click handler starts a background thread and then blocks in a modal wait dialog;
 * that thread hands the work back to the UI thread, which fills panoramiche for a later export.
 */
using Beans;
using log4net;
using MilleFlow.Galvevia.Manager;
using MilleFlow.Galvevia.StruttureDati;
using MilleFlow.Utilita;
using Millennium.Millewin.Contract;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace MilleFlow.Galvevia
{
    /// <summary>
    /// Stampa Estrazione: the doctor's SSR prescriptions of a period as panoramic lines, two drugs
    /// a line, shown and written to a file.
    /// </summary>
    public class ctrlFarmaci : UserControl
    {
        private readonly ILog log = LogManager.GetLogger(typeof(ctrlFarmaci));
        private IUser medico;
        private PleaseWaitDlg pleaseWaitDlg;
        /// <summary>
        /// Result of the last successful extraction; the export writes this list, not a fresh
        /// query, so changing the dates without extracting again exports the earlier period.
        /// </summary>
        private List<Panoramica> panoramiche = new List<Panoramica>();
        private readonly ManagerPipp managerPipp = new ManagerPipp();

        private Panel pnlTitolo;
        private Label lblTitolo;
        private Button cmdChiudi;
        private Panel pnlFiltri;
        private Label lblDal;
        private DateTimePicker dtpDal;
        private Label lblAl;
        private DateTimePicker dtpFino;
        private Button cmdEstrai;
        private Button cmdEsporta;
        private TextBox txtRighe;

        public ctrlFarmaci()
        {
            InitializeComponent();
            this.Dock = DockStyle.Fill;
            this.Visible = false;
        }

        public void SetMedico(IUser medico, IMillewin mwin)
        {
            this.medico = medico;
        }

        /// <summary>Opens on the whole previous month.</summary>
        private void ctrlFarmaci_Load(object sender, EventArgs e)
        {
            DateTime inizio = DateTime.Today.GetFirstDayOfMonth().AddMonths(-1);
            dtpDal.Value = inizio;
            dtpFino.Value = inizio.GetLastDayOfMonth();
            cmdEsporta.Enabled = false;
        }

        private void cmdEstrai_Click(object sender, EventArgs e)
        {
            Thread thread = new Thread(Estrai);
            thread.IsBackground = true;
            thread.Start();
            // The dialog is assigned before ShowDialog starts pumping messages, and Estrai's
            // Invoke can only run on the UI thread once that modal loop pumps, so pleaseWaitDlg is
            // set by the time the finally block reads it.
            pleaseWaitDlg = new PleaseWaitDlg();
            pleaseWaitDlg.ShowDialog();
        }

        private void Estrai()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(Estrai));
                return;
            }
            try
            {
                LogicaImpegnative logica = new LogicaImpegnative();
                // Both dates are cut to midnight with .Date, so the pickers' time part plays no
                // role; if this throws, panoramiche and the Esporta button keep their previous
                // state.
                panoramiche = logica.GetPanoramiche(logica.GetImpegnative(medico, dtpDal.Value.Date, dtpFino.Value.Date));
                txtRighe.Lines = panoramiche.Select(p => p.GetString()).ToArray();
                cmdEsporta.Enabled = panoramiche.Count > 0;
            }
            catch (Exception ex)
            {
                log.Error(this, ex);
            }
            finally
            {
                // Placed in finally so the modal wait dialog is released even when extraction
                // fails.
                pleaseWaitDlg.ShouldCloseNow = true;
            }
        }

        private void cmdEsporta_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    EsportaImpegnative(Path.Combine(dlg.SelectedPath, "IMPEGNATIVE_SSR.txt"));
                }
            }
        }

        /// <summary>One panoramic line a row; an earlier file of the same name is kept as a backup.</summary>
        private void EsportaImpegnative(string path)
        {
            try
            {
                // Lines are joined with Environment.NewLine and none after the last, giving the
                // same text shown in txtRighe.
                managerPipp.CreaReportImpegnative(path, string.Join(Environment.NewLine, panoramiche.Select(p => p.GetString())));
                MessageBox.Show("Estrazione versata in " + path, "Stampa Estrazione", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch (Exception ex)
            {
                log.Error(this, ex);
                MessageBox.Show(ex.Message, "Stampa Estrazione", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        private void cmdChiudi_Click(object sender, EventArgs e)
        {
            this.Visible = false;
        }

        /// <summary>
        /// Docked controls are laid out from the last added to the first, so the title panel takes
        /// the top edge, the filter panel sits under it and txtRighe fills the rest; changing the
        /// Add order changes the stacking.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlTitolo = new Panel();
            this.lblTitolo = new Label();
            this.cmdChiudi = new Button();
            this.pnlFiltri = new Panel();
            this.lblDal = new Label();
            this.dtpDal = new DateTimePicker();
            this.lblAl = new Label();
            this.dtpFino = new DateTimePicker();
            this.cmdEstrai = new Button();
            this.cmdEsporta = new Button();
            this.txtRighe = new TextBox();
            this.SuspendLayout();
            this.pnlTitolo.BackColor = SystemColors.InactiveBorder;
            this.pnlTitolo.Controls.Add(this.cmdChiudi);
            this.pnlTitolo.Controls.Add(this.lblTitolo);
            this.pnlTitolo.Dock = DockStyle.Top;
            this.pnlTitolo.Size = new Size(710, 28);
            this.cmdChiudi.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.cmdChiudi.FlatStyle = FlatStyle.Flat;
            this.cmdChiudi.Location = new Point(680, 0);
            this.cmdChiudi.Size = new Size(30, 28);
            this.cmdChiudi.Text = "X";
            this.cmdChiudi.Click += new EventHandler(this.cmdChiudi_Click);
            this.lblTitolo.Dock = DockStyle.Fill;
            this.lblTitolo.Text = "Stampa Estrazione";
            this.lblTitolo.TextAlign = ContentAlignment.MiddleCenter;
            this.pnlFiltri.Controls.AddRange(new Control[] { this.lblDal, this.dtpDal, this.lblAl, this.dtpFino, this.cmdEstrai, this.cmdEsporta });
            this.pnlFiltri.Dock = DockStyle.Top;
            this.pnlFiltri.Size = new Size(710, 40);
            this.lblDal.Location = new Point(8, 12);
            this.lblDal.Size = new Size(26, 17);
            this.lblDal.Text = "dal";
            this.dtpDal.CustomFormat = "dd/MM/yyyy";
            this.dtpDal.Format = DateTimePickerFormat.Custom;
            this.dtpDal.Location = new Point(34, 9);
            this.dtpDal.Size = new Size(100, 22);
            this.lblAl.Location = new Point(139, 12);
            this.lblAl.Size = new Size(18, 17);
            this.lblAl.Text = "al";
            this.dtpFino.CustomFormat = "dd/MM/yyyy";
            this.dtpFino.Format = DateTimePickerFormat.Custom;
            this.dtpFino.Location = new Point(158, 9);
            this.dtpFino.Size = new Size(100, 22);
            this.cmdEstrai.Location = new Point(270, 8);
            this.cmdEstrai.Size = new Size(100, 23);
            this.cmdEstrai.Text = "Estrai";
            this.cmdEstrai.Click += new EventHandler(this.cmdEstrai_Click);
            this.cmdEsporta.Location = new Point(376, 8);
            this.cmdEsporta.Size = new Size(100, 23);
            this.cmdEsporta.Text = "Esporta";
            this.cmdEsporta.Click += new EventHandler(this.cmdEsporta_Click);
            this.txtRighe.Dock = DockStyle.Fill;
            this.txtRighe.Font = new Font(FontFamily.GenericMonospace, 9F);
            this.txtRighe.Multiline = true;
            this.txtRighe.ReadOnly = true;
            this.txtRighe.ScrollBars = ScrollBars.Both;
            this.txtRighe.WordWrap = false;
            this.Controls.Add(this.txtRighe);
            this.Controls.Add(this.pnlFiltri);
            this.Controls.Add(this.pnlTitolo);
            this.Name = "ctrlFarmaci";
            this.Size = new Size(710, 453);
            this.Load += new EventHandler(this.ctrlFarmaci_Load);
            this.ResumeLayout(false);
        }
    }
}
