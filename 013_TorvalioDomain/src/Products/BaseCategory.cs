/*
 * Holds the state shared by category-like entities: plain settings such as sort order, enabled
 * flag, layout paths and new-arrival options, plus per-culture text kept in a LocaleCollection
 * keyed by culture. The default-culture text properties read through the collection's indexer and
 * write through GetNoLoad. Store membership is decided by comparing RootID with each store's
 * "RootCategory" or "RootDepartment" configuration value. Derived classes supply cloning, locale
 * loading, breadcrumbs and the parent-enabled check, and BaseCategoryLocale carries the text for
 * one culture.
 */
using System;
using System.Collections.Generic;
using Torvalio;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.Configurations;
using Torvalio.Domain.Stores;

namespace Torvalio.Domain.Products
{
    public abstract class BaseCategory : IBaseCategory, ILocaleLoader, ICloneable
    {
        /// <summary>
        /// The locale collection receives this instance, which implements ILocaleLoader.
        /// </summary>
        public BaseCategory( Culture defaultCulture )
        {
            _defaultCulture = defaultCulture;
            _locales = new LocaleCollection<BaseCategoryLocale>( this );
        }

        /// <summary>
        /// Without an argument, a new Culture() becomes the default culture.
        /// </summary>
        public BaseCategory()
        {
            _defaultCulture = new Culture();
            _locales = new LocaleCollection<BaseCategoryLocale>( this );
        }

        /// <summary>
        /// Virtual so a derived type can report itself as a null object; in this class it is always
        /// false.
        /// </summary>
        public virtual bool IsNull
        {
            get { return false; }
        }

        protected string _imageFile = String.Empty;
        protected int _sortOrder = 0;
        protected int _discountGroupID = 0;
        protected bool _isEnabled = true;

        protected string _other1 = String.Empty;
        protected string _other2 = String.Empty;
        protected string _other3 = String.Empty;
        protected string _other4 = String.Empty;
        protected string _other5 = String.Empty;

        /// <summary>
        /// The identifier of the tree this category belongs to. The store checks compare it as a
        /// string with the stores' configured root IDs.
        /// </summary>
        protected string _rootID = "0";
        protected string _productListLayoutPath = String.Empty;
        protected bool _isAnchor = false;
        protected bool _isShowNewArrival = false;
        protected int _newArrivalAmount = 0;

