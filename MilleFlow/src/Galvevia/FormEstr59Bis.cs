/*
 * Loads, for a date range, the patients who have visits recorded in the practice software, shows
 * them in a patient grid with a linked visit grid, and can export and deactivate those visits.
 * Clicking extract goes through SelectSource and GetResults, which pick a loader, run it on a
 * worker thread and block the UI with a modal wait dialog. The loader invokes itself back onto the
 * UI thread, builds the list through GetRisultati, ListaPazientiVisiteDaMillewin and FindPaziente,
 * binds it, and sets ShouldCloseNow on the dialog. The fields _assistiti, _tipoRendicontazione and
 * _pleaseWaitDlg carry state from these steps to the export, report and deactivation handlers.
 * SetMedico must run before any of them, because they all use mill or _currentUser.
 */
using log4net;
using MilleFlow.Galvevia.Manager;
using MilleFlow.Galvevia.StruttureDati;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using Beans;
using MilleFlow.Utilita;
using Millennium.Millewin.Contract;

namespace MilleFlow.Galvevia
{
    public class FormEstr59Bis : UserControl
    {
        #region Variables

        /// <summary>
        /// The current result list. Each load replaces it, the patient grid binds to it, and the
        /// export and report read it. Each patient's Visite is filled while the visits are grouped.
        /// </summary>
        private List<Assistito59Bis> _assistiti = new List<Assistito59Bis>();

        /// <summary>
        /// Code of the last chosen source, from 0 to 4. GetResults sets it before starting the
        /// worker thread. OpenProgress reads it as the query type, and both loaders use it to
        /// decide whether the deactivation menu is enabled.
        /// </summary>
        private int _tipoRendicontazione = 4;

        private string _username;
        private string _pwd;
        private bool _log;
        private string _logDir;

        /// <summary>
        /// GetResults and ApriProgressBar create a new dialog just before ShowDialog. The loaders
        /// set ShouldCloseNow on whichever instance is current, on the UI thread.
        /// </summary>
        private PleaseWaitDlg _pleaseWaitDlg = null;

        /// <summary>
        /// Writes the collected export records to the chosen file at the end of NullificaAccessi.
        /// </summary>
        private ManagerAccessoDomiciliare _managerAccessoDomiciliare;

        Dictionary<int, int> _mapUuid = new Dictionary<int, int>();

        /// <summary>
        /// Log4Net
        /// </summary>
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(FormEstr59Bis));


        #endregion Variables

        #region Constructor

        public FormEstr59Bis()
        {
            // Creates every control and wires the event handlers, including Load, which later
            // fills the source combo.
            InitializeComponent();

            _managerAccessoDomiciliare = new ManagerAccessoDomiciliare();
            this.Dock = DockStyle.Fill;
            // Starts hidden; btn_hide_Click also only hides it again.
            this.Visible = false;
        }

        #endregion Constructor

        #region Public Properties


        /// <summary>
        /// Write-only: there is no getter, so the stored value can be read only inside this class.
        /// </summary>
        public string Username
        {
            set
            {
                _username = value;
            }
        }

        public string Password
        {
            set
            {
                _pwd = value;
            }
        }

        public bool Log
        {
            set
            {
                _log = value;
            }
        }

        public string LogDir
        {
            set
            {
                _logDir = value;
            }
        }

        /// <summary>
        /// Utente loggato
        /// </summary>
        private IUser _currentUser;
        private Millennium.Millewin.Contract.IMillewin mill = null;
        /// <summary>
        /// Call this before any extraction, report or deactivation. GetRisultati passes
        /// _currentUser.IdMw, FindPaziente and DisattivaPPIP go through mill, and NullificaAccessi
        /// reads CodiceRegione, CodiceAsl, CodiceDistretto and CodiceFiscale from _currentUser.
        /// </summary>
        public void SetMedico(IUser medico, Millennium.Millewin.Contract.IMillewin mwin)
        {
            this._currentUser = medico;
            this.mill = mwin;
        }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Checks monthly first, then weekly. Any other state, including rb_libera checked or no
        /// option checked, counts as Libera.
        /// </summary>
        private TipoRendicontazione GetTipoRendicontazione()
        {
            if (rb_mensile.Checked) return TipoRendicontazione.Mensile;
            if (rb_settimanale.Checked) return TipoRendicontazione.Settimanale;
            return TipoRendicontazione.Libera;
        }

        private void FormEstr59_Load(object sender, EventArgs e)
        {
            // Defaults the range to the whole previous month. For example, on 15 March today minus
            // 15 days is 28 February, plus one is 1 March, one month back is 1 February, and one
            // month on from there minus a day is 28 February.
            DateTime dataInizio = DateTime.Now, dataFine;
            DateTime tempo = DateTime.Today;
            tempo = tempo.AddDays(-DateTime.Today.Day);
            tempo = tempo.AddDays(1);
            dataInizio = (tempo.AddMonths(-1));
            tempo = dataInizio.AddMonths(1);
            dataFine = tempo.AddDays(-1);
            // When a weekly or monthly period is selected, the defaults are snapped to the week or
            // month that contains the start date.
            if (GetTipoRendicontazione() == TipoRendicontazione.Settimanale)
            {
                dataInizio = DateTimeExtensions.GetFirstDayOfWeek(dataInizio);
                dataFine = DateTimeExtensions.GetLastDayOfWeek(dataInizio);
            }

            if (GetTipoRendicontazione() == TipoRendicontazione.Mensile)
            {
                dataInizio = DateTimeExtensions.GetFirstDayOfMonth(dataInizio);
                dataFine = DateTimeExtensions.GetLastDayOfMonth(dataInizio);
            }

            // Each assignment raises the ValueChanged handlers below, which snap the range again.
            // The values are already snapped for the chosen period, so they come back unchanged.
            dp_dataInizio.Value = dataInizio;
            dp_dataFine.Value = dataFine;

            // These stay disabled until a load finds at least one patient.
            btn_NullificaAccessi.Enabled = false;
            ckb_checkTutti.Enabled = false;
            DatiIniziali();
        }

        private void DatiIniziali()
        {
            // The order of these four entries must match the index shift in SelectSource. Their
            // exact texts must also match the cases in btn_report_Click.
            cbo_source.Items.Add("Da Millewin");
            cbo_source.Items.Add("Da Empatia");
            cbo_source.Items.Add("Estrazione Manuale");
            cbo_source.Items.Add("Estrazione Digitale");
            cbo_source.SelectedIndex = 0;            
        }

        private void btn_estrai_Click(object sender, EventArgs e)
        {
            SelectSource();
        }

        private void SelectSource()
        {
            // The combo has four entries, but the result codes are 0, 1, 3 and 4, so any index
            // past 1 is shifted up by one. For example, "Estrazione Manuale" (index 2) becomes 3
            // and "Estrazione Digitale" (index 3) becomes 4. Code 2 is never produced from the
            // combo.
            int index = cbo_source.SelectedIndex;
            // With nothing selected, index is -1 and is not shifted, so GetResults falls into its
            // last branch and uses code 4.
            if (index > 1) index++;
            GetResults(index);
        }

