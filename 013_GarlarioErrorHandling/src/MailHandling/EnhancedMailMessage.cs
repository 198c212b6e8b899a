/*
 * Holds the parts of a plain-text mail in public fields set by the caller, then sends it through
 * the named SMTP server. Send adds a CC only when one is set and logs in only when a user name is
 * given. The mail is sent synchronously, and the MailMessage is disposed afterwards.
 */
using System.Net;
using System.Net.Mail;

namespace Garlario.ErrorHandling.MailHandling
{
    /// <summary>
    /// A mail sent through an SMTP server, with a login when a user name is set.
    /// </summary>
    internal class EnhancedMailMessage
    {
        public string From;
        public string To;
        public string Cc;
        public string Subject;
        public string Body;
        public string SMTPServerName;
        public string SMTPUserName;
        public string SMTPUserPassword;

        public void Send()
        {
            using (MailMessage message = new MailMessage(From, To, Subject, Body))
            {
                if (!string.IsNullOrEmpty(Cc))
                {
                    // MailAddressCollection.Add parses a comma-separated list, so Cc can hold
                    // several addresses.
                    message.CC.Add(Cc);
                }
                SmtpClient client = new SmtpClient(SMTPServerName);
                if (!string.IsNullOrEmpty(SMTPUserName))
                {
                    // Without a user name, no credentials are set and the server is used without
                    // logging in.
                    client.Credentials = new NetworkCredential(SMTPUserName, SMTPUserPassword);
                }
                client.Send(message);
            }
        }
    }
}
