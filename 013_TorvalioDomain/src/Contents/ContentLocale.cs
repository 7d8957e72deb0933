/*
 * Holds one culture's text for a content page: title, body, meta title, meta keyword, meta
 * description and URL name. Every field starts as an empty string except the culture ID, which
 * starts as "0". LocaleCollection creates and looks up instances by CultureID.
 */
using System;
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Contents
{
    public class ContentLocale : ILocale, ICloneable
    {
        #region Private Fields

        /// <summary>
        /// LocaleCollection.GetNoLoad overwrites this default with the requested culture when it
        /// creates an entry.
        /// </summary>
        private string _cultureID = "0";
        private string _title = string.Empty;
        private string _body = string.Empty;
        private string _metaTitle = string.Empty;
        private string _metaKeyword = string.Empty;
        private string _metaDescription = string.Empty;
        private string _urlName = string.Empty;
        #endregion

        #region Constructor

        /// <summary>
        /// Parameterless, as LocaleCollection's new() constraint requires.
        /// </summary>
        public ContentLocale()
        {
        }
        #endregion

        #region ILocale Members

        public string CultureID
        {
            get { return _cultureID; }
            set { _cultureID = value; }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public string Body
        {
            get { return _body; }
            set { _body = value; }
        }

        public string MetaTitle
        {
            get { return _metaTitle; }
            set { _metaTitle = value; }
        }

        public string MetaKeyword
        {
            get { return _metaKeyword; }
            set { _metaKeyword = value; }
        }

        public string MetaDescription
        {
            get { return _metaDescription; }
            set { _metaDescription = value; }
        }

        public string UrlName
        {
            get { return _urlName; }
            set { _urlName = value; }
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// A shallow copy is independent because every field is an immutable string.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        #endregion
    }
}
