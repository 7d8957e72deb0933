/*
 * Delivers mail over SMTP, using settings supplied by a subclass through GetMailSettings. Each
 * send builds a new SmtpClient from those settings. It sets server and port, adds credentials only
 * when authentication is flagged, sets SSL per the setting, and then sends synchronously.
 * MailSettings reads the six values from a NameValueCollection by fixed keys, converting the port
 * to an int and the flags to booleans.
 */
using System;
using System.Net.Mail;
using System.Net;

namespace Torvalio.Shared.Domain.SystemServices
{
    public abstract class BaseNetMailSendService : BaseMailSendService
    {
        /// <summary>
        /// Called once per send and again in SetAuthentication when authentication is on, so
        /// implementations should return the same settings on every call.
        /// </summary>
        protected abstract MailSettings GetMailSettings();

        private SmtpClient CreateSmtpClient()
        {
            MailSettings mailSettings = GetMailSettings();
            SmtpClient result = new SmtpClient( mailSettings.SmtpServer, mailSettings.SmtpPort );

            if (mailSettings.SmtpAuthenRequired)
            {
                SetAuthentication( result );
            }

            result.EnableSsl = mailSettings.SmtpSslRequired;

            return result;
        }

        private void SetAuthentication( SmtpClient mailClient )
        {
            MailSettings mailSetting = GetMailSettings();

            NetworkCredential credential = new NetworkCredential( mailSetting.SmtpUserName, mailSetting.SmtpPassword );

            // Setting UseDefaultCredentials to false clears Credentials in SmtpClient, so it has
            // to come before the assignment below or the credential would be lost.
            mailClient.UseDefaultCredentials = false;
            mailClient.Credentials = credential;
        }

        protected override void SendMail( MailMessage mailMessage )
        {
            SmtpClient mailClient = CreateSmtpClient();
            // Send blocks until the server answers, and its exceptions reach the caller unhandled.
            mailClient.Send( mailMessage );
        }
    }

    /// <summary>
    /// Holds an immutable snapshot of SMTP settings, taken from the collection once at
    /// construction.
    /// </summary>
    public class MailSettings
    {
        public MailSettings( System.Collections.Specialized.NameValueCollection settings )
        {
            _smtpServer = settings["SmtpServer"];
            // Convert turns a missing key (null) into port 0 or false. Text that is not a number
            // or boolean throws a FormatException.
            _smtpPort = Convert.ToInt32( settings["SmtpPort"] );
            _smtpAuthenRequired = Convert.ToBoolean( settings["SmtpAuthenRequired"] );
            _smtpUserName = settings["SmtpUserName"];
            _smtpPassword = settings["SmtpPassword"];
            _smtpSslRequired = Convert.ToBoolean( settings["SmtpSslRequired"] );
        }

        #region Private

        private string _smtpServer;
        private int _smtpPort;
        private bool _smtpAuthenRequired;
        private string _smtpUserName;
        private string _smtpPassword;
        private bool _smtpSslRequired;

        #endregion
        #region Properties

        public string SmtpServer
        {
            get { return _smtpServer; }
        }

        public int SmtpPort
        {
            get { return _smtpPort; }
        }

        public bool SmtpAuthenRequired
        {
            get { return _smtpAuthenRequired; }
        }

        public string SmtpUserName
        {
            get { return _smtpUserName; }
        }

        public string SmtpPassword
        {
            get { return _smtpPassword; }
        }

        public bool SmtpSslRequired
        {
            get
            {
                return _smtpSslRequired;
            }
        }

        #endregion
    }
}
