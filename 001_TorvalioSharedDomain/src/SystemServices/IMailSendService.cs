/*
 * Sends plain or HTML mail from a sender given as text or as a MailAddress. BaseMailSendService
 * implements all four methods.
 */
using System.Net.Mail;

namespace Torvalio.Shared.Domain.SystemServices
{
    public interface IMailSendService
    {
        void SendMail( string from, string to, string subject, string body );
        void SendMail( MailAddress from, string to, string subject, string body );

        void SendHtmlMail( string from, string to, string subject, string body );
        void SendHtmlMail( MailAddress from, string to, string subject, string body );
    }
}