        /// <summary>
        /// In base alla tipologia aprire il progress bar corrispondente
        /// </summary>
        private void ApriProgressBar()
        {
            // The worker thread starts before the dialog exists, but it immediately marshals its
            // work back to the UI thread through Invoke. That work can only run once ShowDialog
            // below starts pumping messages, so by then _pleaseWaitDlg is already assigned.
            Thread th = new Thread(OpenProgress);
            // A background thread does not keep the process alive if the application exits during
            // a load.
            th.IsBackground = true;
            th.Start();

            // Unlike GetResults, this path does not clear the grids or disable the menu first.
            // OpenProgress sets those again from the new result.
            _pleaseWaitDlg = new PleaseWaitDlg();
            _pleaseWaitDlg.ShowDialog();
        }
        /// <summary>
        /// Clears both grids, then loads the patients on a background thread while a modal wait
        /// dialog blocks the UI. The menu item stays disabled until the load decides whether it
        /// applies to this source.
        /// </summary>
        private void GetResults(int index)
        {
            dgvVisite.DataSource = null;
            bsVisite.DataSource = null;
            Thread threadAssistiti = null;
            // Disabled for the duration of the load. Afterwards Mille re-enables it only for code
            // 0 and OpenProgress only for code 3.
            mnuDisattivaVisita.Enabled = false;
            // Only code 0 goes through Mille. Every other code goes through OpenProgress, which
            // passes _tipoRendicontazione on as the query type.
            if ((index == 0)) //mille
            {
                _tipoRendicontazione = 0;
                threadAssistiti = new Thread(Mille);
            }
            else if ((index == 1))
            {
                _tipoRendicontazione = 1;
                threadAssistiti = new Thread(OpenProgress);
            }
            else if ((index == 2))
            {
                _tipoRendicontazione = 2;
                threadAssistiti = new Thread(OpenProgress);
            }
            else if ((index == 3))
            {
                _tipoRendicontazione = 3;
                threadAssistiti = new Thread(OpenProgress);
            }
            else //digitale
            {
                _tipoRendicontazione = 4;
                threadAssistiti = new Thread(OpenProgress);
            }

            // A background thread does not keep the process alive if the window closes while the
            // query is still running.
            threadAssistiti.IsBackground = true;
            threadAssistiti.Start();

            // ShowDialog blocks this handler until the dialog closes. While it is open, the
            // loader's Invoke call gets a message loop to run on.
            _pleaseWaitDlg = new PleaseWaitDlg();
            _pleaseWaitDlg.ShowDialog();
        }

        /// <summary>
        /// Builds a patient from the practice software record. Returns null for patients who are
        /// not SSN patients, and callers drop their visits.
        /// </summary>
        Assistito59Bis FindPaziente(string id)
        {
            // Fetches the full patient record by its string id from the practice software. One
            // call is made per distinct patient in the result.
            Paziente pazienteTrovato = mill.GetPazientePerFlussi(id);

            if (!pazienteTrovato.IsSSN)
                return null;

            Assistito59Bis assistito = new Assistito59Bis();
            assistito.Id = pazienteTrovato.Id;
            assistito.Cognome = pazienteTrovato.Cognome;
            assistito.Nome = pazienteTrovato.Nome;
            assistito.DataNascita = pazienteTrovato.DataNascita;
            assistito.CodiceFiscale = pazienteTrovato.CodiceFiscale;
            assistito.ComuneNascita = pazienteTrovato.ComuneNascita;
            assistito.ComuneNascitaCodiceIstat = pazienteTrovato.CodiceComuneNascita;
            assistito.ComuneNascitaCodiceCatastale = pazienteTrovato.CodiceCatastaleComuneNascita;

            // The domicile supplies the municipality codes and the address when present.
            if (pazienteTrovato.Domicilio != null)
            {
                if (pazienteTrovato.Domicilio.Comune != null)
                {
                    assistito.ComuneDomicilioCodiceCatastale = pazienteTrovato.Domicilio.Comune.CodiceCatastale;
                    assistito.ComuneDomicilioCodiceIstat = pazienteTrovato.Domicilio.Comune.CodiceIstat;
                }
                // With both parts null the concatenation gives a single space, not null, so
                // IndirizzoDomicilio is never null once a domicile exists.
                assistito.IndirizzoDomicilio = pazienteTrovato.Domicilio.Via + " " + pazienteTrovato.Domicilio.Numero;
            }

            // The residence is used only when the domicile produced neither code, so a patient
            // with a domicile but no domicile municipality still ends up with some address data.
            if (string.IsNullOrEmpty(assistito.ComuneDomicilioCodiceCatastale) && string.IsNullOrEmpty(assistito.ComuneDomicilioCodiceIstat) && pazienteTrovato.Residenza != null && pazienteTrovato.Residenza.Comune != null)
            {
                assistito.ComuneDomicilioCodiceCatastale = pazienteTrovato.Residenza.Comune.CodiceCatastale;
                assistito.ComuneDomicilioCodiceIstat = pazienteTrovato.Residenza.Comune.CodiceIstat;
                assistito.IndirizzoDomicilio = pazienteTrovato.Residenza.Via + " " + pazienteTrovato.Residenza.Numero;
            }
            // These fields are copied whichever address branch ran, including any error message
            // the practice software set on the record.
            assistito.Sesso = pazienteTrovato.Sesso;
            assistito.LivelloPrivacy = pazienteTrovato.LivelloPrivacy;
            assistito.ErrorMessage = pazienteTrovato.ErrorMessage;
            return assistito;
        }

        /// <summary>
        /// Linear search by Id. The list holds one entry per patient, so the cost grows with
        /// patients times visits.
        /// </summary>
        Assistito59Bis FindPazienteInList(string id, List<Assistito59Bis> lista)
        {
            // Returns the first entry whose Id equals id, or null. Because the list holds one
            // entry per patient, the first match is the only one.
            foreach (Assistito59Bis a in lista)
                if (a.Id.Equals(id))
                    return a;

            return null;
        }

        /// <summary>
        /// Appends to the list it is given and returns that same list. tipologia and provenienza
        /// are passed unchanged to the query. The rest of the method only groups the visits and
        /// logs timings.
        /// </summary>
        private List<Assistito59Bis> ListaPazientiVisiteDaMillewin(DateTime dataInizio, DateTime dataFine, List<Assistito59Bis> assistiti, IdMwUser userMw, int tipologia, List<string> provenienza)
        {
            DateTime orario = DateTime.Now;
            log.Debug("Inizio Query");
            log.Debug("Orario inizio: " + orario.ToString("dd/MM/yyyy hh:mm:ss"));

            // Fetches every matching visit in one call for the whole range, the user and the given
            // origin codes.
            List<Visita> visiteDA59 = mill.GetListaPPIPAdiADpAttive(dataInizio, dataFine, userMw, tipologia, provenienza);

            TimeSpan Durata = DateTime.Now - orario;
            // The cast truncates the elapsed time to whole seconds. A 2.9 second query logs 2, and
            // anything under a second logs 0.
            int Delta = (int)Durata.TotalSeconds;
            orario = DateTime.Now;
            log.Debug("Fine query: " + Delta.ToString());
            log.Debug("Orario fine: " + orario.ToString("dd/MM/yyyy hh:mm:ss"));

            log.Debug("Inizio analisi dei risultati");

            orario = DateTime.Now;
            log.Debug("Inizio analisi dei risultati");
            log.Debug("Orario inizio: " + orario.ToString("dd/MM/yyyy hh:mm:ss"));

            // Groups visits under their patient. Each patient is fetched from the practice
            // software only the first time one of their visits appears; later visits reuse the
            // list entry. Visits of rejected patients are skipped each time.
            foreach (Visita visita in visiteDA59)
            {
                Assistito59Bis paziente = FindPazienteInList(visita.IdPaziente.IdStr, assistiti);

                //Non esiste
                if (paziente == null)
                {
                    paziente = FindPaziente(visita.IdPaziente.IdStr);
                    if (paziente == null)
                        continue;
                    else
                        assistiti.Add(paziente);
                }
                paziente.Visite.Add(visita);
            }
            Durata = DateTime.Now - orario;
            Delta = (int)Durata.TotalSeconds;
            orario = DateTime.Now;
            log.Debug("Fine analisi: " + Delta.ToString());
            log.Debug("Orario fine: " + orario.ToString("dd/MM/yyyy hh:mm:ss"));
            log.Debug("Risultati: ");

            // The same object the caller passed in, now holding one entry per accepted patient,
            // each with its visits in query order.
            return assistiti;
        }

