using Beans;
using log4net;
using Millennium.Millewin.Contract;
using MilleFlow.Tornerix.Manager;
using MilleFlow.Tornerix.StruttureDati;
using MilleFlow.Utilita;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace MilleFlow.Tornerix
{
	/// <summary>
	/// Lists SSN patients with their PPIP items for a date range and type, and exports, prints or
	/// deactivates them.
	/// </summary>
	public class ctrlPPIP : UserControl
	{
		private List<Assistito59Bis> assistiti;

		private int tipoPpip;

		private PleaseWaitDlg pleaseWaitDlg;

		private ILog log;

		private IUser medico;

		private IMillewin millewin;

		private ManagerPipp managerPipp;

		private TornerixTranscoder transcoder;

		private IContainer components;

		private Button cmdExportPPIP;

		private Panel pnlFiltri;

		private Panel pnlGriglie;

		private DateTimePicker dtpDal;

		private Label lblDal;

		private Label lblAl;

		private DateTimePicker dtpFino;

		private Button cmdVisualizzaPPIP;

		private DataGridView dtgAssistiti;

		private BindingSource bsAssistiti;

		private DataGridView dtgPpip;

		private BindingSource bsPpip;

		private DataGridViewTextBoxColumn colDataPrescrizione;

		private DataGridViewTextBoxColumn colModoErogazione;

		private DataGridViewTextBoxColumn colQuantita;

		private DataGridViewTextBoxColumn colRicetta;

		private DataGridViewTextBoxColumn colSsn;

		private DataGridViewTextBoxColumn colNote;

		private Button cmdStampaPPIP;

		private ComboBox cboTipo;

		private GroupBox grpPeriodicita;

		private RadioButton rdbMensile;

		private RadioButton rdbSettimanale;

		private RadioButton rdbLibera;

		private ContextMenuStrip contextMenu;

		private ToolStripMenuItem mnuDisattivaPpip;

		private Panel pnlTitolo;

		private Label lblNota;

		private Button cmdChiudi;

		private DataGridViewTextBoxColumn colCodice;

		private DataGridViewTextBoxColumn colCodiceFiscale;

		private DataGridViewTextBoxColumn colCognome;

		private DataGridViewTextBoxColumn colPpipAttivi;

		public ctrlPPIP()
		{
			this.assistiti = new List<Assistito59Bis>();
			// 4 matches the last combo entry, "PPIP", which is the mapping Carica uses for any
			// index above 2.
			this.tipoPpip = 4;
			this.log = LogManager.GetLogger(typeof(ctrlPPIP));
			this.InitializeComponent();
			this.managerPipp = new ManagerPipp();
			base.Dock = DockStyle.Fill;
			// Stays hidden until the caller shows it; cmdChiudi only hides it again.
			base.Visible = false;
			this.transcoder = new TornerixTranscoder();
		}

		public void SetMedico(IUser medico, IMillewin mwin)
		{
			this.medico = medico;
			this.millewin = mwin;
		}

		private TipoRendicontazione GetTipoRendicontazione()
		{
			if (this.rdbMensile.Checked)
			{
				return TipoRendicontazione.Mensile;
			}
			if (this.rdbSettimanale.Checked)
			{
				return TipoRendicontazione.Settimanale;
			}
			return TipoRendicontazione.Libera;
		}

		private void ctrlPPIP_Load(object sender, EventArgs e)
		{
			// Takes the previous full month. On day 17, subtracting 17 days gives the last day of
			// the month before, and adding 1 gives the first of this month. dal becomes the first
			// of the previous month, and fino the day before this month's first.
			DateTime tempo = DateTime.Today;
			tempo = tempo.AddDays(-DateTime.Today.Day);
			tempo = tempo.AddDays(1);
			DateTime dal = tempo.AddMonths(-1);
			tempo = dal.AddMonths(1);
			DateTime fino = tempo.AddDays(-1);
			TipoRendicontazione tipoRendicontazione = this.GetTipoRendicontazione();
			if (tipoRendicontazione == TipoRendicontazione.Settimanale)
			{
				dal = dal.GetFirstDayOfWeek();
				fino = dal.GetLastDayOfWeek();
			}
			if (tipoRendicontazione == TipoRendicontazione.Mensile)
			{
				dal = dal.GetFirstDayOfMonth();
				fino = dal.GetLastDayOfMonth();
			}
			this.dtpDal.Value = dal;
			this.dtpFino.Value = fino;
			this.cmdExportPPIP.Enabled = false;
			this.CaricaTipi();
		}

		/// <summary>
		/// The item order is the contract with Carica: index 0→0, 1→1, 2→3, anything else→4.
		/// </summary>
		private void CaricaTipi()
		{
			this.cboTipo.Items.Add("PPI");
			this.cboTipo.Items.Add("PIP");
			this.cboTipo.Items.Add("PPIP da USL/Farmacia");
			this.cboTipo.Items.Add("PPIP");
			this.cboTipo.SelectedIndex = 0;
		}

		private void cmdVisualizzaPPIP_Click(object sender, EventArgs e)
		{
			this.Visualizza();
		}

		private void Visualizza()
		{
			int indice = this.cboTipo.SelectedIndex;
			this.Carica(indice);
		}

		/// <summary>
		/// Reloads with the current tipoPpip without reading cboTipo again.
		/// </summary>
		private void AggiornaElenco()
		{
			Thread thread = new Thread(new ThreadStart(this.RefreshDati));
			thread.IsBackground = true;
			thread.Start();
			this.pleaseWaitDlg = new PleaseWaitDlg();
			this.pleaseWaitDlg.ShowDialog();
		}

		/// <summary>
		/// The worker thread only marshals RefreshDati back to the UI thread. The invoked call runs
		/// once ShowDialog pumps messages, so pleaseWaitDlg is already assigned when RefreshDati
		/// touches it.
		/// </summary>
		private void Carica(int indice)
		{
			this.dtgPpip.DataSource = null;
			Thread thread = null;
			this.mnuDisattivaPpip.Enabled = false;
			if (indice == 0)
			{
				this.tipoPpip = 0;
				thread = new Thread(new ThreadStart(this.RefreshDati));
			}
			else if (indice == 1)
			{
				this.tipoPpip = 1;
				thread = new Thread(new ThreadStart(this.RefreshDati));
			}
			else if (indice == 2)
			{
				this.tipoPpip = 3;
				thread = new Thread(new ThreadStart(this.RefreshDati));
			}
			else
			{
				this.tipoPpip = 4;
				thread = new Thread(new ThreadStart(this.RefreshDati));
			}
			thread.IsBackground = true;
			thread.Start();
			this.pleaseWaitDlg = new PleaseWaitDlg();
			this.pleaseWaitDlg.ShowDialog();
		}

		/// <summary>
		/// Returns null for non-SSN patients, which GetAssistiti drops. The residence replaces the
		/// domicile municipality and address whenever the domicile gave no ISTAT code.
		/// </summary>
		private Assistito59Bis GetAssistito(string idPaziente)
		{
			Assistito59Bis assistito;
			Paziente pazientePerFlussi = this.millewin.GetPazientePerFlussi(idPaziente);
			if (!pazientePerFlussi.IsSSN)
			{
				assistito = null;
			}
			else
			{
				assistito = new Assistito59Bis()
				{
					Id = pazientePerFlussi.Id,
					Cognome = pazientePerFlussi.Cognome,
					Nome = pazientePerFlussi.Nome,
					DataNascita = pazientePerFlussi.DataNascita,
					CodiceFiscale = pazientePerFlussi.CodiceFiscale,
					ComuneNascita = pazientePerFlussi.ComuneNascita,
					ComuneNascitaCodiceIstat = pazientePerFlussi.CodiceComuneNascita,
					ComuneNascitaCodiceCatastale = pazientePerFlussi.CodiceCatastaleComuneNascita
				};
				if (pazientePerFlussi.Domicilio != null)
				{
					if (pazientePerFlussi.Domicilio.Comune != null)
					{
						assistito.ComuneDomicilioCodiceCatastale = pazientePerFlussi.Domicilio.Comune.CodiceCatastale;
						assistito.ComuneDomicilioCodiceIstat = pazientePerFlussi.Domicilio.Comune.CodiceIstat;
					}
					// Without a Comune this still sets the address, and the residence fallback
					// below may then overwrite it.
					assistito.IndirizzoDomicilio = string.Concat(pazientePerFlussi.Domicilio.Via, " ", pazientePerFlussi.Domicilio.Numero);
				}
				if (string.IsNullOrEmpty(assistito.ComuneDomicilioCodiceIstat) && pazientePerFlussi.Residenza != null && pazientePerFlussi.Residenza.Comune != null)
				{
					assistito.ComuneDomicilioCodiceCatastale = pazientePerFlussi.Residenza.Comune.CodiceCatastale;
					assistito.ComuneDomicilioCodiceIstat = pazientePerFlussi.Residenza.Comune.CodiceIstat;
					assistito.IndirizzoDomicilio = string.Concat(pazientePerFlussi.Residenza.Via, " ", pazientePerFlussi.Residenza.Numero);
				}
				assistito.Sesso = pazientePerFlussi.Sesso;
				assistito.LivelloPrivacy = pazientePerFlussi.LivelloPrivacy;
				assistito.IdentificativoEsterno = pazientePerFlussi.IdentificativoEsterno;
				assistito.ErrorMessage = pazientePerFlussi.ErrorMessage;
			}
			return assistito;
		}

		/// <summary>
		/// Linear search by Id, so grouping costs one scan of the list per PPIP.
		/// </summary>
		private Assistito59Bis TrovaAssistito(string idPaziente, List<Assistito59Bis> elenco)
		{
			foreach (Assistito59Bis assistito in elenco)
			{
				if (assistito.Id.Equals(idPaziente))
				{
					return assistito;
				}
			}
			return null;
		}

		/// <summary>
		/// Merges both GetListaPPIP calls (last flag false, then true) and groups the items by
		/// patient. The patient record is fetched only on that patient's first item.
		/// </summary>
		private List<Assistito59Bis> GetAssistiti(DateTime dal, DateTime al, IdMwUser idMw, int tipo)
		{
			List<Assistito59Bis> elenco = new List<Assistito59Bis>();
			DateTime now = DateTime.Now;
			if (this.log.IsDebugEnabled)
			{
				this.log.Debug("PS::REFRESH::START");
				this.log.Debug(string.Concat("PS::REFRESH::START:", now.ToString("yyyy/MM/dd H:mm:ss")));
			}
			List<PPIP> ppips = new List<PPIP>();
			foreach (PPIP ppip in this.millewin.GetListaPPIP(dal, al, idMw, tipo, false))
			{
				// An item with no PPIP transcoding, including one where the transcoder threw, is
				// skipped here and never reaches the grids.
				if (string.IsNullOrEmpty(this.GetCodicePpip(ppip.Codice)))
				{
					continue;
				}
				ppips.Add(ppip);
			}
			foreach (PPIP ppip in this.millewin.GetListaPPIP(dal, al, idMw, tipo, true))
			{
				if (string.IsNullOrEmpty(this.GetCodicePpip(ppip.Codice)))
				{
					continue;
				}
				ppips.Add(ppip);
			}
			if (this.log.IsDebugEnabled && ppips != null)
			{
				this.log.Debug(string.Concat("Numero di PPIP trovati : ", ppips.Count, ""));
			}
			TimeSpan durata = DateTime.Now - now;
			int second = (int)durata.TotalSeconds;
			now = DateTime.Now;
			if (this.log.IsDebugEnabled)
			{
				this.log.Debug(string.Concat("PS::Tempo del singolo processo::TOT SEC = ", second));
				this.log.Debug(string.Concat("PS::START: ELABORAZIONE DATI::", now.ToString("yyyy/MM/dd H:mm:ss")));
				this.log.Debug("PS::START: ELABORAZIONE DATI");
				now = DateTime.Now;
				this.log.Debug(string.Concat("PS::REFRESH::INIZIO:", now.ToString("yyyy/MM/dd H:mm:ss")));
			}
			foreach (PPIP ppip in ppips)
			{
				Assistito59Bis assistito = this.TrovaAssistito(ppip.IdPaziente.IdStr, elenco);
				if (assistito == null)
				{
					assistito = this.GetAssistito(ppip.IdPaziente.IdStr);
					if (assistito == null)
					{
						continue;
					}
					elenco.Add(assistito);
					this.log.Debug(string.Concat("ELAB IdPaziente null censito = ", ppip.IdPaziente, " "));
				}
				assistito.Ppips.Add(ppip);
			}
			durata = DateTime.Now - now;
			second = (int)durata.TotalSeconds;
			now = DateTime.Now;
			if (this.log.IsDebugEnabled)
			{
				this.log.Debug(string.Concat("PS::Tempo del singolo processo::TOT SEC = ", second));
				this.log.Debug(string.Concat("PS::START: ELABORAZIONE DATI::", now.ToString("yyyy/MM/dd H:mm:ss")));
				this.log.Debug("PS::REFRESH::END");
			}
			return elenco;
		}

		/// <summary>
		/// Called from the worker thread, it re-enters itself on the UI thread through Invoke, so
		/// the data calls below also run on the UI thread behind the modal dialog.
		/// </summary>
		private void RefreshDati()
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(this.RefreshDatiSuUi));
				return;
			}
			try
			{
				this.dtgPpip.DataSource = null;
				this.assistiti = this.GetAssistiti(this.dtpDal.Value, this.dtpFino.Value, this.medico.IdMw, this.tipoPpip);
				if (this.assistiti.Count > 0)
				{
					// Orders by Cognome, then Nome, using culture-sensitive string comparison.
					this.assistiti.Sort((Assistito59Bis p1, Assistito59Bis p2) => {
						int confronto = p1.Cognome.CompareTo(p2.Cognome);
						if (confronto == 0)
						{
							confronto = p1.Nome.CompareTo(p2.Nome);
						}
						return confronto;
					});
				}
				// With an empty list this sets -1, clearing the current row before the new source
				// is bound.
				this.bsAssistiti.Position = Math.Min(this.bsAssistiti.Position, this.assistiti.Count - 1);
				this.bsAssistiti.DataSource = this.assistiti;
				this.cmdExportPPIP.Enabled = this.assistiti.Count > 0;
				// Manual deactivation is offered only for types 3 and 0, and only when rows exist.
				if (this.tipoPpip == 3 && this.assistiti.Count > 0)
				{
					this.mnuDisattivaPpip.Enabled = true;
				}
				else if (this.tipoPpip != 0 || this.assistiti.Count <= 0)
				{
					this.mnuDisattivaPpip.Enabled = false;
				}
				else
				{
					this.mnuDisattivaPpip.Enabled = true;
				}
				this.cmdStampaPPIP.Enabled = this.assistiti.Count > 0;
				this.pleaseWaitDlg.ShouldCloseNow = true;
			}
			catch (Exception exception)
			{
				this.log.Error(this, exception);
				this.assistiti = new List<Assistito59Bis>();
				this.bsAssistiti.DataSource = this.assistiti;
				this.cmdExportPPIP.Enabled = this.cmdStampaPPIP.Enabled = false;
				MessageBox.Show(exception.Message, "PPI", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				// Runs on success and on error alike. After an exception the list has been
				// emptied, so the "no elements" message follows the error box.
				this.pleaseWaitDlg.ShouldCloseNow = true;
				if (this.assistiti != null && this.assistiti.Count == 0)
				{
					MessageBox.Show("Non ci sono elementi da esportare", "PPI", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
				this.dtgAssistiti.Refresh();
			}
		}

		private void RefreshDatiSuUi()
		{
			this.RefreshDati();
		}

		private void cmdExportPPIP_Click(object sender, EventArgs e)
		{
			using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
			{
				if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
				{
					// The file name inside the chosen folder is always the same.
					this.EsportaXml(Path.Combine(folderBrowserDialog.SelectedPath, "prova.xml"));
				}
			}
		}

		/// <summary>
		/// Returns null when the transcoder throws. Callers treat null or empty as "no PPIP code".
		/// </summary>
		private string GetCodicePpip(string codice)
		{
			string codicePpip = null;
			try
			{
				codicePpip = this.transcoder.GetCodicePPIP(codice, this.medico.CodiceAsl, this.medico.Contratto).Code;
			}
			catch (Exception exception)
			{
				this.log.Error(exception.Message, exception.InnerException);
			}
			return codicePpip;
		}

		/// <summary>
		/// Each exported item is deactivated with a timestamped note as soon as it is processed. If
		/// building its record fails, it is still deactivated, with the error text as its note. The
		/// XML file is written only after every patient is processed, so a failure there comes
		/// after the deactivations.
		/// </summary>
		private void EsportaXml(string path)
		{
			bool errori = false;
			ActivityProgress progress = new ActivityProgress();
			try
			{
				progress.Reset();
				progress.ProgressBar_1_Max = this.assistiti.Count;
				progress.Show(this);
				int numAssistito = 0;
				List<AccessiPipp> accessiPippList = new List<AccessiPipp>();
				foreach (Assistito59Bis assistito in this.assistiti)
				{
					progress.ProgressBar_2_Max = assistito.Ppips.Count;
					progress.Set_message("Elaborazione di " + assistito.Cognome + " " + assistito.Nome);
					numAssistito++;
					progress.Perform_step(1, numAssistito);
					int numPpip = 0;
					foreach (PPIP ppip in assistito.Ppips)
					{
						numPpip++;
						progress.Perform_step(2, numPpip);
						string codicePpip = this.GetCodicePpip(ppip.Codice);
						if (!string.IsNullOrEmpty(codicePpip))
						{
							string nota = string.Empty;
							try
							{
								string codiceRegionale = this.medico.CodiceRegionale;
								string codiceRegione = this.medico.CodiceRegione;
								string codiceAsl = this.medico.CodiceAsl;
								string codiceFiscaleMedico = this.medico.CodiceFiscale;
								string idAsl = string.Empty;
								string cognome = assistito.Cognome;
								string nome = assistito.Nome;
								string codiceFiscale = assistito.CodiceFiscale;
								string dataAccesso = ppip.DataEffettuazione.ToString("yyyy-MM-dd");
								// The external id is optional. A leading "ASL" is removed, then
								// only the last 20 characters are kept. For example, "ASL" plus 25
								// characters becomes those 25, then their last 20.
								if (assistito.IdentificativoEsterno.ContainsKey("IdAsl"))
								{
									idAsl = assistito.IdentificativoEsterno["IdAsl"];
								}
								if (idAsl.StartsWith("ASL"))
								{
									idAsl = idAsl.Substring(3);
								}
								if (idAsl.Length > 20)
								{
									idAsl = idAsl.Substring(idAsl.Length - 20);
								}
								AccessiPipp accesso = new AccessiPipp(codiceRegionale, idAsl, codiceRegione, codiceAsl, codiceFiscaleMedico, cognome, nome, codiceFiscale, dataAccesso, codicePpip);
								accessiPippList.Add(accesso);
								if (this.log.IsDebugEnabled)
								{
									this.log.Debug("EXPORT PPIP::INIZIO ACCESSO");
									this.log.Debug("CodiceRegione = " + codiceRegione);
									this.log.Debug("CodiceAsl = " + codiceAsl);
									this.log.Debug("CodiceFiscaleMedico = " + codiceFiscaleMedico);
									this.log.Debug("Cognome = " + cognome);
									this.log.Debug("Nome = " + nome);
									this.log.Debug("CodiceFiscale = " + codiceFiscale);
									this.log.Debug("DataAccesso = " + dataAccesso);
									this.log.Debug("CodicePPIP = " + codicePpip);
									this.log.Debug("EXPORT PPIP::FINE ACCESSO");
								}
								// Note prefix in yyyyMMddHHmmss, for example 20xx0315143000
								// followed by " - Esportato".
								nota = DateTime.Now.ToString("yyyyMMddHHmmss") + " - Esportato";
							}
							catch (Exception ex)
							{
								errori = true;
								this.log.Error(this, ex);
								this.log.Error(ex.StackTrace);
								nota = DateTime.Now.ToString("yyyyMMddHHmmss") + " - Errore = " + ex.Message;
							}
							this.millewin.DisattivaPPIP(assistito.Id, ppip.IdPrestazioneOvisita, nota);
						}
					}
				}
				this.managerPipp.SetPrestazioneAggiuntiva(path, accessiPippList);
			}
			catch (Exception ex)
			{
				errori = true;
				this.log.Error(this, ex);
			}
			finally
			{
				progress.Reset();
				progress.Close();
				progress.Dispose();
			}
			// The summary appears whenever patients were loaded, even if the outer catch ran.
			// Errors only change the text and the icon.
			if (this.assistiti.Count > 0)
			{
				string messaggio = "Esportazione completata nel file " + path;
				MessageBoxIcon icona = MessageBoxIcon.Asterisk;
				if (errori)
				{
					messaggio += "\nSi sono verificati errori durante l'esportazione";
					icona = MessageBoxIcon.Exclamation;
				}
				MessageBox.Show(messaggio, "PPI", MessageBoxButtons.OK, icona);
				if (MessageBox.Show("Aggiornare l'elenco dei PPIP?", "PPIP", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					this.AggiornaElenco();
				}
			}
		}

		/// <summary>
		/// Keeps the detail grid bound to the selected patient's items. It is cleared when nothing
		/// is current.
		/// </summary>
		private void bsAssistiti_CurrentChanged(object sender, EventArgs e)
		{
			Assistito59Bis current = (Assistito59Bis)this.bsAssistiti.Current;
			if (current != null)
			{
				this.dtgPpip.DataSource = current.Ppips;
				return;
			}
			this.dtgPpip.DataSource = null;
		}

		/// <summary>
		/// The title mirrors the combo text. Any other text leaves it empty.
		/// </summary>
		private void cmdStampaPPIP_Click(object sender, EventArgs e)
		{
			string titolo = string.Empty;
			string tipo = this.cboTipo.Text;
			if (tipo != "PPI")
			{
				if (tipo == "PIP")
				{
					titolo = "PIP";
				}
				else if (tipo != "PPIP da USL/Farmacia")
				{
					if (tipo == "PPIP")
					{
						titolo = "PPIP";
					}
				}
				else
				{
					titolo = "PPIP da USL/Farmacia";
				}
			}
			else
			{
				titolo = "PPI";
			}
			PdfReportPrinter report = new PdfReportPrinter(this.medico, this.transcoder);
			report.Make_reportPPIP(this.assistiti, titolo, Application.StartupPath, this.dtpDal.Value, this.dtpFino.Value);
		}

		/// <summary>
		/// Snaps both pickers to the week or month containing dal; Libera leaves them untouched.
		/// Setting Value re-raises both handlers. Snapping an already snapped range gives the same
		/// values, so the recursion stops.
		/// </summary>
		private void dtpDal_ValueChanged(object sender, EventArgs e)
		{
			DateTime dal = this.dtpDal.Value;
			DateTime fino = this.dtpFino.Value;
			if (this.GetTipoRendicontazione() == TipoRendicontazione.Settimanale)
			{
				dal = this.dtpDal.Value.GetFirstDayOfWeek();
				fino = this.dtpDal.Value.GetLastDayOfWeek();
			}
			if (this.GetTipoRendicontazione() == TipoRendicontazione.Mensile)
			{
				dal = this.dtpDal.Value.GetFirstDayOfMonth();
				fino = this.dtpDal.Value.GetLastDayOfMonth();
			}
			this.dtpDal.Value = dal;
			this.dtpFino.Value = fino;
		}

		/// <summary>
		/// Same as above, but the period is taken from fino.
		/// </summary>
		private void dtpFino_ValueChanged(object sender, EventArgs e)
		{
			DateTime dal = this.dtpDal.Value;
			DateTime fino = this.dtpFino.Value;
			if (this.GetTipoRendicontazione() == TipoRendicontazione.Settimanale)
			{
				dal = this.dtpFino.Value.GetFirstDayOfWeek();
				fino = this.dtpFino.Value.GetLastDayOfWeek();
			}
			if (this.GetTipoRendicontazione() == TipoRendicontazione.Mensile)
			{
				dal = this.dtpFino.Value.GetFirstDayOfMonth();
				fino = this.dtpFino.Value.GetLastDayOfMonth();
			}
			this.dtpDal.Value = dal;
			this.dtpFino.Value = fino;
		}

		/// <summary>
		/// CheckedChanged also fires on the radio being unchecked, hence the check. Libera has no
		/// handler, so choosing it keeps the current range.
		/// </summary>
		private void rdbMensile_CheckedChanged(object sender, EventArgs e)
		{
			if (this.rdbMensile.Checked)
			{
				this.dtpDal_ValueChanged(null, null);
			}
		}

		private void rdbSettimanale_CheckedChanged(object sender, EventArgs e)
		{
			if (this.rdbSettimanale.Checked)
			{
				this.dtpDal_ValueChanged(null, null);
			}
		}

		/// <summary>
		/// Deactivates the selected item of the current patient, then reloads using the combo. Any
		/// failure, such as no selected row, is only logged.
		/// </summary>
		private void mnuDisattivaPpip_Click(object sender, EventArgs e)
		{
			try
			{
				string nota = DateTime.Now.ToString("yyyyMMddHHmmss") + " - Prescrizione regolare";
				Assistito59Bis current = this.bsAssistiti.Current as Assistito59Bis;
				Visita visita = this.dtgPpip.CurrentRow.DataBoundItem as Visita;
				this.millewin.DisattivaPPIP(current.Id, visita.IdPrestazioneOvisita, nota);
				this.Visualizza();
			}
			catch (Exception ex)
			{
				this.log.Error(this, ex);
			}
		}

		private void cmdChiudi_Click(object sender, EventArgs e)
		{
			this.Visible = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this.cmdStampaPPIP = new Button();
			this.cmdExportPPIP = new Button();
			this.pnlFiltri = new Panel();
			this.grpPeriodicita = new GroupBox();
			this.rdbLibera = new RadioButton();
			this.rdbMensile = new RadioButton();
			this.rdbSettimanale = new RadioButton();
			this.cboTipo = new ComboBox();
			this.cmdVisualizzaPPIP = new Button();
			this.lblAl = new Label();
			this.dtpFino = new DateTimePicker();
			this.lblDal = new Label();
			this.dtpDal = new DateTimePicker();
			this.pnlGriglie = new Panel();
			this.dtgPpip = new DataGridView();
			this.colCodice = new DataGridViewTextBoxColumn();
			this.colCodiceFiscale = new DataGridViewTextBoxColumn();
			this.colCognome = new DataGridViewTextBoxColumn();
			this.colPpipAttivi = new DataGridViewTextBoxColumn();
			this.contextMenu = new ContextMenuStrip(this.components);
			this.mnuDisattivaPpip = new ToolStripMenuItem();
			this.bsPpip = new BindingSource(this.components);
			this.dtgAssistiti = new DataGridView();
			this.colDataPrescrizione = new DataGridViewTextBoxColumn();
			this.colModoErogazione = new DataGridViewTextBoxColumn();
			this.colQuantita = new DataGridViewTextBoxColumn();
			this.colRicetta = new DataGridViewTextBoxColumn();
			this.colSsn = new DataGridViewTextBoxColumn();
			this.colNote = new DataGridViewTextBoxColumn();
			this.bsAssistiti = new BindingSource(this.components);
			this.pnlTitolo = new Panel();
			this.cmdChiudi = new Button();
			this.lblNota = new Label();
			this.pnlFiltri.SuspendLayout();
			this.grpPeriodicita.SuspendLayout();
			this.pnlGriglie.SuspendLayout();
			((ISupportInitialize)this.dtgPpip).BeginInit();
			this.contextMenu.SuspendLayout();
			((ISupportInitialize)this.bsPpip).BeginInit();
			((ISupportInitialize)this.dtgAssistiti).BeginInit();
			((ISupportInitialize)this.bsAssistiti).BeginInit();
			this.pnlTitolo.SuspendLayout();
			base.SuspendLayout();
			this.cmdStampaPPIP.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.cmdStampaPPIP.Location = new Point(624, 33);
			this.cmdStampaPPIP.Name = "cmdExportXmlPPIP";
			this.cmdStampaPPIP.Size = new Size(75, 23);
			this.cmdStampaPPIP.TabIndex = 10;
			this.cmdStampaPPIP.Text = "Stampa PPIP";
			this.cmdStampaPPIP.UseVisualStyleBackColor = true;
			this.cmdStampaPPIP.Click += new EventHandler(this.cmdStampaPPIP_Click);
			this.cmdExportPPIP.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.cmdExportPPIP.Location = new Point(624, 9);
			this.cmdExportPPIP.Name = "cmdExportPPIP";
			this.cmdExportPPIP.Size = new Size(75, 23);
			this.cmdExportPPIP.TabIndex = 0;
			this.cmdExportPPIP.Text = "Export XML";
			this.cmdExportPPIP.UseVisualStyleBackColor = true;
			this.cmdExportPPIP.Click += new EventHandler(this.cmdExportPPIP_Click);
			this.pnlFiltri.Controls.Add(this.grpPeriodicita);
			this.pnlFiltri.Controls.Add(this.cmdStampaPPIP);
			this.pnlFiltri.Controls.Add(this.cboTipo);
			this.pnlFiltri.Controls.Add(this.cmdExportPPIP);
			this.pnlFiltri.Controls.Add(this.cmdVisualizzaPPIP);
			this.pnlFiltri.Controls.Add(this.lblAl);
			this.pnlFiltri.Controls.Add(this.dtpFino);
			this.pnlFiltri.Controls.Add(this.lblDal);
			this.pnlFiltri.Controls.Add(this.dtpDal);
			this.pnlFiltri.Dock = DockStyle.Top;
			this.pnlFiltri.Location = new Point(0, 28);
			this.pnlFiltri.Name = "panel1";
			this.pnlFiltri.Size = new Size(710, 63);
			this.pnlFiltri.TabIndex = 3;
			this.grpPeriodicita.Controls.Add(this.rdbLibera);
			this.grpPeriodicita.Controls.Add(this.rdbMensile);
			this.grpPeriodicita.Controls.Add(this.rdbSettimanale);
			this.grpPeriodicita.Location = new Point(263, 4);
			this.grpPeriodicita.Name = "grpCriteriRicerca";
			this.grpPeriodicita.Size = new Size(137, 54);
			this.grpPeriodicita.TabIndex = 11;
			this.grpPeriodicita.TabStop = false;
			this.grpPeriodicita.Text = "Periodicità";
			this.rdbLibera.AutoSize = true;
			this.rdbLibera.Location = new Point(76, 16);
			this.rdbLibera.Name = "rdbSettimanale";
			this.rdbLibera.Size = new Size(69, 21);
			this.rdbLibera.TabIndex = 2;
			this.rdbLibera.Text = "Libera";
			this.rdbLibera.UseVisualStyleBackColor = true;
			this.rdbMensile.AutoSize = true;
			this.rdbMensile.Checked = true;
			this.rdbMensile.Location = new Point(7, 16);
			this.rdbMensile.Name = "rdbMensile";
			this.rdbMensile.Size = new Size(77, 21);
			this.rdbMensile.TabIndex = 1;
			this.rdbMensile.TabStop = true;
			this.rdbMensile.Text = "Mensile";
			this.rdbMensile.UseVisualStyleBackColor = true;
			this.rdbMensile.CheckedChanged += new EventHandler(this.rdbMensile_CheckedChanged);
			this.rdbSettimanale.AutoSize = true;
			this.rdbSettimanale.Location = new Point(7, 35);
			this.rdbSettimanale.Name = "rdbSettimanlae";
			this.rdbSettimanale.Size = new Size(103, 21);
			this.rdbSettimanale.TabIndex = 0;
			this.rdbSettimanale.Text = "Settimanale";
			this.rdbSettimanale.UseVisualStyleBackColor = true;
			this.rdbSettimanale.CheckedChanged += new EventHandler(this.rdbSettimanale_CheckedChanged);
			this.cboTipo.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.cboTipo.FormattingEnabled = true;
			this.cboTipo.Location = new Point(497, 33);
			this.cboTipo.Name = "cboTipo";
			this.cboTipo.Size = new Size(121, 24);
			this.cboTipo.TabIndex = 0;
			this.cboTipo.Text = "Tipo";
			this.cmdVisualizzaPPIP.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.cmdVisualizzaPPIP.Location = new Point(497, 9);
			this.cmdVisualizzaPPIP.Name = "cmdVisualizzaPPIP";
			this.cmdVisualizzaPPIP.Size = new Size(121, 23);
			this.cmdVisualizzaPPIP.TabIndex = 4;
			this.cmdVisualizzaPPIP.Text = "Visualizza";
			this.cmdVisualizzaPPIP.UseVisualStyleBackColor = true;
			this.cmdVisualizzaPPIP.Click += new EventHandler(this.cmdVisualizzaPPIP_Click);
			this.lblAl.AutoSize = true;
			this.lblAl.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.lblAl.Location = new Point(139, 14);
			this.lblAl.Name = "lblDal";
			this.lblAl.Size = new Size(18, 17);
			this.lblAl.TabIndex = 3;
			this.lblAl.Text = "al";
			this.dtpFino.CustomFormat = "dd/MM/yyyy";
			this.dtpFino.Format = DateTimePickerFormat.Custom;
			this.dtpFino.Location = new Point(158, 12);
			this.dtpFino.Name = "dtpFino";
			this.dtpFino.Size = new Size(100, 22);
			this.dtpFino.TabIndex = 2;
			this.dtpFino.ValueChanged += new EventHandler(this.dtpFino_ValueChanged);
			this.lblDal.AutoSize = true;
			this.lblDal.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.lblDal.Location = new Point(8, 14);
			this.lblDal.Name = "lblDal";
			this.lblDal.Size = new Size(28, 17);
			this.lblDal.TabIndex = 1;
			this.lblDal.Text = "dal";
			this.dtpDal.CustomFormat = "dd/MM/yyyy";
			this.dtpDal.Format = DateTimePickerFormat.Custom;
			this.dtpDal.Location = new Point(34, 12);
			this.dtpDal.Name = "dtpDal";
			this.dtpDal.Size = new Size(100, 22);
			this.dtpDal.TabIndex = 0;
			this.dtpDal.ValueChanged += new EventHandler(this.dtpDal_ValueChanged);
			this.pnlGriglie.Controls.Add(this.dtgPpip);
			this.pnlGriglie.Controls.Add(this.dtgAssistiti);
			this.pnlGriglie.Dock = DockStyle.Fill;
			this.pnlGriglie.Location = new Point(0, 91);
			this.pnlGriglie.Name = "panel2";
			this.pnlGriglie.Size = new Size(710, 362);
			this.pnlGriglie.TabIndex = 4;
			this.dtgPpip.AllowUserToAddRows = false;
			this.dtgPpip.AllowUserToDeleteRows = false;
			this.dtgPpip.AutoGenerateColumns = false;
			this.dtgPpip.BackgroundColor = SystemColors.InactiveBorder;
			this.dtgPpip.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dtgPpip.Columns.AddRange(new DataGridViewColumn[] { this.colDataPrescrizione, this.colModoErogazione, this.colQuantita, this.colRicetta, this.colSsn, this.colNote });
			this.dtgPpip.ContextMenuStrip = this.contextMenu;
			this.dtgPpip.DataSource = this.bsPpip;
			this.dtgPpip.Dock = DockStyle.Fill;
			this.dtgPpip.EditMode = DataGridViewEditMode.EditProgrammatically;
			this.dtgPpip.Location = new Point(0, 173);
			this.dtgPpip.Name = "DtgElenco";
			this.dtgPpip.ReadOnly = true;
			this.dtgPpip.RowHeadersVisible = false;
			this.dtgPpip.RowHeadersWidth = 51;
			this.dtgPpip.ScrollBars = ScrollBars.Vertical;
			this.dtgPpip.Size = new Size(710, 189);
			this.dtgPpip.TabIndex = 1;
			this.colCodice.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			this.colCodice.DataPropertyName = "Codice";
			this.colCodice.Frozen = true;
			this.colCodice.HeaderText = "Codice";
			this.colCodice.MinimumWidth = 6;
			this.colCodice.Name = "Codice";
			this.colCodice.ReadOnly = true;
			this.colCodice.Width = 141;
			this.colCodiceFiscale.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			this.colCodiceFiscale.DataPropertyName = "SsnStr";
			this.colCodiceFiscale.Frozen = true;
			this.colCodiceFiscale.HeaderText = "Codice Fiscale";
			this.colCodiceFiscale.MinimumWidth = 6;
			this.colCodiceFiscale.Name = "CodiceFiscale";
			this.colCodiceFiscale.ReadOnly = true;
			this.colCodiceFiscale.Width = 112;
			this.colCognome.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			this.colCognome.DataPropertyName = "Cognome";
			this.colCognome.Frozen = true;
			this.colCognome.HeaderText = "Cognome";
			this.colCognome.MinimumWidth = 6;
			this.colCognome.Name = "Cognome";
			this.colCognome.ReadOnly = true;
			this.colCognome.Width = 67;
			this.colPpipAttivi.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			this.colPpipAttivi.DataPropertyName = "PpiPipAttivo";
			this.colPpipAttivi.HeaderText = "PPIP Attivi";
			this.colPpipAttivi.MinimumWidth = 6;
			this.colPpipAttivi.Name = "NPP";
			this.colPpipAttivi.ReadOnly = true;
			this.contextMenu.ImageScalingSize = new Size(20, 20);
			this.contextMenu.Items.AddRange(new ToolStripItem[] { this.mnuDisattivaPpip });
			this.contextMenu.Name = "contextMenu";
			this.contextMenu.Size = new Size(254, 28);
			this.mnuDisattivaPpip.Enabled = false;
			this.mnuDisattivaPpip.Name = "DisattivaPpip";
			this.mnuDisattivaPpip.Size = new Size(253, 24);
			this.mnuDisattivaPpip.Text = "Disattiva Prescrizione regolare";
			this.mnuDisattivaPpip.Click += new EventHandler(this.mnuDisattivaPpip_Click);
			this.bsPpip.DataSource = typeof(PPIP);
			this.dtgAssistiti.AllowUserToAddRows = false;
			this.dtgAssistiti.AllowUserToDeleteRows = false;
			this.dtgAssistiti.AutoGenerateColumns = false;
			this.dtgAssistiti.BackgroundColor = SystemColors.InactiveBorder;
			this.dtgAssistiti.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dtgAssistiti.Columns.AddRange(new DataGridViewColumn[] { this.colCodice, this.colCodiceFiscale, this.colCognome, this.colPpipAttivi });
			this.dtgAssistiti.DataSource = this.bsAssistiti;
			this.dtgAssistiti.Dock = DockStyle.Top;
			this.dtgAssistiti.Location = new Point(0, 0);
			this.dtgAssistiti.Name = "DtgPPIP";
			this.dtgAssistiti.ReadOnly = true;
			this.dtgAssistiti.RowHeadersVisible = false;
			this.dtgAssistiti.RowHeadersWidth = 51;
			this.dtgAssistiti.ScrollBars = ScrollBars.Vertical;
			this.dtgAssistiti.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.dtgAssistiti.Size = new Size(710, 173);
			this.dtgAssistiti.TabIndex = 0;
			this.colDataPrescrizione.DataPropertyName = "DataEffettuazione";
			this.colDataPrescrizione.HeaderText = "Data Prescrizione";
			this.colDataPrescrizione.MinimumWidth = 6;
			this.colDataPrescrizione.Name = "DataPrescBeanPPIP";
			this.colDataPrescrizione.ReadOnly = true;
			this.colDataPrescrizione.Width = 120;
			this.colModoErogazione.DataPropertyName = "ModoErogazione";
			this.colModoErogazione.HeaderText = "Modo Erogazione";
			this.colModoErogazione.MinimumWidth = 6;
			this.colModoErogazione.Name = "descrprestazione";
			this.colModoErogazione.ReadOnly = true;
			this.colModoErogazione.Width = 120;
			this.colQuantita.DataPropertyName = "Quantita";
			this.colQuantita.HeaderText = "Quantità";
			this.colQuantita.MinimumWidth = 6;
			this.colQuantita.Name = "QuantitaMaxSettimanale";
			this.colQuantita.ReadOnly = true;
			this.colQuantita.Width = 125;
			this.colRicetta.DataPropertyName = "Ricetta";
			this.colRicetta.HeaderText = "Ricetta";
			this.colRicetta.MinimumWidth = 6;
			this.colRicetta.Name = "RicNR";
			this.colRicetta.ReadOnly = true;
			this.colRicetta.Width = 70;
			this.colSsn.DataPropertyName = "Ssn";
			this.colSsn.HeaderText = "SSN";
			this.colSsn.MinimumWidth = 6;
			this.colSsn.Name = "ssn";
			this.colSsn.ReadOnly = true;
			this.colSsn.Width = 110;
			this.colNote.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			this.colNote.DataPropertyName = "Note";
			this.colNote.HeaderText = "Note";
			this.colNote.MinimumWidth = 6;
			this.colNote.Name = "note";
			this.colNote.ReadOnly = true;
			this.bsAssistiti.DataSource = typeof(Assistito59Bis);
			this.bsAssistiti.CurrentChanged += new EventHandler(this.bsAssistiti_CurrentChanged);
			this.pnlTitolo.Controls.Add(this.cmdChiudi);
			this.pnlTitolo.Controls.Add(this.lblNota);
			this.pnlTitolo.Dock = DockStyle.Top;
			this.pnlTitolo.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.pnlTitolo.Location = new Point(0, 0);
			this.pnlTitolo.Name = "panel3";
			this.pnlTitolo.Size = new Size(710, 28);
			this.pnlTitolo.TabIndex = 12;
			this.cmdChiudi.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.cmdChiudi.BackColor = SystemColors.GradientInactiveCaption;
			this.cmdChiudi.FlatAppearance.BorderSize = 0;
			this.cmdChiudi.FlatStyle = FlatStyle.Flat;
			this.cmdChiudi.Location = new Point(680, 0);
			this.cmdChiudi.Name = "cmdChiudi";
			this.cmdChiudi.Size = new Size(30, 30);
			this.cmdChiudi.TabIndex = 8;
			this.cmdChiudi.Text = "X";
			this.cmdChiudi.UseVisualStyleBackColor = false;
			this.cmdChiudi.Click += new EventHandler(this.cmdChiudi_Click);
			this.lblNota.BackColor = SystemColors.InactiveBorder;
			this.lblNota.Dock = DockStyle.Fill;
			this.lblNota.Location = new Point(0, 0);
			this.lblNota.Name = "lblNota";
			this.lblNota.Size = new Size(710, 28);
			this.lblNota.TabIndex = 0;
			this.lblNota.Text = "PPIP";
			this.lblNota.TextAlign = ContentAlignment.MiddleCenter;
			this.AutoScaleMode = AutoScaleMode.None;
			this.Controls.Add(this.pnlGriglie);
			this.Controls.Add(this.pnlFiltri);
			this.Controls.Add(this.pnlTitolo);
			this.Name = "ctrlPPIP";
			base.Size = new Size(710, 453);
			base.Load += new EventHandler(this.ctrlPPIP_Load);
			this.pnlFiltri.ResumeLayout(false);
			this.pnlFiltri.PerformLayout();
			this.grpPeriodicita.ResumeLayout(false);
			this.grpPeriodicita.PerformLayout();
			this.pnlGriglie.ResumeLayout(false);
			((ISupportInitialize)this.dtgPpip).EndInit();
			this.contextMenu.ResumeLayout(false);
			((ISupportInitialize)this.bsPpip).EndInit();
			((ISupportInitialize)this.dtgAssistiti).EndInit();
			((ISupportInitialize)this.bsAssistiti).EndInit();
			this.pnlTitolo.ResumeLayout(false);
			base.ResumeLayout(false);
		}
	}
}
