/*
 * Plugs the PPIP report into a host Windows Forms application. It adds a hidden report control to
 * the host form, supplies one menu item that shows that control, and checks that the doctor's
 * settings hold the codes the report needs. PrepareForms must run first, because PopulateMenuList
 * and Inizializza use the menu item and control it creates. Inizializza then hands the doctor and
 * host to the control and enables the item.
 */
namespace MilleFlow.Tornerix
{
    #region Using directives

    using log4net;
    using System;
    using System.Windows.Forms;

    using Beans;

    using Millennium.Millewin.Contract;

    #endregion Using directives

    public class TornerixLogicIDE : ILogicIDE
    {
        /// <summary>
        /// Item di menu
        /// </summary>
        private MenuItem _mnuReportPpip;

        /// <summary>
        /// Form Corrente
        /// </summary>
        private Form _formCorrente;

        private ctrlPPIP _ctrlPPIP;

        public void PrepareForms(Form padre)
        {
            _formCorrente = padre;


            // The control is created hidden and stays hidden until the menu item is clicked.
            _ctrlPPIP = new ctrlPPIP();
            _ctrlPPIP.Hide();

            padre.Controls.Add(_ctrlPPIP);

            _mnuReportPpip = new MenuItem();

        }

        /// <summary>
        /// Returns null when the settings are complete; otherwise it returns an Italian message
        /// listing what is missing: CodiceAsl, CodiceRegione and CodiceRegionale.
        /// </summary>
        public string CheckPrerequisiti(IUser medicoCorrente)
        {
            string ret = null;
            // Besides being present, the region and ASL codes must be exactly three characters
            // long. For example, a CodiceAsl of "12" passes the emptiness checks but fails here,
            // and the message then names only the ASL province code. An empty CodiceAsl adds both
            // the ASL entry and the province entry.
            if (string.IsNullOrEmpty(medicoCorrente.CodiceAsl) || string.IsNullOrEmpty(medicoCorrente.CodiceRegione) ||
                string.IsNullOrEmpty(medicoCorrente.CodiceRegionale) ||
                medicoCorrente.CodiceRegione.Length != 3 || medicoCorrente.CodiceAsl.Length != 3)
            {
                ret = "Mancano le impostazioni di questa anagrafica: ";
                if (string.IsNullOrEmpty(medicoCorrente.CodiceAsl))
                {
                    ret += "Codice ASL, ";
                }

                if (string.IsNullOrEmpty(medicoCorrente.CodiceRegionale))
                {
                    ret += "Codice Regionale del medico, ";
                }

                if (string.IsNullOrEmpty(medicoCorrente.CodiceRegione) || medicoCorrente.CodiceRegione.Length != 3)
                {
                    ret += "Codice regione dell'ASL, ";
                }

                if (string.IsNullOrEmpty(medicoCorrente.CodiceAsl) || medicoCorrente.CodiceAsl.Length != 3)
                {
                    ret += "Codice Provincia dell'ASL, ";
                }

                ret += "verificare con il tecnico di MilleGPI!";
            }

            return ret;
        }

        public MenuItem[] PopulateMenuList()
        {
            // Returns a one-item array; the & makes R the item's access key.
            MenuItem[] m = { _mnuReportPpip };
            _mnuReportPpip.Index = 1;
            _mnuReportPpip.Text = @"&Report PPIP";
            _mnuReportPpip.Click += mnuReportPpip_Click;

            return m;
        }

        public MenuItem[] PopulateOpzioniList()
        {
            // Supplies no entries for the options menu.
            return null;
        }

        public void Inizializza(IUser medicoCorrente, IMillewin mille)
        {
            _ctrlPPIP.SetMedico(medicoCorrente, mille);
            _mnuReportPpip.Enabled = true;
        }

        /// <summary>
        /// Visualizza il Report
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        private void mnuReportPpip_Click(object o, EventArgs e)
        {
            if (_mnuReportPpip.Enabled)
            {
                VisualizzaControllo(_ctrlPPIP);
            }
        }

        /// <summary>
        /// Visualizza controllo
        /// </summary>
        /// <param name="control">controllo</param>
        private void VisualizzaControllo(UserControl control)
        {
            if (control != null)
            {
                control.Visible = true;
                control.BringToFront();
            }

            // Only other visible ctrlPPIP instances are hidden, and other user controls stay as
            // they are. With a null control nothing is shown, but visible ctrlPPIP controls are
            // still hidden.
            foreach (Control c in _formCorrente.Controls)
            {
                if (c is UserControl && c != control && c.Visible)
                {
                    if (c is ctrlPPIP)
                    {
                        c.Hide();
                    }
                }
            }

            // Lets the form receive key events before its child controls.
            _formCorrente.KeyPreview = true;
        }

    }
}
