/*
 * Subject and body of one email template in one culture, identified by template ID and culture ID,
 * with "0" and empty strings as defaults.
 */
using System;

using Torvalio.Domain.Base;

namespace Torvalio.Domain.EmailTemplates
{
    public class EmailTemplateDetailLocale : ILocale, ICloneable
    {
        private string _emailTemplateDetailID = "0";
        private string _cultureID = "0";
        private string _subject = string.Empty;
        private string _body = string.Empty;

        #region ILocale Members

        /// <summary>
        /// Links this locale to its EmailTemplateDetail.
        /// </summary>
        public string EmailTemplateDetailID
        {
            get
            {
                return _emailTemplateDetailID;
            }
            set
            {
                _emailTemplateDetailID = value;
            }
        }

        public string CultureID
        {
            get
            {
                return _cultureID;
            }
            set
            {
                _cultureID = value;
            }
        }

        public string Subject
        {
            get
            {
                return _subject;
            }
            set
            {
                _subject = value;
            }
        }

        public string Body
        {
            get
            {
                return _body;
            }
            set
            {
                _body = value;
            }
        }

        public object Clone()
        {
            // A shallow copy is enough here: every field is an immutable string, so the copy can
            // be edited without affecting the original.
            return MemberwiseClone();
        }

        #endregion
    }
}
