/*
 * Places three user controls on a host form and makes them reachable through a three-item menu.
 * The host calls PrepareForms first. It creates the controls and the menu items and stores the
 * form. PopulateMenuList and Inizializza both use those objects, so they throw a
 * NullReferenceException if called before it. Inizializza passes the current user and the
 * IMillewin object to every control and enables the menu items. Each menu click goes through
 * MostraControllo, which shows one control and hides the other module controls on the shared
 * parent form.
 */
using System;
using System.Windows.Forms;
using log4net;
using Millennium.Millewin.Contract;
using BE=Beans;

namespace MilleFlow.Galvevia
{
    /// <summary>
    /// Implements ILogicIDE, so the host drives the module through PrepareForms, CheckPrerequisiti,
    /// PopulateMenuList, PopulateOpzioniList and Inizializza.
    /// </summary>
    public class GalveviaLogicIDE: ILogicIDE
    {
        #region Campi e metodi -- gestione campi e controlli associati all'IDE

        /// <summary>
        /// These controls are created once, in PrepareForms, and added to the parent form's
        /// Controls collection. MostraControllo finds them there again in order to hide them.
        /// </summary>
        private ctrlPPIP _ctrlPPIP;
        private FormEstr59Bis _ctrlEstr59Bis;
        private ctrlFarmaci _ctrlFarmaci;
        

        /// <summary>
        /// The menu items are only created in PrepareForms. Their text, index and click handlers
        /// are set later, in PopulateMenuList.
        /// </summary>
        private MenuItem mnPararmetriPPIP;
        private MenuItem mnStampaPPIP;
        private MenuItem mnStampaEstrazione;

        /// <summary>
        /// Kept so that MostraControllo can walk the parent's controls and set KeyPreview.
        /// </summary>
        private Form _formPadre;

        #endregion
        #region Logica IDE -- metodi per l'integrazione con l'IDE
        /// <summary>
        /// Crea i controlli del modulo e li aggiunge al Form.
        /// </summary>
        /// <param name="padre">
        /// Il Form dove aggiungere i controlli.
        /// </param>
        public void PrepareForms(Form padre)
        {
            _formPadre = padre;
            _ctrlEstr59Bis = new FormEstr59Bis();
            padre.Controls.Add(_ctrlEstr59Bis);
            _ctrlPPIP = new ctrlPPIP();
            padre.Controls.Add(_ctrlPPIP);
            _ctrlFarmaci = new ctrlFarmaci();
            padre.Controls.Add(_ctrlFarmaci);

            mnPararmetriPPIP = new MenuItem();
            mnStampaPPIP = new MenuItem();
            mnStampaEstrazione = new MenuItem();

        }//PrepareForms

        /// <summary>
        /// Verifica l'integrità del medico e delgi altri prerequisiti.
        /// </summary>
        /// <param name="medicoCorrente">
        /// Il medico da verificare.
        /// </param>
        /// <returns>
        /// Errore se i dati non sono corretti, altrimenti null.
        /// </returns>
        public string CheckPrerequisiti(BE.IUser medicoCorrente)
        {
            string errore = null;
            // The direct cast throws InvalidCastException when the user does not implement
            // IPdsUser. A null argument makes the property reads below throw a
            // NullReferenceException.
            BE.IPdsUser utente = (BE.IPdsUser)medicoCorrente;
            // The region and ASL codes must be exactly 3 characters long and the district code
            // exactly 2. Any null, empty or wrong-length code produces an error message; otherwise
            // null is returned.
            if (string.IsNullOrEmpty(utente.CodiceAsl) ||
                string.IsNullOrEmpty(utente.CodiceDistretto) ||
                string.IsNullOrEmpty(utente.CodiceRegione) ||
                utente.CodiceRegione.Length != 3 ||
                utente.CodiceAsl.Length != 3 ||
                utente.CodiceDistretto.Length != 2)
            {
                errore = "Il medico corrente ha in codice fiscale in sessione,tuttavia non e ";

                // An empty code is reported twice: once here and once by the length checks below.
                // For example, an empty CodiceAsl appends both "presente in nessuna ASL." and "non
                // viene individuata alcuna Asl,". A region code of "12" triggers only the length
                // message.
                if (string.IsNullOrEmpty(utente.CodiceAsl))
                {
                    errore += "presente in nessuna ASL. ";
                }

                if (string.IsNullOrEmpty(utente.CodiceDistretto))
                {
                    errore += "presente in nessun Distretto. ";
                }
                if (string.IsNullOrEmpty(utente.CodiceRegione))
                {
                    errore += "presente in nessuna Regione. ";
                }
                if (string.IsNullOrEmpty(utente.CodiceRegione) || utente.CodiceRegione.Length != 3 )
                {
                    errore += "non viene individuata alcuna Regione, ";
                }
                if (string.IsNullOrEmpty(utente.CodiceAsl) || utente.CodiceAsl.Length != 3)
                {
                    errore += "non viene individuata alcuna Asl, ";
                }
                if (string.IsNullOrEmpty(utente.CodiceDistretto) || utente.CodiceDistretto.Length != 2)
                {
                    errore += "non viene individuato alcun Distretto, ";
                }
             
                errore += "il modulo MillePPIP \n\n Verificare che le proprieta riguardanti il Distretto a cui appartiente (posizione geografica del Distretto)";
            }
            return errore;
        }//CheckPrerequisiti

