/*
 * Runs the library once from start to end, always through the single manager instance. It writes
 * settings and reads them back, turns on debug logging and lists the log files that result, then
 * loads a resource, a certificate and a cached token. It installs the certificate and its serial
 * number so a SAML assertion can be asked for twice, then sends a mail. Order matters: each
 * setting is written before the code that reads it runs.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Beans;
using DAO.Sylenor;
using Utility.SoapClient;

namespace DAO_BASE.Esempio
{
    /// <summary>
    /// One run through DAOBASE: settings, debug logs, an xslt resource, the SOGEI certificate, the
    /// token cache, a SAML assertion asked twice and a mail. Arguments: the SMTP port (default 2525)
    /// of a mail server on this machine.
    /// </summary>
    static class Programma
    {
        private const string Progetto = "ESEMPIO";

        static void Main(string[] args)
        {
            // Every manager used below is a property of this one shared object, so settings
            // written through it are visible to the static utilities called later.
            ManagerProxy proxy = ManagerProxy.getInstance();
            string cartella = AppDomain.CurrentDomain.BaseDirectory;

            // Settings (HKLM\SOFTWARE\Millennium-Teltaza).
            proxy.PropertiesManager.setResourceForNation("", "CLOUD_Endpoint", "cloud.esempio.local");
            proxy.PropertiesManager.setResourceForNation("", "CLOUD_Port", "8443");
            proxy.PropertiesManager.setResourceForNation("", "CLOUD_Enabled", "true");
            proxy.PropertiesManager.setResourceForNation("", "SYNC_Enabled", "false");
            // The SMTP port comes from the first argument when one is given; with no arguments it
            // is "2525".
            proxy.PropertiesManager.setResourceForNation("", "smtpMailServerPort", args.Length > 0 ? args[0] : "2525");
            // Reads back the cloud and sync values written just above; moving these calls before
            // the writes would read whatever was already stored.
            CloudUtility.ReadCloudProperties(out string endpoint, out string porta, out bool cloud, out bool https);
            SyncUtility.ReadSyncProperties(out bool sync);
            // getResource with an empty section and null filters returns the main key's values;
            // only their count is printed.
            Console.WriteLine("Impostazioni: cloud " + CloudUtility.GetCloudUrl(https, endpoint, porta) + " attivo " + cloud + ", sincronizzazione " + sync
                + ", valori nella chiave principale " + proxy.PropertiesManager.getResource("", null, null).Count);

            // Debug logs, gated by mw_gate\log, mw_gate\develop_log and mw_gate\debug.
            proxy.PropertiesManager.setResourceForNation("mw_gate", "log", "yes");
            proxy.PropertiesManager.setResourceForNation("mw_gate", "develop_log", "yes");
            // All three flags are set before the two log calls below, so those calls find logging
            // turned on.
            proxy.PropertiesManager.setResourceForNation("mw_gate", "debug", "yes");
#pragma warning disable 618
            // Warning 618 is the compiler's obsolete-member warning; it is turned off only around
            // these two calls.
            DematLogManager.LogRequest("<richiesta><codice>A1</codice></richiesta>", Progetto, "invio/ricetta", false);
            DematLogManager.LogResponse("<risposta>OK</risposta>", Progetto, "invio/ricetta", false);
#pragma warning restore 618
            proxy.DebugLogManager.Info("Esempio DAOBASE avviato", "DAOBASE.Esempio");
            // Searches every subfolder of Temp\Log under the program folder; Directory.GetFiles
            // throws DirectoryNotFoundException if that folder does not exist.
            foreach (string file in Directory.GetFiles(Path.Combine(cartella, "Temp", "Log"), "*", SearchOption.AllDirectories))
            {
                // Cutting the base-folder prefix prints each path relative to the program folder.
                Console.WriteLine("Log: " + file.Substring(cartella.Length) + " (" + new FileInfo(file).Length + " byte)");
            }

            // Resources and certificates.
            Console.WriteLine("Risorsa xslt/esempio.xslt: " + new FileResourceManager().getResource("esempio.xslt").Length + " caratteri");
            X509Certificate2 sogei = proxy.CertManager.getResourceForNation("SOGEI/cert.cer");
            Console.WriteLine("Certificato SOGEI: " + sogei.Subject + ", numero di serie " + sogei.SerialNumber);

            // Token cache.
            proxy.TokenManager.PutToken("gettone", "esempio", "RSSMRA60A01F839X", DateTime.Now.AddHours(1));
            // Looks the token up with the same two keys that PutToken stored it under.
            Console.WriteLine("Token in cache: " + proxy.TokenManager.GetToken<string>("esempio", "RSSMRA60A01F839X"));

            // SAML assertion: the user's authentication certificate was chosen once before, and its
            // serial number kept in PDS\ESEMPIO\_aut.tmp.
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            // ReadWrite is needed because the certificate is added to the current user's personal
            // store.
            store.Open(OpenFlags.ReadWrite);
            store.Add(sogei);
            store.Close();
            Directory.CreateDirectory(Path.Combine(cartella, "PDS", Progetto));
            // The file holds only the serial number, matching the certificate just added to the
            // store.
            File.WriteAllText(Path.Combine(cartella, "PDS", Progetto, "_aut.tmp"), sogei.SerialNumber);
            proxy.PropertiesManager.setResourceForNation("mw_gate\\" + Progetto, "use_saml_auth", "1");
            // Both values go under the project's own subkey, mw_gate\ESEMPIO: SAML authentication
            // on, and a validity of 60 minutes.
            proxy.PropertiesManager.setResourceForNation("mw_gate\\" + Progetto, "auth_valid_min", "60");
            User medico = new User { CodiceFiscale = "RSSMRA60A01F839X", CodiceRegione = "150", CodiceAsl = "201", IdMw = new IdMwUser { IdStr = "MED_CAM_1", IdEsa = "4D45445F43414D5F31" } };
            Credenziali credenziali = new Credenziali { Username = "rossi", Password = "rossi1" };
            LogFunction log = (funzione, messaggio, livello) => Console.WriteLine("  SAML " + livello + " " + funzione + ": " + messaggio);
            SoapSecurityToken primo = SoapConfigurationManager.GetSamlAssertion(Progetto, "CTX", medico.CodiceFiscale, null, credenziali, medico, log);
            // The second call repeats the first one's arguments exactly; the line below prints
            // whether the same token object came back.
            SoapSecurityToken secondo = SoapConfigurationManager.GetSamlAssertion(Progetto, "CTX", medico.CodiceFiscale, null, credenziali, medico, log);
            Console.WriteLine("Asserzione SAML valida fino a " + primo.Expires.ToString("HH:mm") + ", la seconda dalla cache: " + ReferenceEquals(primo, secondo));

            // Mail through the SMTP server on this machine.
            MailManager.sendEmail("esempio@milleflow.local", "medico@milleflow.local", "Esempio DAOBASE",
                new MemoryStream(Encoding.ASCII.GetBytes("%PDF-1.4 esempio")), "esempio.pdf", "Allegato di prova");
            // Reached only if sendEmail returned without throwing.
            Console.WriteLine("Mail inviata");
        }
    }
}
