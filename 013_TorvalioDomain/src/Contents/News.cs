/*
 * A news article with a date, an image, flags and a store ID. Its text fields (topic, description,
 * meta tags and URL name) are held per culture in a LocaleCollection and read or written through
 * DefaultCulture. The article passes itself to the collection as its ILocaleLoader, and GetLocales
 * returns the repository locales for this NewsID. Clone copies the article along with its own
 * locale collection.
 */
using System;
using System.Collections.Generic;
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Contents
{
    public class News : ILocaleLoader, ICloneable
    {
        #region Private

        private Culture _defaultCulture;
        private LocaleCollection<NewsLocale> _locales;

        private string _newsID = "0";
        private string _imageFile = string.Empty;
        private bool _isHotNews = false;
        /// <summary>
        /// Set to the date of construction with a zero time part.
        /// </summary>
        private DateTime _newsDate = DateTime.Today;
        /// <summary>
        /// New articles start disabled.
        /// </summary>
        private bool _isEnabled = false;
        /// <summary>
        /// Starts as "1", whereas ContentMenuItem starts its store ID at "0".
        /// </summary>
        private string _storeID = "1";

        #endregion

        #region Constructor

        public News( Culture defaultCulture )
        {
            _defaultCulture = defaultCulture;
            _locales = new LocaleCollection<NewsLocale>( this );
        }

        #endregion

        #region Properties

        public string NewsID
        {
            get { return _newsID; }
            set { _newsID = value; }
        }

        public string ImageFile
        {
            get { return _imageFile; }
            set { _imageFile = value; }
        }

        public bool IsHotNews
        {
            get { return _isHotNews; }
            set { _isHotNews = value; }
        }

        public DateTime NewsDate
        {
            get { return _newsDate; }
            set { _newsDate = value; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        public Culture DefaultCulture
        {
            get { return _defaultCulture; }
            set { _defaultCulture = value; }
        }

        public LocaleCollection<NewsLocale> Locales
        {
            get { return _locales; }
        }

        public String StoreID
        {
            get { return _storeID; }
            set { _storeID = value; }
        }

        public static News Null
        {
            get { return NullNews.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        /// <summary>
        /// Read-only alias that returns the same Topic text for DefaultCulture.
        /// </summary>
        public string Name
        {
            get { return Locales[DefaultCulture].Topic; }
        }

        /// <summary>
        /// Reads through the indexer and writes through GetNoLoad, both keyed by DefaultCulture.
        /// </summary>
        public string Topic
        {
            get { return Locales[DefaultCulture].Topic; }
            set { Locales.GetNoLoad( DefaultCulture ).Topic = value; }
        }

        public string Description
        {
            get { return Locales[DefaultCulture].Description; }
            set { Locales.GetNoLoad( DefaultCulture ).Description = value; }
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

        public string URLName
        {
            get { return Locales[DefaultCulture].URLName; }
            set { Locales.GetNoLoad( DefaultCulture ).URLName = value; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Wraps the repository locales for this NewsID in an ILocale list.
        /// </summary>
        public IList<ILocale> GetLocales()
        {
            List<ILocale> locales = new List<ILocale>();
            foreach ( NewsLocale menuLocale in DataAccessContext.NewsRepository.GetLocales( this.NewsID ) )
            {
                locales.Add( menuLocale );
            }
            return locales;
        }

        /// <summary>
        /// The locale collection is cloned separately so the copy does not keep the reference that
        /// MemberwiseClone copied. DefaultCulture stays shared.
        /// </summary>
        public object Clone()
        {
            News cloned = (News) MemberwiseClone();
            cloned._locales = (LocaleCollection<NewsLocale>) this.Locales.Clone();
            return cloned;
        }
        #endregion
    }
}