        /// <summary>
        /// Crea un menù con i controlli a disposizione.
        /// </summary>
        /// <returns>
        /// Array con le possibili opzioni.
        /// </returns>
        public MenuItem[] PopulateMenuList()
        {
            // The array holds the menu-item fields themselves. If PrepareForms has not run, the
            // array contains nulls and the property assignments below throw.
            MenuItem[] rst = new MenuItem[] { 
            
                mnPararmetriPPIP,
                mnStampaPPIP,
                mnStampaEstrazione
            };

            // Index sets each item's position in the parent menu and matches the array order.
            mnPararmetriPPIP.Index = 0;
            mnPararmetriPPIP.Text = "Parametri PPIP";
            mnPararmetriPPIP.Click += new EventHandler(mnPararmetriPPIP_Click);
            

            mnStampaPPIP.Index = 1;
            mnStampaPPIP.Text = "Stampa PPIP";
            mnStampaPPIP.Click += new EventHandler(mnStampaPPIP_Click);
            

            mnStampaEstrazione.Index = 2;
            mnStampaEstrazione.Text = "Stampa Estrazione";
            mnStampaEstrazione.Click += new EventHandler(mnStampaEstrazione_Click);

            return rst;
        }//PopulateMenuList

        /// <summary>
        ///  Crea un menù con le opzioni del modulo.
        /// </summary>
        /// <returns>
        /// Tutte le opzioni disponibili.
        /// </returns>
        public MenuItem[] PopulateOpzioniList() { return null; }

        /// <summary>
        /// Imosta il medico corrente e l'oggetto milleiun nei controlli. 
        /// Inizializza i controlli
        /// </summary>
        /// <param name="medicoCorrente">
        /// Medico a cui sono riferite le operazioni del modulo.
        /// </param>
        /// <param name="mille">
        /// Oggetto che permette la cominucazione con l'mbiente MillewinG.
        /// </param>
        public void Inizializza(BE.IUser medicoCorrente, IMillewin mille)
        {
            // Every control receives the same user and Millewin object. The controls must already
            // exist, so PrepareForms has to run first.
            _ctrlEstr59Bis.SetMedico(medicoCorrente, mille);
            _ctrlPPIP.SetMedico(medicoCorrente, mille);
            _ctrlFarmaci.SetMedico(medicoCorrente, mille);

            mnPararmetriPPIP.Enabled = true;
            mnStampaPPIP.Enabled = true;
            mnStampaEstrazione.Enabled = true;
        }//Inizializza
        #endregion

        #region Metodi privati per la gestione degli eventi
        private void mnPararmetriPPIP_Click(object o, EventArgs p)
        {
            // The "Parametri PPIP" entry shows the FormEstr59Bis control.
            MostraControllo(_ctrlEstr59Bis);
        }

        private void mnStampaPPIP_Click(object o, EventArgs p)
        {
            // The PPIP control is shown only while this item is enabled; Inizializza sets it to
            // enabled.
            if (mnStampaPPIP.Enabled)
            {
                MostraControllo(_ctrlPPIP);
            }
        }
        private void mnStampaEstrazione_Click(object o, EventArgs p)
        {
            MostraControllo(_ctrlFarmaci);
        }

        /// <summary>
        /// Shows the given control and brings it to the front. It then hides every other visible
        /// UserControl of the three module types; other UserControls on the parent are left alone.
        /// If the argument is null, nothing is shown and all visible module controls are hidden.
        /// </summary>
        private void MostraControllo(UserControl controllo)
        {
            if (controllo != null)
            {
                controllo.Visible = true;
                controllo.BringToFront();
            }
            foreach (Control c in _formPadre.Controls)
            {
                if (c is UserControl && c != controllo && c.Visible)
                {
                    if ((c is ctrlPPIP || c is FormEstr59Bis || c is ctrlFarmaci))
                    {
                        c.Hide();
                    }
                }
            }
            // KeyPreview makes the parent form receive key events before the control that has
            // focus.
            this._formPadre.KeyPreview = true;
        }
        #endregion
    }
}
