/*
 * A content page. Its language-independent settings (name, enabled and site-map flags, three free
 * Other fields, subscription level) sit on the object. Its per-culture title, body, meta fields
 * and URL name live in a LocaleCollection that uses the page as its loader. The locale properties
 * follow the default culture: reads go through the indexer, which may load all stored locales for
 * the current ContentID once; writes go through GetNoLoad and never load. Content.Null gives a
 * shared NullContent for use in place of null, and Clone copies the locale entries so edits to a
 * clone stay separate.
 */
using System;
using System.Collections.Generic;
using Torvalio.Domain.Base;
using System.Security;

namespace Torvalio.Domain.Contents
{
    /// <summary>
    /// Its only constructor needs a Culture, which becomes the culture behind the locale
    /// properties.
    /// </summary>
    public class Content : ILocaleLoader, ICloneable
    {
        #region Private Fields

        private Culture _defaultCulture;
        /// <summary>
        /// Created in the constructor with this object as loader, and replaced only by Clone.
        /// </summary>
        private LocaleCollection<ContentLocale> _locales;

        private string _contentID = "0"; // primary key
        private string _contentName = string.Empty;
        private bool _isShowInSiteMap = true;
        private bool _isEnabled = true;
        private string _other1 = string.Empty;
        private string _other2 = string.Empty;
        private string _other3 = string.Empty;
        /// <summary>
        /// Starts as the string "0", like ContentID.
        /// </summary>
        private string _subscriptionLevelID = "0";

        #endregion

        #region Constructor

        public Content( Culture defaultCulture )
        {
            _defaultCulture = defaultCulture;
            // Nothing is loaded here. The repository is first queried when a lookup misses or the
            // collection is counted or enumerated.
            _locales = new LocaleCollection<ContentLocale>( this );
        }

        #endregion

        #region Public Properties

        public string ContentID
        {
            get { return _contentID; }
            set { _contentID = value; }
        }

        public string ContentName
        {
            get { return _contentName; }
            set { _contentName = value; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        public bool IsShowInSiteMap
        {
            get { return _isShowInSiteMap; }
            set { _isShowInSiteMap = value; }
        }

        public string Other1
        {
            get { return _other1; }
            set { _other1 = value; }
        }

        public string Other2
        {
            get { return _other2; }
            set { _other2 = value; }
        }

        public string Other3
        {
            get { return _other3; }
            set { _other3 = value; }
        }

        public string SubscriptionLevelID
        {
            get { return _subscriptionLevelID; }
            set { _subscriptionLevelID = value; }
        }

        /// <summary>
        /// Changing this redirects the locale properties to another culture's entry without
        /// reloading.
        /// </summary>
        public Culture DefaultCulture
        {
            get { return _defaultCulture; }
            set { _defaultCulture = value; }
        }

        public LocaleCollection<ContentLocale> Locales
        {
            get { return _locales; }
        }

        /// <summary>
        /// Always the shared NullContent instance.
        /// </summary>
        public static Content Null
        {
            get { return NullContent.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        #endregion

        #region Locale Properties

        /// <summary>
        /// Reading on a page never loaded queries the repository by the current ContentID, then
        /// falls back to a blank entry. Writing creates or updates the entry without querying, and
        /// a later load keeps it because cultures already held are not replaced.
        /// </summary>
        public string Title
        {
            get { return Locales[DefaultCulture].Title; }
            set { Locales.GetNoLoad( DefaultCulture ).Title = value; }
        }

        public string Body
        {
            get { return Locales[DefaultCulture].Body; }
            set { Locales.GetNoLoad( DefaultCulture ).Body = value; }
        }

        public string MetaTitle
        {
            get { return Locales[DefaultCulture].MetaTitle; }
            set { Locales.GetNoLoad( DefaultCulture ).MetaTitle = value; }
        }

        public string MetaKeyword
        {
            get { return Locales[DefaultCulture].MetaKeyword; }
            set { Locales.GetNoLoad( DefaultCulture ).MetaKeyword = value; }
        }

        public string MetaDescription
        {
            get { return Locales[DefaultCulture].MetaDescription; }
            set { Locales.GetNoLoad( DefaultCulture ).MetaDescription = value; }
        }

        /// <summary>
        /// Unlike BlogCategory, whose URL name is language-independent, the URL name here is stored
        /// per culture.
        /// </summary>
        public string UrlName
        {
            get { return Locales[DefaultCulture].UrlName; }
            set { Locales.GetNoLoad( DefaultCulture ).UrlName = value; }
        }

        #endregion

        #region ILocaleLoader Members

        /// <summary>
        /// Copies repository results into an IList&lt;ILocale&gt;, the type LocaleCollection
        /// consumes.
        /// </summary>
        public IList<ILocale> GetLocales()
        {
            IList<ILocale> localeList = new List<ILocale>();

            foreach ( ContentLocale locale in DataAccessContext.ContentRepository.GetLocales( ContentID ) )
            {
                localeList.Add( locale );
            }

            return localeList;
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Deep-copies the locale entries. The copied collection keeps this object as its loader,
        /// and the DefaultCulture object is shared.
        /// </summary>
        public object Clone()
        {
            Content clone = (Content)MemberwiseClone();
            clone._locales = ( LocaleCollection<ContentLocale> )Locales.Clone();

            return clone;
        }

        #endregion

        /// <summary>
        /// Returns the culture's MetaDescription, or its Title when that is null or empty. Example:
        /// an empty meta description with title "About" returns "About".
        /// </summary>
        public string GetMetaDescription( Culture culture )
        {
            if ( !string.IsNullOrEmpty( Locales[culture].MetaDescription ) )
                return Locales[culture].MetaDescription;

            return Locales[culture].Title;
        }
    }
}
