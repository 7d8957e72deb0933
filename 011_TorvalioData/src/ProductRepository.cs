/*
 * Wraps an uncached product store in a read-through cache. Each read looks up a DataCache entry
 * keyed by a signature string plus its arguments. A null from GetValue counts as a miss: the
 * method then calls the matching method on ProductRepositoryNoCache, stores the result under the
 * same key arguments and returns it. Paged reads store a Pair holding the page and the total
 * count, so the out count can be restored on a hit. Writes call the uncached repository first and
 * then clear all four DataCache instances, so later reads rebuild from the changed data. A few
 * methods, such as the QuickBook and large-product ones, skip the cache entirely.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;

using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Products;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    /// <summary>
    /// Implements IProductRepository by sending every call on to _repository. One rule holds for
    /// every cached read: the key arguments given to GetValue and to SetValue must match in number,
    /// order and value. If they drift apart, stored entries are never found again, and every call
    /// reaches the store.
    /// </summary>
    public class ProductRepository : IProductRepository
    {
        #region Private

        /// <summary>
        /// This is the only data source. Every cache miss and every write ends up here. It is
        /// created by the field initializer, so both constructors share it.
        /// </summary>
        private ProductRepositoryNoCache _repository = new ProductRepositoryNoCache();
        /// <summary>
        /// Passed as the dependency argument to every GetValue call, together with the key;
        /// SetValue calls never receive it. The fixed list of names is the default value, and the
        /// second constructor replaces it.
        /// </summary>
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( "OptionItem", "OptionItemLocale", "Product", "ProductStock", "ProductLocale",
            "ProductPrice", "ProductRecurring", "ProductCategory", "Category", "ProductMetaInformation", "ProductCustomPrice",
            "ProductSpecification", "PromotionProduct", "ProductSubscription", "ProductKit" );

        /// <summary>
        /// This is the only cache the class reads and fills. The other three are only cleared,
        /// after writes. The name constants are declared below these fields, which is allowed
        /// because const values are fixed at compile time.
        /// </summary>
        private DataCache _dataCache_Product = new DataCache( ProductRepositoryName );
        private DataCache _dataCache_OptionGroup = new DataCache( OptionGroupRepositoryName );
        private DataCache _dataCache_GoogleFeedMapping = new DataCache( GoogleFeedMappingRepositoryName );
        private DataCache _dataCache_SpecificationItem = new DataCache( SpecificationItemRepositoryName );

        private const string ProductRepositoryName = "ProductRepository";
        private const string OptionGroupRepositoryName = "OptionGroupRepository";
        private const string GoogleFeedMappingRepositoryName = "GoogleFeedMappingRepository";
        private const string SpecificationItemRepositoryName = "SpecificationItemRepository";

        /// <summary>
        /// Signature strings are the first part of every cache key. Several overloads reuse one
        /// signature, including GetByCategoryID, GetByDepartmentID, GetAllByBestSelling,
        /// GetAllByRandom and AdvancedSearch. For those, only the count and order of the remaining
        /// key arguments keep their entries apart. A new overload that reuses a signature should
        /// differ from the existing ones in argument count or argument position.
        /// </summary>
        private const string GetOneSignature = "GetOne";
        private const string GetProductIDBySkuSignature = "GetProductIDBySku";
        private const string GetProductIDAndSkuSignature = "GetProductIDAndSku";

        private const string GetProductImagesSignature = "GetProductImages";

        private const string GetAllProductCountSignature = "GetAllProductCount";
        private const string GetAllProductCountBySkuSignature = "GetAllProductCountBySku";
        private const string GetAllProductInactiveCountSignature = "GetAllProductInactiveCount";
        private const string GetAllProductInLowStockCountSignature = "GetAllProductInLowStockCount";
        private const string GetProductCountByCategoryIDSignature = "GetProductCountByCategoryID";
        private const string GetProductCountByDepartmentIDSignature = "GetProductCountByDepartmentID";
        private const string GetProductCountByManufacturerIDSignature = "GetProductCountByManufacturerID";
        private const string GetProductCountGroupByCategoryIDSignature = "GetProductCountGroupByCategoryID";
        private const string GetProductCountGroupByDepartmentIDSignature = "GetProductCountGroupByDepartmentID";

        private const string GetFacetCountSignature = "GetFacetCount";
        private const string GetMaxPriceByCategoryDepartmentSignature = "GetMaxPriceByCategoryDepartment";

        private const string GetAllByBestSellingSignature = "GetAllByBestSelling";
        private const string GetAllByRandomSignature = "GetAllByRandom";
        private const string GetAllByNewArrivalSignature = "GetAllByNewArrival";
        private const string GetAllByTodaySpecialSignature = "GetAllByTodaySpecial";
        private const string GetAllByTaxClassIDSignature = "GetAllByTaxClassID";
        private const string GetTableSchemaSignature = "GetTableSchema";
        private const string GetProductOptionGroupsSignature = "GetProductOptionGroups";
        private const string GetProductStocksSignature = "GetProductStocks";
        private const string GetProductShippingCostsSignature = "GetProductShippingCosts";
        private const string GetProductPricesSignature = "GetProductPrices";
        private const string GetDefaultProductPriceListSignature = "GetDefaultProductPriceList";
        private const string GetDefaultProductPriceSignature = "GetDefaultProductPrice";
        private const string DeleteProductPricesByStoreIDSignature = "DeleteProductPricesByStoreID";
        private const string CreateProductPricesFromDefaultByStoreIDSignature = "CreateProductPricesFromDefaultByStoreID";

        private const string GetProductIDFromUrlNameSignature = "GetProductIDFromUrlName";
        private const string GetLocalesSignature = "GetLocales";
        private const string GetImageLocalesSignature = "GetImageLocales";
        private const string GetMetaInformationsByStoreIDSignature = "GetMetaInformationsByStoreID";
        private const string GetMetaInformationsSignature = "GetMetaInformations";

        private const string GetByCategoryIDSignature = "GetByCategoryID";
        private const string GetNewArrivalByCategoryDepartmentIDSignature = "GetNewArrivalByCategoryDepartmentID";
        private const string GetNewArrivalByManufacturerIDSignature = "GetNewArrivalByManufacturerID";
        private const string GetFacetResultByCategoryIDSignature = "GetFacetResultByCategoryID";
        private const string GetByDepartmentIDSignature = "GetByDepartmentID";
        private const string GetByManufacturerIDSignature = "GetByManufacturerID";
        private const string ImageIsUsedByAnotherProductSignature = "ImageIsUsedByAnotherProduct";
        private const string IsRegularImageExistingSignature = "IsRegularImageExisting";
        private const string IsLargeImageExistingSignature = "IsLargeImageExisting";
        private const string IsThumbnailImageExistingSignature = "IsThumbnailImageExisting";
        private const string IsImageSecondaryExistingSignature = "IsImageSecondaryExisting";
        private const string HasProductInDiscountGroupSignature = "HasProductInDiscountGroup";
        private const string SearchProductSignature = "SearchProduct";
        private const string QuickSearchSignature = "QuickSearch";
        private const string AdvancedSearchSignature = "AdvancedSearch";
        private const string AdvancedSearchDepartmentSignature = "AdvancedSearchDepartment";
        private const string GetStockOptionLineSignature = "GetStockOptionLine";

        private const string CountQuickSearchResultSignature = "CountQuickSearchResult";
        private const string GetProductSpecificationsSignature = "GetProductSpecifications";
        private const string GetProductSpecificationsIDByProductIDsSignature = "GetProductSpecificationsIDByProductIDs";
        private const string GetAllBySubscriptionLevelIDSignature = "GetAllBySubscriptionLevelID";        
        private const string GetProductKitsSignature = "GetProductKits";
        private const string GetAllProductKitSignature = "GetAllProductKit";
        private const string GetProductKitItemsSignature = "GetProductKitItems";
        private const string GetAllProductSpecificationsSignature = "GetAllProductSpecifications";
        private const string CheckIsProductKitByProductIDSignature = "CheckIsProductKitByProductID";
        private const string GetMultipleCategoryProductSignature = "GetMultipleCategoryProduct";
        private const string GetMultipleDepartmentProductSignature = "GetMultipleDepartmentProduct";
        private const string GetProductIDListByCategoryDepartmentSignature = "GetProductIDListByCategoryDepartment";
        private const string GetProductNewArrivalSignature = "GetProductNewArrival";
        #endregion
        #region Constructor


        /// <summary>
        /// Default constructor. The field initializers supply the uncached repository, the default
        /// cache dependency and all four caches, so there is nothing more to set here.
        /// </summary>
        public ProductRepository()
        {
        }

        /// <summary>
        /// The field initializers still run before this body, so a default CacheDependencyUtility
        /// is built and then replaced. A null argument is stored as given and later passed to every
        /// GetValue call.
        /// </summary>
        public ProductRepository( ICacheDependencyUtility cacheDependency )
        {
            this._cacheDependency = cacheDependency;
        }
        #endregion


        /// <summary>
        /// Template for every cached read below. GetValue is called with the signature and the key,
        /// and a null result counts as a miss. The store is then queried and its result saved under
        /// identical key arguments. If the store itself returns null, that null is what gets saved,
        /// so the next call misses and queries again.
        /// </summary>
        public IEntityList<ProductImage> GetProductImages( string productID )
        {
            // The key is the signature plus productID. The cast relies on this signature only ever
            // holding an IEntityList<ProductImage>.
            IEntityList<ProductImage> productImageList =
            (IEntityList<ProductImage>)_dataCache_Product.GetValue( GetProductImagesSignature, _cacheDependency, productID );

            if ( productImageList == null)
            {
                productImageList = _repository.GetProductImages( productID );

                _dataCache_Product.SetValue( GetProductImagesSignature, productImageList, productID );
            }

            return productImageList;
        }

        /// <summary>
        /// Keyed by culture ID and product ID, so each culture keeps its own option group list for
        /// the same product. A null culture throws on culture.CultureID before any lookup is made.
        /// </summary>
        public IList<ProductOptionGroup> GetProductOptionGroups( Culture culture, string productID )
        {

            IList<ProductOptionGroup> productOptionGroupList =
            (IList<ProductOptionGroup>)_dataCache_Product.GetValue( GetProductOptionGroupsSignature, _cacheDependency, culture.CultureID, productID );

            if ( productOptionGroupList == null )
            {
                productOptionGroupList = _repository.GetProductOptionGroups( culture, productID );

                _dataCache_Product.SetValue( GetProductOptionGroupsSignature, productOptionGroupList, culture.CultureID, productID );
            }

            return productOptionGroupList;
        }

        /// <summary>
        /// Stock rows for one product, cached per productID. They stay in the cache until any write
        /// in this class clears the product cache.
        /// </summary>
        public IList<ProductStock> GetProductStocks( string productID )
        {
            IList<ProductStock> stockList =
            (IList<ProductStock>)_dataCache_Product.GetValue( GetProductStocksSignature, _cacheDependency, productID );

            if ( stockList == null )
            {
                stockList = _repository.GetProductStocks( productID );

                _dataCache_Product.SetValue( GetProductStocksSignature, stockList, productID );
            }

            return stockList;
        }

        /// <summary>
        /// Shipping costs follow the same read-through step, keyed on productID alone. A second
        /// call for the same product does not reach the store until a write clears the cache.
        /// </summary>
        public IList<ProductShippingCost> GetProductShippingCosts( string productID )
        {
            IList<ProductShippingCost> shippingCostList =
            (IList<ProductShippingCost>)_dataCache_Product.GetValue( GetProductShippingCostsSignature, _cacheDependency, productID );

            if ( shippingCostList == null )
            {
                shippingCostList = _repository.GetProductShippingCosts( productID );

                _dataCache_Product.SetValue( GetProductShippingCostsSignature, shippingCostList, productID );
            }

            return shippingCostList;
        }

        /// <summary>
        /// Specifications of one product, cached per productID. DeleteProductSpecification and
        /// every other write here drop these entries along with the rest of the product cache.
        /// </summary>
        public IList<ProductSpecification> GetProductSpecifications( string productID )
        {
            IList<ProductSpecification> productSpecificationList =
            (IList<ProductSpecification>)_dataCache_Product.GetValue( GetProductSpecificationsSignature, _cacheDependency, productID );

            if ( productSpecificationList == null )
            {
                productSpecificationList = _repository.GetProductSpecifications( productID );

                _dataCache_Product.SetValue( GetProductSpecificationsSignature, productSpecificationList, productID );
            }

            return productSpecificationList;
        }

        public IList<String> GetProductSpecificationsIDByProductIDs( IList<string> productIDs )
        {
            // This method passes the productIDs list object itself as the key argument. The array
            // methods elsewhere join their IDs into one string first. Whether two separate lists
            // holding the same IDs share an entry therefore depends on how DataCache builds its
            // keys from arguments.
            IList<String> SpecificationsIDList =
                (IList<String> )_dataCache_Product.GetValue( GetProductSpecificationsIDByProductIDsSignature, _cacheDependency, productIDs );
           
            if( SpecificationsIDList == null )
            {
                SpecificationsIDList = _repository.GetProductSpecificationsIDByProductIDs( productIDs );

                _dataCache_Product.SetValue( GetProductSpecificationsIDByProductIDsSignature, SpecificationsIDList, productIDs );
            }   
         
            return SpecificationsIDList;
        }
        
        /// <summary>
        /// Locale rows for one product, cached per productID. DeleteLocalesByCultureID clears the
        /// whole product cache, not just these entries.
        /// </summary>
        public IList<ILocale> GetLocales( string productID )
        {
            IList<ILocale> localeList =
            (IList<ILocale>)_dataCache_Product.GetValue( GetLocalesSignature, _cacheDependency, productID );

            if ( localeList == null )
            {
                localeList = _repository.GetLocales( productID );

                _dataCache_Product.SetValue( GetLocalesSignature, localeList, productID );
            }

            return localeList;
        }

        /// <summary>
        /// Keyed by image ID rather than product ID. It is stored in the same product cache under
        /// its own signature, so the IDs cannot collide with GetLocales entries.
        /// </summary>
        public IList<ILocale> GetImageLocales( string productImageID )
        {
            IList<ILocale> imageLocaleList =
            (IList<ILocale>)_dataCache_Product.GetValue( GetImageLocalesSignature, _cacheDependency, productImageID );

            if ( imageLocaleList == null )
            {
                imageLocaleList = _repository.GetImageLocales( productImageID );

                _dataCache_Product.SetValue( GetImageLocalesSignature, imageLocaleList, productImageID );
            }

            return imageLocaleList;
        }

        /// <summary>
        /// Takes two key arguments, productID then storeID. Each product and store pair is a
        /// separate entry, and the order must match between the GetValue and SetValue calls.
        /// </summary>
        public IList<ILocale> GetMetaInformationsByStoreID( string productID, string storeID )
        {
            IList<ILocale> metaInformationsList =
            (IList<ILocale>)_dataCache_Product.GetValue( GetMetaInformationsByStoreIDSignature, _cacheDependency, productID, storeID );

            if ( metaInformationsList == null )
            {
                metaInformationsList = _repository.GetMetaInformationsByStoreID( productID, storeID );

                _dataCache_Product.SetValue( GetMetaInformationsByStoreIDSignature, metaInformationsList, productID, storeID );
            }

            return metaInformationsList;
        }

        /// <summary>
        /// The same lookup without a store. Its signature differs from the by-store variant, so the
        /// two never share entries, even for the same product.
        /// </summary>
        public IList<ILocale> GetMetaInformations( string productID )
        {
            IList<ILocale> metaInformationsList =
            (IList<ILocale>)_dataCache_Product.GetValue( GetMetaInformationsSignature, _cacheDependency, productID );

            if ( metaInformationsList == null )
            {
                metaInformationsList = _repository.GetMetaInformations( productID );

                _dataCache_Product.SetValue( GetMetaInformationsSignature, metaInformationsList, productID );
            }

            return metaInformationsList;
        }

        #region Saving API
        
        /// <summary>
        /// Write path shared by every mutating method. The change runs on the uncached repository
        /// first, then all four caches are cleared. Clearing after the write means any entry
        /// rebuilt afterwards reads the changed data. If the repository call throws, the clears are
        /// skipped and the cache stays as it was.
        /// </summary>
        public void DeleteProductSpecification()
        {
            _repository.DeleteProductSpecification();

            _dataCache_Product.ClearRepositoryCache();
            // This class never reads these three caches. It clears them here and after every other
            // write, always together with the product cache.
            _dataCache_OptionGroup.ClearRepositoryCache();
            _dataCache_GoogleFeedMapping.ClearRepositoryCache();
            _dataCache_SpecificationItem.ClearRepositoryCache();
        }

        /// <summary>
        /// Kits are keyed by culture ID and product ID, in that order, like the option groups. This
        /// method sits in the saving region but only reads.
        /// </summary>
        public IList<ProductKit> GetProductKits(Culture culture, string productID)
        {
            IList<ProductKit> productKitList =
            (IList<ProductKit>)_dataCache_Product.GetValue(GetProductKitsSignature, _cacheDependency, culture.CultureID, productID);

            if (productKitList == null)
            {
                productKitList = _repository.GetProductKits(culture, productID);

                _dataCache_Product.SetValue(GetProductKitsSignature, productKitList, culture.CultureID, productID);
            }

            return productKitList;
        }

        /// <summary>
        /// Returns the object that the uncached repository hands back, not the argument. It returns
        /// only after all four caches have been cleared.
        /// </summary>
        public Product Save( Product product )
        {
            Product savedObject = _repository.Save( product );

            _dataCache_Product.ClearRepositoryCache();
            _dataCache_OptionGroup.ClearRepositoryCache();
            _dataCache_GoogleFeedMapping.ClearRepositoryCache();
            _dataCache_SpecificationItem.ClearRepositoryCache();

            return savedObject;
        }

        /// <summary>
        /// Clears every product entry, not only those keyed by productID, because cached lists,
        /// counts and searches are keyed by other arguments and cannot be picked out per product.
        /// </summary>
        public void Delete( string productID )
        {
            _repository.Delete( productID );

            _dataCache_Product.ClearRepositoryCache();
            _dataCache_OptionGroup.ClearRepositoryCache();
            _dataCache_GoogleFeedMapping.ClearRepositoryCache();
            _dataCache_SpecificationItem.ClearRepositoryCache();
        }

        /// <summary>
        /// Entries keyed by that culture are spread over many signatures, so the whole cache is
        /// cleared after the locales are deleted.
        /// </summary>
        public void DeleteLocalesByCultureID( string cultureID )
        {
            _repository.DeleteLocalesByCultureID( cultureID );
            _dataCache_Product.ClearRepositoryCache();
            _dataCache_OptionGroup.ClearRepositoryCache();
            _dataCache_GoogleFeedMapping.ClearRepositoryCache();
            _dataCache_SpecificationItem.ClearRepositoryCache();
        }

        /// <summary>
        /// Removes every product through the repository, then empties the caches, so no cached list
        /// or count still returns the deleted rows.
        /// </summary>
        public void DeleteAll()
        {
            _repository.DeleteAll();
            _dataCache_Product.ClearRepositoryCache();
            _dataCache_OptionGroup.ClearRepositoryCache();
            _dataCache_GoogleFeedMapping.ClearRepositoryCache();
            _dataCache_SpecificationItem.ClearRepositoryCache();
        }

        /// <summary>
        /// Meta information is cached per product and store by GetMetaInformationsByStoreID.
        /// Clearing everything after the delete drops those entries for the given store.
        /// </summary>
        public void DeleteProductMetaInformationByStoreID( string storeID )
        {
            _repository.DeleteProductMetaInformationByStoreID( storeID );
            _dataCache_Product.ClearRepositoryCache();
            _dataCache_OptionGroup.ClearRepositoryCache();
            _dataCache_GoogleFeedMapping.ClearRepositoryCache();
            _dataCache_SpecificationItem.ClearRepositoryCache();
        }

        /// <summary>
        /// URL names feed the name-to-ID entries that GetProductIDFromUrlName caches. After a
        /// refresh those entries would map old names, so all caches are cleared.
        /// </summary>
        public void RefreshProductUrlNameAll( string productName )
        {
            _repository.RefreshProductUrlNameAll( productName );
            _dataCache_Product.ClearRepositoryCache();
            _dataCache_OptionGroup.ClearRepositoryCache();
            _dataCache_GoogleFeedMapping.ClearRepositoryCache();
            _dataCache_SpecificationItem.ClearRepositoryCache();
        }

        /// <summary>
        /// Overload without a product name. It follows the same step order: refresh through the
        /// repository, then clear all four caches.
        /// </summary>
        public void RefreshProductUrlNameAll()
        {
            _repository.RefreshProductUrlNameAll();
            _dataCache_Product.ClearRepositoryCache();
            _dataCache_OptionGroup.ClearRepositoryCache();
            _dataCache_GoogleFeedMapping.ClearRepositoryCache();
            _dataCache_SpecificationItem.ClearRepositoryCache();
        }

        /// <summary>
        /// Sort order is part of the cached category lists. Clearing after the update makes the
        /// next GetByCategoryID call read the new order from the store.
        /// </summary>
        public void UpdateSortOrder( string categoryID, string[] sortedProductIDs )
        {
            _repository.UpdateSortOrder( categoryID, sortedProductIDs );
            _dataCache_Product.ClearRepositoryCache();
            _dataCache_OptionGroup.ClearRepositoryCache();
            _dataCache_GoogleFeedMapping.ClearRepositoryCache();
            _dataCache_SpecificationItem.ClearRepositoryCache();
        }

        /// <summary>
        /// Department counterpart of UpdateSortOrder. The cleared entries include the department
        /// lists that GetByDepartmentID cached under the old order.
        /// </summary>
        public void UpdateSortOrderDepartment( string departmentID, string[] sortedProductIDs )
        {
            _repository.UpdateSortOrderDepartment( departmentID, sortedProductIDs );
            _dataCache_Product.ClearRepositoryCache();
            _dataCache_OptionGroup.ClearRepositoryCache();
            _dataCache_GoogleFeedMapping.ClearRepositoryCache();
            _dataCache_SpecificationItem.ClearRepositoryCache();
        }
        #endregion

        public string GetProductIDBySku( string sku )
        {
            // Held as object so that a cached entry is told apart from a miss by null alone. The
            // ID is returned through ToString, so whatever type the store gives becomes its string
            // form.
            object productID =
            _dataCache_Product.GetValue( GetProductIDBySkuSignature, _cacheDependency, sku );

            if ( productID == null )
            {
                productID = _repository.GetProductIDBySku( sku );

                _dataCache_Product.SetValue( GetProductIDBySkuSignature, productID, sku );
            }

            return productID.ToString();
        }

        /// <summary>
        /// The whole ID-to-SKU map is a single entry, keyed by the signature with no further
        /// arguments. The cast back to the dictionary happens only at return.
        /// </summary>
        public Dictionary<string, string> GetProductIDAndSku()
        {
            object dicProductID =
            _dataCache_Product.GetValue( GetProductIDAndSkuSignature, _cacheDependency );

            if ( dicProductID == null )
            {
                dicProductID = _repository.GetProductIDAndSku();

                _dataCache_Product.SetValue( GetProductIDAndSkuSignature, dicProductID );
            }

            return (Dictionary<string, string> )dicProductID;
        }
       
        #region Front-End API

        /// <summary>
        /// A single product cached per culture, product and store. The three key arguments appear
        /// in the same order in both the GetValue and SetValue calls.
        /// </summary>
        public Product GetOne( Culture culture, string productID, string storeID )
        {
            Product product;
            product = (Product)_dataCache_Product.GetValue( GetOneSignature, _cacheDependency, culture.CultureID, productID, storeID );
            if ( product == null)
            {
                product = _repository.GetOne( culture, productID,storeID );

                _dataCache_Product.SetValue( GetOneSignature, product, culture.CultureID, productID, storeID );
            }

            return product;
        }

        /// <summary>
        /// Maps a URL name to an ID. Entries stay until a write clears the cache, for example
        /// RefreshProductUrlNameAll.
        /// </summary>
        public string GetProductIDFromUrlName( string urlName )
        {
            object productID =
            _dataCache_Product.GetValue( GetProductIDFromUrlNameSignature, _cacheDependency, urlName );

            if ( productID == null )
            {
                productID = _repository.GetProductIDFromUrlName( urlName );

                _dataCache_Product.SetValue( GetProductIDFromUrlNameSignature, productID, urlName );
            }

            return productID.ToString();
        }

        /// <summary>
        /// Changes stored visibility data for a category and store, then drops every cached list so
        /// none of them keeps the earlier state.
        /// </summary>
        public void RefreshIsParentVisibleByCategoryID( string categoryID, string storeID )
        {
            _repository.RefreshIsParentVisibleByCategoryID( categoryID, storeID );

            _dataCache_Product.ClearRepositoryCache();
            _dataCache_OptionGroup.ClearRepositoryCache();
            _dataCache_GoogleFeedMapping.ClearRepositoryCache();
            _dataCache_SpecificationItem.ClearRepositoryCache();
        }

        /// <summary>
        /// Department counterpart of the category visibility refresh, with the same
        /// write-then-clear order.
        /// </summary>
        public void RefreshIsParentVisibleByDepartmentID( string departmentID, string storeID )
        {
            _repository.RefreshIsParentVisibleByDepartmentID( departmentID, storeID );

            _dataCache_Product.ClearRepositoryCache();
            _dataCache_OptionGroup.ClearRepositoryCache();
            _dataCache_GoogleFeedMapping.ClearRepositoryCache();
            _dataCache_SpecificationItem.ClearRepositoryCache();
        }

        public IList<Product> GetByCategoryID( Culture culture, string categoryID, string sortBy, BoolFilter isEnabled, string storeID )
        {
            IList<Product> productList;

            // The key order is culture, category, isEnabled, sortBy, store, while the repository
            // takes sortBy before isEnabled. Only the key order has to match between GetValue and
            // SetValue. Five key arguments keep this entry apart from the six-, seven- and
            // eight-argument overloads that share this signature.
            productList = ( IList<Product> )_dataCache_Product.GetValue(
            GetByCategoryIDSignature, _cacheDependency, culture.CultureID, categoryID, isEnabled, sortBy, storeID );

            if ( productList == null )
            {
                productList = _repository.GetByCategoryID( culture, categoryID, sortBy, isEnabled, storeID );

                _dataCache_Product.SetValue( GetByCategoryIDSignature, productList,
                culture.CultureID, categoryID, isEnabled, sortBy, storeID );
            }

            return productList;
        }


        public IList<Product> GetByCategoryID( Culture culture, string categoryID, string sortBy, BoolFilter isEnabled, bool isAffiliate, string storeID )
        {
            IList<Product> productList;

            // Adds isAffiliate after isEnabled, giving six key arguments. No other GetByCategoryID
            // overload uses six, so these entries stay separate.
            productList = ( IList<Product> )_dataCache_Product.GetValue(
            GetByCategoryIDSignature, _cacheDependency, culture.CultureID, categoryID, isEnabled, isAffiliate, sortBy, storeID );

            if ( productList == null )
            {
                productList = _repository.GetByCategoryID( culture, categoryID, sortBy, isEnabled, isAffiliate, storeID);

                _dataCache_Product.SetValue( GetByCategoryIDSignature, productList,
                culture.CultureID, categoryID, isEnabled, isAffiliate, sortBy, storeID );
            }

            return productList;
        }


        /// <summary>
        /// Unpaged department list with five key arguments. It is kept apart from the
        /// seven-argument paged department overloads on the same signature.
        /// </summary>
        public IList<Product> GetByDepartmentID( Culture culture, string departmentID, string sortBy, BoolFilter isEnabled, string storeID )
        {
            IList<Product> productList;

            productList = ( IList<Product> )_dataCache_Product.GetValue(
            GetByDepartmentIDSignature, _cacheDependency, culture.CultureID, departmentID, isEnabled, sortBy, storeID );

            if ( productList == null )
            {
                productList = _repository.GetByDepartmentID( culture, departmentID, sortBy, isEnabled, storeID );

                _dataCache_Product.SetValue( GetByDepartmentIDSignature, productList,
                culture.CultureID, departmentID, isEnabled, sortBy, storeID );
            }

            return productList;
        }

        /// <summary>
        /// Paged form that caches a Pair: First holds the page of products and Second the total
        /// count. On a miss the repository fills howmanyItems through out, and that count is copied
        /// into the Pair. On a hit the count comes from the Pair with no query. Example: a miss
        /// returning 20 products with a total of 134 stores (list, 134). The next identical call
        /// returns that list and sets howmanyItems to 134.
        /// </summary>
        public IList<Product> GetByCategoryID( Culture culture, string categoryID, string sortBy, int startIndex, int endIndex, BoolFilter isEnabled, bool isIncludeProductKit, out int howmanyItems,string storeID )
        {
            // Gives the out parameter a value up front. It is set again from Pair.Second on both
            // paths before returning.
            howmanyItems = 0;
            Pair pairValue;

            // Eight key arguments. Each startIndex and endIndex pair is its own entry, so every
            // page of a category is cached separately, and so is every sort order.
            pairValue = ( Pair )_dataCache_Product.GetValue( GetByCategoryIDSignature,
            _cacheDependency, culture.CultureID, categoryID, sortBy, startIndex, endIndex, isEnabled, isIncludeProductKit, storeID );
            if ( pairValue == null )
            {
                pairValue = new Pair();

                pairValue.First = _repository.GetByCategoryID( culture, categoryID, sortBy, startIndex, endIndex, isEnabled, isIncludeProductKit, out howmanyItems, storeID );
                pairValue.Second = howmanyItems;

                _dataCache_Product.SetValue( GetByCategoryIDSignature, pairValue, culture.CultureID, categoryID, sortBy, startIndex, endIndex, isEnabled, isIncludeProductKit, storeID );
            }

            // Read from the Pair on both paths, so a hit and a miss leave the same count in
            // howmanyItems.
            howmanyItems = ConvertUtilities.ToInt32( pairValue.Second );

            return ( IList<Product> )pairValue.First;
        }

        /// <summary>
        /// Same as the overload above but without isIncludeProductKit, so it has seven key
        /// arguments instead of eight and the entries never overlap.
        /// </summary>
        public IList<Product> GetByCategoryID( Culture culture, string categoryID, string sortBy, int startIndex, int endIndex, BoolFilter isEnabled, out int howmanyItems,string storeID )
        {
            howmanyItems = 0;
            Pair pairValue;

            pairValue = ( Pair )_dataCache_Product.GetValue( GetByCategoryIDSignature,
            _cacheDependency, culture.CultureID, categoryID, sortBy, startIndex, endIndex, isEnabled, storeID );
            if ( pairValue == null )
            {
                pairValue = new Pair();

                pairValue.First = _repository.GetByCategoryID( culture, categoryID, sortBy, startIndex, endIndex, isEnabled, out howmanyItems, storeID);
                pairValue.Second = howmanyItems;

                _dataCache_Product.SetValue( GetByCategoryIDSignature, pairValue, culture.CultureID, categoryID, sortBy, startIndex, endIndex, isEnabled, storeID );
            }

            howmanyItems = ConvertUtilities.ToInt32( pairValue.Second );

            return ( IList<Product> )pairValue.First;
        }

        /// <summary>
        /// Paged manufacturer list, cached as a Pair of page and total count. It is keyed on seven
        /// arguments under its own signature.
        /// </summary>
        public IList<Product> GetByManufacturerID( Culture culture, string manufacturerID, string sortBy, int startIndex, int endIndex, BoolFilter isEnabled, out int howmanyItems,string storeID )
        {
            howmanyItems = 0;
            Pair pairValue;
            pairValue = ( Pair )_dataCache_Product.GetValue( GetByManufacturerIDSignature,
            _cacheDependency, culture.CultureID, manufacturerID, sortBy, startIndex, endIndex, isEnabled,storeID );
            if ( pairValue == null )
            {
                pairValue = new Pair();

                pairValue.First = _repository.GetByManufacturerID( culture, manufacturerID, sortBy, startIndex, endIndex, isEnabled, out howmanyItems,storeID );
                pairValue.Second = howmanyItems;

                _dataCache_Product.SetValue( GetByManufacturerIDSignature, pairValue, culture.CultureID, manufacturerID, sortBy, startIndex, endIndex, isEnabled, storeID );
            }

            // The total count restored from the cached Pair, as in the category overloads.
            howmanyItems = ConvertUtilities.ToInt32( pairValue.Second );

            return ( IList<Product> )pairValue.First;
        }

        /// <summary>
        /// Builds a key fragment from specification values: each SpecificationItemID and Value, as
        /// the search filters on both, followed by a comma. For item 3 with value "Red" and item 7
        /// with value "L" this gives "3=Red,7=L,". An empty list gives an empty string.
        /// </summary>
        private string ConvertSpecificationItemValueListToString( IList<SpecificationItemValue> list )
        {
            string result = string.Empty;

            foreach ( SpecificationItemValue item in list )
            {
                // Concatenates one pair per item. Item order is kept, so the same values listed in
                // another order give a different key.
                result += item.SpecificationItemID + "=" + item.Value + ",";
            }

            return result;
        }

        /// <summary>
        /// Copies the list and joins it with commas, keeping order and duplicates. For example,
        /// ["4","2"] gives "4,2" and ["2","4"] gives "2,4", so the same IDs in another order form a
        /// different key. An empty list gives an empty string. A null list throws
        /// ArgumentNullException from the List constructor.
        /// </summary>
        private string GenerateUniqueStringFromList( IList<string> list )
        {
            List<string> newList = new List<string>( list );

            return string.Join( ",", newList.ToArray() );
        }

        public IList<Product> GetNewArrivalByCategoryDepartmentID( Culture culture, string[] categoryIDs, string[] departmentIDs, int limitCount, string storeID )
        {
            IList<Product> productList;

            // Arrays are passed to GenerateUniqueStringFromList as IList<string>. An empty
            // category array and an empty department array each become "". Both strings are built
            // again for SetValue and must come out the same as here.
            productList = ( IList<Product> )_dataCache_Product.GetValue(
            GetNewArrivalByCategoryDepartmentIDSignature, _cacheDependency, culture.CultureID,
            GenerateUniqueStringFromList( categoryIDs ), GenerateUniqueStringFromList( departmentIDs ), limitCount, storeID );

            if ( productList == null )
            {
                productList = _repository.GetNewArrivalByCategoryDepartmentID( culture, categoryIDs, departmentIDs, limitCount, storeID );

                _dataCache_Product.SetValue( GetNewArrivalByCategoryDepartmentIDSignature, productList,
                culture.CultureID, GenerateUniqueStringFromList( categoryIDs ),
                GenerateUniqueStringFromList( departmentIDs ), limitCount, storeID );
            }

            return productList;
        }

        /// <summary>
        /// Four key arguments: culture, manufacturer, limit and store. A limit of 5 and a limit of
        /// 10 for the same manufacturer are separate entries.
        /// </summary>
        public IList<Product> GetNewArrivalByManufacturerID( Culture culture, string manufacturerID, int limitCount, string storeID )
        {
            IList<Product> productList;

            productList = ( IList<Product> )_dataCache_Product.GetValue(
            GetNewArrivalByManufacturerIDSignature, _cacheDependency, culture.CultureID, manufacturerID, limitCount, storeID );

            if ( productList == null )
            {
                productList = _repository.GetNewArrivalByManufacturerID( culture, manufacturerID, limitCount , storeID);

                _dataCache_Product.SetValue( GetNewArrivalByManufacturerIDSignature, productList,
                culture.CultureID, manufacturerID, limitCount, storeID );
            }

            return productList;
        }

        /// <summary>
        /// Facet search key: culture, both ID lists joined, manufacturer, price bounds as given,
        /// specification IDs and values, sort, page range, enabled filter and store. Price bounds
        /// are compared as strings, so "10" and "10.00" are separate entries.
        /// </summary>
        public IList<Product> GetFacetResultByCategoryID( Culture culture, string[] categoryIDs, string[] departmentIDs, string manufacturerID, string minPrice, string maxPrice, IList<SpecificationItemValue> specValueList, string sortBy, int startIndex, int endIndex, BoolFilter isEnabled, out int howmanyItems, string storeID )
        {
            howmanyItems = 0;

            // specValueList is flattened to text for the key, but passed to the store as the list
            // itself. A null specValueList throws inside the foreach before any lookup, and a null
            // ID array throws in GenerateUniqueStringFromList.
            Pair pairValue = ( Pair )_dataCache_Product.GetValue( GetFacetResultByCategoryIDSignature,
            _cacheDependency, culture.CultureID, GenerateUniqueStringFromList( categoryIDs ), GenerateUniqueStringFromList( departmentIDs ),
            manufacturerID, minPrice, maxPrice, ConvertSpecificationItemValueListToString( specValueList ),
            sortBy, startIndex, endIndex, isEnabled, storeID );

            if ( pairValue == null )
            {
                pairValue = new Pair();

                // The store receives the original arrays and list. Only the key uses the joined
                // strings.
                pairValue.First = _repository.GetFacetResultByCategoryID( culture, categoryIDs, departmentIDs,
                manufacturerID, minPrice, maxPrice, specValueList, sortBy, startIndex, endIndex, isEnabled,
                out howmanyItems, storeID );

                pairValue.Second = howmanyItems;
                
                _dataCache_Product.SetValue( GetFacetResultByCategoryIDSignature, pairValue,
                culture.CultureID, GenerateUniqueStringFromList( categoryIDs ), GenerateUniqueStringFromList( departmentIDs ),
                manufacturerID, minPrice, maxPrice, ConvertSpecificationItemValueListToString( specValueList ),
                sortBy, startIndex, endIndex, isEnabled, storeID );
            }

            // The count comes back from the Pair, so a cached facet page also restores its total
            // without querying.
            howmanyItems = ConvertUtilities.ToInt32( pairValue.Second );

            return ( IList<Product> )pairValue.First;
        }

        public IList<Product> GetByDepartmentID( Culture culture, string departmentID, string sortBy, int startIndex, int endIndex, BoolFilter isEnabled, out int howmanyItems ,string storeID)
        {
            howmanyItems = 0;
            Pair pairValue;

            // The key holds departmentID in the position where the array overload below holds the
            // comma-joined IDs, with the same count of key arguments. A one-element array and the
            // same single ID therefore produce identical keys and share one entry.
            pairValue = ( Pair )_dataCache_Product.GetValue( GetByDepartmentIDSignature,
            _cacheDependency, culture.CultureID, departmentID, sortBy, startIndex, endIndex, isEnabled, storeID );
            if ( pairValue == null )
            {
                pairValue = new Pair();

                pairValue.First = _repository.GetByDepartmentID( culture, departmentID, sortBy, startIndex, endIndex, isEnabled, out howmanyItems, storeID );
                pairValue.Second = howmanyItems;

                _dataCache_Product.SetValue( GetByDepartmentIDSignature, pairValue, culture.CultureID, departmentID, sortBy, startIndex, endIndex, isEnabled, storeID );
            }


            howmanyItems = ConvertUtilities.ToInt32( pairValue.Second );

            return ( IList<Product> )pairValue.First;
        }

        public IList<Product> GetByDepartmentID( Culture culture, string[] departmentIDs, string sortBy, int startIndex, int endIndex, BoolFilter isEnabled, out int howmanyItems, string storeID )
        {
            howmanyItems = 0;
            Pair pairValue;

            // Joins the IDs with string.Join instead of GenerateUniqueStringFromList. Both produce
            // the same text, for example ["3","8"] becomes "3,8". A null array throws
            // ArgumentNullException before the lookup.
            pairValue = (Pair)_dataCache_Product.GetValue( GetByDepartmentIDSignature,
            _cacheDependency, culture.CultureID, string.Join( ",", departmentIDs ), sortBy, startIndex, endIndex, isEnabled, storeID );
            if( pairValue == null )
            {
                pairValue = new Pair();

                pairValue.First = _repository.GetByDepartmentID( culture, departmentIDs, sortBy, startIndex, endIndex, isEnabled, out howmanyItems, storeID );
                pairValue.Second = howmanyItems;

                _dataCache_Product.SetValue( GetByDepartmentIDSignature, pairValue, culture.CultureID, string.Join( ",", departmentIDs ), sortBy, startIndex, endIndex, isEnabled, storeID );
            }

            howmanyItems = ConvertUtilities.ToInt32( pairValue.Second );

            return (IList<Product>)pairValue.First;           
        }

        public bool ImageIsUsedByAnotherProduct( string urlLargeImage )
        {
            object result;

            // Boolean results are boxed into object, so false, which is not null, is cached just
            // like true. Only a missing entry triggers a query. The final cast to bool requires
            // that the store's value was a bool.
            result =
            _dataCache_Product.GetValue( ImageIsUsedByAnotherProductSignature, _cacheDependency, urlLargeImage );

            if ( result == null )
            {
                result = _repository.ImageIsUsedByAnotherProduct( urlLargeImage );

                _dataCache_Product.SetValue( ImageIsUsedByAnotherProductSignature, result, urlLargeImage );
            }

            return (bool)result;
        }

        public bool IsRegularImageExisting( string regularImagePath )
        {
            object result;

            // Same boxed-bool caching, keyed by the regular image path. A path checked once keeps
            // its answer until a write in this class clears the cache.
            result =
            _dataCache_Product.GetValue( IsRegularImageExistingSignature, _cacheDependency, regularImagePath );

            if ( result == null )
            {
                result = _repository.IsRegularImageExisting( regularImagePath );

                _dataCache_Product.SetValue( IsRegularImageExistingSignature, result, regularImagePath );
            }

            return (bool)result;
        }

        public bool IsLargeImageExisting( string largeImagePath )
        {
            object result;

            // Large image check, keyed by path under its own signature and cached the same way,
            // including false results.
            result =
            _dataCache_Product.GetValue( IsLargeImageExistingSignature, _cacheDependency, largeImagePath );

            if ( result == null )
            {
                result = _repository.IsLargeImageExisting( largeImagePath );

                _dataCache_Product.SetValue( IsLargeImageExistingSignature, result, largeImagePath );
            }

            return (bool)result;
        }

        public bool IsThumbnailImageExisting( string thumbnailImagePath )
        {
            object result;

            // Thumbnail counterpart of the existence checks above, with the same caching and cast.
            result =
            _dataCache_Product.GetValue( IsThumbnailImageExistingSignature, _cacheDependency, thumbnailImagePath );

            if ( result == null )
            {
                result = _repository.IsThumbnailImageExisting( thumbnailImagePath );

                _dataCache_Product.SetValue( IsThumbnailImageExistingSignature, result, thumbnailImagePath );
            }

            return (bool)result;
        }

        public bool IsImageSecondaryExisting( string imageSecondary )
        {
            object result;

            // Secondary image check. It shares the pattern of caching a boxed bool per path
            // string.
            result =
            _dataCache_Product.GetValue( IsImageSecondaryExistingSignature, _cacheDependency, imageSecondary );

            if ( result == null )
            {
                result = _repository.IsImageSecondaryExisting( imageSecondary );

                _dataCache_Product.SetValue( IsImageSecondaryExistingSignature, result, imageSecondary );
            }

            return (bool)result;
        }
        #region BestSeller
        public IList<Product> GetAllByBestSelling( Culture culture, int numberOfResult, int outOfStockValue, bool useStockInventoryControl, string storeID, string rootCategoryID, bool isIncludeProductKit )
        {
            // Seven key arguments, with isIncludeProductKit last. The overload below uses the same
            // signature with six, so leaving the flag out gives a separate entry from passing
            // false.
            IList<Product> productList =
            (IList<Product>)_dataCache_Product.GetValue( GetAllByBestSellingSignature,
            _cacheDependency, culture.CultureID, numberOfResult, outOfStockValue,
            useStockInventoryControl, storeID, rootCategoryID, isIncludeProductKit );

            if ( productList == null )
            {
                productList = _repository.GetAllByBestSelling( culture, numberOfResult, outOfStockValue,
                useStockInventoryControl, storeID, rootCategoryID, isIncludeProductKit );

                _dataCache_Product.SetValue( GetAllByBestSellingSignature, productList,
                culture.CultureID, numberOfResult, outOfStockValue, useStockInventoryControl, storeID, rootCategoryID, isIncludeProductKit );
            }

            return productList;
        }

        public IList<Product> GetAllByBestSelling( Culture culture, int numberOfResult, int outOfStockValue, bool useStockInventoryControl, string storeID, string rootCategoryID )
        {
            // Six key arguments. These entries are separate from the seven-argument form above
            // even for equal leading values.
            IList<Product> productList =
            (IList<Product>)_dataCache_Product.GetValue( GetAllByBestSellingSignature,
            _cacheDependency, culture.CultureID, numberOfResult, outOfStockValue, useStockInventoryControl, storeID, rootCategoryID );

            if ( productList == null )
            {
                productList = _repository.GetAllByBestSelling( culture, numberOfResult, outOfStockValue, useStockInventoryControl, storeID, rootCategoryID);

                _dataCache_Product.SetValue( GetAllByBestSellingSignature, productList,
                culture.CultureID, numberOfResult, outOfStockValue, useStockInventoryControl, storeID, rootCategoryID );
            }

            return productList;
        }
        #endregion
        #region Random

        public IList<Product> GetAllByRandom( Culture culture, int numberOfRandomProducts, int outOfStockValue, bool useStockInventoryControl, string storeID, string rootCategoryID, bool isIncludeProductKit  )
        {
            // Random selections are cached too. Once stored, an identical call returns the same
            // selection until a write clears the cache.
            IList<Product> productList =
            (IList<Product>)_dataCache_Product.GetValue( GetAllByRandomSignature,
            _cacheDependency, culture.CultureID, numberOfRandomProducts, outOfStockValue,
            useStockInventoryControl, storeID, rootCategoryID, isIncludeProductKit );

            if ( productList == null )
            {
                productList = _repository.GetAllByRandom( culture, numberOfRandomProducts, outOfStockValue,
                useStockInventoryControl, storeID, rootCategoryID, isIncludeProductKit );

                _dataCache_Product.SetValue( GetAllByRandomSignature, productList,
                culture.CultureID, numberOfRandomProducts, outOfStockValue,
                useStockInventoryControl, storeID, rootCategoryID, isIncludeProductKit );
            }

            return productList;
        }

        public IList<Product> GetAllByRandom( Culture culture, int numberOfRandomProducts, int outOfStockValue, bool useStockInventoryControl, string storeID, string rootCategoryID)
        {
            // Six-argument random overload on the same signature, separated from the one above by
            // key count.
            IList<Product> productList =
            (IList<Product>)_dataCache_Product.GetValue( GetAllByRandomSignature,
            _cacheDependency, culture.CultureID, numberOfRandomProducts, outOfStockValue,
            useStockInventoryControl, storeID, rootCategoryID );

            if ( productList == null )
            {
                productList = _repository.GetAllByRandom( culture, numberOfRandomProducts, outOfStockValue,
                useStockInventoryControl, storeID, rootCategoryID);

                _dataCache_Product.SetValue( GetAllByRandomSignature, productList,
                culture.CultureID, numberOfRandomProducts, outOfStockValue,
                useStockInventoryControl, storeID, rootCategoryID );
            }

            return productList;
        }
        #endregion
        #region New Arrival
        public IList<Product> GetAllByNewArrival( Culture culture, int numberOfRandomProducts, int outOfStockValue, bool useStockInventoryControl, string storeID, string rootCategoryID, bool isIncludeProductKit )
        {
            // New arrivals with the kit flag as the seventh key argument. numberOfRandomProducts
            // is the result count passed to the store.
            IList<Product> productList =
            (IList<Product>)_dataCache_Product.GetValue( GetAllByNewArrivalSignature,
            _cacheDependency, culture.CultureID, numberOfRandomProducts, outOfStockValue,
            useStockInventoryControl, storeID, rootCategoryID, isIncludeProductKit );

            if ( productList == null )
            {
                productList = _repository.GetAllByNewArrival( culture, numberOfRandomProducts,
                outOfStockValue, useStockInventoryControl, storeID, rootCategoryID, isIncludeProductKit );

                _dataCache_Product.SetValue( GetAllByNewArrivalSignature, productList,
                culture.CultureID, numberOfRandomProducts, outOfStockValue, useStockInventoryControl, storeID, rootCategoryID, isIncludeProductKit );
            }

            return productList;
        }

        public IList<Product> GetAllByNewArrival( Culture culture, int numberOfRandomProducts, int outOfStockValue, bool useStockInventoryControl, string storeID, string rootCategoryID)
        {
            // Six-argument new-arrival form. It is kept apart from the kit-flag overload only by
            // its shorter key.
            IList<Product> productList =
            (IList<Product>)_dataCache_Product.GetValue( GetAllByNewArrivalSignature,
            _cacheDependency, culture.CultureID, numberOfRandomProducts, outOfStockValue, useStockInventoryControl, storeID, rootCategoryID );

            if ( productList == null )
            {
                productList = _repository.GetAllByNewArrival( culture, numberOfRandomProducts,
                outOfStockValue, useStockInventoryControl, storeID, rootCategoryID);

                _dataCache_Product.SetValue( GetAllByNewArrivalSignature, productList,
                culture.CultureID, numberOfRandomProducts, outOfStockValue, useStockInventoryControl, storeID, rootCategoryID );
            }

            return productList;
        }
        #endregion
        #region Today Special        
        public IList<Product> GetAllByTodaySpecial( Culture culture, int outOfStockValue, bool useStockInventoryControl, string storeID, string rootCategoryID, bool isIncludeProductKit )
        {
            // Six key arguments, no result count. The store decides how many products are
            // returned.
            IList<Product> productList =
            (IList<Product>)_dataCache_Product.GetValue( GetAllByTodaySpecialSignature,
            _cacheDependency, culture.CultureID, outOfStockValue, useStockInventoryControl, storeID, rootCategoryID, isIncludeProductKit );

            if ( productList == null )
            {
                productList = _repository.GetAllByTodaySpecial( culture, outOfStockValue, useStockInventoryControl, storeID, rootCategoryID, isIncludeProductKit);

                _dataCache_Product.SetValue( GetAllByTodaySpecialSignature, productList,
                culture.CultureID, outOfStockValue, useStockInventoryControl, storeID, rootCategoryID, isIncludeProductKit );
            }

            return productList;
        }

        public IList<Product> GetAllByTodaySpecial( Culture culture, int outOfStockValue, bool useStockInventoryControl, string storeID, string rootCategoryID)
        {
            // Five-argument form of the same signature. These entries stay distinct from the
            // six-argument ones above.
            IList<Product> productList =
            (IList<Product>)_dataCache_Product.GetValue( GetAllByTodaySpecialSignature,
            _cacheDependency, culture.CultureID, outOfStockValue, useStockInventoryControl, storeID, rootCategoryID );

            if ( productList == null )
            {
                productList = _repository.GetAllByTodaySpecial( culture, outOfStockValue, useStockInventoryControl, storeID, rootCategoryID);

                _dataCache_Product.SetValue( GetAllByTodaySpecialSignature, productList,
                culture.CultureID, outOfStockValue, useStockInventoryControl, storeID, rootCategoryID );
            }

            return productList;
        }        
        #endregion

        public IList<Product> GetAllByTaxClassID( Culture culture, string taxClassID , string storeID)
        {
            // Products for one tax class, keyed by culture, tax class and store.
            IList<Product> productList =
            (IList<Product>)_dataCache_Product.GetValue( GetAllByTaxClassIDSignature, _cacheDependency, culture.CultureID, taxClassID, storeID );

            if ( productList == null )
            {
                productList = _repository.GetAllByTaxClassID( culture, taxClassID, storeID );

                _dataCache_Product.SetValue( GetAllByTaxClassIDSignature, productList, culture.CultureID, taxClassID, storeID );
            }

            return productList;
        }

        public IList<Product> GetAllBySubscriptionLevelID( Culture culture, string subscriptionID, string storeID )
        {
            // Keyed by culture, subscription ID and store, in the same order for get and set.
            IList<Product> productList =
            (IList<Product>)_dataCache_Product.GetValue( GetAllBySubscriptionLevelIDSignature, _cacheDependency, culture.CultureID, subscriptionID, storeID );

            if ( productList == null )
            {
                productList = _repository.GetAllBySubscriptionLevelID( culture, subscriptionID, storeID );

                _dataCache_Product.SetValue( GetAllBySubscriptionLevelIDSignature, productList, culture.CultureID, subscriptionID, storeID );
            }

            return productList;
        }

        #region ProductCount

        public int GetAllProductCount()
        {
            // Stores the count already converted to int, so both paths convert an int on return. A
            // count of zero is a boxed 0, not null, so it is cached as well.
            object result =
            _dataCache_Product.GetValue( GetAllProductCountSignature, _cacheDependency );

            if ( result == null )
            {
                result = _repository.GetAllProductCount();

                _dataCache_Product.SetValue( GetAllProductCountSignature, ConvertUtilities.ToInt32( result ) );
            }

            return ConvertUtilities.ToInt32( result );
        }

        public decimal GetMaxPriceByCategoryDepartment( Culture culture, string[] categoryIDs, string[] departmentIDs, BoolFilter isEnabled, string storeID )
        {
            object result;
            // Both arrays are joined for the key, so ID order matters: ["1","2"] and ["2","1"] are
            // separate entries. The converted decimal is what gets stored.
            result = _dataCache_Product.GetValue( GetMaxPriceByCategoryDepartmentSignature,
            _cacheDependency, culture.CultureID, string.Join( ",", categoryIDs ),
            string.Join( ",", departmentIDs ), isEnabled, storeID );
            if ( result == null )
            {
                result = _repository.GetMaxPriceByCategoryDepartment( culture, categoryIDs, departmentIDs, isEnabled, storeID );

                _dataCache_Product.SetValue( GetMaxPriceByCategoryDepartmentSignature, ConvertUtilities.ToDecimal( result ),
                culture.CultureID, string.Join( ",", categoryIDs ), string.Join( ",", departmentIDs ), isEnabled, storeID );
            }

            return ConvertUtilities.ToDecimal( result );
        }

        public int GetFacetCount( Culture culture, string[] categoryIDs, string[] departmentIDs, string manufacturerID, string minPrice, string maxPrice, IList<SpecificationItemValue> specValueList, string sortBy, BoolFilter isEnabled, string storeID )
        {
            // Unlike the other counts, this stores the raw store value and converts it only on
            // return. The key has no page range, so one count serves every page of the matching
            // facet search.
            object result =
            _dataCache_Product.GetValue( GetFacetCountSignature, _cacheDependency,
            culture.CultureID, string.Join( ",", categoryIDs ), string.Join( ",", departmentIDs ), manufacturerID, minPrice, maxPrice,
            ConvertSpecificationItemValueListToString( specValueList ), sortBy, isEnabled, storeID );

            if ( result == null )
            {
                result = _repository.GetFacetCount( culture, categoryIDs, departmentIDs, manufacturerID,
                minPrice, maxPrice, specValueList, sortBy, isEnabled, storeID );

                _dataCache_Product.SetValue( GetFacetCountSignature, result,
                culture.CultureID, string.Join( ",", categoryIDs ), string.Join( ",", departmentIDs ), manufacturerID, minPrice, maxPrice,
                ConvertSpecificationItemValueListToString( specValueList ), sortBy, isEnabled, storeID );
            }

            return ConvertUtilities.ToInt32( result );
        }

        public int GetAllProductCountBySku( string sku )
        {
            // Count for one SKU, stored as an int. Zero results are cached and do not trigger a
            // new query.
            object result =
            _dataCache_Product.GetValue( GetAllProductCountBySkuSignature, _cacheDependency, sku );

            if ( result == null )
            {
                result = _repository.GetAllProductCountBySku( sku );

                _dataCache_Product.SetValue( GetAllProductCountBySkuSignature, ConvertUtilities.ToInt32( result ), sku );
            }

            return ConvertUtilities.ToInt32( result );
        }

        public int GetAllProductInactiveCount()
        {
            // No key arguments beyond the signature, so there is a single cached inactive count
            // until the next write.
            object result =
            _dataCache_Product.GetValue( GetAllProductInactiveCountSignature, _cacheDependency );

            if ( result == null )
            {
                result = _repository.GetAllProductInactiveCount();

                _dataCache_Product.SetValue( GetAllProductInactiveCountSignature, ConvertUtilities.ToInt32( result ) );
            }

            return ConvertUtilities.ToInt32( result );
        }

        public int GetAllProductInLowStockCount( int lowStock, bool useStockInventoryControl )
        {
            // Keyed by the threshold and the inventory flag, so lowStock values of 5 and 10 are
            // separate entries.
            object result =
            _dataCache_Product.GetValue( GetAllProductInLowStockCountSignature, _cacheDependency, lowStock, useStockInventoryControl );

            if ( result == null )
            {
                result = _repository.GetAllProductInLowStockCount( lowStock, useStockInventoryControl );

                _dataCache_Product.SetValue( GetAllProductInLowStockCountSignature, ConvertUtilities.ToInt32( result ), lowStock, useStockInventoryControl );
            }

            return ConvertUtilities.ToInt32( result );
        }

        public int GetProductCountByCategoryID( string categoryID, BoolFilter isEnabled )
        {
            // Two key arguments. The array overload below uses a single joined string on the same
            // signature, so a lone ID never collides with it.
            object result =
            _dataCache_Product.GetValue( GetProductCountByCategoryIDSignature, _cacheDependency, categoryID, isEnabled );

            if ( result == null )
            {
                result = _repository.GetProductCountByCategoryID( categoryID, isEnabled );

                _dataCache_Product.SetValue( GetProductCountByCategoryIDSignature, ConvertUtilities.ToInt32( result ), categoryID, isEnabled );
            }

            return ConvertUtilities.ToInt32( result );
        }

        public int GetProductCountByCategoryID( string[] categoryIDs )
        {
            // Joins the IDs for the key. An empty array gives "" and still makes a lookup and a
            // store call on a miss.
            object result =
            _dataCache_Product.GetValue( GetProductCountByCategoryIDSignature, _cacheDependency, string.Join(",", categoryIDs ) );

            if ( result == null )
            {
                result = _repository.GetProductCountByCategoryID( categoryIDs );

                _dataCache_Product.SetValue( GetProductCountByCategoryIDSignature, ConvertUtilities.ToInt32( result ), string.Join( ",", categoryIDs ) );
            }

            return ConvertUtilities.ToInt32( result );
        }

        public int GetProductCountByDepartmentID( string departmentID, BoolFilter isEnabled )
        {
            // Department counterpart with two key arguments. It is separated from the joined-array
            // form by argument count.
            object result =
            _dataCache_Product.GetValue( GetProductCountByDepartmentIDSignature, _cacheDependency, departmentID, isEnabled );

            if ( result == null )
            {
                result = _repository.GetProductCountByDepartmentID( departmentID, isEnabled );

                _dataCache_Product.SetValue( GetProductCountByDepartmentIDSignature, ConvertUtilities.ToInt32( result ), departmentID, isEnabled );
            }

            return ConvertUtilities.ToInt32( result );
        }

        public int GetProductCountByDepartmentID( string[] departmentIDs )
        {
            // One joined key argument. A null array throws ArgumentNullException from string.Join
            // before the lookup.
            object result =
            _dataCache_Product.GetValue( GetProductCountByDepartmentIDSignature, _cacheDependency, string.Join( ",", departmentIDs ) );

            if ( result == null )
            {
                result = _repository.GetProductCountByDepartmentID( departmentIDs );

                _dataCache_Product.SetValue( GetProductCountByDepartmentIDSignature, ConvertUtilities.ToInt32( result ), string.Join( ",", departmentIDs ) );
            }

            return ConvertUtilities.ToInt32( result );
        }

        public int GetProductCountByManufacturerID( string manufacturerID, BoolFilter isEnabled )
        {
            // Manufacturer count keyed by ID and filter. Each BoolFilter value gets its own entry.
            object result =
            _dataCache_Product.GetValue( GetProductCountByManufacturerIDSignature, _cacheDependency, manufacturerID, isEnabled );

            if ( result == null )
            {
                result = _repository.GetProductCountByManufacturerID( manufacturerID, isEnabled );

                _dataCache_Product.SetValue( GetProductCountByManufacturerIDSignature, ConvertUtilities.ToInt32( result ), manufacturerID, isEnabled );
            }

            return ConvertUtilities.ToInt32( result );
        }

        public Dictionary<string, int> GetProductCountGroupByCategoryID()
        {
            // The whole per-category count map is one entry under the signature alone, cast back
            // to Dictionary<string,int> on return.
            object dic =
            _dataCache_Product.GetValue( GetProductCountGroupByCategoryIDSignature, _cacheDependency );

            if ( dic == null )
            {
                dic = _repository.GetProductCountGroupByCategoryID();

                _dataCache_Product.SetValue( GetProductCountGroupByCategoryIDSignature, dic );
            }

            return (Dictionary<string, int>)dic;
        }

        public Dictionary<string, int> GetProductCountGroupByDepartmentID()
        {

            // Per-department map, cached as a single entry the same way as the category map.
            object dic =
            _dataCache_Product.GetValue( GetProductCountGroupByDepartmentIDSignature, _cacheDependency );

            if ( dic == null )
            {
                dic = _repository.GetProductCountGroupByDepartmentID();

                _dataCache_Product.SetValue( GetProductCountGroupByDepartmentIDSignature, dic );
            }

            return (Dictionary<string, int>)dic;
        }
        #endregion
        #region Table Schema

        public IList<TableSchemaItem> GetTableSchema()
        {
            // Schema items are cached once with no key arguments. Any write in this class clears
            // them as well.
            IList<TableSchemaItem> schemaList =
            (IList<TableSchemaItem>)_dataCache_Product.GetValue( GetTableSchemaSignature, _cacheDependency );

            if ( schemaList == null )
            {
                schemaList = _repository.GetTableSchema();

                _dataCache_Product.SetValue( GetTableSchemaSignature, schemaList );
            }

            return schemaList;
        }
        #endregion

        public bool HasProductInDiscountGroup( string discountgroupID )
        {
            object result;
            // Converted with ConvertUtilities.ToBoolean rather than a direct cast, unlike the
            // image checks.
            result =
            _dataCache_Product.GetValue( HasProductInDiscountGroupSignature, _cacheDependency, discountgroupID );
            if ( result == null )
            {
                result = _repository.HasProductInDiscountGroup( discountgroupID );

                _dataCache_Product.SetValue( HasProductInDiscountGroupSignature, result, discountgroupID );
            }

            return ConvertUtilities.ToBoolean( result );
        }

        public IList<Product> SearchProduct( Culture culture, string categoryID, string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems, string storeID, string rootCategoryID )
        {
            howManyItems = 0;

            // The filter enters the key through searchFilter.ToString(), so two filters whose
            // ToString output matches share one entry. A null searchFilter throws before any
            // lookup.
            Pair pairValue = ( Pair )_dataCache_Product.GetValue( SearchProductSignature,
            _cacheDependency, culture.CultureID, categoryID, sortBy, searchFilter.ToString(), startIndex, endIndex, storeID, rootCategoryID );
            if ( pairValue == null )
            {
                pairValue = new Pair();

                pairValue.First = _repository.SearchProduct( culture, categoryID, sortBy, searchFilter,
                startIndex, endIndex, out howManyItems, storeID, rootCategoryID );
                pairValue.Second = howManyItems;

                _dataCache_Product.SetValue( SearchProductSignature, pairValue,
                culture.CultureID, categoryID, sortBy, searchFilter.ToString(),
                startIndex, endIndex, storeID, rootCategoryID );
            }

            // The total restored from the Pair, so a cached search page also reports its full hit
            // count.
            howManyItems = ConvertUtilities.ToInt32( pairValue.Second );

            return ( IList<Product> )pairValue.First;
        }

        public IList<Product> QuickSearch( Culture culture, string searchTerm, string[] searchFieldList, string sortBy,
        int startIndex, int endIndex, out int howManyItems, string storeID, string rootCategoryID, string searchType )
        {
            howManyItems = 0;

            // searchFieldList is joined with commas, so ["name","sku"] and ["sku","name"] make
            // different keys. The search term is part of the key as given.
            Pair pairValue = ( Pair )_dataCache_Product.GetValue( QuickSearchSignature,
            _cacheDependency, culture.CultureID, searchTerm, string.Join( ",", searchFieldList ),
            sortBy, startIndex, endIndex, storeID, rootCategoryID, searchType );
            if ( pairValue == null )
            {
                pairValue = new Pair();

                pairValue.First = _repository.QuickSearch( culture, searchTerm, searchFieldList, sortBy,
                startIndex, endIndex, out howManyItems, storeID, rootCategoryID, searchType );
                pairValue.Second = howManyItems;

                _dataCache_Product.SetValue( QuickSearchSignature, pairValue,
                culture.CultureID, searchTerm, string.Join( ",", searchFieldList ),
                sortBy, startIndex, endIndex, storeID, rootCategoryID, searchType );
            }

            howManyItems = ConvertUtilities.ToInt32( pairValue.Second );

            return ( IList<Product> )pairValue.First;
        }

        /// <summary>
        /// All AdvancedSearch overloads share one signature. Only the number and position of key
        /// arguments separate their entries.
        /// </summary>
        public IList<Product> AdvancedSearch( Culture culture, string categoryIDs, string sortBy, string searchTerm, string price1, string price2,
        string[] searchFieldList, int startIndex, int endIndex, out int howManyItems, string storeID, string rootCategoryID, string searchType )
        {
            howManyItems = 0;

            // Twelve key arguments follow the signature.
            Pair pairValue = (Pair)_dataCache_Product.GetValue( AdvancedSearchSignature,
            _cacheDependency, culture.CultureID, categoryIDs, sortBy, searchTerm, price1, price2,
            string.Join( ",", searchFieldList ), startIndex, endIndex, storeID, rootCategoryID, searchType );
            if ( pairValue == null )
            {
                pairValue = new Pair();

                pairValue.First = _repository.AdvancedSearch( culture, categoryIDs, sortBy, searchTerm, price1, price2,
                searchFieldList, startIndex, endIndex, out howManyItems, storeID, rootCategoryID, searchType );
                pairValue.Second = howManyItems;

                _dataCache_Product.SetValue( AdvancedSearchSignature, pairValue,
                culture.CultureID, categoryIDs, sortBy, searchTerm, price1, price2,
                string.Join( ",", searchFieldList ), startIndex, endIndex, storeID, rootCategoryID, searchType );
            }

            howManyItems = ConvertUtilities.ToInt32( pairValue.Second );

            return ( IList<Product> )pairValue.First;
        }

        public IList<Product> AdvancedSearch( Culture culture, string categoryIDs, string departmentIDs, string manufacturerID,
        string sortBy, string searchTerm, string price1, string price2, string[] searchFieldList, int startIndex, int endIndex,
        out int howManyItems, string storeID, string rootCategoryID, string rootDepartmentID, string searchType )
        {
            howManyItems = 0;

            // Fifteen key arguments, the most of the three overloads. They add departmentIDs,
            // manufacturerID and rootDepartmentID.
            Pair pairValue = ( Pair )_dataCache_Product.GetValue( AdvancedSearchSignature,
            _cacheDependency, culture.CultureID, categoryIDs, departmentIDs, manufacturerID,
            sortBy, searchTerm, price1, price2, string.Join(",", searchFieldList),
            startIndex, endIndex, storeID, rootCategoryID, rootDepartmentID, searchType );
            if ( pairValue == null )
            {
                pairValue = new Pair();

                pairValue.First = _repository.AdvancedSearch( culture, categoryIDs, departmentIDs,
                manufacturerID, sortBy, searchTerm, price1, price2, searchFieldList, startIndex, endIndex,
                out howManyItems, storeID, rootCategoryID, rootDepartmentID, searchType );
                pairValue.Second = howManyItems;

                _dataCache_Product.SetValue( AdvancedSearchSignature, pairValue,
                culture.CultureID, categoryIDs, departmentIDs, manufacturerID,
                sortBy, searchTerm, price1, price2, string.Join( ",", searchFieldList ),
                startIndex, endIndex, storeID, rootCategoryID, rootDepartmentID, searchType );
            }

            howManyItems = ConvertUtilities.ToInt32( pairValue.Second );

            return ( IList<Product> )pairValue.First;
        }

        public IList<Product> AdvancedSearch( Culture culture, string categoryIDs, string sortBy, string searchTerm, string price1, string price2,
        string[] searchFieldList, int startIndex, int endIndex, out int howManyItems, string storeID, string rootCategoryID, bool isIncludeProductKit , string searchType)
        {
            howManyItems = 0;

            // Thirteen key arguments: the first overload's twelve, with isIncludeProductKit placed
            // before searchType.
            Pair pairValue = ( Pair )_dataCache_Product.GetValue( AdvancedSearchSignature,
            _cacheDependency, culture.CultureID, categoryIDs, sortBy, searchTerm, price1, price2,
            string.Join( ",", searchFieldList ), startIndex, endIndex, storeID, rootCategoryID, isIncludeProductKit, searchType );
            if ( pairValue == null )
            {
                pairValue = new Pair();

                pairValue.First = _repository.AdvancedSearch( culture, categoryIDs, sortBy, searchTerm, price1, price2,
                searchFieldList, startIndex, endIndex, out howManyItems, storeID, rootCategoryID, isIncludeProductKit, searchType );
                pairValue.Second = howManyItems;

                _dataCache_Product.SetValue( AdvancedSearchSignature, pairValue,
                culture.CultureID, categoryIDs, sortBy, searchTerm, price1, price2,
                string.Join( ",", searchFieldList ), startIndex, endIndex, storeID, rootCategoryID, isIncludeProductKit, searchType );
            }

            howManyItems = ConvertUtilities.ToInt32( pairValue.Second );

            return ( IList<Product> )pairValue.First;
        }

        /// <summary>
        /// Uses its own signature. Its key arguments line up in count with the first AdvancedSearch
        /// overload, with departmentIDs and rootDepartmentID in the category positions.
        /// </summary>
        public IList<Product> AdvancedSearchDepartment( Culture culture, string departmentIDs, string sortBy, string searchTerm, string price1, string price2,
        string[] searchFieldList, int startIndex, int endIndex, out int howManyItems, string storeID, string rootDepartmentID, string searchType )
        {
            howManyItems = 0;

            // The store receives the department string unchanged. Only searchFieldList is joined,
            // and only for the key.
            Pair pairValue = ( Pair )_dataCache_Product.GetValue( AdvancedSearchDepartmentSignature,
            _cacheDependency, culture.CultureID, departmentIDs, sortBy, searchTerm, price1, price2,
            string.Join( ",", searchFieldList ), startIndex, endIndex, storeID, rootDepartmentID, searchType );
            if ( pairValue == null )
            {
                pairValue = new Pair();

                pairValue.First = _repository.AdvancedSearchDepartment( culture, departmentIDs, sortBy, searchTerm, price1, price2,
                searchFieldList, startIndex, endIndex, out howManyItems, storeID, rootDepartmentID, searchType );
                pairValue.Second = howManyItems;

                _dataCache_Product.SetValue( AdvancedSearchDepartmentSignature, pairValue,
                culture.CultureID, departmentIDs, sortBy, searchTerm, price1, price2,
                string.Join( ",", searchFieldList ), startIndex, endIndex, storeID, rootDepartmentID, searchType );
            }

            howManyItems = ConvertUtilities.ToInt32( pairValue.Second );

            return ( IList<Product> )pairValue.First;
        }

        public DataTable GetStockOptionLine(Culture culture, string[] optionGroupIDs)
        {
            // The optionGroupIDs array itself is the key argument, not a joined string. Whether
            // two arrays with the same IDs match depends on how DataCache builds keys. The
            // DataTable is returned as stored.
            DataTable result =
            (DataTable)_dataCache_Product.GetValue( GetStockOptionLineSignature, _cacheDependency, culture.CultureID, optionGroupIDs );

            if (result == null )
            {
                result = _repository.GetStockOptionLine( culture, optionGroupIDs );

                _dataCache_Product.SetValue( GetStockOptionLineSignature, result, culture.CultureID, optionGroupIDs );
            }

            return result;
        }

        public IList<string> GetProductIDListByCategoryDepartment( string[] categoryIDs, string[] departmentIDs, string manufacturerID, BoolFilter isEnabled, string storeID )
        {
            // Both ID arrays are joined for the key, followed by the manufacturer, filter and
            // store. Null arrays throw from string.Join.
            IList<string> list =
            (IList<string>)_dataCache_Product.GetValue( GetProductIDListByCategoryDepartmentSignature, _cacheDependency,
            string.Join( ",",categoryIDs ), string.Join( ",", departmentIDs ), manufacturerID, isEnabled, storeID );

            if ( list == null )
            {
                list = _repository.GetProductIDListByCategoryDepartment( categoryIDs, departmentIDs, manufacturerID, isEnabled, storeID );

                _dataCache_Product.SetValue( GetProductIDListByCategoryDepartmentSignature, list, string.Join( ",", categoryIDs ), string.Join( ",", departmentIDs ), manufacturerID, isEnabled, storeID );
            }

            return list;
        }

        public IList<ProductPrice> GetProductPrices( string productID )
        {
            // All price rows for one product, cached per productID and dropped by the price writes
            // below.
            IList<ProductPrice> productPriceList =
            (IList<ProductPrice>)_dataCache_Product.GetValue( GetProductPricesSignature, _cacheDependency, productID );

            if ( productPriceList == null )
            {
                productPriceList = _repository.GetProductPrices( productID );

                _dataCache_Product.SetValue( GetProductPricesSignature, productPriceList, productID );
            }

            return productPriceList;
        }

        public IList<ProductPrice> GetDefaultProductPriceList()
        {
            // The default price list is a single entry with no key arguments.
            IList<ProductPrice> productPriceList =
            (IList<ProductPrice>)_dataCache_Product.GetValue( GetDefaultProductPriceListSignature, _cacheDependency );

            if ( productPriceList == null )
            {
                productPriceList = _repository.GetDefaultProductPriceList();

                _dataCache_Product.SetValue( GetDefaultProductPriceListSignature, productPriceList );
            }

            return productPriceList;
        }

        public ProductPrice GetDefaultProductPrice( string productID )
        {
            // Default price for one product, keyed by productID. A null from the store is saved,
            // so the next call misses and queries again.
            ProductPrice productPrice =
            (ProductPrice)_dataCache_Product.GetValue( GetDefaultProductPriceSignature, _cacheDependency, productID );
            if ( productPrice == null )
            {
                productPrice = _repository.GetDefaultProductPrice( productID );

                _dataCache_Product.SetValue( GetDefaultProductPriceSignature, productPrice, productID );
            }

            return productPrice;
        }

        /// <summary>
        /// Removes a store's prices, then clears the caches so no price list or product keeps the
        /// removed rows.
        /// </summary>
        public void DeleteProductPricesByStoreID( string storeID )
        {
            _repository.DeleteProductPricesByStoreID( storeID );

            _dataCache_Product.ClearRepositoryCache();
            _dataCache_OptionGroup.ClearRepositoryCache();
            _dataCache_GoogleFeedMapping.ClearRepositoryCache();
            _dataCache_SpecificationItem.ClearRepositoryCache();
        }

        /// <summary>
        /// Creates store prices through the repository, then clears, so GetProductPrices and GetOne
        /// rebuild with the new rows.
        /// </summary>
        public void CreateProductPricesFromDefaultByStoreID( string storeID )
        {
            _repository.CreateProductPricesFromDefaultByStoreID( storeID );

            _dataCache_Product.ClearRepositoryCache();
            _dataCache_OptionGroup.ClearRepositoryCache();
            _dataCache_GoogleFeedMapping.ClearRepositoryCache();
            _dataCache_SpecificationItem.ClearRepositoryCache();
        }
        #region QuickBook
        public IList<Product> GetByIsQBExported( Culture culture, bool isQBExported, string rootCategoryID, string storeID, string existList )
        {
            // QuickBook reads skip the cache and query every time, so they reflect export flags
            // right after UpdateQBData.
            IList<Product> productList =  _repository.GetByIsQBExported( culture, isQBExported, rootCategoryID, storeID, existList );
              

            return productList;
        }
        
        public IList<Product> GetAllQBProduct( Culture culture, string rootCategoryID, string storeID )
        {
            // Also uncached. Every call goes to the store.
            IList<Product> productList = _repository.GetAllQBProduct( culture, rootCategoryID, storeID );
            return productList;
        }
       
        /// <summary>
        /// Updates export data for one product, then clears the caches like the other writes.
        /// </summary>
        public void UpdateQBData( string productID, string qbListID, bool isQBExported )
        {
            _repository.UpdateQBData( productID, qbListID, isQBExported );

            _dataCache_Product.ClearRepositoryCache();
            _dataCache_OptionGroup.ClearRepositoryCache();
            _dataCache_GoogleFeedMapping.ClearRepositoryCache();
            _dataCache_SpecificationItem.ClearRepositoryCache();
        }

        /// <summary>
        /// Same write-then-clear order, applied to the store-wide QuickBook default.
        /// </summary>
        public void SetDefaultQBData( string qbListID )
        {
            _repository.SetDefaultQBData( qbListID );

            _dataCache_Product.ClearRepositoryCache();
            _dataCache_OptionGroup.ClearRepositoryCache();
            _dataCache_GoogleFeedMapping.ClearRepositoryCache();
            _dataCache_SpecificationItem.ClearRepositoryCache();
        }

        #endregion

        public int CountQuickSearchResult( Culture culture, string searchTerm, string[] searchFieldList,
        string sortBy, string storeID, string rootCategoryID, string searchType )
        {
            // The count goes straight to the repository. Unlike QuickSearch, nothing here is
            // cached.
            int result = _repository.CountQuickSearchResult( culture, searchTerm, searchFieldList,
            sortBy, storeID, rootCategoryID, searchType );

            return result;
        }

        public Product GetOneLargeProduct( Culture culture, string productID, string storeID )
        {
            // Reads, creates and updates for large products call the uncached repository directly,
            // with no cache lookup and no cache clearing.
            Product result = _repository.GetOneLargeProduct( culture, productID,storeID );

            return result;
        }

        public Product CreateLargeProductItem( Product product, ProductLocale locale,
        ArrayList categoryVisibleIDList, bool processImage, bool isUseOption )
        {
            Product result = _repository.CreateLargeProductItem( product, locale,
            categoryVisibleIDList, processImage, isUseOption );

            return result;
        }

        public Product UpdateLargeProductItem( Product product,
        ArrayList categoryVisibleIDList, bool processImage, bool isUseOption )
        {
            Product result = _repository.UpdateLargeProductItem( product,
            categoryVisibleIDList, processImage, isUseOption );

            return result;
        }

        public Product GetOneBySku( Culture culture, string storeID, string sku )
        {
            // Lookups by SKU, URL name and product name bypass the cache. GetProductIDBySku and
            // GetProductIDFromUrlName cache only the ID.
            Product result = _repository.GetOneBySku( culture, storeID, sku );
            return result;
        }

        public Product GetOneByUrlName( Culture culture, string storeID, string name )
        {
            Product result = _repository.GetOneByUrlName( culture, storeID, name );
            return result;
        }

        public IList<Product> GetProductByName( Culture culture, string storeID, string name )
        {
            return _repository.GetProductByName( culture, storeID, name );
        }

        public bool IsUseCustomPrice( string productID )
        {
            // Read straight from the repository on every call.
            return _repository.IsUseCustomPrice( productID );
        }
        public IList<Product> GetAllProductKit(Culture culture)
        {
            // All kits for a culture under one entry, keyed by culture ID alone.
            IList<Product> productList =
            (IList<Product>)_dataCache_Product.GetValue(GetAllProductKitSignature, _cacheDependency, culture.CultureID);

            if (productList == null)
            {
                productList = _repository.GetAllProductKit(culture);

                _dataCache_Product.SetValue(GetAllProductKitSignature, productList, culture.CultureID);
            }

            return productList;
        }
        public IList<Product> GetProductKitItems(Culture culture, string ProductKitGroupID, string sortBy )
        {
            // Kit items keyed by culture, group ID and sort order, so each sort order is a
            // separate entry.
            IList<Product> productList =
            (IList<Product>)_dataCache_Product.GetValue(GetProductKitItemsSignature, _cacheDependency, culture.CultureID, ProductKitGroupID, sortBy);

            if (productList == null)
            {
                productList = _repository.GetProductKitItems(culture, ProductKitGroupID, sortBy );

                _dataCache_Product.SetValue(GetProductKitItemsSignature, productList, culture.CultureID, ProductKitGroupID, sortBy);
            }

            return productList;
        }

        public IList<ProductSpecification> GetAllProductSpecifications()
        {
            // Every product specification under one entry, keyed by the signature alone.
            IList<ProductSpecification> productSpList =
            (IList<ProductSpecification>)_dataCache_Product.GetValue( GetAllProductSpecificationsSignature, _cacheDependency);

            if ( productSpList == null )
            {
                productSpList = _repository.GetAllProductSpecifications();

                _dataCache_Product.SetValue( GetAllProductSpecificationsSignature, productSpList);
            }

            return productSpList;
        }

        public bool CheckIsProductKitByProductID( string productID )
        {
            // Cast with (bool), as the image checks are. A false result is boxed and cached like
            // true.
            object result =
            _dataCache_Product.GetValue( CheckIsProductKitByProductIDSignature, _cacheDependency, productID );

            if ( result == null )
            {
                result = _repository.CheckIsProductKitByProductID( productID );

                _dataCache_Product.SetValue( CheckIsProductKitByProductIDSignature,
                                             result, productID );
            }

            return ( bool )result;
        }

        public void IncreaseViewCount( string productID )
        {
            // Goes straight to the repository. No cache is read or cleared, so cached entries stay
            // as they were loaded.
            _repository.IncreaseViewCount( productID );
        }

        public Dictionary<string,string> GetMultipleCategoryProduct()
        {
            // The whole map is one entry, cast back to Dictionary<string,string> on return.
            object result =_dataCache_Product.GetValue(GetMultipleCategoryProductSignature, _cacheDependency);

            if ( result == null )
            {
                result = _repository.GetMultipleCategoryProduct();

                _dataCache_Product.SetValue( GetMultipleCategoryProductSignature,result );
            }

            return (Dictionary<string,string>)result;
        }

        public Dictionary<string, string> GetMultipleDepartmentProduct()
        {
            // Department counterpart, cached and cast the same way as the category map.
            object result =_dataCache_Product.GetValue( GetMultipleDepartmentProductSignature, _cacheDependency );

            if ( result == null )
            {
                result =  _repository.GetMultipleDepartmentProduct();

                _dataCache_Product.SetValue( GetMultipleDepartmentProductSignature, result );
            }

            return ( Dictionary<string, string> )result;
        }

        public IList<Product> GetProductNewArrival( Culture culture, string storeID, int limitResult, string sortBy, BoolFilter isEnabled, int startIndex, int endIndex, string rootCategoryID, out int howManyItems )
        {
            howManyItems = 0;
            Pair pairValue;
            // Keyed with isEnabled.ToString() rather than the BoolFilter value used elsewhere. The
            // key holds culture, store, limit, sort, filter text, page range and root category, in
            // that order in both calls.
            pairValue = ( Pair )_dataCache_Product.GetValue( GetProductNewArrivalSignature,
            _cacheDependency, culture.CultureID, storeID, limitResult, sortBy, isEnabled.ToString(), startIndex,
            endIndex, rootCategoryID);
            if ( pairValue == null )
            {
                pairValue = new Pair();

                pairValue.First = _repository.GetProductNewArrival( culture, storeID, limitResult
                , sortBy, isEnabled, startIndex, endIndex, rootCategoryID, out howManyItems );
                pairValue.Second = howManyItems;

                _dataCache_Product.SetValue( GetProductNewArrivalSignature, pairValue, culture.CultureID, storeID, limitResult, sortBy, isEnabled.ToString(), startIndex, endIndex, rootCategoryID );
            }

            // As in the other paged reads, the Pair's second slot gives the total on both hit and
            // miss.
            howManyItems = ConvertUtilities.ToInt32( pairValue.Second );

            return ( IList<Product> )pairValue.First;
        }
    }
        #endregion
}