        /// <summary>
        /// Only visits whose origin is one of these two codes are requested. The list starts empty,
        /// so each call returns fresh objects.
        /// </summary>
        private List<Assistito59Bis> GetRisultati(DateTime dataInizio, DateTime dataFine, IdMwUser userMw, int tipologia)
        {
            List<Assistito59Bis> res = new List<Assistito59Bis>();
            List<string> provenienza = new List<string>();
            provenienza.Add("DA53");
            provenienza.Add("TERACM");
            // res is passed in empty and the same list comes back filled, so the reassignment
            // keeps the same object.
            res = ListaPazientiVisiteDaMillewin(dataInizio, dataFine, res, userMw, tipologia, provenienza);

            return res;
        }

        /// <summary>
        /// Classi per l'ordinatemnto di liste
        /// </summary>
        class AssistitoSearcherCognome : IComparer<Assistito59Bis>
        {
            /// <summary>
            /// Orders by surname, then by first name when surnames are equal.
            /// </summary>
            public int Compare(Assistito59Bis p1, Assistito59Bis p2)
            {
                // string.CompareTo compares using the current culture. A null surname on p1
                // throws, while a null on p2 returns a positive result, which sorts p2 first.
                var returnValue = p1.Cognome.CompareTo(p2.Cognome);
                if (returnValue == 0)
                    returnValue = p1.Nome.CompareTo(p2.Nome);
                return returnValue;
            }
        }

