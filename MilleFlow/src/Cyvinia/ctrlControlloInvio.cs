/*
 * A screen that runs a patient search on the UI thread while a wait dialog is shown, and fills the
 * patient grid through a BindingSource. Each change of the current patient reloads two grids from
 * a CyviniaManager that is created on first use and kept. Deleting a recorded service asks for
 * confirmation, sends the delete, then always reloads both grids so they match the service.
 * Initialize must be called before any search, because the search reads the doctor and logic
 * object it stores.
 */
using log4net;
using MilleFlow.Cyvinia.Strutture;
using MilleFlow.Cyvinia.Web;
using MilleFlow.Utilita;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace MilleFlow.Cyvinia
{
    /// <summary>
    /// Controlli Prescrizioni: finds one of the doctor's patients by surname and name or by fiscal
    /// code, shows the services the regional service authorises for the period and those it has
    /// recorded, and deletes a recorded one.
    /// </summary>
    public class ctrlControlloInvio : UserControl
    {
        private readonly ILog log = LogManager.GetLogger(typeof(ctrlControlloInvio));
        private Beans.IUser medico;
        private CyviniaLogica logica;
        /// <summary>
        /// Null until the first patient is shown; it is created again after Initialize, or whenever
        /// it reports it is not initialised.
        /// </summary>
        private CyviniaManager manager;
        private PleaseWaitDlg pleaseWaitDlg;

        private Panel pnlTitolo;
        private Label lblTitolo;
        private Button cmdChiudi;
        private Panel pnlFiltri;
        private Label lblCognome;
        private TextBox txtCognome;
        private Label lblNome;
        private TextBox txtNome;
        private Label lblCodiceFiscale;
        private TextBox txtCodiceFiscale;
        private Button cmdCerca;
        private Label lblDal;
        private DateTimePicker dtpDal;
        private Label lblAl;
        private DateTimePicker dtpFino;
        private Button cmdElimina;
        private DataGridView dtgPazienti;
        private DataGridView dtgAutorizzate;
        private DataGridView dtgRegistrate;
        private BindingSource bsPazienti;

        public ctrlControlloInvio()
        {
            InitializeComponent();
            this.Dock = DockStyle.Fill;
            this.Visible = false;
        }

        public void Initialize(Beans.IUser medico, CyviniaLogica logica)
        {
            this.medico = medico;
            this.logica = logica;
            // Clearing the manager makes the next load build one for the new doctor instead of
            // reusing the previous doctor's manager.
            this.manager = null;
        }

        /// <summary>Authorisations are looked up over the current year.</summary>
        private void ctrlControlloInvio_Load(object sender, EventArgs e)
        {
            dtpDal.Value = new DateTime(DateTime.Today.Year, 1, 1);
            dtpFino.Value = new DateTime(DateTime.Today.Year, 12, 31);
            // Stays disabled until a patient with at least one recorded service has been loaded.
            cmdElimina.Enabled = false;
        }

        private void cmdCerca_Click(object sender, EventArgs e)
        {
            // The thread is started before the dialog is created. Its Invoke can only run once
            // ShowDialog's message loop pumps, and by then pleaseWaitDlg has been assigned.
            Thread thread = new Thread(Cerca);
            thread.IsBackground = true;
            thread.Start();
            pleaseWaitDlg = new PleaseWaitDlg();
            pleaseWaitDlg.ShowDialog();
        }

        private void Cerca()
        {
            if (this.InvokeRequired)
            {
                // The search body runs on the UI thread; the background thread only hands it over
                // and returns.
                this.Invoke(new MethodInvoker(Cerca));
                return;
            }
            List<Beans.Paziente> trovati = null;
            try
            {
                // Blank boxes are sent as empty strings, and the fiscal code is upper-cased before
                // the search.
                trovati = logica.SearchPatient(medico.IdMw.IdStr, txtCognome.Text.Trim(), txtNome.Text.Trim(), txtCodiceFiscale.Text.Trim().ToUpperInvariant());
                bsPazienti.Position = Math.Min(bsPazienti.Position, trovati == null ? 0 : trovati.Count - 1);
                bsPazienti.DataSource = trovati ?? new List<Beans.Paziente>();
                bsPazienti.ResetBindings(false);
            }
            catch (Exception ex)
            {
                log.Error(this, ex);
            }
            finally
            {
                // Closes the wait dialog on success and on failure alike.
                pleaseWaitDlg.ShouldCloseNow = true;
            }
            // Also reached after an exception, because trovati is then still null, so a failed
            // search shows the same message as an empty one.
            if (trovati == null || trovati.Count == 0)
            {
                MessageBox.Show("Nessun paziente trovato", "Controlli Prescrizioni", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void bsPazienti_CurrentChanged(object sender, EventArgs e)
        {
            CaricaPrestazioni();
        }

        /// <summary>
        /// Asks the regional service for the selected patient's authorised and recorded services;
        /// the manager is set up on first use, and its own messages tell what is missing.
        /// </summary>
        private void CaricaPrestazioni()
        {
            Beans.Paziente paziente = bsPazienti.Current as Beans.Paziente;
            dtgAutorizzate.DataSource = null;
            dtgRegistrate.DataSource = null;
            cmdElimina.Enabled = false;
            if (paziente == null)
            {
                return;
            }
            try
            {
                if (manager == null || !manager.IsInizializzato())
                {
                    // A fresh manager is built and initialised when none exists or the current one
                    // reports it is not initialised.
                    manager = new CyviniaManager(medico, logica);
                    manager.Inizializza();
                }
                // Authorised services use the chosen period, with times removed. Recorded services
                // are always asked for as of today.
                dtgAutorizzate.DataSource = manager.GetPrestazioniRendicontabili(paziente.CodiceFiscale, dtpDal.Value.Date, dtpFino.Value.Date);
                List<GetResultCyvinia> registrate = manager.GetPrestazioniPaziente(paziente.CodiceFiscale, DateTime.Today);
                dtgRegistrate.DataSource = registrate;
                // Delete is possible only when the recorded list is not empty.
                cmdElimina.Enabled = registrate != null && registrate.Count > 0;
            }
            catch (Exception ex)
            {
                log.Error(this, ex);
                MessageBox.Show(ex.Message, "Controlli Prescrizioni", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void cmdElimina_Click(object sender, EventArgs e)
        {
            Beans.Paziente paziente = bsPazienti.Current as Beans.Paziente;
            GetResultCyvinia prestazione = dtgRegistrate.CurrentRow == null ? null : dtgRegistrate.CurrentRow.DataBoundItem as GetResultCyvinia;
            // Returns quietly when no patient is selected or no recorded row is current.
            if (paziente == null || prestazione == null)
            {
                return;
            }
            if (MessageBox.Show("Eliminare la prestazione " + prestazione.DES + " del " + prestazione.DATA_VISITA + "?", "Controlli Prescrizioni",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                Elimina(paziente, prestazione);
            }
        }

        private void Elimina(Beans.Paziente paziente, GetResultCyvinia prestazione)
        {
            try
            {
                // DATA_VISITA must be day/month/four-digit year. Any other form throws
                // FormatException, which the catch below reports.
                DateTime data = DateTime.ParseExact(prestazione.DATA_VISITA, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                if (!manager.DeletePrestazioni(paziente.CodiceFiscale, prestazione.ID_PRESTAZIONE, data))
                {
                    MessageBox.Show("Cancellazione non riuscita", "Controlli Prescrizioni", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            catch (Exception ex)
            {
                log.Error(this, ex);
                MessageBox.Show(ex.Message, "Controlli Prescrizioni", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Reloads after success, refusal or exception, so the grids always show what the
            // service now holds.
            CaricaPrestazioni();
        }

        private void cmdChiudi_Click(object sender, EventArgs e)
        {
            this.Visible = false;
        }

        private void InitializeComponent()
        {
            this.pnlTitolo = new Panel();
            this.lblTitolo = new Label();
            this.cmdChiudi = new Button();
            this.pnlFiltri = new Panel();
            this.lblCognome = new Label();
            this.txtCognome = new TextBox();
            this.lblNome = new Label();
            this.txtNome = new TextBox();
            this.lblCodiceFiscale = new Label();
            this.txtCodiceFiscale = new TextBox();
            this.cmdCerca = new Button();
            this.lblDal = new Label();
            this.dtpDal = new DateTimePicker();
            this.lblAl = new Label();
            this.dtpFino = new DateTimePicker();
            this.cmdElimina = new Button();
            this.dtgPazienti = new DataGridView();
            this.dtgAutorizzate = new DataGridView();
            this.dtgRegistrate = new DataGridView();
            this.bsPazienti = new BindingSource();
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
            this.lblTitolo.Text = "Controlli Prescrizioni";
            this.lblTitolo.TextAlign = ContentAlignment.MiddleCenter;
            this.pnlFiltri.Controls.AddRange(new Control[] { this.lblCognome, this.txtCognome, this.lblNome, this.txtNome, this.lblCodiceFiscale, this.txtCodiceFiscale,
                this.cmdCerca, this.lblDal, this.dtpDal, this.lblAl, this.dtpFino, this.cmdElimina });
            this.pnlFiltri.Dock = DockStyle.Top;
            this.pnlFiltri.Size = new Size(710, 64);
            this.lblCognome.Location = new Point(8, 10);
            this.lblCognome.Size = new Size(60, 17);
            this.lblCognome.Text = "Cognome";
            this.txtCognome.Location = new Point(70, 7);
            this.txtCognome.Size = new Size(120, 22);
            this.lblNome.Location = new Point(196, 10);
            this.lblNome.Size = new Size(45, 17);
            this.lblNome.Text = "Nome";
            this.txtNome.Location = new Point(243, 7);
            this.txtNome.Size = new Size(110, 22);
            this.lblCodiceFiscale.Location = new Point(359, 10);
            this.lblCodiceFiscale.Size = new Size(30, 17);
            this.lblCodiceFiscale.Text = "CF";
            this.txtCodiceFiscale.Location = new Point(391, 7);
            this.txtCodiceFiscale.Size = new Size(150, 22);
            this.cmdCerca.Location = new Point(550, 6);
            this.cmdCerca.Size = new Size(75, 23);
            this.cmdCerca.Text = "Cerca";
            this.cmdCerca.Click += new EventHandler(this.cmdCerca_Click);
            this.lblDal.Location = new Point(8, 38);
            this.lblDal.Size = new Size(26, 17);
            this.lblDal.Text = "dal";
            this.dtpDal.CustomFormat = "dd/MM/yyyy";
            this.dtpDal.Format = DateTimePickerFormat.Custom;
            this.dtpDal.Location = new Point(34, 35);
            this.dtpDal.Size = new Size(100, 22);
            this.lblAl.Location = new Point(139, 38);
            this.lblAl.Size = new Size(18, 17);
            this.lblAl.Text = "al";
            this.dtpFino.CustomFormat = "dd/MM/yyyy";
            this.dtpFino.Format = DateTimePickerFormat.Custom;
            this.dtpFino.Location = new Point(158, 35);
            this.dtpFino.Size = new Size(100, 22);
            this.cmdElimina.Location = new Point(550, 34);
            this.cmdElimina.Size = new Size(75, 23);
            this.cmdElimina.Text = "Elimina";
            this.cmdElimina.Click += new EventHandler(this.cmdElimina_Click);
            this.dtgPazienti.AllowUserToAddRows = false;
            this.dtgPazienti.AutoGenerateColumns = false;
            this.dtgPazienti.Columns.Add(Griglie.Colonna("Cognome", "Cognome"));
            this.dtgPazienti.Columns.Add(Griglie.Colonna("Nome", "Nome"));
            this.dtgPazienti.Columns.Add(Griglie.Colonna("CodiceFiscale", "Codice Fiscale"));
            this.dtgPazienti.DataSource = this.bsPazienti;
            this.dtgPazienti.Dock = DockStyle.Top;
            this.dtgPazienti.ReadOnly = true;
            this.dtgPazienti.RowHeadersVisible = false;
            this.dtgPazienti.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dtgPazienti.Size = new Size(710, 110);
            this.dtgAutorizzate.AllowUserToAddRows = false;
            this.dtgAutorizzate.AutoGenerateColumns = false;
            this.dtgAutorizzate.Columns.Add(Griglie.Colonna("COD", "Autorizzata"));
            this.dtgAutorizzate.Columns.Add(Griglie.Colonna("DESCRIZIONE", "Descrizione"));
            this.dtgAutorizzate.Columns.Add(Griglie.Colonna("D_INIZIO", "Dal"));
            this.dtgAutorizzate.Columns.Add(Griglie.Colonna("D_FINE", "Al"));
            this.dtgAutorizzate.Dock = DockStyle.Top;
            this.dtgAutorizzate.ReadOnly = true;
            this.dtgAutorizzate.RowHeadersVisible = false;
            this.dtgAutorizzate.Size = new Size(710, 110);
            this.dtgRegistrate.AllowUserToAddRows = false;
            this.dtgRegistrate.AutoGenerateColumns = false;
            this.dtgRegistrate.Columns.Add(Griglie.Colonna("DATA_VISITA", "Registrata il"));
            this.dtgRegistrate.Columns.Add(Griglie.Colonna("COD", "Codice"));
            this.dtgRegistrate.Columns.Add(Griglie.Colonna("DES", "Descrizione"));
            this.dtgRegistrate.Dock = DockStyle.Fill;
            this.dtgRegistrate.ReadOnly = true;
            this.dtgRegistrate.RowHeadersVisible = false;
            this.dtgRegistrate.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.bsPazienti.DataSource = typeof(Beans.Paziente);
            this.bsPazienti.CurrentChanged += new EventHandler(this.bsPazienti_CurrentChanged);
            this.Controls.Add(this.dtgRegistrate);
            this.Controls.Add(this.dtgAutorizzate);
            this.Controls.Add(this.dtgPazienti);
            this.Controls.Add(this.pnlFiltri);
            this.Controls.Add(this.pnlTitolo);
            this.Name = "ctrlControlloInvio";
            this.Size = new Size(710, 453);
            this.Load += new EventHandler(this.ctrlControlloInvio_Load);
            this.ResumeLayout(false);
        }
    }
}
