/*
 * Builds System.Net.Mail messages for plain-text and HTML mail and hands them to a subclass's
 * protected SendMail(MailMessage) for delivery. Overloads taking the sender as a string convert it
 * to MailAddress and forward to the MailAddress overloads. Recipients come from one string split
 * on semicolons or commas.
 */
using System;
using System.Text;
using System.Net.Mail;

namespace Torvalio.Shared.Domain.SystemServices
{
    public abstract class BaseMailSendService : IMailSendService
    {
        private MailMessage CreateMailMessage( MailAddress from, string to, string subject, string body )
        {
            MailMessage message = new MailMessage();

            // A list like "first; second,," gives two recipients. Empty or blank pieces are
            // dropped, but a kept piece goes to MailAddress untrimmed. A null 'to' throws a
            // NullReferenceException here.
            string[] addresses = to.Split( ';', ',' );
            foreach (string address in addresses)
            {
                if (!String.IsNullOrEmpty( address.Trim() ))
                    message.To.Add( new MailAddress( address ) );
            }

            message.From = from;
            message.Subject = subject;
            message.Body = body;

            return message;
        }

        private MailMessage CreateHtmlMailMessage( MailAddress from, string to, string subject, string body )
        {
            MailMessage result = CreateMailMessage( from, to, subject, body );

            result.IsBodyHtml = true;
            // UTF-8 for both body and subject is set only on HTML messages. Plain messages keep
            // the MailMessage defaults.
            result.BodyEncoding = System.Text.Encoding.UTF8;
            result.SubjectEncoding = System.Text.Encoding.UTF8;

            return result;
        }

        /// <summary>
        /// Subclasses perform the actual delivery. Every public overload ends here.
        /// </summary>
        protected abstract void SendMail( MailMessage mailMessage );

        #region IMailSendService Members

        public void SendMail( string from, string to, string subject, string body )
        {
            SendMail( new MailAddress( from ), to, subject, body );
        }

        public void SendMail( MailAddress from, string to, string subject, string body )
        {
            MailMessage message = CreateMailMessage( from, to, subject, body );
            SendMail( message );
        }

        public void SendHtmlMail( string from, string to, string subject, string body )
        {
            SendHtmlMail( new MailAddress( from ), to, subject, body );
        }

        public void SendHtmlMail( MailAddress from, string to, string subject, string body )
        {
            MailMessage message = CreateHtmlMailMessage( from, to, subject, body );
            SendMail( message );
        }

        #endregion
    }
}
