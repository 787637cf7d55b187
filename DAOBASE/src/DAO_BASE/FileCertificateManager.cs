/*
 * Loads X.509 certificates from files in the application base directory or from the current user's
 * personal store. Region and ASL arguments are ignored, so every scope resolves keyName to the
 * same file. add and remove store nothing and return true.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Millennium.Millewin.Contract;
using log4net;

namespace DAO_BASE {

	internal class FileCertificateManager : ICertificateManager {
        private static readonly ILog logger = LogManager.GetLogger(typeof(FileCertificateManager));

        public X509Certificate2 getResourceForRegion(string keyName, string region) {
            return getResourceForAsl(keyName, region, null);
        }

        public X509Certificate2 getResourceForNation(string keyName) {
            return getResourceForAsl(keyName, null, null);
        }

        /// <summary>
        /// keyName is a path relative to the base directory. A missing file is logged as a warning
        /// and gives null; a file that exists but cannot be parsed throws from the X509Certificate2
        /// constructor.
        /// </summary>
        public X509Certificate2 getResourceForAsl(string keyName, string region, string asl) {
            string fileName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, keyName);
            if (!File.Exists(fileName)) {
                logger.Warn("File not found " + fileName);
                return null;
            }
            return new X509Certificate2(fileName);
        }

		public bool remove(string keyName, string region, string asl) {
			return true;
		}

		public bool add(string keyName, string region, string asl, X509Certificate2 value, bool replace = false) {
			return true;
		}



        public X509Certificate2 getResourceFromStore(string SerialNumber)
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);

            // validOnly false returns matches whatever their validity. When several match, the
            // first one enumerated is returned.
            X509Certificate2Collection coll = store.Certificates.Find(X509FindType.FindBySerialNumber, SerialNumber, false);

            X509Certificate2 cert = null;
            if (coll.Count > 0)
            {
                var x509CertEnum = coll.GetEnumerator();
                x509CertEnum.MoveNext();
                cert = x509CertEnum.Current;

                logger.Info("Found "+cert.SerialNumber + " "+cert.FriendlyName);
            }
            else {
                logger.Warn("Not Found "+SerialNumber);
            }

            store.Close();

            return cert;
        }

    }
}
