/*
 * Holds one catalog product. Its plain attributes live in fields, its culture-specific text lives
 * in a locale collection, and its per-store SEO text lives in a meta-information collection. Child
 * lists (images, option groups, stock rows, shipping overrides, store prices, specifications,
 * kits) are fetched from DataAccessContext.ProductRepository by ProductID the first time they are
 * read and then cached. Pricing methods look up the store's ProductPrice and pass it through a
 * WholesaleStatus. Stock methods check option item IDs against the option groups that track stock
 * before they read or write stock rows. Every edit here changes only in-memory objects; no shown
 * method writes back to the repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torvalio.Base.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.Exceptions;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Users;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using Torvalio.Deluxe.Domain;

namespace Torvalio.Domain.Products
{
	/// <summary>
	/// Implements ILocaleLoader and hands itself to its locale and meta collections when it is
	/// built. Product.Null supplies a shared NullProduct, so callers test IsNull instead of
	/// checking for a null reference.
	/// </summary>
	[Serializable]
	public class Product : ILocaleLoader
	{
		/// <summary>
		/// Starts as "0" until a real ID is assigned. Every lazy child list is loaded by this
		/// value, so it must be set before any of those lists is first read. Changing it afterwards
		/// does not reload lists that are already cached.
		/// </summary>
		private string _productID = "0";
		private string _sku = String.Empty;
		private string _model = String.Empty;
		private string _imageSecondary = String.Empty;
		private double _weight;
		private bool _fixedShippingCost = false;
        private bool _freeShippingCost = false;
		private decimal _shippingCost;
		private string _manufacturer = String.Empty;
		private string _keywords = String.Empty;
		private IList<string> _categoryIDs = new List<string>();
		private IList<string> _departmentIDs = new List<string>();
		private bool _isTodaySpecial;
		/// <summary>
		/// Quantity limits default to a minimum of 1 and a maximum of 0.
		/// </summary>
		private int _minQuantity = 1;
		private int _maxQuantity = 0;
		private bool _isDowmloadable;
		private string _downloadPath = String.Empty;
		private bool _isEnabled = true;
		private string _relatedProducts = String.Empty;
		private double _merchantRating;
		/// <summary>
		/// Like ProductID, the discount group ID and the tax class ID default to the string "0"
		/// rather than being empty.
		/// </summary>
		private string _discountGroupID = "0";
		public bool _isGiftCertificate;
		public bool _isFixedPrice = true;
		public string _manufacturerPartNumber = String.Empty;
		public string _upc = String.Empty;
		private string _taxClassID = "0";
		private bool _isParentVisible = true;
		private string _other1 = String.Empty;
		private string _other2 = String.Empty;
		private string _other3 = String.Empty;
		private string _other4 = String.Empty;
		private string _other5 = String.Empty;
		private bool _useInventory = true;
		private string _productDetailsLayoutPath = String.Empty;
		private bool _isRecurring;
		private bool _isAffiliate;
		private bool _isCustomPrice;
		private string _QBListID = String.Empty;
		private bool _isQBExported = false;
		private bool _isCallForPrice = false;
		private string _brand = String.Empty;
		private int _returnTime = 0;
		private bool _isProductKit = false;
		private bool _isDynamicProductKitPrice = false;
		private bool _isDynamicProductKitWeight = false;
		private double _length = 0;
		private double _width = 0;
		private double _height = 0;
		/// <summary>
		/// Set to the local clock time when the object is constructed, unless it is assigned later.
		/// </summary>
		private DateTime _createDate = DateTime.Now;
		private int _viewCount = 0;
        
        
		/// <summary>
		/// Creates only the locale collection, the meta collection and an empty custom price.
		/// ProductRecurring stays null, which is why HasTrialPeriod checks IsRecurring first. All
		/// repository-backed child lists also stay null until first access.
		/// </summary>
		public Product( Culture defaultCulture )
		{
			_defaultCulture = defaultCulture;
			_locales = new LocaleCollection<ProductLocale>(this);
			_metaInformation = new MetaInformationCollection<ProductMetaInformation>(this);
			_productCustomPrice = new ProductCustomPrice();
		}

		private Culture _defaultCulture;

		/// <summary>
		/// Collections built in the constructor; Clone copies each of these so that a clone and its
		/// original do not share them.
		/// </summary>
		private LocaleCollection<ProductLocale> _locales;
		private ProductRecurring _productRecurring;
		private ProductCustomPrice _productCustomPrice;
		private MetaInformationCollection<ProductMetaInformation> _metaInformation;

		/// <summary>
		/// A null value means the list has not been loaded yet. The matching property fills the
		/// field from the repository on first access and keeps that same list afterwards, so later
		/// edits go to the cached copy.
		/// </summary>
		private IEntityList<ProductImage> _productImages;
		private IList<ProductOptionGroup> _productOptionGroups;
		private IList<ProductStock> _productStocks;
		private IEntityList<ProductShippingCost> _productShippingCosts;
		private IList<ProductPrice> _productPrices;
		private IList<ProductSpecification> _productSpecifications;
		private IList<ProductKit> _productKits;
		
		/// <summary>
		/// Shared null object that lookups can return in place of null. Test it with IsNull rather
		/// than comparing references.
		/// </summary>
		public static Product Null
		{
			get { return NullProduct.Instance; }
		}

		/// <summary>
		/// Returns false for this class. It is virtual so a subclass can report itself as the null
		/// product.
		/// </summary>
		public virtual bool IsNull
		{
			get { return false; }
		}

		public string ProductID
		{
			get { return _productID; }
			set { _productID = value; }
		}

		public string Sku
		{
			get { return _sku; }
			set { _sku = value; }
		}

		public string Model
		{
			get { return _model; }
			set { _model = value; }
		}
		
		public string ImageSecondary
		{
			get { return _imageSecondary; }
			set { _imageSecondary = value; }
		}

		public double Weight
		{
			get { return _weight; }
			set { _weight = value; }
		}

		public bool FixedShippingCost
		{
			get { return _fixedShippingCost; }
			set { _fixedShippingCost = value; }
		}

        public bool FreeShippingCost
        {
            get { return _freeShippingCost; }
            set { _freeShippingCost = value; }
        }

		public decimal ShippingCost
		{
			get { return _shippingCost; }
			set { _shippingCost = value; }
		}

		public string Manufacturer
		{
			get { return _manufacturer; }
			set { _manufacturer = value; }
		}

		public string Keywords
		{
			get { return _keywords; }
			set { _keywords = value; }
		}

		/// <summary>
		/// The setter replaces the whole list. IsAvailable and GetAvailableStoreIDList resolve each
		/// of these IDs through the category repository.
		/// </summary>
		public IList<string> CategoryIDs
		{
			get { return _categoryIDs; }
			set { _categoryIDs = value; }
		}

		/// <summary>
		/// Read by GetAvailableStoreIDList, and through a reloaded copy by IsProductAvailable, to
		/// find the department roots that place this product in a store.
		/// </summary>
		public IList<string> DepartmentIDs
		{
			get { return _departmentIDs; }
			set { _departmentIDs = value; }
		}

		public bool IsTodaySpecial
		{
			get { return _isTodaySpecial; }
			set { _isTodaySpecial = value; }
		}

		public int MinQuantity
		{
			get { return _minQuantity; }
			set { _minQuantity = value; }
		}

		public int MaxQuantity
		{
			get { return _maxQuantity; }
			set { _maxQuantity = value; }
		}

		public bool IsDownloadable
		{
			get { return _isDowmloadable; }
			set { _isDowmloadable = value; }
		}

		public string DownloadPath
		{
			get { return _downloadPath; }
			set { _downloadPath = value; }
		}

		public bool IsEnabled
		{
			get { return _isEnabled; }
			set { _isEnabled = value; }
		}

		public string RelatedProducts
		{
			get { return _relatedProducts; }
			set { _relatedProducts = value; }
		}

		public double MerchantRating
		{
			get { return _merchantRating; }
			set { _merchantRating = value; }
		}

		public string DiscountGroupID
		{
			get { return _discountGroupID; }
			set { _discountGroupID = value; }
		}

		public bool IsGiftCertificate
		{
			get { return _isGiftCertificate; }
			set { _isGiftCertificate = value; }
		}

		public bool IsFixedPrice
		{
			get { return _isFixedPrice; }
			set { _isFixedPrice = value; }
		}

		public string ManufacturerPartNumber
		{
			get { return _manufacturerPartNumber; }
			set { _manufacturerPartNumber = value; }
		}

		public string Upc
		{
			get { return _upc; }
			set { _upc = value; }
		}
		public string TaxClassID
		{
			get { return _taxClassID; }
			set { _taxClassID = value; }
		}

		public bool IsParentVisible
		{
			get { return _isParentVisible; }
			set { _isParentVisible = value; }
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
		public bool UseInventory
		{
			get { return _useInventory; }
			set { _useInventory = value; }
		}
		public string ProductDetailsLayoutPath
		{
			get { return _productDetailsLayoutPath; }
			set { _productDetailsLayoutPath = value; }
		}
		public bool IsRecurring
		{
			get { return _isRecurring; }
			set { _isRecurring = value; }
		}
		public bool IsAffiliate
		{
			get { return _isAffiliate; }
			set { _isAffiliate = value; }
		}
		public bool IsCustomPrice
		{
			get { return _isCustomPrice; }
			set { _isCustomPrice = value; }
		}
		public bool IsCallForPrice
		{
			get { return _isCallForPrice; }
			set { _isCallForPrice = value; }
		}
		public string Brand
		{
			get { return _brand; }
			set { _brand = value; }
		}
		public int ReturnTime
		{
			get { return _returnTime; }
			set { _returnTime = value; }
		}
		public bool IsProductKit
		{
			get { return _isProductKit; }
			set { _isProductKit = value; }
		}
		public bool IsDynamicProductKitPrice
		{
			get { return _isDynamicProductKitPrice; }
			set { _isDynamicProductKitPrice = value; }
		}
		public bool IsDynamicProductKitWeight
		{
			get { return _isDynamicProductKitWeight; }
			set { _isDynamicProductKitWeight = value; }
		}
		public double Length
		{
			get { return _length; }
			set { _length = value; }
		}
		public double Width
		{
			get { return _width; }
			set { _width = value; }
		}
		public double Height
		{
			get { return _height; }
			set { _height = value; }
		}
		/// <summary>
		/// Culture used by Name, the description properties and the option group and kit loaders.
		/// Changing it after those lists are cached does not reload them.
		/// </summary>
		public Culture DefaultCulture
		{
			get { return _defaultCulture; }
			set { _defaultCulture = value; }
		}

		/// <summary>
		/// Read-only. The collection itself was created with this product as its owner, and Clone
		/// replaces it with a copy.
		/// </summary>
		public LocaleCollection<ProductLocale> Locales
		{
			get { return _locales; }
		}
		   
		public string QBListID
		{
			get { return _QBListID; }
			set { _QBListID = value; }
		}

		public bool IsQBExported
		{
			get { return _isQBExported; }
			set { _isQBExported = value; }
		}

		public DateTime CreateDate
		{
			get { return _createDate; }
			set { _createDate = value; }
		}

		public int ViewCount
		{
			get { return _viewCount; }
			set { _viewCount = value; }
		}

		public ProductRecurring ProductRecurring
		{
			get { return _productRecurring; }
			set { _productRecurring = value; }
		}

		public ProductCustomPrice ProductCustomPrice
		{
			get { return _productCustomPrice; }
			set { _productCustomPrice = value; }
		}

		public MetaInformationCollection<ProductMetaInformation> MetaInformations
		{
			get { return _metaInformation; }
		}

		/// <summary>
		/// Name and the three text properties after it read the default-culture locale through the
		/// collection indexer. They write through GetNoLoad, so the getter and the setter use
		/// different lookup paths.
		/// </summary>
		public string Name
		{
			get { return Locales[DefaultCulture].Name; }
			set { Locales.GetNoLoad( DefaultCulture ).Name = value; }
		}

		public string ShortDescription
		{
			get { return Locales[DefaultCulture].ShortDescription; }
			set { Locales.GetNoLoad( DefaultCulture ).ShortDescription = value; }
		}

		public string LongDescription
		{
			get { return Locales[DefaultCulture].LongDescription; }
			set { Locales.GetNoLoad( DefaultCulture ).LongDescription = value; }
		}

		public string UrlName
		{
			get { return Locales[DefaultCulture].UrlName; }
			set { Locales.GetNoLoad( DefaultCulture ).UrlName = value; }
		}

        /// <summary>
        /// ProductRecurring is not created by the constructor. Checking IsRecurring first means it
        /// is only touched for recurring products; any other product reports false.
        /// </summary>
        public virtual bool HasTrialPeriod
		{
			get
			{
                if (IsRecurring) return ProductRecurring.HasTrialPeriod;
                else return false;
			}
		}

		/// <summary>
		/// Totals the cached ProductStocks and loads them on first use. With rows of 5, 0 and 3 the
		/// result is 8. Unlike GetStockForQuickReview, this includes unsaved in-memory changes.
		/// </summary>
		public int SumStock
		{
			get
			{
				int sumStock = 0;
				foreach ( ProductStock stock in ProductStocks )
				{
					sumStock += stock.Stock;
				}
				return sumStock;
			}
		}

		/// <summary>
		/// Wraps the repository result in an EntityList the first time it is read. Clone,
		/// GetPrimaryProductImage and GetProductImage all go through this property, so each of them
		/// triggers the load.
		/// </summary>
		public IEntityList<ProductImage> ProductImages
		{
			get
			{
				if ( _productImages == null )
					_productImages = new EntityList<ProductImage>( DataAccessContext.ProductRepository.GetProductImages( ProductID ) );
				return _productImages;
			}
		}

		/// <summary>
		/// Loaded for DefaultCulture. AddOptionGroup appends to this cached list, and
		/// AssertStockOptionItemIDs walks it to decide which option groups require an option item
		/// ID.
		/// </summary>
		public IList<ProductOptionGroup> ProductOptionGroups
		{
			get
			{
				if ( _productOptionGroups == null )
					_productOptionGroups = DataAccessContext.ProductRepository.GetProductOptionGroups( DefaultCulture, ProductID );
				return _productOptionGroups;
			}
		}

		/// <summary>
		/// Stock rows, one per option combination. SetStock, SetStockWithNoOption and
		/// RefreshProductStocks modify this cached list directly.
		/// </summary>
		public IList<ProductStock> ProductStocks
		{
			get
			{
				if ( _productStocks == null )
					_productStocks = DataAccessContext.ProductRepository.GetProductStocks( ProductID );

		return _productStocks;
			}
		}

		/// <summary>
		/// Per-shipping-method cost overrides, read by GetOverriddenShippingCost.
		/// </summary>
		public IEntityList<ProductShippingCost> ProductShippingCosts
		{
			get
			{
				if ( _productShippingCosts == null )
					_productShippingCosts = new EntityList<ProductShippingCost>( DataAccessContext.ProductRepository.GetProductShippingCosts( ProductID ) );
		return _productShippingCosts;
			}
		}

		/// <summary>
		/// One entry per store. The setter replaces the cache, and GetProductPrice searches this
		/// list by StoreID.
		/// </summary>
		public IList<ProductPrice> ProductPrices
		{
			get
			{
				if ( _productPrices == null )
					_productPrices = DataAccessContext.ProductRepository.GetProductPrices( ProductID );
		return _productPrices;
			}
			set { _productPrices = value; }
		}

		public IList<ProductSpecification> ProductSpecifications
		{
			get
			{
				if ( _productSpecifications == null )
					_productSpecifications = DataAccessContext.ProductRepository.GetProductSpecifications( ProductID );
				return _productSpecifications;
			}
			set { _productSpecifications = value; }
		}

		/// <summary>
		/// Loaded for DefaultCulture. AddProductKitGroup appends new kit entries to this cached
		/// list.
		/// </summary>
		public IList<ProductKit> ProductKits
		{
			get
			{
				if ( _productKits == null )
					_productKits = DataAccessContext.ProductRepository.GetProductKits( DefaultCulture, ProductID );
				return _productKits;
			}
			set { _productKits = value; }
		}

		/// <summary>
		/// Reloads the product for the given culture and store, then expands that store's
		/// "DefaultProductPageTitle" template with it through SeoVariable.ReplaceProductVariable.
		/// If the result is null or empty, the locale name for the culture is returned instead. The
		/// store argument must not be null.
		/// </summary>
		public string GetPageTitle( Culture culture, Store store )
		{
			string title = Configurations.SeoVariable.ReplaceProductVariable(
				DataAccessContext.ProductRepository.GetOne( culture, ProductID, store.StoreID ),
				culture,
				DataAccessContext.Configurations.GetValue( culture.CultureID, "DefaultProductPageTitle", store ) );

			if ( String.IsNullOrEmpty( title ) )
				return _locales[culture].Name;
			else
				return title;
		}

		/// <summary>
		/// Both public overloads pass false for the protect flag. They therefore return null when
		/// no entry exists for the culture and store, even for store "0".
		/// </summary>
		public ProductMetaInformation GetMetaInformation( Culture culture, string storeID )
		{
            return GetMetaInformationByCultureStoreID(culture, storeID, false);
		}

        public ProductMetaInformation GetMetaInformation(string storeID)
        {
            return GetMetaInformationByCultureStoreID(DefaultCulture, storeID, false);
        }

        /// <summary>
        /// Returns the first entry whose culture and store both match. When nothing matches, it
        /// returns null, except when the store is "0" and isProtect is true. In that one case a
        /// blank default entry is created and appended, so a lookup for store "0" with isProtect
        /// true never returns null.
        /// </summary>
        private ProductMetaInformation GetMetaInformationByCultureStoreID(Culture culture, string storeID, bool isProtect)
        {
            foreach (ProductMetaInformation metaInfo in _metaInformation)
            {
                if (metaInfo.CultureID == culture.CultureID && metaInfo.StoreID == storeID)
                {
                    return metaInfo;
                }
            }
            if (storeID != "0" || !isProtect)
            {
                return null;
            }
            else
            {
                return AddDefaultValueMetaInformation(culture);
            }
        }

        /// <summary>
        /// Appends an empty default-store entry for the culture, so later lookups find it instead
        /// of creating another. Among the shown methods, this is the only path that sets ProductID
        /// on a meta entry.
        /// </summary>
        private ProductMetaInformation AddDefaultValueMetaInformation(Culture culture)
        {
            ProductMetaInformation metaInfo = new ProductMetaInformation();
            metaInfo.CultureID = culture.CultureID;
            metaInfo.ProductID = this.ProductID;
            metaInfo.StoreID = "0";    // Default
            _metaInformation.Add(metaInfo);

            return metaInfo;
        } 

        /// <summary>
        /// Resolves the keyword in three steps: the entry for the culture and store, then the store
        /// "0" entry when the first entry's UseDefaultMetaKeyword is set, then the locale name when
        /// the keyword is still empty. Example: store "2" has UseDefaultMetaKeyword true and store
        /// "0" holds "shoes", so the result is "shoes".
        /// </summary>
        public string GetMetaKeyword( Culture culture, string storeID )
        {
            ProductMetaInformation metaInfo = GetMetaInformationByCultureStoreID( culture, storeID, true );

            if( metaInfo != null )
            {
                if( metaInfo.UseDefaultMetaKeyword == true )
                    metaInfo.MetaKeyword = GetMetaInformationByCultureStoreID( culture, "0" ,true ).MetaKeyword;

                if( !String.IsNullOrEmpty( metaInfo.MetaKeyword ) )
                {
                    return metaInfo.MetaKeyword;
                }
                else
                {
                    return _locales[culture].Name;
                }
            }

            return _locales[culture].Name;
        }

        /// <summary>
        /// Same resolution as the overload above, but for DefaultCulture.
        /// </summary>
        public string GetMetaKeyword( string storeID )
        {
            ProductMetaInformation metaInfo = GetMetaInformationByCultureStoreID( DefaultCulture, storeID ,true );
            if( metaInfo != null )
            {
                if( metaInfo.UseDefaultMetaKeyword == true )
                    metaInfo.MetaKeyword = GetMetaInformationByCultureStoreID( DefaultCulture, "0", true ).MetaKeyword;

                if( !String.IsNullOrEmpty( metaInfo.MetaKeyword ) )
                {
                    return metaInfo.MetaKeyword;
                }
                else
                {
                    return _locales[DefaultCulture].Name;
                }
            }

            return _locales[DefaultCulture].Name;
        }

        /// <summary>
        /// Returns true when the store has no entry. This can only happen for stores other than
        /// "0", because store "0" gets an entry created. When the flag is set, this getter also
        /// copies the default keyword into the entry as a side effect.
        /// </summary>
        public bool GetUseDefaultValueMetaKeyword(Culture culture, string storeID)
        {

            ProductMetaInformation metaInfo = GetMetaInformationByCultureStoreID(culture, storeID, true);
            if (metaInfo != null)
            {
                if (metaInfo.UseDefaultMetaKeyword == true)
                    metaInfo.MetaKeyword = GetMetaInformationByCultureStoreID(culture, "0", true).MetaKeyword;
                return metaInfo.UseDefaultMetaKeyword;
            }
            return true;
        }

        /// <summary>
        /// DefaultCulture version of the overload above, with the same copy side effect and the
        /// same true result when the store has no entry.
        /// </summary>
        public bool GetUseDefaultValueMetaKeyword(string storeID)
        {

            ProductMetaInformation metaInfo = GetMetaInformationByCultureStoreID(DefaultCulture, storeID, true);
            if (metaInfo != null)
            {
                if (metaInfo.UseDefaultMetaKeyword == true)
                    metaInfo.MetaKeyword = GetMetaInformationByCultureStoreID(DefaultCulture, "0", true).MetaKeyword;
                return metaInfo.UseDefaultMetaKeyword;
            }
            return true;
        }

        /// <summary>
        /// With isNew set, the entry is appended without searching for an existing one. The update
        /// path finds or creates an entry instead.
        /// </summary>
        public void SetMetaInfo(string storeID, string metaKeyword, string metaDescription, bool isNew)
        {
            // used for insert
            if (isNew)
            {
                ProductMetaInformation metaInfo = new ProductMetaInformation();
                metaInfo.CultureID = DefaultCulture.CultureID;
                metaInfo.StoreID = storeID;
                metaInfo.MetaKeyword = metaKeyword;
                metaInfo.MetaDescription = metaDescription;
                _metaInformation.Add(metaInfo);
            }
            else //used for update
            {
                SetMetaInfo(storeID, metaKeyword, metaDescription);
            }
        }

        /// <summary>
        /// Finds or creates the default-culture entry for the store and overwrites both texts,
        /// leaving the use-default flags as they were. For store "0" the lookup has already added a
        /// blank entry, so the null branch only runs for other stores.
        /// </summary>
        public void SetMetaInfo(string storeID, string metaKeyword, string metaDescription)
        {
            ProductMetaInformation metaInfo = GetMetaInformationByCultureStoreID(DefaultCulture, storeID, true);
            if (metaInfo == null)
            {
                metaInfo = new ProductMetaInformation();
                metaInfo.CultureID = DefaultCulture.CultureID;
                metaInfo.StoreID = storeID;
                metaInfo.MetaKeyword = metaKeyword;
                metaInfo.MetaDescription = metaDescription;
                _metaInformation.Add(metaInfo);
            }
            else
            {
                metaInfo.MetaKeyword = metaKeyword;
                metaInfo.MetaDescription = metaDescription;
            }
        }

        /// <summary>
        /// Same as the overload above, but it also sets both use-default flags, on a new entry or
        /// an existing one alike.
        /// </summary>
        public void SetMetaInfo(string storeID, string metaKeyword, string metaDescription, bool metaKeyUseDefaultValue, bool metaDesUseDefaultValue)
        {
            ProductMetaInformation metaInfo = GetMetaInformationByCultureStoreID(DefaultCulture, storeID, true);
            if (metaInfo == null)
            {
                metaInfo = new ProductMetaInformation();
                metaInfo.CultureID = DefaultCulture.CultureID;
                metaInfo.StoreID = storeID;
                metaInfo.MetaKeyword = metaKeyword;
                metaInfo.MetaDescription = metaDescription;
                metaInfo.UseDefaultMetaKeyword = metaKeyUseDefaultValue;
                metaInfo.UseDefaultMetaDescription = metaDesUseDefaultValue;
                _metaInformation.Add(metaInfo);
            }
            else
            {
                metaInfo.MetaKeyword = metaKeyword;
                metaInfo.MetaDescription = metaDescription;
                metaInfo.UseDefaultMetaKeyword = metaKeyUseDefaultValue;
                metaInfo.UseDefaultMetaDescription = metaDesUseDefaultValue;
            }
        }

        /// <summary>
        /// Find-or-create for one culture and store. Only the keyword changes; any existing
        /// description and flags are kept.
        /// </summary>
        public void SetMetaKeyword(Culture culture, string storeID, string metaKeyword)
        {
            ProductMetaInformation metaInfo = GetMetaInformationByCultureStoreID(culture, storeID, true);
            if (metaInfo == null)
            {
                metaInfo = new ProductMetaInformation();
                metaInfo.CultureID = culture.CultureID;
                metaInfo.StoreID = storeID;
                metaInfo.MetaKeyword = metaKeyword;
                _metaInformation.Add(metaInfo);
            }
            else
            {
                metaInfo.MetaKeyword = metaKeyword;
            }
        }

        /// <summary>
        /// Find-or-create that changes only UseDefaultMetaKeyword. The keyword getters read this
        /// flag to decide whether to pull the store "0" keyword.
        /// </summary>
        public void SetUseDefaultValueMetaKeyword(Culture culture, string storeID, bool useDefaultValue)
        {
            ProductMetaInformation metaInfo = GetMetaInformationByCultureStoreID(culture, storeID, true);
            if (metaInfo == null)
            {
                metaInfo = new ProductMetaInformation();
                metaInfo.CultureID = culture.CultureID;
                metaInfo.StoreID = storeID;
                metaInfo.UseDefaultMetaKeyword = useDefaultValue;
                _metaInformation.Add(metaInfo);
            }
            else
            {
                metaInfo.UseDefaultMetaKeyword = useDefaultValue;
            }
        }

        /// <summary>
        /// Default-culture form of SetMetaKeyword: it finds or creates the entry and changes only
        /// its keyword.
        /// </summary>
        public void SetMetaKeyword(string storeID, string metaKeyword)
        {
            ProductMetaInformation metaInfo = GetMetaInformationByCultureStoreID(DefaultCulture, storeID, true);
            if (metaInfo == null)
            {
                metaInfo = new ProductMetaInformation();
                metaInfo.CultureID = DefaultCulture.CultureID;
                metaInfo.StoreID = storeID;
                metaInfo.MetaKeyword = metaKeyword;
                _metaInformation.Add(metaInfo);
            }
            else
            {
                metaInfo.MetaKeyword = metaKeyword;
            }
        }

        /// <summary>
        /// Default-culture form of SetUseDefaultValueMetaKeyword: it finds or creates the entry and
        /// changes only the keyword flag.
        /// </summary>
        public void SetUseDefaultValueMetaKeyword(string storeID, bool useDefaultValue)
        {
            ProductMetaInformation metaInfo = GetMetaInformationByCultureStoreID(DefaultCulture, storeID, true);
            if (metaInfo == null)
            {
                metaInfo = new ProductMetaInformation();
                metaInfo.CultureID = DefaultCulture.CultureID;
                metaInfo.StoreID = storeID;
                metaInfo.UseDefaultMetaKeyword = useDefaultValue;
                _metaInformation.Add(metaInfo);
            }
            else
            {
                metaInfo.UseDefaultMetaKeyword = useDefaultValue;
            }
        }

		/// <summary>
		/// Adds a new specification row when none has this item ID. Otherwise it overwrites the
		/// value on every row that has this ID, so several matching rows all end up with the same
		/// value.
		/// </summary>
		public void SetProductSpecificationItemValue( string specificationItemID, string value )
		{
			IList<ProductSpecification> specificationItems;
			specificationItems = GetSpecificationItem( specificationItemID );
			ProductSpecification productSpecification;

			if( specificationItems.Count == 0 )
			{
				productSpecification = new ProductSpecification();
				productSpecification.SpecificationItemID = specificationItemID;
				productSpecification.Value = value;
                this.ProductSpecifications.Add(productSpecification);
			}
			else
			{
                foreach (ProductSpecification prodSpecification in this.ProductSpecifications)
				{
					if( prodSpecification.SpecificationItemID == specificationItemID )
						prodSpecification.Value = value;
				}
			}
		}

        /// <summary>
        /// Collects every loaded specification row for the item ID into a new list. The result may
        /// be empty, and it may hold more than one row.
        /// </summary>
        private IList<ProductSpecification> GetSpecificationItem( string specificationID )
		{
			List<ProductSpecification> productSpecifications = new List<ProductSpecification>();

            foreach (ProductSpecification productSpecification in this.ProductSpecifications)
			{
				if( productSpecification.SpecificationItemID == specificationID )
					productSpecifications.Add( productSpecification );
			}
			return productSpecifications;
		}

        /// <summary>
        /// Mirrors GetMetaKeyword for descriptions: store entry, then the store "0" entry when
        /// UseDefaultMetaDescription is set, then the locale short description when the text is
        /// still empty. Pulling the default also copies it into the store's entry.
        /// </summary>
        public string GetMetaDescription(Culture culture, string storeID)
        {
            ProductMetaInformation metaInfo = GetMetaInformationByCultureStoreID(culture, storeID, true);
            if (metaInfo != null)
            {
                if (metaInfo.UseDefaultMetaDescription == true)
                    metaInfo.MetaDescription = GetMetaInformationByCultureStoreID(culture, "0", true).MetaDescription;
                if (!String.IsNullOrEmpty(metaInfo.MetaDescription))
                {
                    return metaInfo.MetaDescription;
                }
                else
                {
                    return _locales[culture].ShortDescription;
                }
            }

            return _locales[culture].ShortDescription;
        }

        /// <summary>
        /// DefaultCulture version of the description lookup, with the same fallbacks and the same
        /// copy into the store's entry.
        /// </summary>
        public string GetMetaDescription(string storeID)
        {
            ProductMetaInformation metaInfo = GetMetaInformationByCultureStoreID(DefaultCulture, storeID, true);
            if (metaInfo != null)
            {
                if (metaInfo.UseDefaultMetaDescription == true)
                    metaInfo.MetaDescription = GetMetaInformationByCultureStoreID(DefaultCulture, "0", true).MetaDescription;
                if (!String.IsNullOrEmpty(metaInfo.MetaDescription))
                {
                    return metaInfo.MetaDescription;
                }
                else
                {
                    return _locales[DefaultCulture].ShortDescription;
                }
            }

            return _locales[DefaultCulture].ShortDescription;
        }

        /// <summary>
        /// Returns true when the store has no entry. When the flag is set, it also copies the
        /// default-store description into the store's entry.
        /// </summary>
        public bool GetUseDefaultValueMetaDescription(Culture culture, string storeID)
        {

            ProductMetaInformation metaInfo = GetMetaInformationByCultureStoreID(culture, storeID, true);
            if (metaInfo != null)
            {
                if (metaInfo.UseDefaultMetaDescription == true)
                    metaInfo.MetaDescription = GetMetaInformationByCultureStoreID(culture, "0", true).MetaDescription;
                return metaInfo.UseDefaultMetaDescription;
            }
            return true;
        }

        /// <summary>
        /// DefaultCulture form of the flag getter above, with the same copy side effect.
        /// </summary>
        public bool GetUseDefaultValueMetaDescription(string storeID)
        {

            ProductMetaInformation metaInfo = GetMetaInformationByCultureStoreID(DefaultCulture, storeID, true);
            if (metaInfo != null)
            {
                if (metaInfo.UseDefaultMetaDescription == true)
                    metaInfo.MetaDescription = GetMetaInformationByCultureStoreID(DefaultCulture, "0", true).MetaDescription;
                return metaInfo.UseDefaultMetaDescription;
            }
            return true;
        }

        /// <summary>
        /// Find-or-create for one culture and store. Only the description changes; the keyword and
        /// flags are kept.
        /// </summary>
        public void SetMetaDescription(Culture culture, string storeID, string metaDescription)
        {
            ProductMetaInformation metaInfo = GetMetaInformationByCultureStoreID(culture, storeID, true);
            if (metaInfo == null)
            {
                metaInfo = new ProductMetaInformation();
                metaInfo.CultureID = culture.CultureID;
                metaInfo.StoreID = storeID;
                metaInfo.MetaDescription = metaDescription;
                _metaInformation.Add(metaInfo);
            }
            else
            {
                metaInfo.MetaDescription = metaDescription;
            }
        }

        /// <summary>
        /// Find-or-create that sets only UseDefaultMetaDescription, the flag GetMetaDescription
        /// reads to decide whether to fall back to store "0".
        /// </summary>
        public void SetUseDefaultValueMetaDescription(Culture culture, string storeID, bool useDefaultValue)
        {
            ProductMetaInformation metaInfo = GetMetaInformationByCultureStoreID(culture, storeID, true);
            if (metaInfo == null)
            {
                metaInfo = new ProductMetaInformation();
                metaInfo.CultureID = culture.CultureID;
                metaInfo.StoreID = storeID;
                metaInfo.UseDefaultMetaDescription = useDefaultValue;
                _metaInformation.Add(metaInfo);
            }
            else
            {
                metaInfo.UseDefaultMetaDescription = useDefaultValue;
            }
        }

        /// <summary>
        /// Default-culture form of SetMetaDescription: it finds or creates the entry and changes
        /// only its description.
        /// </summary>
        public void SetMetaDescription(string storeID, string metaDescription)
        {
            ProductMetaInformation metaInfo = GetMetaInformationByCultureStoreID(DefaultCulture, storeID, true);
            if (metaInfo == null)
            {
                metaInfo = new ProductMetaInformation();
                metaInfo.CultureID = DefaultCulture.CultureID;
                metaInfo.StoreID = storeID;
                metaInfo.MetaDescription = metaDescription;
                _metaInformation.Add(metaInfo);
            }
            else
            {
                metaInfo.MetaDescription = metaDescription;
            }
        }

        /// <summary>
        /// Default-culture form of SetUseDefaultValueMetaDescription: it finds or creates the entry
        /// and changes only the description flag.
        /// </summary>
        public void SetUseDefaultValueMetaDescription(string storeID, bool useDefaultValue)
        {
            ProductMetaInformation metaInfo = GetMetaInformationByCultureStoreID(DefaultCulture, storeID, true);
            if (metaInfo == null)
            {
                metaInfo = new ProductMetaInformation();
                metaInfo.CultureID = DefaultCulture.CultureID;
                metaInfo.StoreID = storeID;
                metaInfo.UseDefaultMetaDescription = useDefaultValue;
                _metaInformation.Add(metaInfo);
            }
            else
            {
                metaInfo.UseDefaultMetaDescription = useDefaultValue;
            }
        }

		/// <summary>
		/// Reads the locales from the repository on every call and returns them as ILocale. It does
		/// not use the in-memory Locales collection, so unsaved edits there are not reflected.
		/// </summary>
		public IList<ILocale> GetLocales()
		{
			List<ILocale> locales = new List<ILocale>();
			foreach ( ProductLocale locale in DataAccessContext.ProductRepository.GetLocales( ProductID ) )
				locales.Add( locale );
			return locales;
		}

        /// <summary>
        /// Repository read of the meta entries for one store, upcast to ILocale. It is independent
        /// of the in-memory MetaInformations.
        /// </summary>
        public IList<ILocale> GetMetaInformations(string storeID )
        {
            List<ILocale> locales = new List<ILocale>();
            foreach( ProductMetaInformation metaInformation in DataAccessContext.ProductRepository.GetMetaInformationsByStoreID( ProductID, storeID ) )
				locales.Add( metaInformation );
            return locales;
        }

        /// <summary>
        /// Repository read of the meta entries for all stores, returned as ILocale in a new list on
        /// each call.
        /// </summary>
        public IList<ILocale> GetMetaInformations()
        {
            List<ILocale> locales = new List<ILocale>();
            foreach( ProductMetaInformation metaInformation in DataAccessContext.ProductRepository.GetMetaInformations( ProductID ) )
                locales.Add( metaInformation );
            return locales;
        }

		/// <summary>
		/// MemberwiseClone copies every field, so reference fields such as the stock, price, option
		/// group and category ID lists are shared with the original. Only the locales, images and
		/// meta information are replaced with their own copies.
		/// </summary>
		public virtual object Clone()
		{
			Product clone = (Product)MemberwiseClone();
			clone._locales = (LocaleCollection<ProductLocale>)Locales.Clone();
			// Reading ProductImages here loads the images from the repository if they were not
			// loaded yet, before they are copied.
			clone._productImages = ProductImages.Clone();
			clone._metaInformation = (MetaInformationCollection<ProductMetaInformation>)MetaInformations.Clone();
			return clone;
		}

		/// <summary>
		/// Appends a product option group for the given group. When useStock is true, every stock
		/// row is rebuilt with zero quantity for each combination of the stock-tracking groups,
		/// including the one just added, so existing stock figures are lost.
		/// </summary>
		public void AddOptionGroup( OptionGroup optionGroup, bool useStock )
		{
            ProductOptionGroup productOptionGroup = new ProductOptionGroup(DefaultCulture);
			productOptionGroup.OptionGroupID = optionGroup.OptionGroupID.ToString();
			productOptionGroup.UseStock = useStock;

			ProductOptionGroups.Add( productOptionGroup );

			if (useStock)
			{
				RefreshProductStocks();
			}
		}

		/// <summary>
		/// Appends a kit entry pointing at the group, with the given sort order, to the lazily
		/// loaded kit list.
		/// </summary>
		public void AddProductKitGroup( ProductKitGroup productKitGroup, int sortOrder )
		{
            ProductKit productKit = new ProductKit(DefaultCulture);
			productKit.ProductKitGroupID = productKitGroup.ProductKitGroupID;
			productKit.SortOrder = sortOrder;
			ProductKits.Add( productKit );
		}

		/// <summary>
		/// Returns the first stock row whose option item IDs ListUtilities.AreSameSet matches
		/// against the arguments, or null if no row matches.
		/// </summary>
		public ProductStock FindProductStock( params string[] optionItemIDs )
		{
			foreach ( ProductStock stock in ProductStocks )
			{
				if ( ListUtilities<string>.AreSameSet( stock.OptionItemIDs, optionItemIDs ) )
					return stock;
			}
            return null;
		}

		/// <summary>
		/// Validates the IDs first, then reads the matching row. It returns 0 when no row exists,
		/// so a missing combination looks the same as an empty one.
		/// </summary>
		public int GetStock(params string[] optionItemIDs)
		{
			// A single "0" is treated as "no options". For example, GetStock("0") reads the
			// option-less row, the same row as GetStock().
			if ( optionItemIDs.Length == 1 && optionItemIDs[0].ToString() == "0" )
				optionItemIDs = new string[0];

			// Throws DomainException unless the IDs supply exactly one item for each
			// stock-tracking option group and nothing extra.
			AssertStockOptionItemIDs( optionItemIDs );

			ProductStock stock = FindProductStock( optionItemIDs );

			if ( stock == null )
				return 0;

			return stock.Stock;
		}

		/// <summary>
		/// Sums stock read fresh from the repository on each call, so in-memory edits to
		/// ProductStocks are not counted.
		/// </summary>
		public int GetStockForQuickReview()
		{
			IList<ProductStock> stocks = DataAccessContext.ProductRepository.GetProductStocks( ProductID );

            int finalStock = 0;
            foreach (ProductStock stock in stocks)
			{
                finalStock += stock.Stock;
			}
            return finalStock;
		}

		/// <summary>
		/// Reads the stock rows from the repository and reports true only when there are two or
		/// more of them.
		/// </summary>
		public bool isProductOptionStock()
		{
			IList<ProductStock> stocks = DataAccessContext.ProductRepository.GetProductStocks( ProductID );
			if ( stocks.Count > 1 )
				return true;
			else
				return false;
		}

		/// <summary>
		/// Validates the option IDs, then updates the matching row or appends a new row built from
		/// those IDs. It never removes rows.
		/// </summary>
		public void SetStock( int stock, params string[] optionItemIDs )
		{
			AssertStockOptionItemIDs( optionItemIDs );

			ProductStock DBstock = FindProductStock( optionItemIDs );

			if ( DBstock == null )
			{
				DBstock = new ProductStock( optionItemIDs );
                DBstock.Stock = stock;
                ProductStocks.Add(DBstock);
			}
			else
			{
				DBstock.Stock = stock;
			}
		}

		/// <summary>
		/// Sets the stock for products without any options.
		/// </summary>
		/// <param name="stock"></param>
		public void SetStockWithNoOption( int stock )
		{
			// Skips AssertStockOptionItemIDs, so it writes the row with no option IDs even when
			// stock-tracking option groups exist.
			ProductStock DBstock = FindProductStock( new string[0] );

			if ( DBstock == null )
			{
				DBstock = new ProductStock();
				DBstock.Stock = stock;
                ProductStocks.Add(DBstock);
			}
			else
			{
				DBstock.Stock = stock;
			}
		}

		/// <summary>
		/// Does nothing unless both the "UseStockControl" setting and UseInventory are on. For
		/// example, with stock 5, deducting 3 leaves 2, while deducting 6 throws DomainException
		/// and leaves the stock unchanged.
		/// </summary>
		public void DeductStock( int deductQuantity, params string[] optionItemIDs )
		{
			if ( DataAccessContext.Configurations.GetBoolValue( "UseStockControl" ) && UseInventory )
			{
				int stock = GetStock( optionItemIDs );
				if ( stock < deductQuantity )
					throw new DomainException( "Stock quantity is too small. Stock: " + stock + "  Deduct: " + deductQuantity );

				SetStock( stock - deductQuantity, optionItemIDs );
			}
		}

		/// <summary>
		/// Returns the FixedShippingCost of the first override for the shipping ID. It returns 0
		/// when there is none, which cannot be told apart from an explicit zero override.
		/// </summary>
		public decimal GetOverriddenShippingCost( string shippingID )
		{
			foreach ( ProductShippingCost costs in ProductShippingCosts )
			{
				if ( costs.ShippingID == shippingID )
					return costs.FixedShippingCost;
			}

			return 0;
		}

        /// <summary>
        /// Usable only on a storefront URL, where the current store ID can be resolved. Anywhere
        /// else it throws a plain Exception, and callers must use the overload that takes a store
        /// ID.
        /// </summary>
        public virtual decimal GetDisplayedPrice(WholesaleStatus wholesaleStatus)
        {
            if (DataAccessContext.StoreRetriever.IsStorefrontUrl()) return GetDisplayedPrice(wholesaleStatus, DataAccessContext.StoreRetriever.GetCurrentStoreID());
            else throw new Exception("The function supports multi-store and requires store ID parameter.");
        }

        /// <summary>
        /// Fixed-price products choose among the base price and the three wholesale tiers through
        /// wholesaleStatus. Other products only get the percentage adjustment applied to the base
        /// price. A store without a price entry gets a fresh ProductPrice with default values.
        /// </summary>
        public virtual decimal GetDisplayedPrice(WholesaleStatus wholesaleStatus, string storeID)
		{
            ProductPrice productPrice = GetProductPrice(storeID);

			if ( IsFixedPrice )
                return wholesaleStatus.GetPrice(productPrice.Price, productPrice.WholesalePrice, productPrice.WholesalePrice2, productPrice.WholesalePrice3);
			else
                return wholesaleStatus.GetPricePercentageOnly(productPrice.Price);
		}

		/// <summary>
		/// Uses the current store from StoreRetriever and delegates to the store-ID overload.
		/// </summary>
		public virtual decimal GetCheckoutPrice( WholesaleStatus wholesaleStatus )
		{
            return GetCheckoutPrice(wholesaleStatus, DataAccessContext.StoreRetriever.GetCurrentStoreID());
		}

        /// <summary>
        /// Passes the store's base price as the entered amount. A custom-price product therefore
        /// checks out at its base price when this overload is used.
        /// </summary>
        public virtual decimal GetCheckoutPrice( WholesaleStatus wholesaleStatus, string storeID )
		{
            ProductPrice productPrice = GetProductPrice(storeID);
            return GetCheckoutPrice(wholesaleStatus, productPrice.Price, storeID);
        }

        /// <summary>
        /// Entered-amount form for the current store; it delegates to the overload that takes both
        /// an amount and a store ID.
        /// </summary>
        public virtual decimal GetCheckoutPrice( WholesaleStatus wholesaleStatus, decimal userEnteredAmount )
        {
            return GetCheckoutPrice(wholesaleStatus, userEnteredAmount, DataAccessContext.StoreRetriever.GetCurrentStoreID());
        }

        /// <summary>
        /// Checks run in order: custom price first, returning the entered amount unchanged with no
        /// wholesale applied; then fixed price, where a recurring product with a trial uses the
        /// trial amount with only the percentage adjustment and any other product gets the tiered
        /// price; otherwise the percentage adjustment is applied to the entered amount.
        /// </summary>
        public virtual decimal GetCheckoutPrice(WholesaleStatus wholesaleStatus, decimal userEnteredAmount, string storeID)
		{
            ProductPrice productPrice = GetProductPrice(storeID);
			if ( IsCustomPrice )
			{
                //No need to include wholesale in donation
                return userEnteredAmount;
			}
			else if ( IsFixedPrice )
			{
				if ( IsRecurring && ProductRecurring.HasTrialPeriod )
				{
					return wholesaleStatus.GetPricePercentageOnly( ProductRecurring.RecurringTrialAmount );
				}
				else
				{
                    return wholesaleStatus.GetPrice(productPrice.Price, productPrice.WholesalePrice, productPrice.WholesalePrice2, productPrice.WholesalePrice3);
				}
			}
			else
			{
				return wholesaleStatus.GetPricePercentageOnly( userEnteredAmount );
			}
		}

		/// <summary>
		/// Returns the first image with SortOrder 0. If there is none, it returns a new empty
		/// ProductImage, never null, so callers cannot tell a match from the fallback by checking
		/// for null.
		/// </summary>
		public ProductImage GetPrimaryProductImage()
		{
			foreach ( ProductImage image in ProductImages )
			{
				if ( image.SortOrder == 0 )
					return image;
			}

			return new ProductImage();
		}

		/// <summary>
		/// Looks up an image by ID. A miss returns a new empty ProductImage rather than null.
		/// </summary>
		public ProductImage GetProductImage( string productImageID )
		{
			foreach ( ProductImage image in ProductImages )
			{
				if ( image.ProductImageID == productImageID )
					return image;
			}

			return new ProductImage();
		}

        /// <summary>
        /// Current-store form of the regular recurring price; it delegates to the overload with a
        /// store ID.
        /// </summary>
        public decimal GetRecurringRegularPrice(WholesaleStatus wholesaleStatus)
        {
            return GetRecurringRegularPrice(wholesaleStatus, DataAccessContext.StoreRetriever.GetCurrentStoreID());
        }

        /// <summary>
        /// Applies the wholesale tiers to the store's price without checking IsFixedPrice or
        /// IsRecurring.
        /// </summary>
        public decimal GetRecurringRegularPrice(WholesaleStatus wholesaleStatus, string storeID)
		{
            ProductPrice productPrice = GetProductPrice(storeID);
            return wholesaleStatus.GetPrice(productPrice.Price, productPrice.WholesalePrice, productPrice.WholesalePrice2, productPrice.WholesalePrice3);
		}

        /// <summary>
        /// Returns 0 when there is no trial period, which includes every non-recurring product.
        /// Otherwise the trial amount gets the percentage adjustment only.
        /// </summary>
        public decimal GetRecurringTrialPrice(WholesaleStatus wholesaleStatus)
        {
			if ( HasTrialPeriod )
                return wholesaleStatus.GetPricePercentageOnly(ProductRecurring.RecurringTrialAmount);
			else
                return 0;
		}

		/// <summary>
		/// Ignores the "UseStockControl" setting. When UseInventory is on, a single stock row at or
		/// below "OutOfStockValue" makes the whole product count as out of stock.
		/// </summary>
		public bool IsOutOfStock()
        {
            if (UseInventory)
            {
                foreach (ProductStock stock in ProductStocks)
                {
                    // The setting is read again for each row.
                    if (stock.Stock <= DataAccessContext.Configurations.GetIntValue("OutOfStockValue"))
                        return true;
                }
                return false;
            }
            return false;
        }

		/// <summary>
		/// Stock left after subtracting what the session already holds. For example, stock 10 with
		/// 2 in the session gives 8. Shares GetStock's validation and its "0" handling.
		/// </summary>
		public int GetPurchasableStock( int numberItemInSession, params string[] optionItemIDs )
		{
			return ( GetStock( optionItemIDs ) - numberItemInSession );
		}

		/// <summary>
		/// Remaining inventory is stock minus items in the session minus the requested quantity.
		/// For example, 10 - 2 - 3 = 5.
		/// </summary>
		public bool IsOutOfStock( int purchaseQuantity, int numberItemInSession, params string[] optionItemIDs )
		{
			int inventory = GetPurchasableStock( numberItemInSession, optionItemIDs ) - purchaseQuantity;

			// Landing exactly on "OutOfStockValue" counts as in stock. With a threshold of 0, a
			// remainder of 0 returns false, while -1 goes on to the check below and returns true.
			if ( inventory == DataAccessContext.Configurations.GetIntValue( "OutOfStockValue" ) )
				return false;

			// Only reports out of stock when stock control and UseInventory are both on and the
			// remainder is at or below the threshold.
			if ( IsOutOfStock( inventory, UseInventory ) )
				return true;

			return false;
		}
		/// <summary>
		/// True whenever the product has at least one option group, whether or not that group
		/// tracks stock.
		/// </summary>
		public virtual bool RequiresUserInput()
		{
			if ( ProductOptionGroups.Count > 0 )
				return true;

			return false;
		}
        #region Store Related

        /// <summary>
        /// Convenience overload that discards the flag telling whether the price was newly created.
        /// </summary>
        public ProductPrice GetProductPrice(string storeID)
        {
            bool isNewProductPrice;
            return GetProductPrice(storeID, out isNewProductPrice);
        }

        /// <summary>
        /// Returns the first price entry for the store. If there is none, it returns a new
        /// unattached ProductPrice and sets the flag, so the caller decides whether to add it to
        /// ProductPrices.
        /// </summary>
        public ProductPrice GetProductPrice(string storeID, out bool isNewProductPrice)
        {
            isNewProductPrice = false;
            foreach (ProductPrice price in ProductPrices)
                if (price.StoreID == storeID)
                    return price;
            isNewProductPrice = true;
            return new ProductPrice();
        }

        /// <summary>
        /// Keeps the store's current use-default flags, or those of a blank ProductPrice when the
        /// store has no entry, and replaces only the five amounts.
        /// </summary>
        public void SetPrice(string storeID, decimal price, decimal retailprice, decimal wholesalePrice, decimal wholesalePrice2, decimal wholesalePrice3)
        {
            ProductPrice tempPrice = GetProductPrice(storeID);
            SetPrice(storeID, price, retailprice, wholesalePrice, wholesalePrice2, wholesalePrice3, tempPrice.UseDefaultPrice, tempPrice.UseDefaultRetailPrice, tempPrice.UseDefaultWholeSalePrice, tempPrice.UseDefaultWholeSalePrice2, tempPrice.UseDefaultWholeSalePrice3);
        }

        /// <summary>
        /// Writes all amounts and flags into the store's entry. A newly created entry gets its
        /// StoreID and is appended only after being filled in.
        /// </summary>
        public void SetPrice(string storeID, decimal price, decimal retailprice, decimal wholesalePrice, decimal wholesalePrice2, decimal wholesalePrice3, bool isUseDefaultPrice, bool isUseDefaultRetailPrice, bool isUseDefaultWholesalePrice, bool isUseDefaultWholesalePrice2, bool isUseDefaultWholesalePrice3)
        {
            bool isNewProductPrice;
            ProductPrice IProductPrice = GetProductPrice(storeID, out isNewProductPrice);

            IProductPrice.Price = price;
            IProductPrice.RetailPrice = retailprice;
            IProductPrice.WholesalePrice = wholesalePrice;
            IProductPrice.WholesalePrice2 = wholesalePrice2;
            IProductPrice.WholesalePrice3 = wholesalePrice3;
            IProductPrice.UseDefaultPrice = isUseDefaultPrice;
            IProductPrice.UseDefaultRetailPrice = isUseDefaultRetailPrice;
            IProductPrice.UseDefaultWholeSalePrice = isUseDefaultWholesalePrice;
            IProductPrice.UseDefaultWholeSalePrice2 = isUseDefaultWholesalePrice2;
            IProductPrice.UseDefaultWholeSalePrice3 = isUseDefaultWholesalePrice3;

            if (isNewProductPrice)
            {
                IProductPrice.StoreID = storeID;
                ProductPrices.Add(IProductPrice);
            }
        }
        /// <summary>
        /// Changes only the base price, creating and appending an entry for the store when none
        /// exists.
        /// </summary>
        public void SetProductPrice(string storeID, decimal price)
        {
            bool isNewProductPrice;
            ProductPrice IProductPrice = GetProductPrice(storeID, out isNewProductPrice);

            IProductPrice.Price = price;

            if (isNewProductPrice)
            {
                IProductPrice.StoreID = storeID;
                ProductPrices.Add(IProductPrice);
            }
        }

        /// <summary>
        /// With isNew set, builds a fresh entry from a copy of inputPrice's values rather than
        /// storing inputPrice itself. The update path finds or creates the entry instead.
        /// </summary>
        public void SetPrice(string storeID, ProductPrice inputPrice, bool isNew)
        {
            ProductPrice price;
            // used for insert
            if (isNew)
            {
                price = new ProductPrice();
                price.Price = inputPrice.Price;
                price.RetailPrice = inputPrice.RetailPrice;
                price.WholesalePrice = inputPrice.WholesalePrice;
                price.WholesalePrice2 = inputPrice.WholesalePrice2;
                price.WholesalePrice3 = inputPrice.WholesalePrice3;
                price.UseDefaultPrice = inputPrice.UseDefaultPrice;
                price.UseDefaultRetailPrice = inputPrice.UseDefaultRetailPrice;
                price.UseDefaultWholeSalePrice = inputPrice.UseDefaultWholeSalePrice;
                price.UseDefaultWholeSalePrice2 = inputPrice.UseDefaultWholeSalePrice2;
                price.UseDefaultWholeSalePrice3 = inputPrice.UseDefaultWholeSalePrice3;

                // Remove all store price for single store.
                if (!KeyUtilities.IsMultistoreLicense())
                {
                    price.UseDefaultPrice = true;
                    price.UseDefaultRetailPrice = true;
                    price.UseDefaultWholeSalePrice = true;
                    price.UseDefaultWholeSalePrice2 = true;
                    price.UseDefaultWholeSalePrice3 = true;
                }

                // Appended without looking for an existing entry of this store. GetProductPrice
                // returns the first entry whose StoreID matches.
                price.StoreID = storeID;
                ProductPrices.Add(price);
            }
            else //used for update
            {
                SetPrice(storeID, inputPrice);
            }
        }

        /// <summary>
        /// Copies every amount and flag from inputPrice into the store's entry, creating and
        /// appending one when missing.
        /// </summary>
        public void SetPrice(string storeID, ProductPrice inputPrice)
        {
            bool isNewProductPrice;
            ProductPrice price = GetProductPrice(storeID, out isNewProductPrice);

            price.Price = inputPrice.Price;
            price.RetailPrice = inputPrice.RetailPrice;
            price.WholesalePrice = inputPrice.WholesalePrice;
            price.WholesalePrice2 = inputPrice.WholesalePrice2;
            price.WholesalePrice3 = inputPrice.WholesalePrice3;
            price.UseDefaultPrice = inputPrice.UseDefaultPrice;
            price.UseDefaultRetailPrice = inputPrice.UseDefaultRetailPrice;
            price.UseDefaultWholeSalePrice = inputPrice.UseDefaultWholeSalePrice;
            price.UseDefaultWholeSalePrice2 = inputPrice.UseDefaultWholeSalePrice2;
            price.UseDefaultWholeSalePrice3 = inputPrice.UseDefaultWholeSalePrice3;

            // Without a multistore license, all five use-default flags are forced on, overriding
            // whatever inputPrice carried.
            if (!KeyUtilities.IsMultistoreLicense())
            {
                price.UseDefaultPrice = true;
                price.UseDefaultRetailPrice = true;
                price.UseDefaultWholeSalePrice = true;
                price.UseDefaultWholeSalePrice2 = true;
                price.UseDefaultWholeSalePrice3 = true;
            }

            if (isNewProductPrice)
            {
                price.StoreID = storeID;
                ProductPrices.Add(price);
            }
        }

		/// <summary>
		/// True when any of the product's categories has the given root ID. This costs one category
		/// lookup per category.
		/// </summary>
		public bool IsAvailable( string rootCategoryID )
		{
			foreach ( string categoryID in CategoryIDs )
			{
				Category cat = DataAccessContext.CategoryRepository.GetOne( DefaultCulture, categoryID );
				if ( cat.RootID == rootCategoryID )
					return true;
			}
			return false;
		}

		/// <summary>
		/// Works from a copy of the product reloaded for the store, not from this instance's
		/// fields. It returns false if that copy is the null product, is disabled, is not listed
		/// for the store, or has no enabled category and no enabled department.
		/// </summary>
		public bool IsProductAvailable( string storeID )
		{
            Product product = DataAccessContext.ProductRepository.GetOne(DefaultCulture, _productID, storeID);
            IList<string> storeIDList = product.GetAvailableStoreIDList();
			IList<string> categoryIDs = product.CategoryIDs;
			IList<string> departmentIDs = product.DepartmentIDs;
			
            bool isCategoryEnabled = false;
			bool isDepartmentEnabled = false;

			foreach ( string categoryID in categoryIDs)
			{
				Category cat = DataAccessContext.CategoryRepository.GetOne( DefaultCulture, categoryID );
				if ( cat.IsEnabled )
				{
					isCategoryEnabled = true;
					break;
				}
			}

			foreach ( string deptID in departmentIDs)
			{
				Department dept = DataAccessContext.DepartmentRepository.GetOne( DefaultCulture, deptID );
				if ( dept.IsEnabled )
				{
					isDepartmentEnabled = true;
					break;
				}
			}

			// The category and department loops above have already run by this point, even when
			// the reloaded product turns out to be the null product.
			if ( product.IsNull ||
				!product.IsEnabled ||
				!storeIDList.Contains( storeID ) ||
				( !isCategoryEnabled && ! isDepartmentEnabled ) )
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Collects the root ID of every category and department, then keeps each store other than
		/// "0" whose "RootCategory" or "RootDepartment" setting equals one of those roots. A store
		/// is added once per matching root, so the same store ID can appear more than once.
		/// </summary>
		public IList<string> GetAvailableStoreIDList()
		{
			List<string> catStoreRootIDList = new List<string>();
			for (int i = 0; i < CategoryIDs.Count; i++)
			{
				Category category = DataAccessContext.CategoryRepository.GetOne(DefaultCulture, CategoryIDs[i]);
				catStoreRootIDList.Add(category.RootID);
			}

			List<string> deptStoreRootIDList = new List<string>();
			for (int i = 0; i < DepartmentIDs.Count; i++)
			{
				Department department = DataAccessContext.DepartmentRepository.GetOne(DefaultCulture, DepartmentIDs[i]);
				deptStoreRootIDList.Add(department.RootID);
			}
            
			IList<Store> stores = DataAccessContext.StoreRepository.GetAll("StoreID");
			List<string> availableStoresID = new List<string>();
			for (int i = 0; i < stores.Count; i++)
			{
				// Store "0" is never included in the result.
				if (stores[i].StoreID != "0")
				{
					foreach (string catRootID in catStoreRootIDList)
					{
						if (catRootID == DataAccessContext.Configurations.GetValue("RootCategory", stores[i]))
						{
							availableStoresID.Add(stores[i].StoreID);
						}
					}
					foreach (string deptRootID in deptStoreRootIDList)
					{
						if (deptRootID == DataAccessContext.Configurations.GetValue("RootDepartment", stores[i]))
						{
							availableStoresID.Add(stores[i].StoreID);
						}
					}
				}
			}
			
			return availableStoresID;
		}

        #endregion

        #region New
        /// <summary>
        /// Joins the values of all rows for the item with commas. For example, "Red" and "Blue"
        /// give "Red,Blue". It returns "-" when there are none.
        /// </summary>
        public string GetSpecificationItemValue( string specificationID )
		{
			IList<ProductSpecification> productSpecifications;

			productSpecifications = GetSpecificationItem( specificationID );

            if (productSpecifications.Count > 0)
            {
                string temp = string.Empty;
                foreach (ProductSpecification productSpecification in productSpecifications)
                {
                    temp = temp + productSpecification.Value + ",";
                }
                // Removes the trailing comma added after the last value.
                return temp.Substring( 0, temp.Length - 1 );
            }
            else
            {
                return "-";
            }
		}

		/// <summary>
		/// Takes the group of the first loaded specification row only, so it needs at least one
		/// specification to exist.
		/// </summary>
		public string GetSpecificationGroupID( Culture culture )
		{
			SpecificationItem specificationItem;
			string specificationGroupID;
			specificationItem = DataAccessContext.SpecificationItemRepository.GetOne( culture, ProductSpecifications[0].SpecificationItemID );
			specificationGroupID = specificationItem.SpecificationGroupID;

			return specificationGroupID;
		}

		/// <summary>
		/// Returns the first item of the group, in the group's own item order, whose ID is still in
		/// the list; otherwise null.
		/// </summary>
		private string GetMatchingOptionItemID( OptionGroup optionGroup, IList<string> inventoryOptionItemIDs )
		{
			foreach ( OptionItem item in optionGroup.OptionItems )
			{
				if ( inventoryOptionItemIDs.Contains( item.OptionItemID ) )
					return item.OptionItemID;
			}

			return null;
		}

		/// <summary>
		/// Each stock-tracking option group must consume exactly one ID from the list. For example,
		/// with Color and Size both tracking stock, IDs {color item, size item} pass. A missing
		/// size item fails on the group match, and an extra unrelated ID fails the leftover check.
		/// </summary>
		private void AssertStockOptionItemIDs( string[] optionItemIDs )
		{
			IList<string> inventoryOptionItemIDs = new List<string>( optionItemIDs );

			foreach ( ProductOptionGroup optionGroup in ProductOptionGroups )
			{
				if ( optionGroup.UseStock )
				{
					string optionItemID = GetMatchingOptionItemID( optionGroup.OptionGroup, inventoryOptionItemIDs );

					if ( optionItemID == null )
						throw new DomainException( "Cannot match Option Group '" + optionGroup.OptionGroup.Name + "' with inventory option item." );

					// Removing the matched ID means one ID cannot satisfy two groups, and it
					// leaves only unused IDs for the check below.
					inventoryOptionItemIDs.Remove( optionItemID );
				}
			}

			// Any ID left over belongs to no stock-tracking group.
			if ( inventoryOptionItemIDs.Count > 0 )
				throw new DomainException( "Invalid option item ID " + inventoryOptionItemIDs[0] + ". It cannot be used for inventory tracking." );
		}

		/// <summary>
		/// Takes object arguments and converts them with ConvertUtilities. The result is true only
		/// when "UseStockControl" is on, inventory use is on, and the stock is at or below
		/// "OutOfStockValue".
		/// </summary>
		private bool IsOutOfStock( object currentStock, object useInventory )
		{
			if ( DataAccessContext.Configurations.GetBoolValue( "UseStockControl" )
                && ConvertUtilities.ToBoolean(useInventory))
			{
                if (ConvertUtilities.ToInt32(currentStock) <= DataAccessContext.Configurations.GetIntValue("OutOfStockValue"))
                    return true;
                else return false;
			}
            else return false;
		}

        /// <summary>
        /// IDs of the option groups that track stock, kept in ProductOptionGroups order. This order
        /// sets the nesting in SetStockRecursively.
        /// </summary>
        private IList<string> GetUseStockOptionGroupIDs()
        {
            List<string> useStockOptionGroupIDs = new List<string>();
            foreach (ProductOptionGroup productGroup in ProductOptionGroups)
            {
                if (productGroup.UseStock)
                {
                    useStockOptionGroupIDs.Add(productGroup.OptionGroupID);
                }
            }
            return useStockOptionGroupIDs;
        }

        /// <summary>
        /// Builds every combination of items across the stock-tracking groups, one group per depth,
        /// and writes a zero-stock row for each. For example, group A with items 1 and 2 and group
        /// B with items 3 and 4 produce rows {1,3}, {1,4}, {2,3} and {2,4}. A group with no items
        /// produces no rows. The group list must not be empty, since depth 0 is read first.
        /// </summary>
        private void SetStockRecursively(string currentOptionItemIDs, IList<string> useStockOptionGroupIDs, int depth)
        {
            IList<OptionItem> optionItems = DataAccessContext.OptionItemRepository.GetByOptionGroupID(this.DefaultCulture, useStockOptionGroupIDs[depth]);
            foreach (OptionItem item in optionItems)
            {
                string trimmedOptionIDs = currentOptionItemIDs + "," + item.OptionItemID;
                // Only at the last group is the combination complete enough to pass
                // AssertStockOptionItemIDs inside SetStock.
                if (depth == useStockOptionGroupIDs.Count - 1)
                {
                    // The accumulated string starts with a comma. RemoveEmptyEntries drops the
                    // empty piece, so ",1,3" becomes {"1","3"}.
                    string[] tempCurrentOptionItemIDs = trimmedOptionIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    SetStock(0, tempCurrentOptionItemIDs);
                }
                else
                {
                    SetStockRecursively(trimmedOptionIDs, useStockOptionGroupIDs, depth + 1);
                }
            }
        }

        /// <summary>
        /// Starts the recursion with an empty prefix at the first group.
        /// </summary>
        private void SetStockForAllOptionItems(IList<string> useStockOptionGroupIDs)
        {
            this.SetStockRecursively(string.Empty, useStockOptionGroupIDs, 0);
            return;
        }
        

        /// <summary>
        /// Clears every stock row, then writes a zero row for each combination of the
        /// stock-tracking groups. Previous quantities are discarded.
        /// </summary>
        private void RefreshProductStocks()
        {
            ProductStocks.Clear();

            IList<string> useStockOptionGroupIDs = GetUseStockOptionGroupIDs();

            SetStockForAllOptionItems(useStockOptionGroupIDs);
        }

        #endregion
    }
}
