using System.IO;
using DAO.Sylenor;
using Utility.SMTPEmail;

namespace DAO_BASE {
    
    /// <summary>
    /// Every send reads the SMTP port from the registry value smtpMailServerPort at call time. A
    /// missing value is passed on as null.
    /// </summary>
    public class MailManager {
        
        /// <summary>
        /// INTERROGA IL REGISTRO PER LEGGERE LA PORTA DI CONNESSIONE
        /// </summary>
        /// <returns>LA PORTA DI CONNESSIONE E'DEFINITA NEL REGISTRO DI WINDOWS</returns>

        #region private
        private static string GetSmtpPortByRegistry() {
            return (string)ManagerProxy.getInstance().PropertiesManager.getResourceForNation("", "smtpMailServerPort");
        }
        #endregion


        public static void sendEmail(string strFrom, string strTo, string strSubject, MemoryStream stream_to_attach, string stream_attach_name, string strBody) {

            string strPort = MailManager.GetSmtpPortByRegistry();
            //utilizzo della porta di management 
            new Email().sendEmail(strFrom, strTo, strSubject, stream_to_attach, stream_attach_name, strBody, strPort);
        }

        /// <summary>
        /// INVIA UNA MAIL AI DESTINATARI
        /// </summary>
        /// <param name="strFrom">MITTENTE</param>
        /// <param name="strTo">DESTINATARIO</param>
        /// <param name="strSubject">OGGETTO DELLA MAIL</param>
        /// <param name="stream_list_to_attach">ALLEGATI</param>
        /// <param name="strBody">CORPO DELLA MAIL</param>
        public static void sendEmail(string strFrom, string strTo, string strSubject, System.Collections.Generic.List<PDFMemoryItem> stream_list_to_attach, string strBody) {


            string strPort = MailManager.GetSmtpPortByRegistry();
            //utilizzo della porta di management 
            new Email().sendEmail(strFrom, strTo, strSubject, stream_list_to_attach, strBody, strPort);

        }

        /// <summary>
        /// INVIO MAIL SFRUTTANDO IL CERTIFICATO UTENTE
        /// </summary>
        /// <param name="from">MAIL UTENTE</param>
        /// <param name="to">DESTINATARIO</param>
        /// <param name="subject">TITOLO DELLA MAIL</param>
        /// <param name="file_to_attach">ALLEGATO</param>
        /// <param name="body">CORPO DELLA MAIL</param>
        public static void SendEmailSSL(string from, string to, string subject, string file_to_attach, string body) {

            SendEmailSSL(from, to, subject, file_to_attach, body, string.Empty);
        }

        /// <summary>
        /// INVIO MAIL SFRUTTANDO IL CERTIFICATO UTENTE
        /// </summary>
        /// <param name="from">MAIL UTENTE</param>
        /// <param name="to">DESTINATARIO</param>
        /// <param name="subject">TITOLO DELLA MAIL</param>
        /// <param name="file_to_attach">ALLEGATO</param>
        /// <param name="body">CORPO DELLA MAIL</param>
        public static void SendEmailSSL(string from, string to, string subject, string file_to_attach, string body, string displayname) {
            string strPort = MailManager.GetSmtpPortByRegistry();
            new Email().SendEmailSSL(from, to, subject, file_to_attach, body, strPort, displayname);
        }




    }
}
