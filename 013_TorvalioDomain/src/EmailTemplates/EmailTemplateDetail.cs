/*
 * An email template whose subject and body are kept per culture in a LocaleCollection. The
 * collection is built with this object as its ILocaleLoader, and GetLocales fetches the locale
 * rows from the repository by EmailTemplateDetailID. Subject and Body read and write the locale
 * for DefaultCulture, so changing DefaultCulture changes which text they address. Clone gives the
 * copy its own locale collection.
 */
using System;
using System.Collections.Generic;

using Torvalio.Domain.Base;

namespace Torvalio.Domain.EmailTemplates
{
    public class EmailTemplateDetail : ILocaleLoader, ICloneable
    {
        /// <summary>
        /// Selects which locale Subject and Body use.
        /// </summary>
        private Culture _defaultCulture;
        private LocaleCollection<EmailTemplateDetailLocale> _locales;

        private string _emailTemplateDetailID = "0";
        private string _emailTemplateDetailName = string.Empty;
        private string _description = string.Empty;
        private string _storeID = "0";

        public EmailTemplateDetail( Culture defaultCulture )
        {
            _defaultCulture = defaultCulture;
            _locales = new LocaleCollection<EmailTemplateDetailLocale>( this );
        }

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

        public string EmailTemplateDetailName
        {
            get
            {
                return _emailTemplateDetailName;
            }
            set
            {
                _emailTemplateDetailName = value;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        public string StoreID
        {
            get
            {
                return _storeID;
            }
            set
            {
                _storeID = value;
            }
        }

        public Culture DefaultCulture
        {
            get
            {
                return _defaultCulture;
            }
            set
            {
                _defaultCulture = value;
            }
        }

        public LocaleCollection<EmailTemplateDetailLocale> Locales
        {
            get
            {
                return _locales;
            }
        }

        public string Subject
        {
            get
            {
                // Reads through the indexer, while the setter writes through GetNoLoad; both
                // select the entry for DefaultCulture.
                return Locales[DefaultCulture].Subject;
            }
            set
            {
                Locales.GetNoLoad( DefaultCulture ).Subject = value;
            }
        }

        public string Body
        {
            get
            {
                return Locales[DefaultCulture].Body;
            }
            set
            {
                Locales.GetNoLoad( DefaultCulture ).Body = value;
            }
        }

        public static EmailTemplateDetail Null
        {
            get { return NullEmailTemplateDetail.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        #region ILocaleLoader Members

        public IList<ILocale> GetLocales()
        {
            List<ILocale> result = new List<ILocale>();
            // Copies into a List<ILocale> because generic lists are invariant, so a list of
            // EmailTemplateDetailLocale cannot be returned as IList<ILocale>. The ID held at the
            // time of the call decides which rows come back.
            foreach ( EmailTemplateDetailLocale locale in DataAccessContext.EmailTemplateDetailRepository.GetLocales( EmailTemplateDetailID ) )
                result.Add( locale );
            return result;
        }

        public object Clone()
        {
            EmailTemplateDetail emailTemplate = ( EmailTemplateDetail )MemberwiseClone();
            // MemberwiseClone copies only the reference to the locale collection, so without this
            // reassignment the copy and the original would share one collection.
            emailTemplate._locales = ( LocaleCollection<EmailTemplateDetailLocale> )Locales.Clone();
            return emailTemplate;
        }

        #endregion
    }
}
