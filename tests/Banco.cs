/*
 * Shared test helpers. The database helpers open a fresh Npgsql connection per call and bind their
 * arguments in order as @p0, @p1 and so on. Reflection helpers reach non-public fields and
 * methods, Attendi pumps the UI thread while waiting, Risponditore answers modal dialogs from a UI
 * timer, and ServizioCyvinia runs a Python service for the life of a test. Parallel test runs are
 * turned off because all tests share one database.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MilleFlow.Utilita;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MilleFlow.Tests
{
    /// <summary>The test bench: the stand-in database, the program's private parts, the log.</summary>
    static class Banco
    {
        private static readonly Lazy<string> radice = new Lazy<string>(TrovaRadice);

        public static string Radice
        {
            get { return radice.Value; }
        }

        private static string TrovaRadice()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries to the folder holding MilleFlow.sln; at the root
            // GetDirectoryName gives null, so without that file Path.Combine throws
            // ArgumentNullException.
            while (!File.Exists(Path.Combine(dir, "MilleFlow.sln")))
            {
                // The trailing separator is trimmed first because GetDirectoryName of /x/bin/
                // gives /x/bin itself, so the loop would never move up.
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            return dir;
        }

        /// <summary>Reloads the sample data of stubs/db and sets the practice's region.</summary>
        public static void CaricaDb(string regione)
        {
            // The whole script is sent as one command text; the region is set only afterwards, on
            // every pratica row, since the UPDATE has no WHERE.
            Esegui(File.ReadAllText(Path.Combine(Radice, "stubs", "db", "milleps.sql")));
            Esegui("UPDATE pratica SET codice_regione = @p0", regione);
        }

        public static int Esegui(string sql, params object[] args)
        {
            using (var cnn = new NpgsqlConnection(Utility.GenericUtils.MilleDbCnnString()))
            {
                cnn.Open();
                using (var cmd = Comando(cnn, sql, args))
                    return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>Runs the action with the table renamed away, so that the program's queries on it fail.</summary>
        public static void SenzaTabella(string tabella, Action azione)
        {
            // A table name cannot be a parameter, so it is spliced into the SQL and must be a
            // plain identifier; finally renames the table back even when the action throws, so
            // later tests find it.
            Esegui("ALTER TABLE " + tabella + " RENAME TO " + tabella + "_assente");
            try
            {
                azione();
            }
            finally
            {
                Esegui("ALTER TABLE " + tabella + "_assente RENAME TO " + tabella);
            }
        }

        /// <summary>
        /// GetValues fills each row in column order, with DBNull.Value for SQL NULL; the list is
        /// empty when nothing matches.
        /// </summary>
        public static List<object[]> Righe(string sql, params object[] args)
        {
            var righe = new List<object[]>();
            using (var cnn = new NpgsqlConnection(Utility.GenericUtils.MilleDbCnnString()))
            {
                cnn.Open();
                using (var cmd = Comando(cnn, sql, args))
                using (var r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        var riga = new object[r.FieldCount];
                        r.GetValues(riga);
                        righe.Add(riga);
                    }
                }
            }
            return righe;
        }

        /// <summary>The ids of the services still active, in order.</summary>
        public static List<string> Attive(string idMedico)
        {
            return Righe("SELECT id_prestazione FROM ppip WHERE id_medico = @p0 AND attivo ORDER BY id_prestazione", idMedico)
                .Select(r => (string)r[0]).ToList();
        }

        private static NpgsqlCommand Comando(NpgsqlConnection cnn, string sql, object[] args)
        {
            var cmd = new NpgsqlCommand(sql, cnn);
            for (int i = 0; i < args.Length; i++)
                cmd.Parameters.AddWithValue("p" + i, args[i] ?? DBNull.Value);
            return cmd;
        }

        /// <summary>
        /// Finds instance fields of any visibility on the runtime type, but not private fields of
        /// base classes; a name that is not found throws NullReferenceException.
        /// </summary>
        public static T Campo<T>(object oggetto, string nome)
        {
            return (T)oggetto.GetType().GetField(nome, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(oggetto);
        }

        public static object Chiama(object oggetto, string metodo, params object[] args)
        {
            try
            {
                // The exception the method threw is rethrown without its TargetInvocationException
                // wrapper, so tests see its own type.
                return oggetto.GetType().GetMethod(metodo, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(oggetto, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        public static void Clicca(object oggetto, string campo)
        {
            // Anything that is not a Button is cast to ToolStripItem, so any other control type
            // throws InvalidCastException.
            object controllo = oggetto.GetType().GetField(campo, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(oggetto);
            if (controllo is Button)
                ((Button)controllo).PerformClick();
            else
                ((ToolStripItem)controllo).PerformClick();
        }

        /// <summary>Pumps the UI thread until the condition holds.</summary>
        public static void Attendi(Func<bool> condizione, int millisecondi = 30000)
        {
            // A condition that is already true returns at once; otherwise DoEvents runs pending
            // messages and timer ticks, such as Risponditore's, every 20 ms until the time limit
            // fails the test.
            var orologio = Stopwatch.StartNew();
            while (!condizione())
            {
                Assert.True(orologio.ElapsedMilliseconds < millisecondi, "tempo scaduto");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public static string CartellaTemporanea()
        {
            string dir = Path.Combine(Path.GetTempPath(), "milleflow-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>What the program writes to its log (bin/log4net.config) from now on.</summary>
        public static Func<string> RegistraLog()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MilleFlow.log");
            long inizio = File.Exists(file) ? new FileInfo(file).Length : 0;
            return () =>
            {
                // ReadWrite sharing lets the file be opened while the logger holds it for writing;
                // each call rereads from the same offset, so the returned text grows from call to
                // call.
                using (var flusso = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    flusso.Seek(inizio, SeekOrigin.Begin);
                    return new StreamReader(flusso).ReadToEnd();
                }
            };
        }
    }

    /// <summary>
    /// Answers the program's modal dialogs from a timer on the UI thread: every message box is noted
    /// and answered after a user's moment, other forms are handed to Altro. A wait window left open
    /// after it was told to close is an error, and is closed.
    /// </summary>
    sealed class Risponditore : IDisposable
    {
        /// <summary>
        /// This timer ticks on the UI thread, and a modal dialog pumps its own message loop, so
        /// ticks go on while a dialog is open.
        /// </summary>
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        private readonly Dictionary<Form, Stopwatch> visti = new Dictionary<Form, Stopwatch>();
        private int attesaFerma;

        public readonly List<string> Messaggi = new List<string>();
        /// <summary>
        /// Exceptions from ticks are kept here instead of escaping the message loop; Dispose
        /// asserts that there are none.
        /// </summary>
        public readonly List<Exception> Errori = new List<Exception>();
        public Func<string, DialogResult> Risposta = testo => DialogResult.No;
        public Action<Form> Altro = form => { };

        public Risponditore()
        {
            timer.Tick += (s, e) =>
            {
                try
                {
                    Rispondi();
                }
                catch (Exception errore)
                {
                    Errori.Add(errore);
                }
            };
            timer.Start();
        }

        private void Rispondi()
        {
            List<Form> modali = Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList();
            foreach (Form form in modali)
            {
                // Message boxes are told apart by the name of the form's type; their text is read
                // from a private field.
                bool messaggio = form.GetType().Name == "MessageBoxForm";
                Stopwatch aperto;
                if (!visti.TryGetValue(form, out aperto))
                {
                    // Forms that are not message boxes reach Altro once, on the tick when they are
                    // first seen.
                    visti.Add(form, aperto = Stopwatch.StartNew());
                    if (!messaggio)
                    {
                        Altro(form);
                    }
                }
                // A message box is answered only after 300 ms open and while still unanswered,
                // which is about the fourth 100 ms tick after it is seen; setting DialogResult
                // closes the modal form.
                if (messaggio && form.DialogResult == DialogResult.None && aperto.ElapsedMilliseconds >= 300)
                {
                    string testo = (string)form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                    Messaggi.Add(testo);
                    form.DialogResult = Risposta(testo);
                }
            }
            PleaseWaitDlg attesa = modali.OfType<PleaseWaitDlg>().FirstOrDefault(f => f.ShouldCloseNow);
            // The count grows only while such a window is open and every modal form is a
            // PleaseWaitDlg; any other case resets it to 0.
            attesaFerma = attesa != null && modali.All(f => f is PleaseWaitDlg) ? attesaFerma + 1 : 0;
            // Twenty 100 ms ticks make about two seconds; the test is ==, so the error and the
            // close happen once for each stall.
            if (attesaFerma == 20)
            {
                Errori.Add(new InvalidOperationException("La finestra di attesa resta aperta"));
                attesa.Close();
            }
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
            Assert.Empty(Errori);
        }
    }

    /// <summary>The replacement of the Cyvinia regional service, on the port the tests' App.config names.</summary>
    sealed class ServizioCyvinia : IDisposable
    {
        private readonly Process processo;

        public ServizioCyvinia()
        {
            processo = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Banco.Radice, "stubs", "cyvinia", "servizio.py") + "\" 8775")
            {
                UseShellExecute = false,
                RedirectStandardError = true
            });
            // The empty handler together with BeginErrorReadLine drains stderr, so the child
            // cannot block on a full pipe.
            processo.ErrorDataReceived += (s, e) => { };
            processo.BeginErrorReadLine();
            // Waits up to 10 seconds, pumping the UI thread, until a TCP connection to the port
            // succeeds; each probe connection is closed at once.
            Banco.Attendi(() =>
            {
                try
                {
                    using (new TcpClient("127.0.0.1", 8775))
                        return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            }, 10000);
        }

        public void Dispose()
        {
            processo.Kill();
            processo.WaitForExit();
        }
    }
}
