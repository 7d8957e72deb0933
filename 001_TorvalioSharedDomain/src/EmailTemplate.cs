/*
 * Loads an email subject and body from two template files through an IFileManager and wraps them
 * in a read-only object. LoadTemplate is the only way to get an instance, because the constructor
 * is private. It reads each non-empty file name from under the ContentTemplates folder. An empty
 * name leaves that part as an empty string, and a failed read marks the result invalid instead of
 * throwing.
 */
using System;
using Torvalio.Shared.Domain.SystemServices;
using System.IO;

namespace Torvalio.Shared.Domain
{
    public class EmailTemplate
    {
        public const string TemplateFolder = "ContentTemplates\\";

        private static string GetPath( string fileName )
        {
            string result;

            // Because "~/" already ends in a separator, Path.Combine adds none, so "welcome.txt"
            // becomes "~/ContentTemplates\welcome.txt" and reaches ReadToEnd still in app-relative
            // "~/" form. A rooted fileName replaces the whole path.
            result = Path.Combine( "~/", TemplateFolder );
            result = Path.Combine( result, fileName );

            return result;
        }

        #region Private

        private string _subject = string.Empty;
        private string _body = string.Empty;

        #endregion
        #region Private Methods

        private EmailTemplate( bool isValid, string subject, string body )
        {
            _isValid = isValid;
            _subject = subject;
            _body = body;
        }

        #endregion
        #region Properties

        public bool IsValid
        {
            get { return _isValid; }
        }

        public string Subject
        {
            get { return _subject; }
        }

        public string Body
        {
            get { return _body; }
        }

        #endregion
        #region Public Methods

        public static EmailTemplate LoadTemplate(
            IFileManager fileManager, string subjectFileName, string bodyFileName )
        {
            bool valid = true;
            string subject = string.Empty;
            string body = string.Empty;

            // If the body read fails after the subject read worked, the subject text is kept but
            // IsValid is false. Null or empty names skip reading and stay valid.
            try
            {
                if (!String.IsNullOrEmpty( subjectFileName ))
                    subject = fileManager.ReadToEnd( GetPath( subjectFileName ) );
                if (!String.IsNullOrEmpty( bodyFileName ))
                    body = fileManager.ReadToEnd( GetPath( bodyFileName ) );
            }
            catch
            {
                valid = false;
            }

            return new EmailTemplate( valid, subject, body );
        }

        #endregion
        #region

        bool _isValid;

        #endregion
    }
}
