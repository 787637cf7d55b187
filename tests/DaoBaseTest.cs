/*
 * Tests DAOBASE services reached through ManagerProxy: registry-backed properties, cloud and sync
 * flags, request and response logs, debug dialogs, certificates, token cache, SAML configuration,
 * password-change checks and mail. Imposta writes settings under Radice in HKLM. The constructor
 * and Dispose delete that subtree so each test starts from built-in defaults, and the constructor
 * also removes the Temp folder that holds the logs, so Log sees only files this test writes. Mail
 * is checked with a minimal SMTP server that RiceviMail runs on a background thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Beans;
using DAO.Sylenor;
using DAO_BASE;
using Microsoft.Win32;
using Millennium.Millewin.Contract;
using SoapSecurityToken = Utility.SoapClient.SoapSecurityToken;
using Xunit;

namespace MilleFlow.Tests
{
    /// <summary>The DAOBASE library through ManagerProxy.</summary>
    public class DaoBaseTest : IDisposable
    {
        /// <summary>
        /// Deleted before and after every test; the false argument keeps deletion from throwing
        /// when the key is absent.
        /// </summary>
        private const string Radice = @"SOFTWARE\Millennium-Teltaza";
        /// <summary>
        /// Base folder for Temp\Log, xslt and PDS\SAML files that the tests create and read.
        /// </summary>
        private static readonly string Cartella = AppDomain.CurrentDomain.BaseDirectory;
        private readonly ManagerProxy proxy = ManagerProxy.getInstance();

        public DaoBaseTest()
        {
            Registry.LocalMachine.DeleteSubKeyTree(Radice, false);
            if (Directory.Exists(Path.Combine(Cartella, "Temp")))
                Directory.Delete(Path.Combine(Cartella, "Temp"), true);
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(Radice, false);
        }

        private void Imposta(string chiave, string nome, string valore)
        {
            // Fails the test at once if a setting cannot be written, so later assertions never run
            // on stale defaults.
            Assert.True(proxy.PropertiesManager.setResourceForNation(chiave, nome, valore));
        }

        private static string Log(string relativo)
        {
            // Returns null when the file is absent, letting tests assert that a gate kept a log
            // from being written.
            string file = Path.Combine(Cartella, "Temp", "Log", relativo);
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        [Fact]
        public void Impostazioni_del_registro_cloud_e_sincronizzazione()
        {
            // With an empty registry the defaults give an https URL with no port, and cloud
            // disabled.
            CloudUtility.ReadCloudProperties(out string endpoint, out string porta, out bool cloud, out bool https);
            Assert.Equal("https://api.cloud.example", CloudUtility.GetCloudUrl(https, endpoint, porta));
            Assert.False(cloud);

            // The test expects "TRUE" to enable cloud, while "no" for https still gives an https
            // URL and "si" reads as sync disabled.
            Imposta("", "CLOUD_Endpoint", "cloud.locale");
            Imposta("", "CLOUD_Port", "8080");
            Imposta("", "CLOUD_Enabled", "TRUE");
            Imposta("", "CLOUD_UseHttps", "no");
            Imposta("", "SYNC_Enabled", "si");
            CloudUtility.ReadCloudProperties(out endpoint, out porta, out cloud, out https);
            Assert.Equal("https://cloud.locale:8080", CloudUtility.GetCloudUrl(https, endpoint, porta));
            Assert.True(cloud);
            SyncUtility.ReadSyncProperties(out bool sync);
            Assert.False(sync);
            SyncUtility.ReadCloudProperties(out bool cloudSync);
            Assert.True(cloudSync);

            // getResource returns every value under the key; ordinal ordering makes the comparison
            // independent of culture, and a missing key gives null.
            Assert.Equal(new[] { "CLOUD_Enabled", "CLOUD_Endpoint", "CLOUD_Port", "CLOUD_UseHttps", "SYNC_Enabled" },
                proxy.PropertiesManager.getResource("", "150", "201").Keys.OrderBy(k => k, StringComparer.Ordinal));
            // Asking for a region and ASL still returns the value written at nation level.
            Assert.Equal("8080", proxy.PropertiesManager.getResourceForASL("", "CLOUD_Port", "150", "201"));
            Assert.Null(proxy.PropertiesManager.getResource("mancante", null, null));
        }

        [Fact]
        public void Log_di_richiesta_e_risposta_secondo_i_cancelli()
        {
#pragma warning disable 618
            // With no gate settings, nothing is logged.
            DematLogManager.LogRequest("<chiuso/>", "PRJ", "svc", false);
            Assert.Null(Log("PRJ_request/svc_request.xml"));

            // With debug and log on, each request is appended as one encrypted line: two calls
            // give two lines and the plain text never appears; the "/" in the service name becomes
            // "_" in the file name.
            Imposta("mw_gate", "debug", "yes");
            Imposta("mw_gate", "log", "YES");
            DematLogManager.LogRequest("<primo/>", "PRJ", "invio/a:b", true);
            DematLogManager.LogRequest("<secondo/>", "PRJ", "invio/a:b", true);
            string cifrato = Log("PRJ_request/invio_a:b_request.xml");
            Assert.Equal(2, cifrato.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Length);
            Assert.DoesNotContain("primo", cifrato);
            // The develop log stays empty until its own gate is opened.
            Assert.Null(Log("DEVELOP_LOG/PRJ_request/invio_a:b_request.xml"));

            // Develop responses overwrite rather than append: after two calls only the second
            // remains, with the given .txt extension.
            Imposta("mw_gate", "develop_log", "yes");
            DematLogManager.LogResponse("<terzo/>", "PRJ", "svc", false, ".txt");
            DematLogManager.LogResponse("<quarto/>", "PRJ", "svc", false, ".txt");
            Assert.Equal("<quarto/>" + Environment.NewLine, Log("DEVELOP_LOG/PRJ_response/svc_response.txt"));
#pragma warning restore 618

            // A name without an extension produces no file of that name.
            proxy.DebugLogManager.LogFile("senza estensione", "nome", true);
            Assert.Null(Log("nome"));
            // Warnings go to DAOBASE.log with level and logger name before the text.
            proxy.DebugLogManager.Warn("messaggio nominato", "DAOBASE.Prova");
            Assert.Contains("WARN DAOBASE.Prova messaggio nominato", Log("DAOBASE.log"));
        }

        [Fact]
        public void Messaggi_di_debug_per_livello_e_conferme()
        {
            IDebugMessageManager messaggi = proxy.DebugMessageManager;
            // Risponditore captures dialog texts and supplies Risposta for questions.
            using (var dialoghi = new Risponditore())
            {
                // With the gate's debug off, even FATAL shows nothing.
                Imposta("mw_gate", "debug", "no");
                Assert.False(messaggi.IsGateDebugging());
                messaggi.MsgDbg("Funzione", "mai mostrato", LogLevel.FATAL);
                // With debug on at the root, the default threshold hides WARN but shows ERROR;
                // after debug_level is set to warn, WARN shows, so two dialogs in all.
                Imposta("", "debug", "yes");
                messaggi.MsgDbg("Funzione", "sotto la soglia", LogLevel.WARN);
                messaggi.MsgDbg("Funzione", "errore mostrato", LogLevel.ERROR);
                Imposta("", "debug_level", "warn");
                messaggi.MsgDbg("Funzione", "avviso mostrato", LogLevel.WARN);
                Assert.Equal(2, dialoghi.Messaggi.Count);
                Assert.Contains("errore mostrato", dialoghi.Messaggi[0]);
                Assert.Contains("Tipo messaggio:  WARN", dialoghi.Messaggi[1]);

                // Without the develop flag the call returns true; with it, and Yes answered, it
                // shows the cannot-continue text and returns false.
                Assert.True(messaggi.ShowWarningAndAskConfirmationToExit("Operazione fallita", null, null, false));
                Imposta("mw_gate", "develop", "yes");
                dialoghi.Risposta = testo => DialogResult.Yes;
                Assert.False(messaggi.ShowWarningAndAskConfirmationToExit("Operazione fallita", null, null, false));
                Assert.Contains("Impossibile proseguire l'operazione", dialoghi.Messaggi.Last());
                // No forced exchange file is configured, so the result is null.
                Assert.Null(messaggi.GetForcedExchangeFile("PRJ", "svc"));
            }
        }

        [Fact]
        public void Certificati_da_file_e_dal_magazzino_e_risorse_xslt()
        {
            // Loads a certificate file by relative path; a path with no file gives null.
            X509Certificate2 sogei = proxy.CertManager.getResourceForAsl("SOGEI/cert.cer", "150", "201");
            Assert.Contains("CN=SOGEI stand-in", sogei.Subject);
            Assert.Null(proxy.CertManager.getResourceForAsl("SOGEI/altro.cer", "150", "201"));

            // Adding the certificate to the current user's store lets getResourceFromStore find it
            // by serial number; an unknown serial gives null.
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(sogei);
            store.Close();
            Assert.Equal(sogei.Thumbprint, proxy.CertManager.getResourceFromStore(sogei.SerialNumber).Thumbprint);
            Assert.Null(proxy.CertManager.getResourceFromStore("00"));

            // FileResourceManager reads from the xslt folder and returns an empty string, not
            // null, for a missing file.
            Directory.CreateDirectory(Path.Combine(Cartella, "xslt"));
            File.WriteAllText(Path.Combine(Cartella, "xslt", "prova.xslt"), "<xsl:stylesheet/>");
            Assert.Equal("<xsl:stylesheet/>", new FileResourceManager().getResource("prova.xslt"));
            Assert.Equal("", new FileResourceManager().getResource("mancante.xslt"));
        }

        [Fact]
        public void Cache_dei_token()
        {
            ITokenManager token = proxy.TokenManager;
            // A second put with the same name and tax code replaces the first; another tax code
            // finds nothing.
            token.PutToken("primo", "nome", "CF", DateTime.Now.AddMinutes(5));
            token.PutToken("secondo", "nome", "CF", DateTime.Now.AddMinutes(5));
            Assert.Equal("secondo", token.GetToken<string>("nome", "CF"));
            Assert.Null(token.GetToken<string>("nome", "ALTRO"));
            // Asking for a type other than the stored one throws InvalidCastException.
            Assert.Throws<InvalidCastException>(() => token.GetToken<Uri>("nome", "CF"));
            // RemoveToken returns true even when the token is already gone.
            Assert.True(token.RemoveToken("nome", "CF"));
            Assert.True(token.RemoveToken("nome", "CF"));
            Assert.Null(token.GetToken<string>("nome", "CF"));
            // A token whose expiry has passed is not returned.
            token.PutToken("scaduto", "nome", "CF", DateTime.Now.AddSeconds(-1));
            Assert.Null(token.GetToken<string>("nome", "CF"));
        }

        [Fact]
        public void Asserzione_saml_configurata_e_riusata()
        {
            var medico = new User { CodiceFiscale = "RSSMRA60A01F839X", CodiceRegione = "150", CodiceAsl = "201", IdMw = new IdMwUser { IdStr = "MED_CAM_1", IdEsa = "AB" } };
            var credenziali = new Credenziali { Username = "rossi", Password = "rossi1" };
            // Without configuration no assertion is produced.
            Assert.Null(SoapConfigurationManager.GetSamlAssertion("SAML", "CTX", "RSSMRA60A01F839X", null, credenziali, medico));

            // Defaults give a fixed service URL and SAML authentication off.
            RegValuesForGetSamlAssertion predefiniti = SoapConfigurationManager.LoadConfigurationForGetSamlAssertion("SAML", "150", "201");
            Assert.Equal("https://access.bit4id.org:8006/ws", predefiniti.Url);
            Assert.False(predefiniti.UseSAMLAuth);

            // After configuration the URL is overridden while SecurityUrl keeps its default;
            // request_context is ignored until use_test_values is set.
            Imposta(@"mw_gate\SAML", "use_saml_auth", "1");
            Imposta(@"mw_gate\SAML", "url", "https://saml.locale/ws");
            Imposta(@"mw_gate\SAML", "request_context", "CONFIGURATO");
            Imposta(@"mw_gate\SAML", "sp_name_qual", "Studio");
            RegValuesForGetSamlAssertion letti = SoapConfigurationManager.LoadConfigurationForGetSamlAssertion("SAML", "150", "201");
            Assert.Equal("https://saml.locale/ws", letti.Url);
            Assert.Equal("https://access.bit4id.org:8006/ws", letti.SecurityUrl);
            Assert.Null(letti.RequestContext);
            Imposta(@"mw_gate\SAML", "use_test_values", "1");
            Assert.Equal("CONFIGURATO", SoapConfigurationManager.LoadConfigurationForGetSamlAssertion("SAML", "150", "201").RequestContext);

            // GetX509Certificate reads a serial number from PDS\SAML\_aut.tmp and looks it up in
            // the current user's store, so both the file and the store entry are needed.
            X509Certificate2 sogei = proxy.CertManager.getResourceForNation("SOGEI/cert.cer");
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(sogei);
            store.Close();
            Directory.CreateDirectory(Path.Combine(Cartella, "PDS", "SAML"));
            File.WriteAllText(Path.Combine(Cartella, "PDS", "SAML", "_aut.tmp"), sogei.SerialNumber);
            Assert.Equal(sogei.Thumbprint, SoapConfigurationManager.GetX509Certificate("SAML").Thumbprint);

            // The assertion uses the configured context and qualifier and 240 valid minutes by
            // default.
            SoapSecurityToken primo = SoapConfigurationManager.GetSamlAssertion("SAML", "CTX", "RSSMRA60A01F839X", null, credenziali, medico);
            Assert.Equal("CONFIGURATO", primo.RequestContext);
            Assert.Equal("Studio", primo.Authentication.SPNameQualifier);
            Assert.Equal(240, primo.Authentication.ValidMinutes);
            // A later call for the same subject returns the same object even with another context;
            // adding a second tax code gives a new one, and another subject is reflected in the
            // result.
            Assert.Same(primo, SoapConfigurationManager.GetSamlAssertion("SAML", "ALTRO", "RSSMRA60A01F839X", null, credenziali, medico));
            Assert.NotSame(primo, SoapConfigurationManager.GetSamlAssertion("SAML", "CTX", "RSSMRA60A01F839X", "BRNFNC45A15L219E", credenziali, medico));
            Assert.Equal("VRDNNA65B41F839Y", SoapConfigurationManager.GetSamlAssertion("SAML", "CTX", "VRDNNA65B41F839Y", null, credenziali, medico).Authentication.Subject);

            // A non-numeric validity makes loading throw FormatException instead of using a
            // default.
            Imposta(@"mw_gate\SAML", "auth_valid_min", "molti");
            Assert.Throws<FormatException>(() => SoapConfigurationManager.LoadConfigurationForGetSamlAssertion("SAML", "150", "201"));
        }

        [Fact]
        public void Cambio_password_controlla_le_credenziali()
        {
            // Arguments are checked in order: empty user, then empty old password, then null new
            // password, each with its own message.
            Assert.Equal("Utente Vuoto!", Assert.Throws<Exception>(() => SoapConfigurationManager.UpdatePassword("SAML", "u", null, "", "a", "b", "150", "201", null, null, null)).Message);
            Assert.Equal("Vecchia Password Vuota!", Assert.Throws<Exception>(() => SoapConfigurationManager.UpdatePassword("SAML", "u", null, "rossi", "", "b", "150", "201", null, null, null)).Message);
            Assert.Equal("Nuova Password Vuota!", Assert.Throws<Exception>(() => SoapConfigurationManager.UpdatePassword("SAML", "u", null, "rossi", "a", null, "150", "201", null, null, null)).Message);
            // With no renewal URL configured the result is an empty string.
            Assert.Equal("", SoapConfigurationManager.LoadConfigurationForUpdatePassword("SAML", "150", "201"));
            Imposta(@"mw_gate\SAML", "password_renew_url", "https://rinnovo.locale");
            Assert.Equal("https://rinnovo.locale", SoapConfigurationManager.LoadConfigurationForUpdatePassword("SAML", "150", "201"));
            Assert.Null(SoapConfigurationManager.ReadSyncServer("SAML", "150"));
        }

        [Fact]
        public void Mail_con_allegati_al_server_smtp()
        {
            // Port 0 lets the system choose a free port, which is then configured as the SMTP
            // port.
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            Imposta("", "smtpMailServerPort", ((IPEndPoint)server.LocalEndpoint).Port.ToString());
            var ricevute = new List<string>();
            // Sessions are served one at a time, one per mail, so ricevute[0] is the first mail
            // sent; the list is read only after Join.
            var ascolto = new Thread(() =>
            {
                for (int i = 0; i < 2; i++)
                    ricevute.Add(RiceviMail(server.AcceptTcpClient()));
            });
            ascolto.Start();
            // The first mail sends a stream as an attachment, the second a file plus a display
            // name.
            MailManager.sendEmail("a@milleflow.local", "b@milleflow.local", "Ricetta", new MemoryStream(Encoding.ASCII.GetBytes("%PDF")), "ricetta.pdf", "corpo");
            string file = Path.Combine(Banco.CartellaTemporanea(), "referto.txt");
            File.WriteAllText(file, "referto");
            MailManager.SendEmailSSL("a@milleflow.local", "b@milleflow.local", "Referto", file, "corpo", "Studio Rossi");
            // Join waits up to ten seconds so a stuck session fails the test instead of hanging
            // it.
            Assert.True(ascolto.Join(10000));
            server.Stop();
            Assert.Contains("Subject: Ricetta", ricevute[0]);
            Assert.Contains("ricetta.pdf", ricevute[0]);
            Assert.Contains("Studio Rossi", ricevute[1]);
            Assert.Contains("referto.txt", ricevute[1]);
        }

        /// <summary>The server side of one SMTP session; returns the message's data.</summary>
        private static string RiceviMail(TcpClient client)
        {
            using (client)
            using (var flusso = client.GetStream())
            using (var lettore = new StreamReader(flusso))
            using (var scrittore = new StreamWriter(flusso) { AutoFlush = true, NewLine = "\r\n" })
            {
                var dati = new StringBuilder();
                // The client sends nothing until it gets the 220 greeting.
                scrittore.WriteLine("220 prova");
                // Each command gets 250, except QUIT, which gets 221 and ends the session.
                for (string riga = lettore.ReadLine(); riga != null; riga = lettore.ReadLine())
                {
                    if (riga.StartsWith("DATA"))
                    {
                        scrittore.WriteLine("354 avanti");
                        // After 354, message lines are collected up to the lone "." line; the 250
                        // below then confirms the message.
                        for (string testo = lettore.ReadLine(); testo != "."; testo = lettore.ReadLine())
                            dati.AppendLine(testo);
                    }
                    else if (riga.StartsWith("QUIT"))
                    {
                        scrittore.WriteLine("221 ciao");
                        break;
                    }
                    scrittore.WriteLine("250 ok");
                }
                return dati.ToString();
            }
        }
    }
}
