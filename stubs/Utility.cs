// Stand-in for the host's utility library (namespace Utility): the connection to the host
// database, the Cyvinia option names, a top-most message box, the certificate chooser and the
// encryption of log text.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;

namespace Utility
{
    /// <summary>Where the host database is: host, port, database, user and password.</summary>
    public class DBConnectionParams
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public string Database { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
    }

    public static class GenericUtils
    {
        /// <summary>The MILLEPS_DSN environment variable, else the database milleps on this machine.</summary>
        public static string MilleDbCnnString()
        {
            string dsn = Environment.GetEnvironmentVariable("MILLEPS_DSN");
            return string.IsNullOrEmpty(dsn) ? "Host=localhost;Port=5432;Database=milleps;Username=milleflow;Password=milleflow" : dsn;
        }

        /// <summary>Reads "key=value;" pairs; keys are Host, Port, Database, Username and Password.</summary>
        public static DBConnectionParams GetParamsFromMillePs_dsn(string dsn)
        {
            var values = dsn.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .ToDictionary(kv => kv[0].Trim().ToLowerInvariant(), kv => kv.Length > 1 ? kv[1].Trim() : "");
            return new DBConnectionParams
            {
                Host = values["host"],
                Port = values.ContainsKey("port") ? int.Parse(values["port"]) : 5432,
                Database = values["database"],
                User = values["username"],
                Password = values.ContainsKey("password") ? values["password"] : ""
            };
        }

        /// <summary>Whether user options may be read from a cache; the stand-in always reads the database.</summary>
        public static bool DBCACHE
        {
            get { return false; }
        }
    }

    /// <summary>Names of the doctor's Cyvinia options in user_opzioni.</summary>
    public static class CYVINIA
    {
        public const string CYVINIA_USERNAME_OPERATORE = "CYVINIA.CYVINIA_USERNAME_OPERATORE";
        public const string CYVINIA_PASSWORD_OPERATORE = "CYVINIA.CYVINIA_PASSWORD_OPERATORE";
    }

    /// <summary>A message box shown above every other window.</summary>
    public static class TopMostMessageBox
    {
        public static void Show(string text, string caption)
        {
            Show(text, caption, MessageBoxButtons.OK);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            return Show(text, caption, buttons, MessageBoxIcon.None);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            using (Form top = new Form { TopMost = true, ShowInTaskbar = false })
            {
                return MessageBox.Show(top, text, caption, buttons, icon);
            }
        }
    }

    public enum enTipoCertificato
    {
        AUTENTICAZIONE
    }

    /// <summary>Sign-in stand-in: the first certificate of the user's personal store, or null.</summary>
    public static class CertificateManager
    {
        public static X509Certificate2 GetCertificateWithGui(enTipoCertificato tipo)
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                return store.Certificates.Count > 0 ? store.Certificates[0] : null;
            }
            finally
            {
                store.Close();
            }
        }
    }
}

namespace Utility.Crypto.LicenseKeyLib
{
    /// <summary>Encrypts text with a key that the platform keeps for the current user (DPAPI).</summary>
    public static class Crypto
    {
        public static string EncryptText(string text)
        {
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }
    }
}
