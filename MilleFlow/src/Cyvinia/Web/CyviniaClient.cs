/*
 * Calls a remote REST service over HTTP GET to read, register and delete patient service records,
 * with one endpoint per operation. GetUrlAsl picks the base URL, which the caller then passes into
 * each operation. The constructor supplies the credentials and SetProxy an optional proxy; both
 * are kept in instance fields that every request reads. Each operation joins the base URL, a fixed
 * query prefix, the user block from CommonParam and its own pairs built by Parameter, sends the
 * result through HttpGet, and parses a JSON envelope whose outcome field decides whether the
 * payload or the error text is used. Most failures are only logged and become a null or false
 * result.
 */
using log4net;
using MilleFlow.Cyvinia.Strutture;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace MilleFlow.Cyvinia.Web
{
    /// <summary>
    /// classe preposta per invocare il servizio WEB del Cyvinia
    /// </summary>
    public class CyviniaClient
    {
        #region Cyvinia CONST

        private static string ut_cod = "CODICE_UTENTE_APP";
        /// <summary>
        /// Separator strings for building requests: CHAMP follows each block name, AMPE closes each
        /// block, and J_CONTENT is the double quote that Parameter wraps around every name and
        /// value.
        /// </summary>
        private static string CHAMP = "=";
        private static string AMPE = "&";
        private static string J_CONTENT = "\"";

        #endregion Cyvinia CONST

        #region METHODS

        /// <summary>
        /// costruttore della classe
        /// </summary>
        /// <param name="username">username da utilizzzare nell'autenticazione al serivizio Cyvinia</param>
        /// <param name="pwd">pwd da utilizzzare nell'autenticazione al serivizio Cyvinia</param>
        public CyviniaClient(string username, string pwd)
        {
            this._username = username;
            this._password = pwd;

            // The flag is read once here. GetUrlAsl uses it again to return the test URL when no
            // URL is configured.
            this._test = CyviniaUtils.IsTest();
            if (this._test)
            {
                // In test mode the given username and pwd are discarded and fixed test credentials
                // are used instead, so the constructor arguments have no effect there.
                this._username = "99901";
                this._password = "opuscolo";
            }
        }

        /// <summary>
        /// imposta il proxy per la connessione
        /// </summary>
        /// <param name="address">proxy address</param>
        /// <param name="pwd">proxy password</param>
        /// <param name="usr">proxy user</param>
        public void SetProxy(string address, string pwd, string usr)
        {
            // The second argument makes local addresses bypass the proxy. The proxy is only stored
            // here, so requests sent before this call go out with a null proxy.
            this._proxy = new WebProxy(address, true);

            // Explicit credentials are set only when both user and password are non-empty. If
            // either is missing, the process's default credentials are sent to the proxy instead.
            if (!string.IsNullOrEmpty(usr) && !string.IsNullOrEmpty(pwd))
            {
                this._proxy.Credentials = new NetworkCredential(usr, pwd);
            }
            else
            {
                this._proxy.UseDefaultCredentials = true;
            }
        }

        /// <summary>
        /// massi il URL cyvinia
        /// </summary>
        /// <param name="asl">asl del quale cercare il url</param>
        /// <returns></returns>
        public string GetUrlAsl(string asl)
        {
            try
            {
                // A non-empty __CYVINIA_URL app setting overrides both test mode and the asl code.
                // If the key is absent, the indexer returns null and ToString throws; the catch
                // logs this and falls through to the next source.
                var tmp = ConfigurationManager.AppSettings["__CYVINIA_URL"].ToString();
                if (!string.IsNullOrEmpty(tmp))
                {
                    return tmp;
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }

            try
            {
                // With no configured URL, test mode always takes precedence over the asl code.
                if (this._test)
                {
                    return TEST_URL;
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }

            string pUrl = null;
            // Matching is exact and case-sensitive. A null, lowercase or unknown code falls to
            // default and yields an empty string, which every request method rejects with a
            // "Server non raggiungibile" exception.
            switch (asl)
            {
                case "AL":
                    pUrl = URL_AL;
                    break;

                case "AT":
                    pUrl = URL_AT;
                    break;

                case "BI":
                    pUrl = URL_BI;
                    break;

                case "CN1":
                    pUrl = URL_CN1;
                    break;

                case "CN2":
                    pUrl = URL_CN2;
                    break;

                case "NO":
                    pUrl = URL_NO;
                    break;

                case "TO1":
                    pUrl = URL_TO1;
                    break;

                case "TO2":
                    pUrl = URL_TO2;
                    break;

                case "TO3":
                    pUrl = URL_TO3;
                    break;

                case "PSTTO":
                    pUrl = URL_PSTTO;
                    break;

                case "PSTAL":
                    pUrl = URL_PSTAL;
                    break;

                case "VC":
                    pUrl = URL_VC;
                    break;

                case "VCO":
                    pUrl = URL_VCO;
                    break;

                default:
                    pUrl = "";
                    break;
            }

            return pUrl;
        }

        /// <summary>
        /// Builds one quoted name/value pair: name COD_UTENTE and value X give "COD_UTENTE":"X".
        /// Values are inserted verbatim, with no JSON escaping and no URL encoding, so a quote,
        /// ampersand or space in them goes into the query string as it is.
        /// </summary>
        private string Parameter(String name, String value)
        {
            StringBuilder tmp = new StringBuilder();
            tmp.Append(J_CONTENT);
            tmp.Append(name);
            tmp.Append(J_CONTENT);

            tmp.Append(":");
            tmp.Append(J_CONTENT);
            tmp.Append(value);
            tmp.Append(J_CONTENT);
            return tmp.ToString();
        }

        /// <summary>
        /// parametri comuni a tutte le chiamate
        /// </summary>
        /// <returns></returns>
        private string CommonParam()
        {
            // ut_cod is a non-empty constant, so in practice this checks only the credentials.
            // Every caller invokes this inside its try block, so the exception is logged there and
            // turned into that caller's failure value rather than propagated.
            if (
                string.IsNullOrEmpty(ut_cod) ||
                string.IsNullOrEmpty(this._username) ||
                string.IsNullOrEmpty(this._password))
            {
                throw new Exception("Username e/o password e/o codice Utente non impostati");
            }

            // Produces CUR_UTENTE= followed by three comma-separated pairs (username, password,
            // user code) and a closing ampersand. The caller appends this right after the endpoint
            // prefix.
            StringBuilder utente = new StringBuilder();
            utente.Append(CUR_UTENTE);
            utente.Append(CHAMP);

            utente.Append(Parameter(F_COD_STP, _username));

            utente.Append(COMMA);

            utente.Append(Parameter(F_COD_OP, _password));

            utente.Append(COMMA);

            utente.Append(Parameter(F_COD_UTENTE, ut_cod));

            utente.Append(AMPE);

            return utente.ToString();
        }

        /// <summary>
        /// ottiene le prestazioni rendicontabili registrate tra dtInizio e dtFine
        /// </summary>
        /// <param name="url"></param>
        /// <param name="codiceFiscale"></param>
        /// <param name="dtInizio"></param>
        /// <param name="dtFine"></param>
        /// <returns></returns>
        public List<PrestazioniCyvinia> GetPrestazioniRendicontabili(string url, string codiceFiscale, DateTime dtInizio, DateTime dtFine)
        {
            // This check sits before the try block, so its exception reaches the caller, while
            // every later failure is only logged.
            if (string.IsNullOrEmpty(url))
            {
                throw new Exception("Server non raggiungibile");
            }

            List<PrestazioniCyvinia> ret = null;
            ErrorCyvinia error = null;
            try
            {
                // Order matters: base URL, then endpoint prefix, then user block, then the
                // call-parameter block, all concatenated into one query string.
                StringBuilder param = new StringBuilder();
                param.Append(url);
                param.Append(GetFromDatePresc);
                param.Append(CommonParam());

                param.Append(CUR_CALL_PARAM);
                param.Append(CHAMP);

                param.Append(Parameter(F_COD_FISCALE, codiceFiscale));
                param.Append(COMMA);

                // In the format dd/MM/yyyy the slash stands for the current culture's date
                // separator, so the text sent depends on the thread culture. Only the date part is
                // sent; the time of day is dropped.
                param.Append(Parameter(DATA_REGISTRAZIONE_INIZIO, dtInizio.ToString("dd/MM/yyyy")));

                param.Append(COMMA);

                param.Append(Parameter(DATA_REGISTRAZIONE_FINE, dtFine.ToString("dd/MM/yyyy")));

                param.Append(AMPE);

                // The timeout is 60 seconds. _proxy is null unless SetProxy has run, in which case
                // the request connects directly.
                var answer = HttpGet(param.ToString(), timeout: 60000, proxy: _proxy);

                if (_log.IsDebugEnabled)
                {
                    _log.Debug(answer);
                    _log.Debug("----------------");
                }

                // The envelope carries the outcome in BEsito and carries the payload or the error
                // as JSON strings in Retval and Error, so the payload needs a second
                // deserialization.
                AvaliablePrestResponse response = JsonConvert.DeserializeObject<AvaliablePrestResponse>(answer);

                if (response != null)
                {
                    // The comparison with OK is exact and case-sensitive.
                    if (response.BEsito == S_OK)
                    {
                        // If Retval holds JSON null, ToList throws. The catch logs it and null is
                        // returned, the same as for a transport or parse failure.
                        ret = JsonConvert.DeserializeObject<PrestazioniCyvinia[]>(response.Retval).ToList();
                    }
                    else
                    {
                        _log.Error($"{response.Retval}\t{response.Error}");
                        // If Error is not valid JSON, this throws and error stays null, so the
                        // token check below cannot trigger.
                        error = JsonConvert.DeserializeObject<ErrorCyvinia>(response.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
            // Only a server error whose DES mentions a renewed token is rethrown, with DES as the
            // message. Every other failure ends in a null return.
            if (IsToken(error))
            {
                throw new Exception(error.DES);
            }
            return ret;
        }

        /// <summary>
        /// Follows the same request and error pattern as GetPrestazioniRendicontabili. The fiscal
        /// code is the only call parameter, and results are read as summary records.
        /// </summary>
        public List<RiepilogoPrestazione> GetAllPrestazioni(string url, string codiceFiscale)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new Exception("Server non raggiungibile");
            }

            List<RiepilogoPrestazione> ret = null;
            ErrorCyvinia error = null;

            try
            {
                StringBuilder param = new StringBuilder();
                param.Append(url);
                param.Append(GetPrestByCF);
                param.Append(CommonParam());

                param.Append(CUR_CALL_PARAM);
                param.Append(CHAMP);

                param.Append(Parameter(F_COD_FISCALE, codiceFiscale));

                param.Append(AMPE);

                var answer = HttpGet(param.ToString(), timeout: 60000, proxy: _proxy);

                if (_log.IsDebugEnabled)
                {
                    _log.Debug(answer);
                    _log.Debug("----------------");
                }

                AvaliablePrestResponse response = JsonConvert.DeserializeObject<AvaliablePrestResponse>(answer);

                if (response != null)
                {
                    if (response.BEsito == S_OK)
                    {
                        ret = JsonConvert.DeserializeObject<RiepilogoPrestazione[]>(response.Retval).ToList();
                    }
                    else
                    {
                        _log.Error($"{response.Retval}\t{response.Error}");
                        error = JsonConvert.DeserializeObject<ErrorCyvinia>(response.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
            if (IsToken(error))
            {
                throw new Exception(error.DES);
            }
            return ret;
        }

        /// <summary>
        /// Follows the same pattern. dataScarico is formatted once per field and sent twice, as
        /// DATA_RIC_CONF_PER and as DATA_CONF_PER.
        /// </summary>
        public List<GetResultCyvinia> GetPrest(string url, string codiceFiscale, DateTime dataScarico)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new Exception("Server non raggiungibile");
            }

            List<GetResultCyvinia> ret = null;
            ErrorCyvinia error = null;

            try
            {
                StringBuilder param = new StringBuilder();
                param.Append(url);
                param.Append(GetPrestByTSCF);
                param.Append(CommonParam());

                param.Append(CUR_CALL_PARAM);
                param.Append(CHAMP);

                param.Append(Parameter(F_COD_FISCALE, codiceFiscale));

                param.Append(COMMA);

                param.Append(Parameter(DATA_RIC_CONF_PER, dataScarico.ToString("dd/MM/yyyy")));

                param.Append(COMMA);

                param.Append(Parameter(DATA_CONF_PER, dataScarico.ToString("dd/MM/yyyy")));

                param.Append(AMPE);

                var answer = HttpGet(param.ToString(), timeout: 60000, proxy: _proxy);

                if (_log.IsDebugEnabled)
                {
                    _log.Debug(answer);
                    _log.Debug("----------------");
                }

                AvaliablePrestResponse response = JsonConvert.DeserializeObject<AvaliablePrestResponse>(answer);

                if (response != null)
                {
                    if (response.BEsito == S_OK)
                    {
                        ret = JsonConvert.DeserializeObject<GetResultCyvinia[]>(response.Retval).ToList();
                    }
                    else
                    {
                        // Unlike the other read methods, this logs only Error and not Retval.
                        _log.Error(response.Error);
                        error = JsonConvert.DeserializeObject<ErrorCyvinia>(response.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
            if (IsToken(error))
            {
                throw new Exception(error.DES);
            }
            return ret;
        }

        /// <summary>
        /// Returns a pair. Key is true only when the server answers OK. Value holds the server's
        /// Error text on a non-OK reply, or the exception message on any thrown failure, and stays
        /// null on success or when the answer deserializes to null. No token check is made here, so
        /// a renewed-token error comes back in Value rather than as an exception.
        /// </summary>
        public KeyValuePair<bool, string> SetPrestazioni(string url, string codiceFiscale, string idPrestazione, DateTime dataCancellazione)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new Exception("Server non raggiungibile");
            }

            bool ret = false;
            string error = null;
            try
            {
                StringBuilder param = new StringBuilder();
                param.Append(url);
                param.Append(SetPrestazione);
                param.Append(CommonParam());

                param.Append(CUR_CALL_PARAM);
                param.Append(CHAMP);

                param.Append(Parameter(F_COD_FISCALE, codiceFiscale));

                param.Append(COMMA);

                param.Append(Parameter(PROG_PRESTAZIONE, idPrestazione));

                param.Append(COMMA);

                // The same date fills three fields, date only, even for DATA_ORA_RICHIESTA.
                param.Append(Parameter(DATA_CONF_PER, dataCancellazione.ToString("dd/MM/yyyy")));

                param.Append(COMMA);

                param.Append(Parameter(DATA_RIC_CONF_PER, dataCancellazione.ToString("dd/MM/yyyy")));

                param.Append(COMMA);

                param.Append(Parameter(DATA_ORA_RICHIESTA, dataCancellazione.ToString("dd/MM/yyyy")));

                param.Append(AMPE);

                var answer = HttpGet(param.ToString(), timeout: 60000, proxy: _proxy);

                if (_log.IsDebugEnabled)
                {
                    _log.Debug(answer);
                    _log.Debug("----------------");
                }

                AvaliablePrestResponse response = JsonConvert.DeserializeObject<AvaliablePrestResponse>(answer);

                if (response != null)
                {
                    if (response.BEsito == S_OK)
                    {
                        ret = true;
                    }
                    else
                    {
                        error = response.Error;
                        _log.Error(response.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                // This also catches the credential check in CommonParam, so its message can come
                // back as the Value.
                error = ex.Message;
                _log.Error(ex);
            }

            return new KeyValuePair<bool, string>(ret, error);
        }

        /// <summary>
        /// Sends the same parameters as SetPrestazioni, but to the delete endpoint. It reports only
        /// a bool: a non-OK reply, a null answer and any exception all give false, and the details
        /// go only to the log.
        /// </summary>
        public bool DeletePrestazioni(string url, string codiceFiscale, string idPrestazione, DateTime dataCancellazione)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new Exception("Server non raggiungibile");
            }

            bool ret = false;
            try
            {
                StringBuilder param = new StringBuilder();
                param.Append(url);
                param.Append(DeletePrest);
                param.Append(CommonParam());

                param.Append(CUR_CALL_PARAM);
                param.Append(CHAMP);

                param.Append(Parameter(F_COD_FISCALE, codiceFiscale));

                param.Append(COMMA);

                param.Append(Parameter(PROG_PRESTAZIONE, idPrestazione));

                param.Append(COMMA);

                param.Append(Parameter(DATA_CONF_PER, dataCancellazione.ToString("dd/MM/yyyy")));

                param.Append(COMMA);

                param.Append(Parameter(DATA_RIC_CONF_PER, dataCancellazione.ToString("dd/MM/yyyy")));

                param.Append(COMMA);

                param.Append(Parameter(DATA_ORA_RICHIESTA, dataCancellazione.ToString("dd/MM/yyyy")));

                param.Append(AMPE);

                var answer = HttpGet(param.ToString(), timeout: 60000, proxy: _proxy);

                if (_log.IsDebugEnabled)
                {
                    _log.Debug(answer);
                    _log.Debug("----------------");
                }

                AvaliablePrestResponse response = JsonConvert.DeserializeObject<AvaliablePrestResponse>(answer);

                if (response != null)
                {
                    if (response.BEsito == S_OK)
                    {
                        ret = true;
                    }
                    else
                    {
                        _log.Error(response.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }

            return ret;
        }

        /// <summary>
        /// metodo generico per chiamate REST GET
        /// </summary>
        /// <param name="url"></param>
        /// <param name="timeout">timeout in ms</param>
        /// <param name="proxy">proxy da utilizzare</param>
        /// <returns>stringa di risposta</returns>
        public string HttpGet(string url, int timeout = 60000, WebProxy proxy = null)
        {
            // Create throws for a malformed URL. Exceptions from this method are not caught here;
            // the request methods catch them.
            HttpWebRequest connection = (HttpWebRequest)HttpWebRequest.Create(url);
            // A null proxy makes the request connect directly instead of through the system
            // default proxy.
            connection.Proxy = proxy;
            connection.Timeout = timeout;
            // With keep-alive off, the connection is closed after each call instead of being
            // reused.
            connection.KeepAlive = false;
            connection.Method = METHODGET;
            // The response is closed so that its connection goes back to the pool: two left open
            // exhaust the host's connection limit and the next call times out.
            using (var response = (HttpWebResponse)connection.GetResponse())
            {
                // GetResponse throws WebException on a timeout or a non-success HTTP status, so
                // only a successful body reaches this line. StreamReader decodes the body as UTF-8
                // unless a byte order mark indicates another encoding.
                return new StreamReader(response.GetResponseStream()).ReadToEnd();
            }
        }

        /// <summary>
        /// Returns true only when the error has a non-empty DES that contains the renewed-token
        /// phrase. Both sides are upper-cased with the invariant culture, so the match ignores
        /// case.
        /// </summary>
        private bool IsToken(ErrorCyvinia error)
        {
            if (error == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(error.DES))
            {
                return false;
            }
            if (error.DES.ToUpperInvariant().Contains("U_AUTH rinnovato token".ToUpperInvariant()))
            {
                return true;
            }
            return false;
        }

        #endregion METHODS

        #region FIELDS

        /// <summary>
        /// Used only in test mode, and only when no URL is configured.
        /// </summary>
        private const string TEST_URL = "http://jirstesteng.regione.cyvinia.it/GELrest?app=MMG";

        /// <summary>
        /// One base URL per asl code, chosen by GetUrlAsl. Each endpoint prefix below is appended
        /// directly to it.
        /// </summary>
        private const string URL_AL = "http://awsappsic.regione.cyvinia.it/GELrest?app=MMG";
        private const string URL_AT = "http://awsappat.regione.cyvinia.it/GELrest?app=MMG";
        private const string URL_BI = "http://awsappbiel.regione.cyvinia.it/GELrest?app=MMG";
        private const string URL_CN1 = "http://awsappcn1cu.regione.cyvinia.it/GELrest?app=MMG";
        private const string URL_CN2 = "http://awsappcn2as.regione.cyvinia.it/GELrest?app=MMG";
        private const string URL_NO = "http://awsappsic.regione.cyvinia.it/GELrest?app=MMG";
        private const string URL_TO1 = "http://awsappto1so.regione.cyvinia.it/GELrest?app=MMG";
        private const string URL_TO2 = "http://awsappto2ne.regione.cyvinia.it/GELrest?app=MMG";
        private const string URL_TO3 = "http://awsappto3pi.regione.cyvinia.it/GELrest?app=MMG";
        private const string URL_PSTTO = "http://awspsttotcc.regione.cyvinia.it/GELrest?app=MMG";
        private const string URL_PSTAL = "http://awspstalssa.regione.cyvinia.it/GELrest?app=MMG";
        private const string URL_VC = "http://awsappvcva.regione.cyvinia.it/GELrest?app=MMG";
        private const string URL_VCO = "http://awsappvnos.regione.cyvinia.it/GELrest?app=MMG";

        private const string METHODGET = "GET";

        /// <summary>
        /// Field names for the user block that CommonParam builds.
        /// </summary>
        private const string F_COD_STP = "/pls_username";
        private const string F_COD_OP = "/pls_pwd";
        private const string F_COD_UTENTE = "COD_UTENTE";
        private const string F_COD_FISCALE = "PZ_PZ_ASS2";
        private const string CUR_UTENTE = "CUR_UTENTE";

        /// <summary>
        /// Holds the call-parameter block name, then a closing quote and an opening brace. The
        /// request methods follow it with CHAMP and their own pairs.
        /// </summary>
        private const string CUR_CALL_PARAM = "CUR_CALL_PARAM\":{";

        private const string DATA_REGISTRAZIONE_INIZIO = "DATA_REGISTRAZIONE_INIZIO";
        private const string DATA_REGISTRAZIONE_FINE = "DATA_REGISTRAZIONE_FINE";

        /// <summary>
        /// One endpoint prefix per operation. Each ends with req={ so that the user block follows
        /// it directly.
        /// </summary>
        private const string GetFromDatePresc = "?app=MMG&fnc=getFromDatePresc&txn=getFromDatePresc&ver=ws&req={";

        private const string GetPrestByCF = "?app=MMG&fnc=getPrestByCF&txn=getPrestByCF&ver=ws&req={";

        private const string GetPrestByTSCF = "?app=MMG&fnc=getPrestByTS_CF&txn=getPrestByTS_CF&ver=ws&req={";

        private const string SetPrestazione = "?app=MMG&fnc=setPrestazioni&txn=setPrestazioni&ver=ws&req={";

        private const string DeletePrest = "?app=MMG&fnc=delPrest&txn=delPrest&ver=ws&req={";

        private const string COMMA = ",";

        private const string PROG_PRESTAZIONE = "PROG_PRESTAZIONE";

        private const string DATA_CONF_PER = "DATA_CONF_PER";

        private const string DATA_RIC_CONF_PER = "DATA_RIC_CONF_PER";

        private const string DATA_ORA_RICHIESTA = "DATA_ORA_RICHIESTA";

        /// <summary>
        /// The BEsito value that marks a successful reply.
        /// </summary>
        private const string S_OK = "OK";

        /// <summary>
        /// logger della classe
        /// </summary>
        private static ILog _log = LogManager.GetLogger(typeof(CyviniaClient));

        /// <summary>
        /// username de autenticazione della WebApi
        /// </summary>
        private string _username;

        /// <summary>
        /// password di autenticazione della WebApi
        /// </summary>
        private string _password;

        /// <summary>
        /// test o non test
        /// </summary>
        private bool _test;

        /// <summary>
        /// Null until SetProxy is called. It is shared by all requests made through this instance.
        /// </summary>
        private WebProxy _proxy;

        #endregion FIELDS
    }
}
