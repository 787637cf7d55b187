// Stand-in for the host's mail library (namespace Utility.SMTPEmail): sends for real through
// System.Net.Mail to the SMTP server named by the SMTP_HOST environment variable (this machine by
// default) on the port the caller passes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;

namespace Utility.SMTPEmail
{
    /// <summary>A PDF held in memory, attached under its file name.</summary>
    public class PDFMemoryItem
    {
        public string Name { get; set; }
        public MemoryStream Stream { get; set; }
    }

    public class Email
    {
        public void sendEmail(string strFrom, string strTo, string strSubject, MemoryStream stream_to_attach, string stream_attach_name, string strBody, string strPort)
        {
            var item = new PDFMemoryItem { Name = stream_attach_name, Stream = stream_to_attach };
            sendEmail(strFrom, strTo, strSubject, new List<PDFMemoryItem> { item }, strBody, strPort);
        }

        public void sendEmail(string strFrom, string strTo, string strSubject, List<PDFMemoryItem> stream_list_to_attach, string strBody, string strPort)
        {
            using (MailMessage message = new MailMessage(strFrom, strTo, strSubject, strBody))
            {
                foreach (PDFMemoryItem item in stream_list_to_attach)
                {
                    item.Stream.Position = 0;
                    message.Attachments.Add(new Attachment(item.Stream, item.Name, "application/pdf"));
                }
                Send(message, strPort, false);
            }
        }

        public void SendEmailSSL(string from, string to, string subject, string file_to_attach, string body, string strPort, string displayname)
        {
            MailAddress sender = string.IsNullOrEmpty(displayname) ? new MailAddress(from) : new MailAddress(from, displayname);
            using (MailMessage message = new MailMessage(sender, new MailAddress(to)) { Subject = subject, Body = body })
            {
                if (!string.IsNullOrEmpty(file_to_attach))
                    message.Attachments.Add(new Attachment(file_to_attach));
                Send(message, strPort, string.Equals(Environment.GetEnvironmentVariable("SMTP_SSL"), "yes", StringComparison.OrdinalIgnoreCase));
            }
        }

        private static void Send(MailMessage message, string strPort, bool ssl)
        {
            string host = Environment.GetEnvironmentVariable("SMTP_HOST");
            int port = string.IsNullOrEmpty(strPort) ? 25 : int.Parse(strPort);
            using (SmtpClient client = new SmtpClient(string.IsNullOrEmpty(host) ? "localhost" : host, port) { EnableSsl = ssl })
            {
                client.Send(message);
            }
        }
    }
}
