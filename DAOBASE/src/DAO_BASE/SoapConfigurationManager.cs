/*
 * Obtains SAML security tokens and changes SAML passwords over SOAP, using settings read per
 * project, region and ASL from the mw_gate\<projectId> resource. GetSamlAssertion loads its
 * configuration first and returns null when SAML auth is off. Otherwise it takes a reference time
 * from the server given by ReadSyncServer and reuses a cached token from the TokenManager while
 * that token is still valid. On a cache miss it resolves the client certificate through
 * GetX509Certificate, builds AuthenticationData, calls SamlClient and caches the new token until
 * it expires. UpdatePassword follows the same certificate and SamlClient path, using the URL from
 * LoadConfigurationForUpdatePassword.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Beans;
using DAO.Sylenor;
using Utility;
using Utility.SoapClient;

namespace DAO_BASE
{
    public class SoapConfigurationManager
    {
        /// <summary>
        /// These SOAP action names are passed as the last argument to SamlClient for each
        /// operation.
        /// </summary>
        public const string SOAP_ACTION_INVIA_DEMAT                 = "DEMAT_INVIA";
        public const string SOAP_ACTION_ANNULLA_DEMAT               = "DEMAT_CANCELLA";
        public const string SOAP_ACTION_VISUALIZZA_DEMAT            = "DEMAT_VISALIZZA_PRESCRITTO";
        public const string SOAP_ACTION_GET_ASSERTION = "SAML_ASSERTION";
        public const string SOAP_ACTION_UPDATE_PASSWORD = "SAML_UPDATEPWD";
        /// <summary>
        /// Logging is optional throughout the class; with a null delegate the message is dropped.
        /// </summary>
        private static void Log(string function, string message, LogLevel Level, LogFunction _delegate_log)
        {
            if (_delegate_log != null)
            {
                _delegate_log(function, message, Level);
            }
        }

        /// <summary>
        /// Ritorna l'asserzione SAML, oppure lancia una eccezione se fallisce oppure ritorna null se l'autenticazione SAML non è attiva
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="requestContext"></param>
        /// <param name="cfUtenteCorrente">Codice Fiscale Utente loggato</param>
        /// <param name="cfAssistitoCorrente">Codice fiscale Assistito selezionato</param>
        /// <param name="credentialsWithProxy"></param>
        /// <param name="intestatarioCredenzialiSAML"></param>
        /// <param name="_delegateLog"></param>
        /// <param name="_delegateLogRequest"></param>
        /// <param name="_delegateLogResponse"></param>
        /// <returns></returns>
        public static SoapSecurityToken GetSamlAssertion(string projectId, string requestContext, string cfUtenteCorrente, string cfAssistitoCorrente, Credenziali credentialsWithProxy, User intestatarioCredenzialiSAML, LogFunction _delegateLog = null, LogRequestFunction _delegateLogRequest = null, LogResponseFunction _delegateLogResponse = null)
        {
            SoapSecurityToken result = null;

            try
            {
                Log(MethodInfo.GetCurrentMethod().Name, "CF utente mw loggato: " + cfUtenteCorrente, LogLevel.Debug, _delegateLog);
                Log(MethodInfo.GetCurrentMethod().Name, "CF intestatario credenziali: " + intestatarioCredenzialiSAML.CodiceFiscale, LogLevel.Debug, _delegateLog);
                RegValuesForGetSamlAssertion config;
                // Configuration is loaded before anything else because it decides whether SAML is
                // used at all. It also throws when the default encryption certificate cannot be
                // found.
                config = SoapConfigurationManager.LoadConfigurationForGetSamlAssertion(projectId, intestatarioCredenzialiSAML.CodiceRegione, intestatarioCredenzialiSAML.CodiceAsl, _delegateLog);

                // RequestContext is only filled when test values are enabled, so normally the
                // caller's value stands. When it is set, it replaces the caller's value before the
                // cache key and the validity check below use it.
                if (!string.IsNullOrEmpty(config.RequestContext))
                {
                    requestContext = config.RequestContext;
                }

                // If SAML auth not used
                if (!config.UseSAMLAuth)
                {
                    // A null result tells the caller that no SAML token is needed; no certificate
                    // is read and no request is sent.
                    return null;
                }

                //Read sync server
                string server_name = SoapConfigurationManager.ReadSyncServer(projectId, intestatarioCredenzialiSAML.CodiceRegione);

                // Get date from time synchronization server
                DateTime time_sync_date = SoapBaseClient.time_sync2(server_name);

                // Generate token anyway; the token asserts the logged-in user, so it is cached per user
                string key_token = "secToken_" + projectId + "_" + requestContext + "_" + cfUtenteCorrente + (cfAssistitoCorrente?.Length > 0 ? $"_{cfAssistitoCorrente}" : string.Empty);

                //Vedo se posso già recuperare il token
                result = ManagerProxy.getInstance().TokenManager.GetToken<SoapSecurityToken>(key_token, intestatarioCredenzialiSAML.CodiceFiscale);

                // A cached token is reused only if it is valid for the effective request context
                // at the synced time; otherwise a new one is requested.
                if (result != null && result.isValid(requestContext, time_sync_date))
                {
                    return result;
                }

                // When no certificate serial number has been saved, this can open a certificate
                // picker for the user.
                X509Certificate2 cert = SoapConfigurationManager.GetX509Certificate(projectId, _delegateLog);

                AuthenticationData auth = new AuthenticationData();
                // The nonce is the local clock's tick count as text, not the synced time.
                auth.Nonce = DateTime.Now.Ticks.ToString();
                auth.RequestContext = requestContext;
                // The credentials holder is the issuer and the logged-in user is the subject;
                // PatientId can be null or empty.
                auth.SPProvidedID = intestatarioCredenzialiSAML.IdMw.IdEsa;
                auth.Issuer = intestatarioCredenzialiSAML.CodiceFiscale;
                auth.Subject = cfUtenteCorrente;
                auth.PatientId = cfAssistitoCorrente;
                auth.ApplicationId = config.ApplicationId;
                // Each field below has a fixed default that a non-empty configured value replaces.
                // ValidMinutes is replaced only by a positive value, so 0 or unset keeps 240.
                auth.AudienceRestriction = "http://X-ServiceProvider";
                if (!string.IsNullOrEmpty(config.TestAudienceRestriction))
                {
                    auth.AudienceRestriction = config.TestAudienceRestriction;
                }
                auth.SPNameQualifier = "Ambulatorio MMG";
                if (!string.IsNullOrEmpty(config.SPNameQualifier))
                {
                    auth.SPNameQualifier = config.SPNameQualifier;
                }
                auth.UserClientAuthentication = "A.1";
                if (!string.IsNullOrEmpty(config.UserClientAuthentication))
                {
                    auth.UserClientAuthentication = config.UserClientAuthentication;
                }
                auth.ValidMinutes = 240;
                if (config.AuthenticationValidMinutes > 0)
                {
                    auth.ValidMinutes = config.AuthenticationValidMinutes;
                }

                SamlClient sc = new SamlClient(new WebServiceConfig()
                {
                    WSUrl = config.Url,
                    SecurityUrl = config.SecurityUrl,
                    SecurityVersion = SoapVersion.SOAP_V11,
                }, _delegateLog, _delegateLogRequest, _delegateLogResponse);

                sc.DelegateLog = _delegateLog;
                sc.DelegateLogRequest = _delegateLogRequest;
                sc.DelegateLogResponse = _delegateLogResponse;

                // Proxy settings are copied only when the credentials say the proxy is enabled.
                if (credentialsWithProxy.ProxyEnabled)
                {
                    sc.ProxyServer = credentialsWithProxy.ProxyServer;
                    sc.ProxyUsername = credentialsWithProxy.ProxyUsername;
                    sc.ProxyPassword = credentialsWithProxy.ProxyPassword;
                }

                // The password is sent together with the configured certificate meant to encrypt
                // it and the client certificate.
                result = sc.GetSamlAssertion(credentialsWithProxy.Username, credentialsWithProxy.Password, auth, config.CertificateToEncryptPassword, cert, server_name, SOAP_ACTION_GET_ASSERTION);

                // The new token is cached under the same key and holder used in the lookup above,
                // and expires at the token's own Expires time.
                ManagerProxy.getInstance().TokenManager.PutToken<SoapSecurityToken>(result, key_token, intestatarioCredenzialiSAML.CodiceFiscale, result.Expires);
            }
            catch (Exception e)
            {
                Log(MethodInfo.GetCurrentMethod().Name, e.Message, LogLevel.Error, _delegateLog);
                // After logging, the exception is rethrown to the caller.
                throw e;
            }
            return result;
        }
        public static void UpdatePassword(string projectId, string url, string certificateToEncryptPwd_filename, string username, string oldPassword, string newPassword, string codiceRegioneIntestatarioCredenziali, string codiceAslIntestatarioCredenziali, string proxyServer, string proxyUsername, string proxyPassword, LogFunction _delegateLog = null, LogRequestFunction _delegateLogRequest = null, LogResponseFunction _delegateLogResponse = null)
        {
            // An empty username, old password or new password throws before any configuration or
            // certificate is read.
            if (string.IsNullOrEmpty(username))
            {
                throw new Exception("Utente Vuoto!");
            }
            if (string.IsNullOrEmpty(oldPassword))
            {
                throw new Exception("Vecchia Password Vuota!");
            }
            if (string.IsNullOrEmpty(newPassword))
            {
                throw new Exception("Nuova Password Vuota!");
            }
            try
            {
                // A non-empty password_renew_url from configuration replaces the url argument; an
                // empty one keeps the caller's.
                string url_u_pwd = SoapConfigurationManager.LoadConfigurationForUpdatePassword(projectId, codiceRegioneIntestatarioCredenziali, codiceAslIntestatarioCredenziali);
                X509Certificate2 cert = SoapConfigurationManager.GetX509Certificate(projectId, _delegateLog);
                if (!string.IsNullOrEmpty(url_u_pwd))
                {
                    url = url_u_pwd;
                }

                //leggo il certificato per criptare la password
                if (string.IsNullOrEmpty(certificateToEncryptPwd_filename))
                {
                    // When the caller gives no encryption certificate file, a fixed default path
                    // is used, looked up for the holder's region and ASL.
                    certificateToEncryptPwd_filename = System.IO.Path.Combine("SOGEI", "cert.cer");
                }
                X509Certificate2 certificateToEncryptPwd = ManagerProxy.getInstance().CertManager.getResourceForAsl(certificateToEncryptPwd_filename, codiceRegioneIntestatarioCredenziali, codiceAslIntestatarioCredenziali);

                // The same URL serves as both the service endpoint and the security endpoint.
                SamlClient sc = new SamlClient(new WebServiceConfig()
                {
                    WSUrl = url,
                    SecurityUrl = url,
                    SecurityVersion = SoapVersion.SOAP_V11,
                }, _delegateLog, _delegateLogRequest, _delegateLogResponse);
                sc.DelegateLog = _delegateLog;
                sc.DelegateLogRequest = _delegateLogRequest;
                sc.DelegateLogResponse = _delegateLogResponse;
                // Here the proxy is used whenever a proxy server name is given; there is no
                // separate enabled flag.
                if (!string.IsNullOrEmpty(proxyServer))
                {
                    sc.ProxyServer = proxyServer;
                    sc.ProxyUsername = proxyUsername;
                    sc.ProxyPassword = proxyPassword;
                }
                string Nonce = DateTime.Now.Ticks.ToString();
                // An empty server name is passed here, while GetSamlAssertion passes the
                // configured ntp_url.
                DateTime time_sync_date = SoapBaseClient.time_sync2(string.Empty);
                sc.UpdatePassword(certificateToEncryptPwd, cert, username, Nonce, oldPassword, newPassword, time_sync_date, SOAP_ACTION_UPDATE_PASSWORD);
            }
            catch (Exception e)
            {
                Log(MethodInfo.GetCurrentMethod().Name, e.Message, LogLevel.Error, _delegateLog);
                // The caught exception is rethrown after logging.
                throw;
            }

        }

        /// <summary>
        /// Starts from fixed defaults and replaces each one with a non-empty value from the
        /// configuration dictionary. If that dictionary is null, the defaults are returned
        /// unchanged.
        /// </summary>
        public static RegValuesForGetSamlAssertion LoadConfigurationForGetSamlAssertion(string projectId, string codiceRegione, string codiceAsl, LogFunction _delegateLog = null)
        {

            RegValuesForGetSamlAssertion returnValue = new RegValuesForGetSamlAssertion();
            returnValue.Url = "https://access.bit4id.org:8006/ws";
            returnValue.SecurityUrl = "https://access.bit4id.org:8006/ws";
            // Read default value def cert in SOGEI/cert.cer
            returnValue.CertificateToEncryptPassword = ManagerProxy.getInstance().CertManager.getResourceForAsl("SOGEI\\cert.cer", codiceRegione, codiceAsl);
            // This check runs before the configuration is read, so a missing default certificate
            // fails the load even when SAML is disabled or cert_file names another certificate.
            if (returnValue.CertificateToEncryptPassword == null)
            {
                throw new Exception("AUTENTICAZIONE FALLITA: certificato non trovato (\"SOGEI\\cert.cer\"), impossibile effettuare la richiesta del token SAML");
            }

            // SAML stays off unless use_saml_auth is exactly "1"; values such as "true" or "0"
            // leave it false.
            returnValue.UseSAMLAuth = false;
            returnValue.UseTestValues = false;

            Dictionary<string, object> saml = ManagerProxy.getInstance().PropertiesManager.getResource($"mw_gate\\{projectId}", codiceRegione, codiceAsl);
            string str = null;
            if (saml != null)
            {                
                // Every key follows the same rule: the key must be present and its string value
                // non-empty, otherwise the default is kept.
                if (saml.ContainsKey("url"))
                {
                    if (!String.IsNullOrEmpty(str = (string)saml["url"]))
                    {
                        returnValue.Url = str;
                    }
                }
                if (saml.ContainsKey("security_url"))
                {
                    if (!String.IsNullOrEmpty(str = (string)saml["security_url"]))
                    {
                        returnValue.SecurityUrl = str;
                    }
                }
                if (saml.ContainsKey("cert_file"))
                {
                    if (!String.IsNullOrEmpty(str = (string)saml["cert_file"]))
                    {
                        // cert_file replaces the default certificate with one looked up for the
                        // same region and ASL.
                        returnValue.CertificateToEncryptPassword = ManagerProxy.getInstance().CertManager.getResourceForAsl(str, codiceRegione, codiceAsl);
                    }
                }
                Log(MethodInfo.GetCurrentMethod().Name, "Cert Serial number " + returnValue.CertificateToEncryptPassword.SerialNumber, LogLevel.Debug, _delegateLog);
                if (saml.ContainsKey("application_id"))
                {
                    if (!String.IsNullOrEmpty(str = (string)saml["application_id"]))
                    {
                        returnValue.ApplicationId = str;
                    }
                }
                if (saml.ContainsKey("user_cli_auth"))
                {
                    if (!String.IsNullOrEmpty(str = (string)saml["user_cli_auth"]))
                    {
                        returnValue.UserClientAuthentication = str;
                    }
                }
                if (saml.ContainsKey("use_saml_auth"))
                {
                    if (!String.IsNullOrEmpty(str = (string)saml["use_saml_auth"]))
                    {
                        returnValue.UseSAMLAuth = str.Equals("1");
                    }
                }

                if (saml.ContainsKey("sp_name_qual"))
                {
                    if (!String.IsNullOrEmpty(str = (string)saml["sp_name_qual"]))
                    {
                        returnValue.SPNameQualifier = str;
                    }
                }
                if (saml.ContainsKey("auth_valid_min"))
                {
                    if (!String.IsNullOrEmpty(str = (string)saml["auth_valid_min"]))
                    {
                        try
                        {
                            // For example, "120" gives 120. A non-numeric value throws a
                            // FormatException, and a value too large for an int throws an
                            // OverflowException. Either one is logged and rethrown, so the whole
                            // load fails. Zero or negative values are stored, but GetSamlAssertion
                            // ignores them and keeps 240.
                            returnValue.AuthenticationValidMinutes = Convert.ToInt32(str);
                        }
                        catch (Exception e)
                        {
                            Log(MethodInfo.GetCurrentMethod().Name, "parameter fail " + e.Message + returnValue.CertificateToEncryptPassword.SerialNumber, LogLevel.Error, _delegateLog);
                            throw;
                        }
                    }
                }

                // Testing values
                if (saml.ContainsKey("use_test_values"))
                {
                    if (!String.IsNullOrEmpty(str = (string)saml["use_test_values"]))
                    {
                        returnValue.UseTestValues = str.Equals("1");
                    }
                }
                // The test_* keys and request_context are read only when use_test_values is "1";
                // otherwise they stay unset.
                if (returnValue.UseTestValues)
                {
                    if (saml.ContainsKey("test_issuer"))
                    {
                        if (!String.IsNullOrEmpty(str = (string)saml["test_issuer"]))
                        {
                            returnValue.TestIssuer = str;
                        }
                    }
                    if (saml.ContainsKey("test_patientid"))
                    {
                        if (!String.IsNullOrEmpty(str = (string)saml["test_patientid"]))
                        {
                            returnValue.TestPatientId = str;
                        }
                    }
                    if (saml.ContainsKey("test_subject"))
                    {
                        if (!String.IsNullOrEmpty(str = (string)saml["test_subject"]))
                        {
                            returnValue.TestSubject = str;
                        }
                    }
                    if (saml.ContainsKey("test_audiencerestriction"))
                    {
                        if (!String.IsNullOrEmpty(str = (string)saml["test_audiencerestriction"]))
                        {
                            returnValue.TestAudienceRestriction = str;
                        }
                    }
                    if (saml.ContainsKey("request_context"))
                    {
                        if (!String.IsNullOrEmpty(str = (string)saml["request_context"]))
                        {
                            returnValue.RequestContext = str;
                        }
                    }
                }
            }
            return returnValue;
        }
        /// <summary>
        /// Returns password_renew_url from the same mw_gate resource, or an empty string when the
        /// key is absent or empty. UpdatePassword treats an empty string as "keep the given URL".
        /// </summary>
        public static string LoadConfigurationForUpdatePassword(string projectId, string codiceRegione, string codiceAsl, LogFunction _delegateLog = null)
        {

            string url = string.Empty;

            Dictionary<string, object> data = ManagerProxy.getInstance().PropertiesManager.getResource($"mw_gate\\{projectId}", codiceRegione, codiceAsl);
            string str = null;
            if (data != null)
            {                
                string key_url = "password_renew_url";
                if (data.ContainsKey(key_url))
                {
                    if (!String.IsNullOrEmpty(str = (string)data[key_url]))
                    {
                        url = str;
                        Log(MethodInfo.GetCurrentMethod().Name, "Url for update password from registry: mw_gate\\" + projectId + "\\" + key_url + " = " + url, LogLevel.Info, _delegateLog);
                    }
                }
            }

            return url;
        }

        /// <summary>
        /// Looks up the client certificate by a serial number saved in the project's _aut.tmp file.
        /// When no serial is available, it lets the user pick a certificate and saves that
        /// certificate's serial number for later calls.
        /// </summary>
        public static X509Certificate2 GetX509Certificate(string projectId,
            LogFunction _delegateLog = null)
        {
            X509Certificate2 cert = null;
            string serial_number = string.Empty;
            try
            {
                string file_path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.Combine("PDS\\" + projectId, "_aut.tmp"));
                FileInfo fi = new FileInfo(file_path);
                if (fi.Exists)
                {
                    serial_number = File.ReadAllText(file_path);
                }
            }
            catch (Exception e)
            {
                // A failed read is only logged, and the method falls through to the certificate
                // picker.
                Log(MethodInfo.GetCurrentMethod().Name, "Failed to read Serial Number: " + e.Message, LogLevel.Error, _delegateLog);
            }

            try
            {
                if (!String.IsNullOrEmpty(serial_number))
                {
                    // The file's content is used as the serial number exactly as read, without
                    // trimming.
                    cert = ManagerProxy.getInstance().CertManager.getResourceFromStore(serial_number);
                }
                else
                {
                    cert = CertificateManager.GetCertificateWithGui(enTipoCertificato.AUTENTICAZIONE);
                    // Nothing is saved when the user picks no certificate, so the next call
                    // prompts again.
                    if (cert != null && !String.IsNullOrEmpty(cert.SerialNumber))
                    {
                        Directory.CreateDirectory("PDS\\" + projectId + "\\");
                        File.WriteAllText("PDS\\" + projectId + "\\_aut.tmp", cert.SerialNumber);
                    }                    
                }

                Log(MethodInfo.GetCurrentMethod().Name, "Serial number is " + (cert != null ? cert.SerialNumber : string.Empty) + " and certificate was " + (cert != null).ToString() + " loaded", LogLevel.Debug, _delegateLog);
            }
            catch (Exception e)
            {
                Log(MethodInfo.GetCurrentMethod().Name, "Failed to read certificate: " + e.Message, LogLevel.Error, _delegateLog);
                // Errors from the store lookup or the picker are logged and rethrown, unlike
                // file-read errors above.
                throw e;
            }
            return cert;
        }

        /// <summary>
        /// Reads ntp_url at region level only, without the ASL. An unset or empty value is returned
        /// as null.
        /// </summary>
        public static string ReadSyncServer(string projectId, string codiceRegione)
        {
            string returnvalue = null;
            string ntp_url = (string)ManagerProxy.getInstance().PropertiesManager.getResourceForRegion($"mw_gate\\{projectId}", "ntp_url", codiceRegione);
            if (!string.IsNullOrEmpty(ntp_url))
            {
                returnvalue = ntp_url;
            }
            return returnvalue;
        }

    }
}
