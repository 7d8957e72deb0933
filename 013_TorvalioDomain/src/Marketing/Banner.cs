using System;
using System.Collections.Generic;
using Torvalio.Domain.Base;

namespace Torvalio.Domain.Marketing
{
    /// <summary>
    /// A store banner shown between CreateDate and EndDate. Its image, link and description are
    /// kept per culture in Locales, which load through the banner repository by BannerID.
    /// </summary>
    public class Banner : ILocaleLoader
    {
        /// <summary>
        /// Stays "0" until the banner is stored; the repository's Save creates a banner with this
        /// ID and updates any other.
        /// </summary>
        private string _bannerID = "0";
        private string _storeID = "0";
        private string _name = string.Empty;
        private DateTime _createDate = DateTime.Now;
        private DateTime _endDate = DateTime.Now;
        private bool _isEnabled = true;
        private int _sortOrder = 0;
        private Culture _defaultCulture;
        private LocaleCollection<BannerLocale> _locales;

        public Banner( Culture defaultCulture )
        {
            _defaultCulture = defaultCulture;
            _locales = new LocaleCollection<BannerLocale>( this );
        }

        /// <summary>
        /// Shared null object. Test IsNull rather than comparing with null.
        /// </summary>
        public static Banner Null
        {
            get { return NullBanner.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        public string BannerID
        {
            get { return _bannerID; }
            set { _bannerID = value; }
        }

        public string StoreID
        {
            get { return _storeID; }
            set { _storeID = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public DateTime CreateDate
        {
            get { return _createDate; }
            set { _createDate = value; }
        }

        public DateTime EndDate
        {
            get { return _endDate; }
            set { _endDate = value; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        public int SortOrder
        {
            get { return _sortOrder; }
            set { _sortOrder = value; }
        }

        public Culture DefaultCulture
        {
            get { return _defaultCulture; }
            set { _defaultCulture = value; }
        }

        public LocaleCollection<BannerLocale> Locales
        {
            get { return _locales; }
        }

        public IList<ILocale> GetLocales()
        {
            return DataAccessContext.BannerRepository.GetLocales( BannerID );
        }
    }

    /// <summary>
    /// Single instance with a private constructor, built with Culture.Null.
    /// </summary>
    public class NullBanner : Banner
    {
        private static Banner _instance = new NullBanner();

        private NullBanner()
            : base( Culture.Null )
        {
        }

        public static Banner Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
    }
}
