/*
 * Adds the Cyvinia features to a host Windows Forms window: it places two user controls on the
 * form and supplies menu items whose handlers switch between those controls, edit stored
 * credentials and export data to a JSON file. It also checks the user's codes before setup.
 * PrepareForms must run first, because it creates the shared CyviniaLogica and the two controls
 * that Inizializza, the menus and the handlers all use. PopulateMenuList must run before
 * Inizializza can fail, because Inizializza's catch block disables those menu items. Inizializza
 * stores the current user that the credentials and export handlers later read, and the credentials
 * handler calls Inizializza again after saving.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MilleFlow.Cyvinia.Web;
using System.Linq;
using Newtonsoft.Json;
using System.IO;

namespace MilleFlow.Cyvinia
{
	/// <summary>
	/// Summary description for CyviniaLogicIDE.
	/// </summary>
    public class CyviniaLogicIDE : ILogicIDE
	{
        private ctrlPPIP PPIP_Controls;
        private ctrlControlloInvio Controlli_Controls;

        private MenuItem opzArchiviaMenu;
        private MenuItem credentialsMenu;
        private MenuItem lgnMenu;
        private MenuItem exportPrestMenu;

        private Form mainForm;
        string titoloFinestra;
        private Beans.IUser utente;
        /// <summary>
        /// Created once in PrepareForms and handed to both controls, to CyviniaManager and to the
        /// credentials handler, so they all work on the same instance.
        /// </summary>
        private CyviniaLogica cyviniaLogica;

        /// <summary>
        /// Both controls go into the parent's Controls collection, which is where
        /// MostraNascondiControl later looks for them when it shows or hides them.
        /// </summary>
        public void PrepareForms(Form padre)
		{
            mainForm = padre;
            cyviniaLogica = new CyviniaLogica();

            PPIP_Controls = new ctrlPPIP();
			padre.Controls.Add(PPIP_Controls);

            Controlli_Controls = new ctrlControlloInvio();
            padre.Controls.Add(Controlli_Controls);

            titoloFinestra = mainForm.Text;
        }

        /// <summary>
        /// Returns null when the user passes every check, otherwise an Italian error message.
        /// Example: CodiceAsl "A60" with the other codes filled gives "...mancano informazioni:
        /// Codice ASL non valido, . ", because only the length test fails. An empty CodiceAsl adds
        /// both "Codice ASL, " and "Codice ASL non valido, ".
        /// </summary>
        public string CheckPrerequisiti(Beans.IUser utente)
        {
            string result = null;
            if (string.IsNullOrEmpty(utente.CodiceAsl)
                || string.IsNullOrEmpty(utente.CodiceRegione)
                || string.IsNullOrEmpty(utente.CodiceRegionale)
                || utente.CodiceRegione.Length != 3
                || utente.CodiceAsl.Length != 4
                )
            {
                result = "Creazione MilleFlow Cyvinia: mancano informazioni: ";
                if (string.IsNullOrEmpty(utente.CodiceAsl))
                {
                    result += "Codice ASL, ";
                }
                if (string.IsNullOrEmpty(utente.CodiceRegionale))
                {
                    result += "Codice Fiscale, ";
                }

                if (string.IsNullOrEmpty(utente.CodiceRegione) || utente.CodiceRegione.Length != 3)
                {
                    result += "Codice Regione non valido, ";
                }
                if (string.IsNullOrEmpty(utente.CodiceAsl) || utente.CodiceAsl.Length != 4)
                {
                    result += "Codice ASL non valido, ";
                }
                result += ". ";
            }
            else if (!(new List<string>() 
                { "A601",
                  "A603",
                  "A604", 
                  "A035", 
                  "A605", 
                  "A603", 
                  "A607", 
                  "A034",
                  "A604",
                  "A606"})
        .Contains(utente.CodiceAsl))
            {
                // Reached only when all codes are present with the right lengths but the ASL code
                // is not in the list above; List.Contains matches exactly and is case-sensitive.
                result = "Creazione MilleFlow Cyvinia: Codice ASL non selezionabile";
            }

            return result;
        }

        /// <summary>
        /// Any exception while loading codes or setting up the controls is swallowed. The data
        /// panel is then hidden and both main menu items are disabled, so PPIP_Show and
        /// Controlli_Show do nothing afterwards. The mille argument is not read here.
        /// </summary>
        public void Inizializza(Beans.IUser medicoCorrente, Millennium.Millewin.Contract.IMillewin mille)
        {
            try
            {
                    this.utente = medicoCorrente;
                    this.cyviniaLogica.InizializzaCodiciPPIP(medicoCorrente);

                    PPIP_Controls.SetMedico(medicoCorrente, this.cyviniaLogica);
                    Controlli_Controls.Initialize(medicoCorrente, this.cyviniaLogica);
                    // credentialsMenu_Click calls this again, so the ASL code is appended only when
                    // the title does not show it yet.
                    if (!mainForm.Text.EndsWith(" - ASL " + utente.CodiceAsl))
                        mainForm.Text += " - ASL " + utente.CodiceAsl;

            }
            catch
            {
                PPIP_Controls.Visible = false;
                opzArchiviaMenu.Enabled = false;
                lgnMenu.Enabled = false;
            }
        }

		/// <summary>
		/// Each Click handler checks its own item's Enabled flag before it shows its control, so
		/// disabling the item in Inizializza is enough to block the panel.
		/// </summary>
		public MenuItem[] PopulateMenuList()
		{
            opzArchiviaMenu = new MenuItem();
            opzArchiviaMenu.Index = 1;
            opzArchiviaMenu.Text = "Visualizza dati";

            opzArchiviaMenu.Click += new EventHandler(PPIP_Show);

            lgnMenu = new MenuItem();
            lgnMenu.Index = 2;
            lgnMenu.Text = "Controlli Prescrizioni";
            lgnMenu.Click += new EventHandler(Controlli_Show);

            return new MenuItem[] {
									opzArchiviaMenu,
                                    lgnMenu
                                    };
        }

		public MenuItem[] PopulateOpzioniList()
		{
            credentialsMenu = new MenuItem();
            credentialsMenu.Index = 1;
            credentialsMenu.Text = "Credenziali Cyvinia SAC";
            // inserisce l'evento del click del menu
            credentialsMenu.Click += new EventHandler(credentialsMenu_Click);


            this.exportPrestMenu = new MenuItem();
            this.exportPrestMenu.Index = 2;
            this.exportPrestMenu.Text = "Invio PPIP ai Moduli AMBULATORIALI Mw";
            this.exportPrestMenu.Click += new EventHandler(readyInvioPPIP_Click);


            return new MenuItem[] { this.credentialsMenu, this.exportPrestMenu };
        }

        /// <summary>
        /// Esporta i dati relativi ai pazienti che gestiamo
        /// </summary>
        private void readyInvioPPIP_Click(object o, EventArgs e)
        {
            // Nothing is exported unless the user answers Yes. Any failure while loading or
            // writing is shown in a message box instead of propagating to the menu.
            if(MessageBox.Show("Attenzione: l'operazione non è reversibile,\r\nconfermi l'operazione?", "Attenzione",
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning ) == System.Windows.Forms.DialogResult.Yes)
            {
                try
                {
                    CyviniaManager cyviniaMgr = new CyviniaManager(utente, this.cyviniaLogica);
                    cyviniaMgr.Inizializza();

                    Beans.IPaziente p = cyviniaLogica.GetPaziente(utente.IdMw.IdStr);
                    List<MilleFlow.Cyvinia.Strutture.RiepilogoPrestazione> rp = cyviniaMgr.GetAllPrestazioni(p.CodiceFiscale);
                    if(rp != null && rp.Count > 0)
                    {
                        string json = JsonConvert.SerializeObject(rp, Formatting.Indented);
                        using (SaveFileDialog fd = new SaveFileDialog())
                        {
                            // The ASL code is appended with no separator, so A601 gives "Backup
                            // pazienti medicoA601", and the dialog supplies the .json extension.
                            fd.FileName = "Backup pazienti medico";
                            if(!string.IsNullOrEmpty(utente.CodiceAsl))
                            {
                                fd.FileName += utente.CodiceAsl;
                            }
                            fd.DefaultExt = "json";
                            fd.Filter = "json files (*.json)|*.json";
                            if(!string.IsNullOrEmpty(json))
                            {
                                if(fd.ShowDialog() == DialogResult.OK)
                                {
                                    // The file is written only when the user confirms the save
                                    // dialog; cancelling leaves nothing on disk.
                                    File.WriteAllText(fd.FileName, json);
                                }
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("Non ci sono invi validati da processare!");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        private void PPIP_Show(object o, EventArgs e)
		{
			try
			{
				// This is false after Inizializza has failed, so the click does nothing. An
				// exception while switching panels closes the main window.
				if (opzArchiviaMenu.Enabled)
				{
					MostraNascondiControl(PPIP_Controls);
				}
			}
			catch
			{
				this.mainForm.Close();
			}
		}

        private void Controlli_Show(object o, EventArgs e)
        {
            try
            {
                if (lgnMenu.Enabled)
                {
                    MostraNascondiControl(Controlli_Controls);
                }
            }
            catch
            {
                this.mainForm.Close();
            }
        }

		/// <summary>
		/// Inserisce le credenziali dell'utente
		/// </summary>
		private void credentialsMenu_Click(object o, EventArgs e)
		{
            // Stored credentials are looked up by the user's id, with Key as username and Value as
            // password. When no username is stored, the regional code is offered as the default.
            KeyValuePair<string,string> result = this.cyviniaLogica.GetAuthMedico(utente.IdMw.IdStr);

            string username =   result.Key;
            if(string.IsNullOrEmpty(username))
            {
                username = utente.CodiceRegionale;
            }
            
            using (frmCredenzialiCyvinia inserimento = new frmCredenzialiCyvinia(username, result.Value))
			if (inserimento.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				string usr = inserimento.Username;
				string pwd = inserimento.Pwd;

                this.cyviniaLogica.SetAuthMedico(utente.IdMw.IdStr, usr, pwd);
                // Re-running Inizializza reloads the codes and controls with the new credentials;
                // mille is passed as null.
                Inizializza(this.utente, null);
			}
		}

		/// <summary>
		/// Mostra il controllo e lo porta in primo piano
		/// </summary>
        private void MostraNascondiControl(UserControl control)
		{
			// A null control skips this block, so the loop below only hides the two Cyvinia
			// panels. Other UserControls on the form stay as they are, because only ctrlPPIP and
			// ctrlControlloInvio are hidden.
			if (control != null)
			{
				control.Visible = true;
				control.BringToFront();
			}
            foreach (Control c in mainForm.Controls)
			{
				if (c is UserControl)
				{
					if (c != control && c.Visible)
					{
                        if (c is MilleFlow.Cyvinia.ctrlPPIP ||
                            c is MilleFlow.Cyvinia.ctrlControlloInvio)
                        {
                            c.Hide();
                        }
                    }
				}
			}

            this.mainForm.KeyPreview = true;
        }
    }
}
