/*
 * Loads the doctor's PPIP for a period and an extraction option into a dictionary keyed by patient
 * id, plus the list of patients to show. The patient grid is bound to that list, and moving
 * through it shows the selected patient's PPIP from the dictionary. Sending and printing both work
 * on these two fields exactly as the last load left them. Loading runs on the UI thread behind a
 * wait dialog, and sending writes each outcome back through the logic object.
 */
using log4net;
using MilleFlow.Cyvinia.Strutture;
using MilleFlow.Cyvinia.Web;
using MilleFlow.Utilita;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace MilleFlow.Cyvinia
{
    /// <summary>
    /// Visualizza dati: the doctor's PPIP of a period by patient, for one extraction option (0 not
    /// yet sent, 1 sent, 2 sent without blocking errors, 3 sent with errors), sent to the regional
    /// service with the outcome stored on each PPIP, or printed.
    /// </summary>
    public class ctrlPPIP : UserControl
    {
        /// <summary>
        /// The same text marks success when an outcome is stored and is looked for when deciding
        /// what to skip, so a PPIP already sent correctly is never sent again.
        /// </summary>
        private const string ElaborazioneCorretta = "Elaborazione Corretta";

        private readonly ILog log = LogManager.GetLogger(typeof(ctrlPPIP));
        private Beans.IUser medico;
        private CyviniaLogica logica;
        private PleaseWaitDlg pleaseWaitDlg;
        /// <summary>
        /// Keyed by patient IdMw.IdStr, the key used in each lookup below.
        /// </summary>
        private Dictionary<string, List<Beans.PPIP>> ppipPazienti = new Dictionary<string, List<Beans.PPIP>>();
        private List<Beans.Paziente> pazienti = new List<Beans.Paziente>();

        private Panel pnlTitolo;
        private Label lblTitolo;
        private Button cmdChiudi;
        private Panel pnlFiltri;
        private Label lblDal;
        private DateTimePicker dtpDal;
        private Label lblAl;
        private DateTimePicker dtpFino;
        private ComboBox cboEstrazione;
        private Button cmdVisualizza;
        private Button cmdInvia;
        private Button cmdStampa;
        private DataGridView dtgPazienti;
        private DataGridView dtgPpip;
        private BindingSource bsPazienti;

        public ctrlPPIP()
        {
            InitializeComponent();
            this.Dock = DockStyle.Fill;
            this.Visible = false;
        }

        public void SetMedico(Beans.IUser medico, CyviniaLogica logica)
        {
            this.medico = medico;
            this.logica = logica;
        }

        /// <summary>Opens on the whole previous month and on the PPIP not yet sent.</summary>
        private void ctrlPPIP_Load(object sender, EventArgs e)
        {
            DateTime inizio = DateTime.Today.GetFirstDayOfMonth().AddMonths(-1);
            dtpDal.Value = inizio;
            dtpFino.Value = inizio.GetLastDayOfMonth();
            // The item order must stay as it is, because SelectedIndex is passed as the extraction
            // option: 0 not yet sent through 3 sent with errors.
            cboEstrazione.Items.AddRange(new object[] { "Da inviare", "Inviati", "Inviati senza errori bloccanti", "Inviati con errori" });
            cboEstrazione.SelectedIndex = 0;
            cmdInvia.Enabled = false;
            cmdStampa.Enabled = false;
        }

        private void cmdVisualizza_Click(object sender, EventArgs e)
        {
            // As in the patient search, the thread's Invoke runs only once ShowDialog pumps
            // messages, after pleaseWaitDlg is assigned.
            Thread thread = new Thread(Carica);
            thread.IsBackground = true;
            thread.Start();
            pleaseWaitDlg = new PleaseWaitDlg();
            pleaseWaitDlg.ShowDialog();
        }

        private void Carica()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(Carica));
                return;
            }
            try
            {
                ppipPazienti = logica.GetPazientiPpip(medico.IdMw.IdStr, dtpDal.Value.Date, dtpFino.Value.Date, cboEstrazione.SelectedIndex);
                // Only patients returned by this filter are shown and later sent, even when the
                // dictionary holds PPIP for others.
                pazienti = logica.CleanPazCorrettiCanBeSearched(ppipPazienti.Keys.ToList());
                bsPazienti.Position = Math.Min(bsPazienti.Position, pazienti.Count - 1);
                bsPazienti.DataSource = pazienti;
                bsPazienti.ResetBindings(false);
                // Send and Print are enabled only when at least one patient is listed.
                cmdInvia.Enabled = pazienti.Count > 0;
                cmdStampa.Enabled = pazienti.Count > 0;
            }
            catch (Exception ex)
            {
                // A failed load is only logged; the grids and buttons keep their previous state.
                log.Error(this, ex);
            }
            finally
            {
                pleaseWaitDlg.ShouldCloseNow = true;
            }
        }

        private void bsPazienti_CurrentChanged(object sender, EventArgs e)
        {
            Beans.Paziente paziente = bsPazienti.Current as Beans.Paziente;
            // Shows nothing when no patient is current or the patient has no entry in the
            // dictionary.
            dtgPpip.DataSource = paziente != null && ppipPazienti.ContainsKey(paziente.IdMw.IdStr) ? ppipPazienti[paziente.IdMw.IdStr] : null;
        }

        private void cmdInvia_Click(object sender, EventArgs e)
        {
            Invia();
        }

        /// <summary>
        /// Sends every listed PPIP not yet processed correctly, with its SPI code, and stores the
        /// outcome: "Elaborazione Corretta" or "Errore bloccante" with the service's reason.
        /// </summary>
        private void Invia()
        {
            int inviati = 0, errori = 0;
            try
            {
                // A new manager is built for every send; an uninitialised one stops the send
                // before anything goes out.
                CyviniaManager manager = new CyviniaManager(medico, logica);
                manager.Inizializza();
                if (!manager.IsInizializzato())
                {
                    throw new Exception("Il manager non è stato correttamente inizializzato.");
                }
                CyviniaTranscoder transcoder = new CyviniaTranscoder();
                foreach (Beans.Paziente paziente in pazienti)
                {
                    foreach (Beans.PPIP ppip in ppipPazienti[paziente.IdMw.IdStr])
                    {
                        SPICodes codice = transcoder.GetCodicePPIP(ppip.IdPrestazioneOvisita, medico.CodiceAsl, medico.Contratto);
                        // Skipped PPIP are not counted. These are the ones with no SPI code for
                        // this ASL and contract, and the ones whose state already shows correct
                        // processing.
                        if (codice == null || (ppip.Stato ?? "").Contains(ElaborazioneCorretta))
                        {
                            continue;
                        }
                        KeyValuePair<bool, string> esito = manager.SetPrestazioni(paziente.CodiceFiscale, codice.Id, ppip.DataEffettuazione);
                        // The outcome's Key is success and its Value is the service's reason,
                        // which is kept only on failure.
                        logica.SetElaborated(ppip, esito.Key ? ElaborazioneCorretta : "Errore bloccante: " + esito.Value);
                        inviati++;
                        if (!esito.Key)
                        {
                            // For example, 5 PPIP sent with 2 refusals shows "Prestazioni inviate:
                            // 5, con errori: 2" with the exclamation icon.
                            errori++;
                        }
                    }
                }
                // Redraws the PPIP grid so that changed states appear without a new load.
                dtgPpip.Refresh();
                MessageBox.Show("Prestazioni inviate: " + inviati + ", con errori: " + errori, "Cyvinia", MessageBoxButtons.OK,
                    errori > 0 ? MessageBoxIcon.Exclamation : MessageBoxIcon.Asterisk);
            }
            catch (Exception ex)
            {
                // Outcomes stored before the exception are kept, but the count message is not
                // shown.
                log.Error(this, ex);
                MessageBox.Show(ex.Message, "Cyvinia", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void cmdStampa_Click(object sender, EventArgs e)
        {
            PdfReportPrinter report = new PdfReportPrinter(medico);
            // The report title takes the option's visible text, and the report uses the data of
            // the last load even if the filters have changed since.
            report.Make_reportPPIP(ppipPazienti, pazienti, "PPIP " + cboEstrazione.Text, Application.StartupPath, dtpDal.Value, dtpFino.Value);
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
            this.lblDal = new Label();
            this.dtpDal = new DateTimePicker();
            this.lblAl = new Label();
            this.dtpFino = new DateTimePicker();
            this.cboEstrazione = new ComboBox();
            this.cmdVisualizza = new Button();
            this.cmdInvia = new Button();
            this.cmdStampa = new Button();
            this.dtgPazienti = new DataGridView();
            this.dtgPpip = new DataGridView();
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
            this.lblTitolo.Text = "Visualizza dati PPIP";
            this.lblTitolo.TextAlign = ContentAlignment.MiddleCenter;
            this.pnlFiltri.Controls.AddRange(new Control[] { this.lblDal, this.dtpDal, this.lblAl, this.dtpFino, this.cboEstrazione, this.cmdVisualizza, this.cmdInvia, this.cmdStampa });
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
            this.cboEstrazione.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboEstrazione.Location = new Point(266, 9);
            this.cboEstrazione.Size = new Size(170, 24);
            this.cmdVisualizza.Location = new Point(442, 8);
            this.cmdVisualizza.Size = new Size(85, 23);
            this.cmdVisualizza.Text = "Visualizza";
            this.cmdVisualizza.Click += new EventHandler(this.cmdVisualizza_Click);
            this.cmdInvia.Location = new Point(530, 8);
            this.cmdInvia.Size = new Size(85, 23);
            this.cmdInvia.Text = "Invia";
            this.cmdInvia.Click += new EventHandler(this.cmdInvia_Click);
            this.cmdStampa.Location = new Point(618, 8);
            this.cmdStampa.Size = new Size(85, 23);
            this.cmdStampa.Text = "Stampa";
            this.cmdStampa.Click += new EventHandler(this.cmdStampa_Click);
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
            this.dtgPazienti.Size = new Size(710, 173);
            this.dtgPpip.AllowUserToAddRows = false;
            this.dtgPpip.AutoGenerateColumns = false;
            this.dtgPpip.Columns.Add(Griglie.Colonna("DataEffettuazione", "Data PPIP"));
            this.dtgPpip.Columns.Add(Griglie.Colonna("Descrizione", "Prestazione"));
            this.dtgPpip.Columns.Add(Griglie.Colonna("Stato", "Stato"));
            this.dtgPpip.Dock = DockStyle.Fill;
            this.dtgPpip.ReadOnly = true;
            this.dtgPpip.RowHeadersVisible = false;
            this.bsPazienti.DataSource = typeof(Beans.Paziente);
            this.bsPazienti.CurrentChanged += new EventHandler(this.bsPazienti_CurrentChanged);
            this.Controls.Add(this.dtgPpip);
            this.Controls.Add(this.dtgPazienti);
            this.Controls.Add(this.pnlFiltri);
            this.Controls.Add(this.pnlTitolo);
            this.Name = "ctrlPPIP";
            this.Size = new Size(710, 453);
            this.Load += new EventHandler(this.ctrlPPIP_Load);
            this.ResumeLayout(false);
        }
    }
}
