/*
 * Loads the doctor's PPIP for a date range from the host, keeps only SSN patients and groups their
 * PPIP under one entry a patient, sorted by surname and name, shown as a master grid with a detail
 * grid that follows the selected patient. Loading uses the same background-thread, Invoke and
 * modal wait dialog pattern, with the work done on the UI thread. Export turns each PPIP that has
 * a number for the doctor's contract into a record, calls DisattivaPPIP on each with a note,
 * writes the records to a file and then reloads. Print passes the grouped patients to a PDF
 * report; SetMedico must be called before any of this.
 */
using Beans;
using Eu.Dedalus.MilleCommons.Beans;
using log4net;
using MilleFlow.Galvevia.Manager;
using MilleFlow.Galvevia.StruttureDati;
using MilleFlow.Utilita;
using Millennium.Millewin.Contract;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace MilleFlow.Galvevia
{
    /// <summary>
    /// Stampa PPIP: the doctor's PPIP of a period grouped by patient, exported to the
    /// additional-services file (then deactivated) or printed.
    /// </summary>
    public class ctrlPPIP : UserControl
    {
        /// <summary>Kind of service asked to the host: the PPIP.</summary>
        private const int TipoPpip = 4;

        /// <summary>
        /// Filled only by RefreshDati and replaced as a whole on each load; export and print read
        /// whatever the last load left here.
        /// </summary>
        private List<Assistito59Bis> assistiti = new List<Assistito59Bis>();
        private PleaseWaitDlg pleaseWaitDlg;
        private readonly ILog log = LogManager.GetLogger(typeof(ctrlPPIP));
        private IUser medico;
        private IMillewin millewin;
        private readonly ManagerPipp managerPipp = new ManagerPipp();

        private Panel pnlTitolo;
        private Label lblTitolo;
        private Button cmdChiudi;
        private Panel pnlFiltri;
        private Label lblDal;
        private DateTimePicker dtpDal;
        private Label lblAl;
        private DateTimePicker dtpFino;
        private Button cmdVisualizza;
        private Button cmdExport;
        private Button cmdStampa;
        private DataGridView dtgAssistiti;
        private DataGridView dtgPpip;
        private BindingSource bsAssistiti;

        public ctrlPPIP()
        {
            InitializeComponent();
            this.Dock = DockStyle.Fill;
            this.Visible = false;
        }

        public void SetMedico(IUser medico, IMillewin mwin)
        {
            this.medico = medico;
            this.millewin = mwin;
        }

        /// <summary>Opens on the whole previous month.</summary>
        private void ctrlPPIP_Load(object sender, EventArgs e)
        {
            DateTime inizio = DateTime.Today.GetFirstDayOfMonth().AddMonths(-1);
            dtpDal.Value = inizio;
            dtpFino.Value = inizio.GetLastDayOfMonth();
            cmdExport.Enabled = false;
            cmdStampa.Enabled = false;
        }

        private void cmdVisualizza_Click(object sender, EventArgs e)
        {
            Thread thread = new Thread(RefreshDati);
            thread.IsBackground = true;
            thread.Start();
            pleaseWaitDlg = new PleaseWaitDlg();
            pleaseWaitDlg.ShowDialog();
        }

        /// <summary>
        /// Runs on the UI thread; patients that are not SSN patients are left out with their PPIP.
        /// </summary>
        private void RefreshDati()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(RefreshDati));
                return;
            }
            try
            {
                // Two host calls that differ only in the last flag; their results are concatenated
                // into one list before grouping.
                List<PPIP> ppips = millewin.GetListaPPIP(dtpDal.Value, dtpFino.Value, medico.IdMw, TipoPpip, false);
                ppips.AddRange(millewin.GetListaPPIP(dtpDal.Value, dtpFino.Value, medico.IdMw, TipoPpip, true));
                assistiti = new List<Assistito59Bis>();
                foreach (PPIP ppip in ppips)
                {
                    // Each accepted patient is fetched once and reused; a patient rejected as
                    // non-SSN is not remembered, so each of their PPIP asks the host again and is
                    // skipped again.
                    Assistito59Bis assistito = assistiti.Find(a => a.Id == ppip.IdPaziente.IdStr);
                    if (assistito == null)
                    {
                        assistito = GetAssistito(ppip.IdPaziente.IdStr);
                        if (assistito == null)
                        {
                            continue;
                        }
                        assistiti.Add(assistito);
                    }
                    assistito.Ppips.Add(ppip);
                }
                // Ordinal comparison of "Cognome Nome" goes by character code, so "ROSSI" sorts
                // before "Rossi" and accented letters follow all unaccented ones.
                assistiti.Sort((p1, p2) => string.Compare(p1.Cognome + " " + p1.Nome, p2.Cognome + " " + p2.Nome, StringComparison.Ordinal));
                // Keeps the old position within the new list's range before rebinding; with no
                // patients the bound is -1.
                bsAssistiti.Position = Math.Min(bsAssistiti.Position, assistiti.Count - 1);
                bsAssistiti.DataSource = assistiti;
                cmdExport.Enabled = assistiti.Count > 0;
                cmdStampa.Enabled = assistiti.Count > 0;
            }
            catch (Exception ex)
            {
                log.Error(this, ex);
            }
            finally
            {
                pleaseWaitDlg.ShouldCloseNow = true;
            }
        }

        private Assistito59Bis GetAssistito(string idPaziente)
        {
            Paziente paziente = millewin.GetPazientePerFlussi(idPaziente);
            // Null tells RefreshDati to drop every PPIP of this patient.
            if (!paziente.IsSSN)
            {
                return null;
            }
            Assistito59Bis assistito = new Assistito59Bis()
            {
                Id = paziente.Id,
                Cognome = paziente.Cognome,
                Nome = paziente.Nome,
                DataNascita = paziente.DataNascita,
                CodiceFiscale = paziente.CodiceFiscale,
                ComuneNascita = paziente.ComuneNascita,
                ComuneNascitaCodiceIstat = paziente.CodiceComuneNascita,
                Sesso = paziente.Sesso
            };
            // Domicile is preferred and residence used only when there is none; with neither, the
            // ISTAT code and address stay unset. An address of Via "Roma" and Numero "5" becomes
            // "Roma 5".
            Indirizzo indirizzo = paziente.Domicilio ?? paziente.Residenza;
            if (indirizzo != null)
            {
                assistito.ComuneDomicilioCodiceIstat = indirizzo.Comune == null ? null : indirizzo.Comune.CodiceIstat;
                assistito.IndirizzoDomicilio = indirizzo.Via + " " + indirizzo.Numero;
            }
            return assistito;
        }

        private void bsAssistiti_CurrentChanged(object sender, EventArgs e)
        {
            Assistito59Bis current = bsAssistiti.Current as Assistito59Bis;
            // Binds the patient's own Ppips list, so the detail grid shows that patient's PPIP
            // directly.
            dtgPpip.DataSource = current == null ? null : current.Ppips;
        }

        /// <summary>
        /// The two-digit PPIP number of the doctor's contract: the Alsario numbering for general
        /// practitioners, the paediatric one for paediatricians; null when the code has none.
        /// </summary>
        private string GetCodicePpip(string codice)
        {
            int? numero = null;
            if (medico.Contratto == TipoContratto.MedicinaGenerale)
            {
                numero = (int?)Utils.MwToPpipMMGAlsario(codice);
            }
            else if (medico.Contratto == TipoContratto.Pediatria)
            {
                numero = (int?)Utils.MwToPpipPediatra(codice);
            }
            // Two-digit padding: 7 becomes "07", 12 stays "12"; contracts other than the two
            // handled give null, and EsportaPrestazioni skips those PPIP.
            return numero.HasValue ? numero.Value.ToString("00") : null;
        }

        private void cmdExport_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    EsportaPrestazioni(Path.Combine(dlg.SelectedPath, "PRESTAZIONI_AGGIUNTIVE.txt"));
                }
            }
        }

        /// <summary>
        /// Writes one record for each PPIP that has a number for the doctor's contract, and
        /// deactivates it with a note; a record that fails its checks is noted as an error.
        /// </summary>
        private void EsportaPrestazioni(string path)
        {
            // Set by any failed record or failed file write; it only changes the final message and
            // its icon.
            bool errori = false;
            List<AccessiPipp> righe = new List<AccessiPipp>();
            try
            {
                foreach (Assistito59Bis assistito in assistiti)
                {
                    foreach (PPIP ppip in assistito.Ppips)
                    {
                        string codicePpip = GetCodicePpip(ppip.Codice);
                        if (codicePpip == null)
                        {
                            continue;
                        }
                        string nota;
                        try
                        {
                            // The record is built inside its own try so a failing constructor
                            // affects only this PPIP; the birth date goes as ddMMyyyy, 3 May 1980
                            // giving "03051980", or null when unknown.
                            righe.Add(new AccessiPipp(medico.CodiceRegione, medico.CodiceAsl, medico.CodiceDistretto, medico.CodiceFiscale,
                                assistito.Cognome, assistito.Nome, assistito.CodiceFiscale,
                                assistito.DataNascita.HasValue ? assistito.DataNascita.Value.ToString("ddMMyyyy") : null,
                                Convert.ToString(assistito.Sesso), assistito.ComuneNascitaCodiceIstat, assistito.ComuneDomicilioCodiceIstat,
                                assistito.IndirizzoDomicilio, ppip.DataEffettuazione.ToString("ddMMyyyy"), codicePpip));
                            nota = DateTime.Now.ToString("dd/MM/yyyy") + " : Esportato";
                        }
                        catch (Exception ex)
                        {
                            errori = true;
                            log.Error(this, ex);
                            nota = DateTime.Now.ToString("dd/MM/yyyy") + ";ErroreChiamata;" + ex.Message;
                        }
                        // Called for exported and failed records alike, each with its note, and
                        // before the file is written below, so a failure in the write leaves these
                        // calls already done.
                        millewin.DisattivaPPIP(assistito.Id, ppip.IdPrestazioneOvisita, nota);
                    }
                }
                // Writes only the records that were built without error.
                managerPipp.SetPrestazioneAggiuntiva(path, righe);
            }
            catch (Exception ex)
            {
                errori = true;
                log.Error(this, ex);
            }
            MessageBox.Show("Prestazioni aggiuntive versate in " + path + (errori ? "\nRilevati errori nel log" : ""), "PPIP",
                MessageBoxButtons.OK, errori ? MessageBoxIcon.Exclamation : MessageBoxIcon.Asterisk);
            // Reloads from the host so the grids reflect the state left by DisattivaPPIP; this
            // opens the wait dialog again.
            cmdVisualizza_Click(this, EventArgs.Empty);
        }

        private void cmdStampa_Click(object sender, EventArgs e)
        {
            PdfReportPrinter report = new PdfReportPrinter(medico);
            // The patients are those of the last load, while the period passed is what the pickers
            // show now.
            report.Make_reportPPIP(assistiti, "Stampa PPIP", Application.StartupPath, dtpDal.Value, dtpFino.Value);
        }

        private void cmdChiudi_Click(object sender, EventArgs e)
        {
            this.Visible = false;
        }

        /// <summary>
        /// As in the other panel, docking runs from the last added control, stacking title, filters
        /// and patient grid at the top with the PPIP grid filling the rest. AutoGenerateColumns is
        /// off, so only the listed columns appear; binding bsAssistiti to the Assistito59Bis type
        /// gives the master grid its schema before any data, while dtgPpip gets its source only
        /// from bsAssistiti_CurrentChanged.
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
            this.cmdVisualizza = new Button();
            this.cmdExport = new Button();
            this.cmdStampa = new Button();
            this.dtgAssistiti = new DataGridView();
            this.dtgPpip = new DataGridView();
            this.bsAssistiti = new BindingSource();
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
            this.lblTitolo.Text = "Stampa PPIP";
            this.lblTitolo.TextAlign = ContentAlignment.MiddleCenter;
            this.pnlFiltri.Controls.AddRange(new Control[] { this.lblDal, this.dtpDal, this.lblAl, this.dtpFino, this.cmdVisualizza, this.cmdExport, this.cmdStampa });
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
            this.cmdVisualizza.Location = new Point(270, 8);
            this.cmdVisualizza.Size = new Size(100, 23);
            this.cmdVisualizza.Text = "Visualizza";
            this.cmdVisualizza.Click += new EventHandler(this.cmdVisualizza_Click);
            this.cmdExport.Location = new Point(376, 8);
            this.cmdExport.Size = new Size(100, 23);
            this.cmdExport.Text = "Esporta";
            this.cmdExport.Click += new EventHandler(this.cmdExport_Click);
            this.cmdStampa.Location = new Point(482, 8);
            this.cmdStampa.Size = new Size(100, 23);
            this.cmdStampa.Text = "Stampa PPIP";
            this.cmdStampa.Click += new EventHandler(this.cmdStampa_Click);
            this.dtgAssistiti.AllowUserToAddRows = false;
            this.dtgAssistiti.AutoGenerateColumns = false;
            this.dtgAssistiti.Columns.Add(Griglie.Colonna("Cognome", "Cognome"));
            this.dtgAssistiti.Columns.Add(Griglie.Colonna("Nome", "Nome"));
            this.dtgAssistiti.Columns.Add(Griglie.Colonna("CodiceFiscale", "Codice Fiscale"));
            this.dtgAssistiti.Columns.Add(Griglie.Colonna("PpiPipAttivo", "PPIP"));
            this.dtgAssistiti.DataSource = this.bsAssistiti;
            this.dtgAssistiti.Dock = DockStyle.Top;
            this.dtgAssistiti.ReadOnly = true;
            this.dtgAssistiti.RowHeadersVisible = false;
            this.dtgAssistiti.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dtgAssistiti.Size = new Size(710, 173);
            this.dtgPpip.AllowUserToAddRows = false;
            this.dtgPpip.AutoGenerateColumns = false;
            this.dtgPpip.Columns.Add(Griglie.Colonna("DataEffettuazione", "Data"));
            this.dtgPpip.Columns.Add(Griglie.Colonna("NomePrestazione", "Prestazione"));
            this.dtgPpip.Columns.Add(Griglie.Colonna("Codice", "Codice"));
            this.dtgPpip.Columns.Add(Griglie.Colonna("Stato", "Stato"));
            this.dtgPpip.Dock = DockStyle.Fill;
            this.dtgPpip.ReadOnly = true;
            this.dtgPpip.RowHeadersVisible = false;
            this.bsAssistiti.DataSource = typeof(Assistito59Bis);
            this.bsAssistiti.CurrentChanged += new EventHandler(this.bsAssistiti_CurrentChanged);
            this.Controls.Add(this.dtgPpip);
            this.Controls.Add(this.dtgAssistiti);
            this.Controls.Add(this.pnlFiltri);
            this.Controls.Add(this.pnlTitolo);
            this.Name = "ctrlPPIP";
            this.Size = new Size(710, 453);
            this.Load += new EventHandler(this.ctrlPPIP_Load);
            this.ResumeLayout(false);
        }
    }
}