        public string ImageFile
        {
            get { return _imageFile; }
            set { _imageFile = value; }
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

        public int DiscountGroupID
        {
            get { return _discountGroupID; }
            set { _discountGroupID = value; }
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

        public string Other4
        {
            get { return _other4; }
            set { _other4 = value; }
        }

        public string Other5
        {
            get { return _other5; }
            set { _other5 = value; }
        }

        public string RootID
        {
            get { return _rootID; }
            set { _rootID = value; }
        }

        public string ProductListLayoutPath
        {
            get { return _productListLayoutPath; }
            set { _productListLayoutPath = value; }
        }

        public bool IsAnchor
        {
            get { return _isAnchor; }
            set { _isAnchor = value; }
        }

        public bool IsShowNewArrival
        {
            get { return _isShowNewArrival; }
            set { _isShowNewArrival = value; }
        }

        public int NewArrivalAmount
        {
            get { return _newArrivalAmount; }
            set { _newArrivalAmount = value; }
        }

        protected Culture _defaultCulture;

        public Culture DefaultCulture
        {
            get { return _defaultCulture; }
            set { _defaultCulture = value; }
        }

        protected LocaleCollection<BaseCategoryLocale> _locales;

        public LocaleCollection<BaseCategoryLocale> Locales
        {
            get { return _locales; }
        }

        public string Name
        {
            // The getter goes through the indexer and the setter through GetNoLoad; every
            // default-culture text property below follows the same pattern.
            get { return Locales[DefaultCulture].Name; }
            set { Locales.GetNoLoad( DefaultCulture ).Name = value; }
        }

        public string Description
        {
            get { return Locales[DefaultCulture].Description; }
            set { Locales.GetNoLoad( DefaultCulture ).Description = value; }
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

        public string ImageAlt
        {
            get { return Locales[DefaultCulture].ImageAlt; }
            set { Locales.GetNoLoad( DefaultCulture ).ImageAlt = value; }
        }

        public string ImageTitle
        {
            get { return Locales[DefaultCulture].ImageTitle; }
            set { Locales.GetNoLoad( DefaultCulture ).ImageTitle = value; }
        }

        public string UrlName
        {
            get { return Locales[DefaultCulture].UrlName; }
            set { Locales.GetNoLoad( DefaultCulture ).UrlName = value; }
        }

        /// <summary>
        /// The precedence here is the reverse of the meta methods: a non-empty defaultValue wins,
        /// and only a null or empty one falls back to the culture's Name.
        /// </summary>
        public string GetPageTitle( Culture culture, string defaultValue )
        {
            if (String.IsNullOrEmpty( defaultValue ))
                return _locales[culture].Name;
            else
                return defaultValue;
        }

        /// <summary>
        /// The locale's own meta description wins; defaultValue is returned only when that
        /// description is null or empty.
        /// </summary>
        public string GetMetaDescription( Culture culture, string defaultValue )
        {
            if (!String.IsNullOrEmpty( Locales[culture].MetaDescription ))
                return Locales[culture].MetaDescription;
            else
                return defaultValue;
        }

        /// <summary>
        /// Same precedence as GetMetaDescription, applied to the meta keyword.
        /// </summary>
        public string GetMetaKeyword( Culture culture, string defaultValue )
        {
            if (!String.IsNullOrEmpty( Locales[culture].MetaKeyword ))
                return Locales[culture].MetaKeyword;
            else
                return defaultValue;
        }

        /// <summary>
        /// Loads the store, reads its "RootCategory" setting and returns true only on an exact
        /// match with RootID. Unlike GetAvailableStoreIDList, "RootDepartment" is not checked here.
        /// </summary>
        public bool IsCategoryAvailableStore( string storeID )
        {
            string storeRootCategory = DataAccessContext.Configurations.GetValue( "RootCategory", DataAccessContext.StoreRepository.GetOne( storeID ) );
            
            if(storeRootCategory == RootID)
                return true;
            return false;
        }

        /// <summary>
        /// Store "0" is skipped. A store is listed when RootID equals its "RootCategory" or its
        /// "RootDepartment" setting, and it appears twice if both match.
        /// </summary>
        public IList<string> GetAvailableStoreIDList()
        {
            IList<Store> storeIDList = DataAccessContext.StoreRepository.GetAll( "StoreID" );
            IList<string> result = new List<string>();

            for (int i = 0; i < storeIDList.Count; i++)
            {
                if (storeIDList[i].StoreID != "0")
                {
                    if (RootID == DataAccessContext.Configurations.GetValue( "RootCategory", storeIDList[i] ))
                    {
                        result.Add( storeIDList[i].StoreID );
                    }
                    if (RootID == DataAccessContext.Configurations.GetValue( "RootDepartment", storeIDList[i] ))
                    {
                        result.Add( storeIDList[i].StoreID );
                    }
                }
            }

            return result;
        }

        public abstract object Clone();
        public abstract IList<ILocale> GetLocales();
        public abstract IList<IBaseCategory> GetBreadcrumb();
        public abstract bool IsParentsEnable();
    }

    /// <summary>
    /// Text for one culture. CultureID defaults to "0", and every text field defaults to an empty
    /// string.
    /// </summary>
    public class BaseCategoryLocale : IBaseCategoryLocale, ILocale, ICloneable
    {
        protected string _cultureID = "0";
        protected string _name = String.Empty;
        protected string _description = String.Empty;
        protected string _metaKeyword = String.Empty;
        protected string _metaDescription = String.Empty;
        protected string _imageAlt = String.Empty;
        protected string _imageTitle = String.Empty;
        protected string _imageFile = String.Empty;

        protected string _urlName = String.Empty;

        public string CultureID
        {
            get { return _cultureID; }
            set { _cultureID = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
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

        public string ImageAlt
        {
            get { return _imageAlt; }
            set { _imageAlt = value; }
        }

        public string ImageTitle
        {
            get { return _imageTitle; }
            set { _imageTitle = value; }
        }

        public string ImageFile
        {
            get { return _imageFile; }
            set { _imageFile = value; }
        }

        public string UrlName
        {
            get { return _urlName; }
            set { _urlName = value; }
        }

        /// <summary>
        /// A shallow MemberwiseClone; every field is a string, so the copy can be changed without
        /// affecting the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
