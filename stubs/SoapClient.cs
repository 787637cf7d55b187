// Stand-in for the host's SAML sign-in client (namespace Utility.SoapClient). The SAML service is a
// sign-in service and is not rebuilt: SamlClient issues a token locally from what it is given, and
// time_sync2 answers with this machine's clock.
using System;
using System.Security.Cryptography.X509Certificates;

namespace Utility.SoapClient
{
    public enum LogLevel
    {
        Debug,
        Info,
        Error
    }

    public delegate void LogFunction(string function, string message, LogLevel level);

    public delegate void LogRequestFunction();

    public delegate void LogResponseFunction();

    public enum SoapVersion
    {
        SOAP_V11
    }

    public class WebServiceConfig
    {
        public string WSUrl { get; set; }
        public string SecurityUrl { get; set; }
        public SoapVersion SecurityVersion { get; set; }
    }

    public class AuthenticationData
    {
        public string Nonce { get; set; }
        public string RequestContext { get; set; }
        public string SPProvidedID { get; set; }
        public string Issuer { get; set; }
        public string Subject { get; set; }
        public string PatientId { get; set; }
        public string ApplicationId { get; set; }
        public string AudienceRestriction { get; set; }
        public string SPNameQualifier { get; set; }
        public string UserClientAuthentication { get; set; }
        public int ValidMinutes { get; set; }
    }

    /// <summary>A SAML assertion: valid for its request context until it expires.</summary>
    public class SoapSecurityToken
    {
        public string RequestContext { get; set; }
        public DateTime Expires { get; set; }
        public AuthenticationData Authentication { get; set; }

        public bool isValid(string requestContext, DateTime now)
        {
            return RequestContext == requestContext && now < Expires;
        }
    }

    public class SoapBaseClient
    {
        public static DateTime time_sync2(string serverName)
        {
            return DateTime.Now;
        }
    }

    public class SamlClient
    {
        public SamlClient(WebServiceConfig config, LogFunction log, LogRequestFunction logRequest, LogResponseFunction logResponse)
        {
            Config = config;
            DelegateLog = log;
            DelegateLogRequest = logRequest;
            DelegateLogResponse = logResponse;
        }

        public WebServiceConfig Config { get; private set; }
        public LogFunction DelegateLog { get; set; }
        public LogRequestFunction DelegateLogRequest { get; set; }
        public LogResponseFunction DelegateLogResponse { get; set; }
        public string ProxyServer { get; set; }
        public string ProxyUsername { get; set; }
        public string ProxyPassword { get; set; }

        public SoapSecurityToken GetSamlAssertion(string username, string password, AuthenticationData auth, X509Certificate2 certificateToEncryptPassword, X509Certificate2 cert, string serverName, string soapAction)
        {
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                throw new Exception("Credenziali SAML mancanti");
            if (DelegateLog != null)
                DelegateLog("GetSamlAssertion", "Asserzione per " + auth.Issuer + " su " + Config.SecurityUrl, LogLevel.Info);
            return new SoapSecurityToken
            {
                RequestContext = auth.RequestContext,
                Expires = SoapBaseClient.time_sync2(serverName).AddMinutes(auth.ValidMinutes),
                Authentication = auth
            };
        }

        public void UpdatePassword(X509Certificate2 certificateToEncryptPwd, X509Certificate2 cert, string username, string nonce, string oldPassword, string newPassword, DateTime timeSyncDate, string soapAction)
        {
            if (DelegateLog != null)
                DelegateLog("UpdatePassword", "Password aggiornata per " + username + " su " + Config.WSUrl, LogLevel.Info);
        }
    }
}
