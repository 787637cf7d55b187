/*
 * Holds the settings read for one SAML request as plain get/set properties with no logic. One
 * piece of code fills it, and the request code reads it back.
 */
using System.Security.Cryptography.X509Certificates;

namespace DAO_BASE
{
    /// <summary>
    /// The settings of one project and region for a SAML request, as read by
    /// SoapConfigurationManager.LoadConfigurationForGetSamlAssertion.
    /// </summary>
    public class RegValuesForGetSamlAssertion
    {
        public string Url { get; set; }
        public string SecurityUrl { get; set; }
        public X509Certificate2 CertificateToEncryptPassword { get; set; }
        public bool UseSAMLAuth { get; set; }
        public bool UseTestValues { get; set; }
        public string ApplicationId { get; set; }
        public string UserClientAuthentication { get; set; }
        public string SPNameQualifier { get; set; }
        /// <summary>
        /// An int with no range check here; the example project stores 60 for it.
        /// </summary>
        public int AuthenticationValidMinutes { get; set; }
        public string TestIssuer { get; set; }
        public string TestPatientId { get; set; }
        public string TestSubject { get; set; }
        public string TestAudienceRestriction { get; set; }
        public string RequestContext { get; set; }
    }
}
