using System;
using System.Linq;
using System.Windows.Forms;

namespace MilleFlow.Tests
{
    /// <summary>
    /// MilleFlow's main window started in this process as the practice host starts it: region from
    /// the database, login, splash and menus.
    /// </summary>
    sealed class Programma : IDisposable
    {
        public readonly WMain Finestra;
        public readonly Risponditore Dialoghi = new Risponditore();

        public Programma(string regione, string utente, string password)
        {
            Banco.CaricaDb(regione);
            typeof(Globals).GetProperty("User").SetValue(null, null);
            Dialoghi.Altro = form => Accedi(form, utente, password);
            Finestra = new WMain();
            Finestra.Show();
            Banco.Attendi(() => Globals.User != null && Menu("Strumenti").Enabled && !Application.OpenForms.OfType<Splash>().Any());
        }

        /// <summary>Fills in the login dialog and presses OK.</summary>
        public static void Accedi(Form form, string utente, string password)
        {
            if (form is Login)
            {
                Banco.Campo<TextBox>(form, "txtUsername").Text = utente;
                Banco.Campo<TextBox>(form, "txtPassword").Text = password;
                Banco.Clicca(form, "btnOk");
            }
        }

        public MenuItem Menu(string testo)
        {
            return Finestra.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text.Replace("&", "") == testo);
        }

        /// <summary>Clicks a Strumenti or Opzioni item.</summary>
        public void Clicca(string voce)
        {
            Finestra.Menu.MenuItems.Cast<MenuItem>().SelectMany(m => m.MenuItems.Cast<MenuItem>()).Single(m => m.Text.Replace("&", "") == voce).PerformClick();
            Application.DoEvents();
        }

        /// <summary>Clicks a Strumenti item and returns the screen it shows.</summary>
        public T Apri<T>(string voce) where T : Control
        {
            Clicca(voce);
            return Finestra.Controls.OfType<T>().Single(c => c.Visible);
        }

        public void Dispose()
        {
            Finestra.Close();
            Finestra.Dispose();
            Dialoghi.Dispose();
        }
    }
}