        //business
        private void Mille()//business ok
        {
            // Called from a worker thread, so the whole body is re-run on the UI thread. The
            // controls and the wait dialog can only be touched there.
            if (this.InvokeRequired)
            {
                // Invoke blocks the worker thread until this second call has finished on the UI
                // thread, so the worker ends only after the results are bound.
                this.Invoke(new MethodInvoker(Mille));
            }
            else
            {
                try
                {
                    // Always queries with type 0, whatever _tipoRendicontazione holds.
                    _assistiti = GetRisultati(dp_dataInizio.Value, dp_dataFine.Value, _currentUser.IdMw, 0);
                    if (_assistiti.Count > 0)
                        _assistiti.Sort(new AssistitoSearcherCognome());
                    // The selected row is brought within a shorter list before the grid takes it.
                    this.bsAssistiti.Position = Math.Min(this.bsAssistiti.Position, _assistiti.Count - 1);
                    // ListToArray returns the same list, so the grid binds to _assistiti itself.
                    // When the current patient changes, bsAssistiti_CurrentChanged shows that
                    // patient's visits in the lower grid.
                    this.bsAssistiti.DataSource = ListToArray(_assistiti);

                    btn_NullificaAccessi.Enabled = (_assistiti.Count > 0);
                    btnReport.Enabled = (_assistiti.Count > 0);
                    // The single-visit deactivation menu is offered for this source only when
                    // there is something to act on.
                    mnuDisattivaVisita.Enabled = (_tipoRendicontazione == 0 && _assistiti.Count > 0);

                    ckb_checkTutti.Enabled = (_assistiti.Count > 0);
                    _pleaseWaitDlg.ShouldCloseNow = true;
                }
                catch (Exception e)
                {
                    // On failure the previous results are dropped, the grid is bound to an empty
                    // list, and export and report are disabled. The deactivation menu keeps the
                    // disabled state that GetResults gave it.
                    log.Error(this, e);
                    _assistiti = new List<Assistito59Bis>();
                    this.bsAssistiti.DataSource = _assistiti;
                    btn_NullificaAccessi.Enabled = btnReport.Enabled = false;
                    MessageBox.Show(e.Message, "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    // Closes the wait dialog even when the query throws; otherwise ShowDialog in
                    // GetResults would never return. If the query threw, its error has been shown
                    // and the previous results dropped.
                    _pleaseWaitDlg.ShouldCloseNow = true;

                    // After an exception the list is empty too, so the user sees the error message
                    // followed by "Nessun Dato trovato".
                    if (_assistiti != null && _assistiti.Count == 0)
                        MessageBox.Show("Nessun Dato trovato", "Informazione", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }

        }

        //business
        private void OpenProgress()//business ok
        {
            // Same pattern as Mille, but the query type is taken from _tipoRendicontazione.
            if (this.InvokeRequired)
            {
                // Invoke blocks the worker thread until the UI-thread run below returns.
                this.Invoke(new MethodInvoker(OpenProgress));
            }
            else
            {
                try
                {
                    // Codes 1 to 4 reach here from GetResults. A reload from NullificaAccessi can
                    // also bring code 0, which then queries with 0, the same as Mille does.
                    _assistiti = GetRisultati(dp_dataInizio.Value, dp_dataFine.Value, _currentUser.IdMw, _tipoRendicontazione);
                    if (_assistiti.Count > 0)
                        _assistiti.Sort(new AssistitoSearcherCognome());
                    this.bsAssistiti.Position = Math.Min(this.bsAssistiti.Position, _assistiti.Count - 1);
                    // Binds the list directly, which has the same effect as Mille's call through
                    // ListToArray.
                    this.bsAssistiti.DataSource = _assistiti;

                    if (_assistiti.Count == 0)
                    {
                        // With no patients, no CurrentChanged handler call can supply visits, so
                        // the visit grid is cleared here.
                        this.dgvVisite.DataSource = null;
                    }
                    btnReport.Enabled = (_assistiti.Count > 0);
                    // Here the deactivation menu is enabled only for type 3.
                    mnuDisattivaVisita.Enabled = (_tipoRendicontazione == 3 && _assistiti.Count > 0);
                    btn_NullificaAccessi.Enabled = (_assistiti.Count > 0);
                    ckb_checkTutti.Enabled = (_assistiti.Count > 0);
                    _pleaseWaitDlg.ShouldCloseNow = true;
                }
                catch (Exception e)
                {
                    log.Error(this, e);
                    _assistiti = new List<Assistito59Bis>();
                    this.bsAssistiti.DataSource = _assistiti;
                    btn_NullificaAccessi.Enabled = btnReport.Enabled = false;
                    MessageBox.Show(e.Message, "Errore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    _pleaseWaitDlg.ShouldCloseNow = true;

                    if (_assistiti != null && _assistiti.Count == 0)
                        MessageBox.Show("Nessun Dato trovato", "Informazione", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }

        }

        /// <summary>
        /// Returns the very list it is given, with no copy. The binding source and _assistiti
        /// therefore share one list.
        /// </summary>
        private List<Assistito59Bis> ListToArray(List<Assistito59Bis> assistiti)
        {
            return assistiti;
        }

        /// <summary>
        /// Export and deactivation run only with the rbMicro option checked, which is its designer
        /// default. The file name inside the chosen folder is fixed, so each export reuses the same
        /// file name.
        /// </summary>
        private void btn_NullificaAccessi_Click(object sender, EventArgs e)
        {
            if (rbMicro.Checked)
            {
                using (FolderBrowserDialog dlg = new FolderBrowserDialog())
                {
                    // Cancelling the folder dialog leaves everything unchanged: no file is written
                    // and no visit is deactivated.
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        String path = System.IO.Path.Combine(dlg.SelectedPath, "ACCESSI_REPLICATE_DB_NEW_GOVERNANCE.txt");
                        NullificaAccessi(path);
                    }
                }
            }
        }

        //business
        private void NullificaAccessi(string path)
        {
            // Walks every loaded patient and each of their visits. Only visits whose Tipologia is
            // apertura_Cco produce an export record and a DisattivaPPIP call; the others only
            // advance the progress bars. Set to true by either catch, it turns the final notice
            // into a warning.
            bool stampaAvvisoErrori = false;
            // A modeless progress window owned by this control. Bar 1 counts patients and bar 2
            // counts the visits of the current patient.
            ActivityProgress dialog = new ActivityProgress();
            try
            {
                dialog.Reset();
                dialog.ProgressBar_1_Max = _assistiti.Count;
                dialog.Show(this);
                int progressivoPaziente = 0;
                // The records are collected here and written only once, after every patient has
                // been processed.
                List<AccessiAdp> dati = new List<AccessiAdp>();
                foreach (Assistito59Bis assistito in _assistiti)
                {
                    // Bar 2 is re-ranged for each patient, so it restarts from 1 for every
                    // patient.
                    dialog.ProgressBar_2_Max = assistito.Visite.Count;
                    dialog.Set_message("Nullifica accessi: " + assistito.Cognome + " " + assistito.Nome);
                    progressivoPaziente++;
                    dialog.Perform_step(1, progressivoPaziente);
                    int progressivoAccessi = 0;
                    foreach (Visita v in assistito.Visite)
                    {
                        progressivoAccessi++;
                        dialog.Perform_step(2, progressivoAccessi);
                        if (v.Tipologia == Beans.Tipologia.apertura_Cco)
                        {
                            String codRegione = _currentUser.CodiceRegione;
                            String codAsl = _currentUser.CodiceAsl;
                            String codDistretto = _currentUser.CodiceDistretto;
                            String codOperatore = _currentUser.CodiceFiscale;
                            String cognome = assistito.Cognome;
                            String nome = assistito.Nome;
                            String codFiscale = assistito.CodiceFiscale;
                            // Two-digit day, two-digit month and four-digit year with no
                            // separators, as passed to AccessiAdp.
                            String dataAccesso = v.DataEffettuazione.ToString("ddMMyyyy");
                            String tipologiaAccessi = v.NomePrestazione;

                            // The note passed to DisattivaPPIP is the current date. If building
                            // the export record fails, it becomes the date plus ";ErroreChiamata;"
                            // and the message, and the visit is still deactivated.
                            string provenienza = "";
                            try
                            {
                                AccessiAdp dato = new AccessiAdp(codRegione, codAsl, codDistretto, codOperatore, cognome, nome, codFiscale, dataAccesso, tipologiaAccessi);
                                dati.Add(dato);

                                if (log.IsDebugEnabled)
                                {
                                    log.Debug("Nullifica accessi per:");
                                    log.Debug("Azienda sanitaria di appartenenza " + codRegione);
                                    log.Debug("Azienda sanitaria locale " + codAsl);
                                    log.Debug("Distretto o topologico di zona " + codDistretto);
                                    log.Debug("Codice fiscale operatore " + codOperatore);
                                    log.Debug("Cognome " + cognome);
                                    log.Debug("Nome " + nome);
                                    log.Debug("Codice fiscale assistito " + codFiscale);
                                    log.Debug("Data prestazione " + dataAccesso);
                                    log.Debug("Tipologia " + tipologiaAccessi);
                                    log.Debug("Nullifica accesso per paziente");
                                }
                                // On success the note is the day in dd/MM/yyyy form followed by "
                                // :", the same form mnuDisattivaVisita_Click uses.
                                provenienza = DateTime.Now.ToString("dd/MM/yyyy") + " :";
                            }
                            catch (Exception ex)
                            {
                                stampaAvvisoErrori = true;
                                log.Error(this, ex);
                                log.Error(ex.StackTrace);
                                provenienza = DateTime.Now.ToString("dd/MM/yyyy") + ";ErroreChiamata;" + ex.Message;
                            }

                            mill.DisattivaPPIP(assistito.Id, v.IdPrestazioneOvisita, provenienza);
                        }
                    }
                }

                // This line is reached only if no exception escaped the loops. A throw from
                // DisattivaPPIP lands in the outer catch, the file is not written, and visits
                // deactivated before the throw stay deactivated.
                _managerAccessoDomiciliare.setAccessoDomiciliare(path, dati);
            }
            catch (Exception ex)
            {
                stampaAvvisoErrori = true;
                log.Error(this, ex);
            }
            finally
            {
                // Runs on success and on failure, so the progress window never stays open.
                dialog.Reset();
                dialog.Close();
                dialog.Dispose();
                dialog = null;
            }
            // Offers a reload after the export; ApriProgressBar runs OpenProgress with the current
            // _tipoRendicontazione.
            if (_assistiti.Count > 0)
            {
                String avviso = "Aggiornamenti versati in " + path;
                MessageBoxIcon mbIcon = MessageBoxIcon.Asterisk;
                // The notice still names the path even when an error stopped the file from being
                // written; only the added text and the icon change.
                if (stampaAvvisoErrori)
                {
                    avviso += " Rilevanti errori nel log";
                    mbIcon = MessageBoxIcon.Exclamation;
                }
                MessageBox.Show(avviso, "Informazione", MessageBoxButtons.OK, mbIcon);

                // Answering Yes reloads with the current _tipoRendicontazione. After a code 0
                // load, OpenProgress queries with 0 and leaves the deactivation menu disabled,
                // since it enables that menu only for code 3.
                if (MessageBox.Show("Vuoi Continuare?", "Si", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    ApriProgressBar();
                }
            }
        }

        private void ckb_checkTutti_CheckedChanged(object sender, EventArgs e)
        {
            // Rebinds the same list instance, which makes the grid rebuild its rows from it.
            bsAssistiti.DataSource = ListToArray(_assistiti);
        }

        /// <summary>
        /// Keeps the visit grid in step with the selected patient and empties it when nothing is
        /// selected.
        /// </summary>
        private void bsAssistiti_CurrentChanged(object sender, EventArgs e)
        {
            // Current is null when the bound list is empty, and the else branch handles that case.
            Assistito59Bis assistito = (Assistito59Bis)bsAssistiti.Current;
            if (assistito != null)
                dgvVisite.DataSource = assistito.Visite;
            else
                dgvVisite.DataSource = null;
        }

        /// <summary>
        /// Whatever the new Checked value, it hides txt_micro and enables the checkbox.
        /// </summary>
        private void rbMicro_CheckedChanged(object sender, EventArgs e)
        {
            // A zero width hides the text box.
            txt_micro.Width = 0;
            ckb_checkTutti.Enabled = true;
        }

        //business
        private void btn_report_Click(object sender, EventArgs e)
        {
            // The title follows the combo text. Any text outside the four entries leaves it empty.
            string titolo = "";
            switch (cbo_source.Text)
            {
                case "Da Millewin":
                    {
                        titolo = "rendicontazione mensile";
                        break;
                    }
                case "Da Empatia":
                    {
                        titolo = "sei mesi prima";
                        break;
                    }
                case "Estrazione Manuale":
                    {
                        titolo = "estrazione manuale";
                        break;
                    }
                case "Estrazione Digitale":
                    {
                        titolo = "estrazione digitale";
                        break;
                    }
            }
            // Reports on whatever _assistiti holds now. If the pickers or the combo changed after
            // the last extraction, the title and dates can differ from the data.
            PdfReportPrinter reportPaz = new PdfReportPrinter(this._currentUser);
            // The report receives Application.StartupPath as a folder argument, together with the
            // picker dates as they stand.
            reportPaz.Make_report_Accessi_Dom(_assistiti, titolo, Application.StartupPath, dp_dataInizio.Value, dp_dataFine.Value);
        }

        /// <summary>
        /// Snaps the range to the week or month of the start date; free mode keeps both dates as
        /// picked. Assigning Value raises ValueChanged again, but the snapped dates map to
        /// themselves, so the repeat changes nothing and the recursion stops.
        /// </summary>
        private void dp_dataInizio_ValueChanged(object sender, EventArgs e)
        {
            DateTime dataInizio = dp_dataInizio.Value;
            DateTime dataFine = dp_dataFine.Value;
            if (GetTipoRendicontazione() == TipoRendicontazione.Settimanale)
            {
                // These are the same helpers Load uses, called here in extension-method form.
                dataInizio = dp_dataInizio.Value.GetFirstDayOfWeek();
                dataFine = dp_dataInizio.Value.GetLastDayOfWeek();
            }

            if (GetTipoRendicontazione() == TipoRendicontazione.Mensile)
            {
                dataInizio = dp_dataInizio.Value.GetFirstDayOfMonth();
                dataFine = dp_dataInizio.Value.GetLastDayOfMonth();
            }

            // Assigning the start first raises this handler again before the end is assigned. The
            // nested run computes the same snapped pair, or, in free mode, writes back the current
            // values. The end assignment then raises dp_dataFine_ValueChanged, which maps an end
            // date inside the same period to the same pair. In free mode nothing keeps the start
            // before the end.
            dp_dataInizio.Value = dataInizio;
            dp_dataFine.Value = dataFine;
        }

        /// <summary>
        /// Same as the start picker, but the period is taken from the end date, so picking an end
        /// date moves the start too.
        /// </summary>
        private void dp_dataFine_ValueChanged(object sender, EventArgs e)
        {
            DateTime dataInizio = dp_dataInizio.Value;
            DateTime dataFine = dp_dataFine.Value;
            if (GetTipoRendicontazione() == TipoRendicontazione.Settimanale)
            {
                // In weekly mode, picking any day of a week moves the start to the first day of
                // that week and the end to its last day.
                dataInizio = dp_dataFine.Value.GetFirstDayOfWeek();
                dataFine = dp_dataFine.Value.GetLastDayOfWeek();
            }

            if (GetTipoRendicontazione() == TipoRendicontazione.Mensile)
            {
                dataInizio = dp_dataFine.Value.GetFirstDayOfMonth();
                dataFine = dp_dataFine.Value.GetLastDayOfMonth();
            }

            // As in the start handler, each assignment raises a nested handler run, and that run
            // leaves snapped values unchanged.
            dp_dataInizio.Value = dataInizio;
            dp_dataFine.Value = dataFine;
        }

        /// <summary>
        /// Re-snaps the current range when switching to monthly; switching to free mode leaves the
        /// dates alone.
        /// </summary>
        private void rb_mensile_CheckedChanged(object sender, EventArgs e)
        {
            if (rb_mensile.Checked)
            {
                // The handler ignores sender and e, so null is enough. Unchecking this option does
                // nothing, because the newly checked option's own handler, if it has one, does the
                // work. rb_libera has no handler.
                dp_dataInizio_ValueChanged(null, null);
            }
        }

        private void rb_settimanale_CheckedChanged(object sender, EventArgs e)
        {
            if (rb_settimanale.Checked)
            {
                // Switching from monthly to weekly raises rb_mensile's handler for the uncheck,
                // which does nothing, and this one for the check.
                dp_dataInizio_ValueChanged(null, null);
            }
        }

        /// <summary>
        /// Deactivates only the visit selected in the detail grid of the current patient, noting
        /// today's date, then reloads from the same source so the grid no longer shows it. Any
        /// failure, including no row selected, is only logged.
        /// </summary>
        private void mnuDisattivaVisita_Click(object sender, EventArgs e)
        {
            try
            {
                string dataDisattivazione = DateTime.Now.ToString("dd/MM/yyyy") + " :";
                Assistito59Bis assistito = (Assistito59Bis)bsAssistiti.Current;
                // CurrentRow is null when no visit row is selected, so the cast throws and the
                // catch below logs it.
                Visita v = (Visita)dgvVisite.CurrentRow.DataBoundItem;
                mill.DisattivaPPIP(assistito.Id, v.IdPrestazioneOvisita, dataDisattivazione);
                // Reads the combo again. If its selection changed since the last load, the reload
                // uses the new source.
                SelectSource();
            }
            catch (Exception ex)
            {
                log.Error(this, ex);
            }
        }

        /// <summary>
        /// Only hides the control; the loaded data stays in memory.
        /// </summary>
        private void btn_hide_Click(object sender, EventArgs e)
        {
            this.Visible = false;
        }
        #endregion Private Methods

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            // components owns the context menu and both binding sources, so disposing it also
            // disposes them.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the layout and wires the handlers. The Top-docked title strip sits at 0, the
        /// filter panel at 28, and the Fill-docked grids start at 91. Both grids are read-only with
        /// columns bound by property name. The patient grid takes its rows from bsAssistiti, whose
        /// CurrentChanged drives the visit grid.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnReport = new System.Windows.Forms.Button();
            this.grpTipoFile = new System.Windows.Forms.GroupBox();
            this.rbMacro = new System.Windows.Forms.RadioButton();
            this.rbMicro = new System.Windows.Forms.RadioButton();
            this.btn_NullificaAccessi = new System.Windows.Forms.Button();
            this.ckb_checkTutti = new System.Windows.Forms.CheckBox();
            this.pnlFiltri = new System.Windows.Forms.Panel();
            this.grpRendicontazione = new System.Windows.Forms.GroupBox();
            this.rb_libera = new System.Windows.Forms.RadioButton();
            this.rb_mensile = new System.Windows.Forms.RadioButton();
            this.rb_settimanale = new System.Windows.Forms.RadioButton();
            this.cbo_source = new System.Windows.Forms.ComboBox();
            this.btn_estrai = new System.Windows.Forms.Button();
            this.lbl_al = new System.Windows.Forms.Label();
            this.dp_dataFine = new System.Windows.Forms.DateTimePicker();
            this.lbl_dal = new System.Windows.Forms.Label();
            this.dp_dataInizio = new System.Windows.Forms.DateTimePicker();
            this.pnlGriglie = new System.Windows.Forms.Panel();
            this.txt_micro = new System.Windows.Forms.TextBox();
            this.dgvVisite = new System.Windows.Forms.DataGridView();
            this.colAccesso1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colAccesso2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colAccesso3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colAccesso4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.contextMenuAccessi = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuDisattivaVisita = new System.Windows.Forms.ToolStripMenuItem();
            this.bsVisite = new System.Windows.Forms.BindingSource(this.components);
            this.dgvPazienti = new System.Windows.Forms.DataGridView();
            this.colPaziente1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPaziente2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPaziente3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPaziente4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPaziente5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPaziente6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.bsAssistiti = new System.Windows.Forms.BindingSource(this.components);
            this.pnlTitolo = new System.Windows.Forms.Panel();
            this.btn_hide = new System.Windows.Forms.Button();
            this.lblTitolo = new System.Windows.Forms.Label();
            this.grpTipoFile.SuspendLayout();
            this.pnlFiltri.SuspendLayout();
            this.grpRendicontazione.SuspendLayout();
            this.pnlGriglie.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvVisite)).BeginInit();
            this.contextMenuAccessi.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bsVisite)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvPazienti)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsAssistiti)).BeginInit();
            this.pnlTitolo.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnReport
            // 
            this.btnReport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnReport.Location = new System.Drawing.Point(624, 33);
            this.btnReport.Name = "btnReport";
            this.btnReport.Size = new System.Drawing.Size(75, 23);
            this.btnReport.TabIndex = 10;
            this.btnReport.Text = "";
            this.btnReport.UseVisualStyleBackColor = true;
            this.btnReport.Click += new System.EventHandler(this.btn_report_Click);
            // 
            // grpTipoFile
            // 
            this.grpTipoFile.Controls.Add(this.rbMacro);
            this.grpTipoFile.Controls.Add(this.rbMicro);
            this.grpTipoFile.Location = new System.Drawing.Point(406, 3);
            this.grpTipoFile.Name = "grpTipoFile";
            this.grpTipoFile.Size = new System.Drawing.Size(87, 54);
            this.grpTipoFile.TabIndex = 6;
            this.grpTipoFile.TabStop = false;
            this.grpTipoFile.Text = "";
            this.grpTipoFile.Visible = false;
            // 
            // rbMacro
            // 
            this.rbMacro.AutoSize = true;
            this.rbMacro.Enabled = false;
            this.rbMacro.Location = new System.Drawing.Point(10, 35);
            this.rbMacro.Name = "rbMacro";
            this.rbMacro.Size = new System.Drawing.Size(57, 21);
            this.rbMacro.TabIndex = 1;
            this.rbMacro.Text = "";
            this.rbMacro.UseVisualStyleBackColor = true;
            // 
            // rbMicro
            // 
            this.rbMicro.AutoSize = true;
            this.rbMicro.Checked = true;
            this.rbMicro.Location = new System.Drawing.Point(10, 13);
            this.rbMicro.Name = "rbMicro";
            this.rbMicro.Size = new System.Drawing.Size(98, 21);
            this.rbMicro.TabIndex = 0;
            this.rbMicro.TabStop = true;
            this.rbMicro.Text = "";
            this.rbMicro.UseVisualStyleBackColor = true;
            // 
            // btn_NullificaAccessi
            // 
            this.btn_NullificaAccessi.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_NullificaAccessi.Location = new System.Drawing.Point(624, 9);
            this.btn_NullificaAccessi.Name = "btn_NullificaAccessi";
            this.btn_NullificaAccessi.Size = new System.Drawing.Size(75, 23);
            this.btn_NullificaAccessi.TabIndex = 0;
            this.btn_NullificaAccessi.Text = "";
            this.btn_NullificaAccessi.UseVisualStyleBackColor = true;
            this.btn_NullificaAccessi.Click += new System.EventHandler(this.btn_NullificaAccessi_Click);
            // 
            // ckb_checkTutti
            // 
            this.ckb_checkTutti.AutoSize = true;
            this.ckb_checkTutti.Location = new System.Drawing.Point(12, 38);
            this.ckb_checkTutti.Name = "ckb_checkTutti";
            this.ckb_checkTutti.Size = new System.Drawing.Size(209, 21);
            this.ckb_checkTutti.TabIndex = 2;
            this.ckb_checkTutti.Text = "";
            this.ckb_checkTutti.UseVisualStyleBackColor = true;
            this.ckb_checkTutti.Visible = false;
            this.ckb_checkTutti.CheckedChanged += new System.EventHandler(this.ckb_checkTutti_CheckedChanged);
            // 
            // pnlFiltri
            // 
            this.pnlFiltri.Controls.Add(this.grpRendicontazione);
            this.pnlFiltri.Controls.Add(this.btnReport);
            this.pnlFiltri.Controls.Add(this.cbo_source);
            this.pnlFiltri.Controls.Add(this.grpTipoFile);
            this.pnlFiltri.Controls.Add(this.btn_NullificaAccessi);
            this.pnlFiltri.Controls.Add(this.ckb_checkTutti);
            this.pnlFiltri.Controls.Add(this.btn_estrai);
            this.pnlFiltri.Controls.Add(this.lbl_al);
            this.pnlFiltri.Controls.Add(this.dp_dataFine);
            this.pnlFiltri.Controls.Add(this.lbl_dal);
            this.pnlFiltri.Controls.Add(this.dp_dataInizio);
            this.pnlFiltri.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlFiltri.Location = new System.Drawing.Point(0, 28);
            this.pnlFiltri.Name = "pnlFiltri";
            this.pnlFiltri.Size = new System.Drawing.Size(710, 63);
            this.pnlFiltri.TabIndex = 3;
            // 
            // grpRendicontazione
            // 
            this.grpRendicontazione.Controls.Add(this.rb_libera);
            this.grpRendicontazione.Controls.Add(this.rb_mensile);
            this.grpRendicontazione.Controls.Add(this.rb_settimanale);
            this.grpRendicontazione.Location = new System.Drawing.Point(263, 4);
            this.grpRendicontazione.Name = "grpRendicontazione";
            this.grpRendicontazione.Size = new System.Drawing.Size(137, 54);
            this.grpRendicontazione.TabIndex = 11;
            this.grpRendicontazione.TabStop = false;
            this.grpRendicontazione.Text = "";
            // 
            // rb_libera
            // 
            this.rb_libera.AutoSize = true;
            this.rb_libera.Location = new System.Drawing.Point(76, 16);
            this.rb_libera.Name = "rb_libera";
            this.rb_libera.Size = new System.Drawing.Size(69, 21);
            this.rb_libera.TabIndex = 2;
            this.rb_libera.Text = "";
            this.rb_libera.UseVisualStyleBackColor = true;
            // 
            // rb_mensile
            // 
            this.rb_mensile.AutoSize = true;
            this.rb_mensile.Checked = true;
            this.rb_mensile.Location = new System.Drawing.Point(7, 16);
            this.rb_mensile.Name = "rb_mensile";
            this.rb_mensile.Size = new System.Drawing.Size(77, 21);
            this.rb_mensile.TabIndex = 1;
            this.rb_mensile.TabStop = true;
            this.rb_mensile.Text = "";
            this.rb_mensile.UseVisualStyleBackColor = true;
            this.rb_mensile.CheckedChanged += new System.EventHandler(this.rb_mensile_CheckedChanged);
            // 
            // rb_settimanale
            // 
            this.rb_settimanale.AutoSize = true;
            this.rb_settimanale.Location = new System.Drawing.Point(7, 35);
            this.rb_settimanale.Name = "rb_settimanale";
            this.rb_settimanale.Size = new System.Drawing.Size(103, 21);
            this.rb_settimanale.TabIndex = 0;
            this.rb_settimanale.Text = "";
            this.rb_settimanale.UseVisualStyleBackColor = true;
            this.rb_settimanale.CheckedChanged += new System.EventHandler(this.rb_settimanale_CheckedChanged);
            // 
            // cbo_source
            // 
            this.cbo_source.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cbo_source.FormattingEnabled = true;
            this.cbo_source.Location = new System.Drawing.Point(497, 33);
            this.cbo_source.Name = "cbo_source";
            this.cbo_source.Size = new System.Drawing.Size(121, 24);
            this.cbo_source.TabIndex = 0;
            this.cbo_source.Text = "";
            // 
            // btn_estrai
            // 
            this.btn_estrai.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_estrai.Location = new System.Drawing.Point(497, 9);
            this.btn_estrai.Name = "btn_estrai";
            this.btn_estrai.Size = new System.Drawing.Size(121, 23);
            this.btn_estrai.TabIndex = 4;
            this.btn_estrai.Text = "";
            this.btn_estrai.UseVisualStyleBackColor = true;
            this.btn_estrai.Click += new System.EventHandler(this.btn_estrai_Click);
            // 
            // lbl_al
            // 
            this.lbl_al.AutoSize = true;
            this.lbl_al.Font = new System.Drawing.Font("", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_al.Location = new System.Drawing.Point(139, 14);
            this.lbl_al.Name = "lbl_al";
            this.lbl_al.Size = new System.Drawing.Size(18, 17);
            this.lbl_al.TabIndex = 3;
            this.lbl_al.Text = "";
            // 
            // dp_dataFine
            // 
            this.dp_dataFine.CustomFormat = "";
            this.dp_dataFine.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dp_dataFine.Location = new System.Drawing.Point(158, 12);
            this.dp_dataFine.Name = "dp_dataFine";
            this.dp_dataFine.Size = new System.Drawing.Size(100, 22);
            this.dp_dataFine.TabIndex = 2;
            this.dp_dataFine.ValueChanged += new System.EventHandler(this.dp_dataFine_ValueChanged);
            // 
            // lbl_dal
            // 
            this.lbl_dal.AutoSize = true;
            this.lbl_dal.Font = new System.Drawing.Font("", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_dal.Location = new System.Drawing.Point(8, 14);
            this.lbl_dal.Name = "lbl_dal";
            this.lbl_dal.Size = new System.Drawing.Size(28, 17);
            this.lbl_dal.TabIndex = 1;
            this.lbl_dal.Text = "";
            // 
            // dp_dataInizio
            // 
            this.dp_dataInizio.CustomFormat = "";
            this.dp_dataInizio.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dp_dataInizio.Location = new System.Drawing.Point(34, 12);
            this.dp_dataInizio.Name = "dp_dataInizio";
            this.dp_dataInizio.Size = new System.Drawing.Size(100, 22);
            this.dp_dataInizio.TabIndex = 0;
            this.dp_dataInizio.ValueChanged += new System.EventHandler(this.dp_dataInizio_ValueChanged);
            // 
            // pnlGriglie
            // 
            this.pnlGriglie.Controls.Add(this.txt_micro);
            this.pnlGriglie.Controls.Add(this.dgvVisite);
            this.pnlGriglie.Controls.Add(this.dgvPazienti);
            this.pnlGriglie.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlGriglie.Location = new System.Drawing.Point(0, 91);
            this.pnlGriglie.Name = "pnlGriglie";
            this.pnlGriglie.Size = new System.Drawing.Size(710, 362);
            this.pnlGriglie.TabIndex = 4;
            // 
            // txt_micro
            // 
            this.txt_micro.Dock = System.Windows.Forms.DockStyle.Right;
            this.txt_micro.Location = new System.Drawing.Point(696, 173);
            this.txt_micro.Multiline = true;
            this.txt_micro.Name = "txt_micro";
            this.txt_micro.Size = new System.Drawing.Size(14, 189);
            this.txt_micro.TabIndex = 2;
            // 
            // dgvVisite
            // 
            this.dgvVisite.AllowUserToAddRows = false;
            this.dgvVisite.AllowUserToDeleteRows = false;
            this.dgvVisite.AutoGenerateColumns = false;
            this.dgvVisite.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvVisite.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colAccesso1,
            this.colAccesso2,
            this.colAccesso3,
            this.colAccesso4});
            this.dgvVisite.ContextMenuStrip = this.contextMenuAccessi;
            this.dgvVisite.DataSource = this.bsVisite;
            this.dgvVisite.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvVisite.Location = new System.Drawing.Point(0, 173);
            this.dgvVisite.Name = "dgvVisite";
            this.dgvVisite.ReadOnly = true;
            this.dgvVisite.RowHeadersVisible = false;
            this.dgvVisite.RowHeadersWidth = 51;
            this.dgvVisite.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dgvVisite.Size = new System.Drawing.Size(710, 189);
            this.dgvVisite.TabIndex = 1;
            // 
            // colAccesso1
            // 
            this.colAccesso1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.colAccesso1.DataPropertyName = "";
            this.colAccesso1.Frozen = true;
            this.colAccesso1.HeaderText = "";
            this.colAccesso1.MinimumWidth = 6;
            this.colAccesso1.Name = "colAccesso1";
            this.colAccesso1.ReadOnly = true;
            this.colAccesso1.Width = 141;
            // 
            // colAccesso2
            // 
            this.colAccesso2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.colAccesso2.DataPropertyName = "";
            this.colAccesso2.Frozen = true;
            this.colAccesso2.HeaderText = "";
            this.colAccesso2.MinimumWidth = 6;
            this.colAccesso2.Name = "colAccesso2";
            this.colAccesso2.ReadOnly = true;
            this.colAccesso2.Width = 95;
            // 
            // colAccesso3
            // 
            this.colAccesso3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.colAccesso3.DataPropertyName = "";
            this.colAccesso3.Frozen = true;
            this.colAccesso3.HeaderText = "";
            this.colAccesso3.MinimumWidth = 6;
            this.colAccesso3.Name = "colAccesso3";
            this.colAccesso3.ReadOnly = true;
            this.colAccesso3.Width = 112;
            // 
            // colAccesso4
            // 
            this.colAccesso4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colAccesso4.DataPropertyName = "";
            this.colAccesso4.HeaderText = "";
            this.colAccesso4.MinimumWidth = 6;
            this.colAccesso4.Name = "colAccesso4";
            this.colAccesso4.ReadOnly = true;
            // 
            // contextMenuAccessi
            // 
            this.contextMenuAccessi.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuAccessi.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuDisattivaVisita});
            this.contextMenuAccessi.Name = "contextMenuAccessi";
            this.contextMenuAccessi.Size = new System.Drawing.Size(254, 28);
            // 
            // mnuDisattivaVisita
            // 
            this.mnuDisattivaVisita.Enabled = false;
            this.mnuDisattivaVisita.Name = "mnuDisattivaVisita";
            this.mnuDisattivaVisita.Size = new System.Drawing.Size(253, 24);
            this.mnuDisattivaVisita.Text = "";
            this.mnuDisattivaVisita.Click += new System.EventHandler(this.mnuDisattivaVisita_Click);
            // 
            // bsVisite
            // 
            this.bsVisite.DataSource = typeof(Beans.PPIP);
            // 
            // dgvPazienti
            // 
            this.dgvPazienti.AllowUserToAddRows = false;
            this.dgvPazienti.AllowUserToDeleteRows = false;
            this.dgvPazienti.AutoGenerateColumns = false;
            this.dgvPazienti.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvPazienti.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colPaziente1,
            this.colPaziente2,
            this.colPaziente3,
            this.colPaziente4,
            this.colPaziente5,
            this.colPaziente6});
            this.dgvPazienti.DataSource = this.bsAssistiti;
            this.dgvPazienti.Dock = System.Windows.Forms.DockStyle.Top;
            this.dgvPazienti.Location = new System.Drawing.Point(0, 0);
            this.dgvPazienti.Name = "dgvPazienti";
            this.dgvPazienti.ReadOnly = true;
            this.dgvPazienti.RowHeadersVisible = false;
            this.dgvPazienti.RowHeadersWidth = 51;
            this.dgvPazienti.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dgvPazienti.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvPazienti.Size = new System.Drawing.Size(710, 173);
            this.dgvPazienti.TabIndex = 0;
            // 
            // colPaziente1
            // 
            this.colPaziente1.DataPropertyName = "";
            this.colPaziente1.HeaderText = "";
            this.colPaziente1.MinimumWidth = 6;
            this.colPaziente1.Name = "colPaziente1";
            this.colPaziente1.ReadOnly = true;
            this.colPaziente1.Width = 120;
            // 
            // colPaziente2
            // 
            this.colPaziente2.DataPropertyName = "";
            this.colPaziente2.HeaderText = "";
            this.colPaziente2.MinimumWidth = 6;
            this.colPaziente2.Name = "colPaziente2";
            this.colPaziente2.ReadOnly = true;
            this.colPaziente2.Width = 120;
            // 
            // colPaziente3
            // 
            this.colPaziente3.DataPropertyName = "";
            this.colPaziente3.HeaderText = "";
            this.colPaziente3.MinimumWidth = 6;
            this.colPaziente3.Name = "colPaziente3";
            this.colPaziente3.ReadOnly = true;
            this.colPaziente3.Width = 125;
            // 
            // colPaziente4
            // 
            this.colPaziente4.DataPropertyName = "";
            this.colPaziente4.HeaderText = "";
            this.colPaziente4.MinimumWidth = 6;
            this.colPaziente4.Name = "colPaziente4";
            this.colPaziente4.ReadOnly = true;
            this.colPaziente4.Width = 70;
            // 
            // colPaziente5
            // 
            this.colPaziente5.DataPropertyName = "";
            this.colPaziente5.HeaderText = "";
            this.colPaziente5.MinimumWidth = 6;
            this.colPaziente5.Name = "colPaziente5";
            this.colPaziente5.ReadOnly = true;
            this.colPaziente5.Width = 110;
            // 
            // colPaziente6
            // 
            this.colPaziente6.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colPaziente6.DataPropertyName = "";
            this.colPaziente6.HeaderText = "";
            this.colPaziente6.MinimumWidth = 6;
            this.colPaziente6.Name = "colPaziente6";
            this.colPaziente6.ReadOnly = true;
            // 
            // bsAssistiti
            // 
            this.bsAssistiti.DataSource = typeof(Beans.Assistito59Bis);
            this.bsAssistiti.CurrentChanged += new System.EventHandler(this.bsAssistiti_CurrentChanged);
            // 
            // pnlTitolo
            // 
            this.pnlTitolo.BackColor = System.Drawing.SystemColors.InactiveBorder;
            this.pnlTitolo.Controls.Add(this.btn_hide);
            this.pnlTitolo.Controls.Add(this.lblTitolo);
            this.pnlTitolo.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTitolo.Location = new System.Drawing.Point(0, 0);
            this.pnlTitolo.Name = "pnlTitolo";
            this.pnlTitolo.Size = new System.Drawing.Size(710, 28);
            this.pnlTitolo.TabIndex = 12;
            // 
            // btn_hide
            // 
            this.btn_hide.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_hide.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.btn_hide.FlatAppearance.BorderSize = 0;
            this.btn_hide.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_hide.Location = new System.Drawing.Point(680, -1);
            this.btn_hide.Name = "btn_hide";
            this.btn_hide.Size = new System.Drawing.Size(30, 30);
            this.btn_hide.TabIndex = 9;
            this.btn_hide.Text = "";
            this.btn_hide.UseVisualStyleBackColor = false;
            this.btn_hide.Click += new System.EventHandler(this.btn_hide_Click);
            // 
            // lblTitolo
            // 
            this.lblTitolo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblTitolo.Font = new System.Drawing.Font("", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitolo.Location = new System.Drawing.Point(0, 0);
            this.lblTitolo.Name = "lblTitolo";
            this.lblTitolo.Size = new System.Drawing.Size(710, 28);
            this.lblTitolo.TabIndex = 0;
            this.lblTitolo.Text = "";
            this.lblTitolo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // FormEstr59Bis
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.pnlGriglie);
            this.Controls.Add(this.pnlFiltri);
            this.Controls.Add(this.pnlTitolo);
            this.Name = "FormEstr59Bis";
            this.Size = new System.Drawing.Size(710, 453);
            this.Load += new System.EventHandler(this.FormEstr59_Load);
            this.grpTipoFile.ResumeLayout(false);
            this.grpTipoFile.PerformLayout();
            this.pnlFiltri.ResumeLayout(false);
            this.pnlFiltri.PerformLayout();
            this.grpRendicontazione.ResumeLayout(false);
            this.grpRendicontazione.PerformLayout();
            this.pnlGriglie.ResumeLayout(false);
            this.pnlGriglie.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvVisite)).EndInit();
            this.contextMenuAccessi.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.bsVisite)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvPazienti)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsAssistiti)).EndInit();
            this.pnlTitolo.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Holds the context menu and both binding sources, and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btn_NullificaAccessi;
        private System.Windows.Forms.Panel pnlFiltri;
        private System.Windows.Forms.Panel pnlGriglie;
        private System.Windows.Forms.DateTimePicker dp_dataInizio;
        private System.Windows.Forms.Label lbl_dal;
        private System.Windows.Forms.Label lbl_al;
        private System.Windows.Forms.DateTimePicker dp_dataFine;
        private System.Windows.Forms.Button btn_estrai;
        /// <summary>
        /// Hidden in the designer. The loaders only toggle its Enabled state, and its handler only
        /// rebinds the list.
        /// </summary>
        private System.Windows.Forms.CheckBox ckb_checkTutti;
        private System.Windows.Forms.DataGridView dgvPazienti;
        /// <summary>
        /// The master binding. Its current patient decides which visits the lower grid shows.
        /// </summary>
        private System.Windows.Forms.BindingSource bsAssistiti;
        private System.Windows.Forms.GroupBox grpTipoFile;
        private System.Windows.Forms.RadioButton rbMacro;
        /// <summary>
        /// The export runs only while this is checked. Its group is hidden and rbMacro is disabled
        /// in the designer, so it stays checked unless code changes it.
        /// </summary>
        private System.Windows.Forms.RadioButton rbMicro;
        private System.Windows.Forms.DataGridView dgvVisite;
        /// <summary>
        /// The visit grid's initial source. bsAssistiti_CurrentChanged replaces it with a patient's
        /// Visite list, and GetResults sets it to null before each load.
        /// </summary>
        private System.Windows.Forms.BindingSource bsVisite;
        /// <summary>
        /// Docked right with a width of 14; rbMicro_CheckedChanged sets its width to 0.
        /// </summary>
        private System.Windows.Forms.TextBox txt_micro;
        private System.Windows.Forms.Button btnReport;
        /// <summary>
        /// Its entry order is tied to the index shift in SelectSource, and its entry texts to the
        /// report titles.
        /// </summary>
        private System.Windows.Forms.ComboBox cbo_source;
        private System.Windows.Forms.GroupBox grpRendicontazione;
        private System.Windows.Forms.RadioButton rb_mensile;
        private System.Windows.Forms.RadioButton rb_settimanale;
        private System.Windows.Forms.RadioButton rb_libera;
        private System.Windows.Forms.ContextMenuStrip contextMenuAccessi;
        /// <summary>
        /// Enabled only after a load that finds patients, for code 0 from Mille or code 3 from
        /// OpenProgress.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem mnuDisattivaVisita;
        private System.Windows.Forms.Panel pnlTitolo;
        private System.Windows.Forms.Label lblTitolo;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPaziente1;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPaziente2;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPaziente3;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPaziente4;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPaziente5;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPaziente6;
        private System.Windows.Forms.Button btn_hide;
        private System.Windows.Forms.DataGridViewTextBoxColumn colAccesso1;
        private System.Windows.Forms.DataGridViewTextBoxColumn colAccesso2;
        private System.Windows.Forms.DataGridViewTextBoxColumn colAccesso3;
        private System.Windows.Forms.DataGridViewTextBoxColumn colAccesso4;

        #endregion
    }

}
