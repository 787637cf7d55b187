/*
 * Each test reloads the sample database for one region, runs this same assembly under mono as a
 * separate host process with command-line arguments, and reads back the key=value lines it
 * printed. In that process Ospite.Main opens the main window and lets a Risponditore answer its
 * dialogs. When the window is first shown it prints the window's state and closes it, and after
 * the message loop it prints whether a connection was kept.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MilleFlow.Tests
{
    /// <summary>
    /// The program started with the practice host's command line. This assembly is the host
    /// (Ospite.Main), so that the window reads the arguments given here.
    /// </summary>
    public class AvvioTest
    {
        /// <summary>
        /// Mono hands the program's full path to the window as its first argument, and a path that
        /// begins with /t, /u, /p, /a or /m reads as an option: the host runs from a copy in /var/tmp.
        /// </summary>
        private static readonly Lazy<string> Cartella = new Lazy<string>(() =>
        {
            string copia = "/var/tmp/milleflow-test";
            // File.Copy without overwrite throws when the target exists, so a copy left by an
            // earlier run is removed first; the Lazy makes this happen once per test process.
            if (Directory.Exists(copia))
                Directory.Delete(copia, true);
            // Trimmed so that the rest of each path starts with a separator: origine /x/bin and
            // file /x/bin/it/a.dll give /it/a.dll, which is copied to
            // /var/tmp/milleflow-test/it/a.dll.
            string origine = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            foreach (string file in Directory.GetFiles(origine, "*", SearchOption.AllDirectories))
            {
                string destinazione = copia + file.Substring(origine.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(destinazione));
                File.Copy(file, destinazione);
            }
            return copia;
        });

        private static Dictionary<string, string> Avvia(string regione, params string[] argomenti)
        {
            Banco.CaricaDb(regione);
            // Quoting each argument keeps one that holds a space, such as /mStampa PPIP, as a
            // single argument; the exe is found in the copied folder set as the working directory.
            var info = new ProcessStartInfo("mono", "MilleFlow.Tests.exe " + string.Join(" ", argomenti.Select(a => "\"" + a + "\"")))
            {
                WorkingDirectory = Cartella.Value,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (Process ospite = Process.Start(info))
            {
                // Output is read to the end before waiting, so the host never blocks on a full
                // pipe; a host still running after 60 seconds fails the test.
                string uscita = ospite.StandardOutput.ReadToEnd();
                Assert.True(ospite.WaitForExit(60000));
                // The key is the text before the first = and the value is the rest without a
                // trailing carriage return, so a=b=c gives key a and value b=c; a key printed
                // twice makes ToDictionary throw.
                return uscita.Split('\n').Where(r => r.Contains("=")).ToDictionary(r => r.Substring(0, r.IndexOf('=')), r => r.Substring(r.IndexOf('=') + 1).TrimEnd('\r'));
            }
        }

        [Fact]
        public void Login_con_password_esadecimale_titolo_e_menu_da_aprire()
        {
            // The password goes hex-encoded after /p, two lowercase digits per character: r is
            // 0x72, so rossi1 becomes 726f73736931.
            var stato = Avvia("CAM", "/urossi", "/p" + "rossi1".Aggregate("", (s, c) => s + ((int)c).ToString("x2")), "/tMilleFlow_Campania", "/mStampa PPIP");
            Assert.Equal("MilleFlow Campania - Utente: rossi.", stato["titolo"]);
            Assert.Equal("True:Parametri PPIP|Stampa PPIP|Stampa Estrazione", stato["strumenti"]);
            Assert.Equal("MilleFlow.Galvevia.ctrlPPIP", stato["schermo"]);
            Assert.Equal("False", stato["connesso"]);
        }

        [Theory]
        [InlineData("PIE", "/uferrero", "/aferrero1", "True:Visualizza dati|Controlli Prescrizioni", "True:Credenziali Cyvinia SAC|Invio PPIP ai Moduli AMBULATORIALI Mw")]
        [InlineData("TOS", "/uneri", "/aneri1", "True:Report PPIP", "False:")]
        public void La_regione_sceglie_il_modulo(string regione, string utente, string password, string strumenti, string opzioni)
        {
            var stato = Avvia(regione, utente, password);
            // In Windows Forms & marks a menu mnemonic, so it is removed before the texts are
            // compared.
            Assert.Equal(strumenti, stato["strumenti"].Replace("&", ""));
            Assert.Equal(opzioni, stato["opzioni"]);
            // Substring(2) drops the /u prefix, so /uferrero gives ferrero.
            Assert.Equal("Test censimento - Utente: " + utente.Substring(2) + ".", stato["titolo"].Replace(" - ASL A601", ""));
        }

        [Fact]
        public void Regione_sconosciuta_errore_di_installazione()
        {
            var stato = Avvia("LAZ", "/urossi", "/arossi1");
            Assert.Equal("Errore di installazione di MilleFlow", stato["messaggi"]);
            Assert.Equal("", stato["login"]);
            Assert.Equal("False", stato["visibile"]);
        }

        [Fact]
        public void Password_sbagliata_rifiutata_e_annulla_chiude()
        {
            var stato = Avvia("CAM", "/urossi", "/arossi1", "/asbagliata");
            Assert.Equal("Utente o password non validi", stato["login"]);
            Assert.Equal("False:", stato["strumenti"]);
            Assert.Equal("False", stato["visibile"]);
        }

        [Fact]
        public void Codice_mancante_messaggio_e_strumenti_disabilitati()
        {
            var stato = Avvia("CAM", "/ubianchi", "/abianchi1", "/mParametri");
            Assert.Contains("presente in nessun Distretto", stato["messaggi"]);
            Assert.Equal("False:", stato["strumenti"]);
            Assert.Equal("", stato["schermo"]);
        }
    }

    /// <summary>Hosts MilleFlow's main window for AvvioTest and writes down what it showed.</summary>
    static class Ospite
    {
        /// <summary>
        /// Windows Forms windows and dialogs need a single-threaded apartment thread.
        /// </summary>
        [STAThread]
        static void Main()
        {
            var dialoghi = new Risponditore();
            string login = "";
            // For a Login form OK is pressed; if the form is still visible the login was refused,
            // so its error text is kept (the last refusal wins) and Annulla is pressed.
            dialoghi.Altro = form =>
            {
                if (form is Login)
                {
                    Banco.Clicca(form, "btnOk");
                    if (form.Visible)
                    {
                        login = Banco.Campo<Label>(form, "lblErrore").Text;
                        Banco.Clicca(form, "btnAnnulla");
                    }
                }
            };
            var finestra = new WMain();
            // Shown fires once, on first display; the state is printed then, and Close ends
            // Application.Run.
            finestra.Shown += (s, e) =>
            {
                MenuItem strumenti = Banco.Campo<MenuItem>(finestra, "mnuStrumenti"), opzioni = Banco.Campo<MenuItem>(finestra, "mnuOpzioni");
                Console.WriteLine("titolo=" + finestra.Text);
                Console.WriteLine("visibile=" + (!finestra.IsDisposed && finestra.Visible));
                Console.WriteLine("strumenti=" + strumenti.Enabled + ":" + string.Join("|", strumenti.MenuItems.Cast<MenuItem>().Select(m => m.Text)));
                Console.WriteLine("opzioni=" + opzioni.Visible + ":" + string.Join("|", opzioni.MenuItems.Cast<MenuItem>().Select(m => m.Text)));
                // Full type names of the visible UserControls placed directly on the window,
                // joined with |; empty when none is visible.
                Console.WriteLine("schermo=" + string.Join("|", finestra.Controls.OfType<UserControl>().Where(c => c.Visible).Select(c => c.GetType().FullName)));
                Console.WriteLine("messaggi=" + string.Join("|", dialoghi.Messaggi));
                Console.WriteLine("login=" + login);
                finestra.Close();
            };
            Application.Run(finestra);
            // Printed after the message loop has ended; && skips the reflection when
            // Globals.Millewin is null.
            Console.WriteLine("connesso=" + (Globals.Millewin != null && Banco.Campo<object>(Globals.Millewin, "connessione") != null));
        }
    }
}
