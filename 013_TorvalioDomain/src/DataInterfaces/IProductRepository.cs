/*
 * Defines the main storage contract for Product records and the data attached to them: images,
 * option groups, stock, shipping costs, prices, specifications, locales and per-store meta
 * information. Most reads take a Culture and a store ID, and many take a BoolFilter. Listing
 * members repeat one pattern: a category, department or manufacturer selection, a sortBy string,
 * and either no paging or a startIndex/endIndex window with an out total count. Further groups
 * count products, feed featured lists, run quick and advanced searches, set sort order and export
 * data, and handle product kits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Torvalio.Domain.Products;
using Torvalio.Domain.Base;
using Torvalio.Base.Domain;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IProductRepository
    {
        #region For Product Repository

        /// <summary>
        /// Images come back as IEntityList, while the other collection members return IList.
        /// </summary>
        IEntityList<ProductImage> GetProductImages( string productID );
        IList<ProductOptionGroup> GetProductOptionGroups( Culture culture, string productID );
        IList<ProductStock> GetProductStocks( string productID );
        IList<ProductShippingCost> GetProductShippingCosts( string productID );
        IList<ProductPrice> GetProductPrices( string productID );
        IList<ProductPrice> GetDefaultProductPriceList();
        IList<ProductSpecification> GetProductSpecifications( string productID );
        /// <summary>
        /// The method takes a list of product IDs and returns one flat list of specification ID
        /// strings, not grouped per product.
        /// </summary>
        IList<string> GetProductSpecificationsIDByProductIDs( IList<string> productIDs );
        /// <summary>
        /// This member takes no argument, so this signature gives no way to narrow it to one
        /// product.
        /// </summary>
        void DeleteProductSpecification();
        ProductPrice GetDefaultProductPrice( string productID );

        /// <summary>
        /// These two store price members take only a store ID and no product ID.
        /// </summary>
        void DeleteProductPricesByStoreID( string storeID );
        void CreateProductPricesFromDefaultByStoreID( string storeID );
        IList<ILocale> GetLocales( string productID );
        IList<ILocale> GetImageLocales( string productImageID );
        /// <summary>
        /// Meta information has a store-scoped form and an unscoped form; both return ILocale lists
        /// like GetLocales.
        /// </summary>
        IList<ILocale> GetMetaInformationsByStoreID( string productID, string storeID );
        IList<ILocale> GetMetaInformations( string productID );
        IList<ProductKit> GetProductKits( Culture culture, string productID );
        IList<ProductSpecification> GetAllProductSpecifications();

        Product Save( Product product );
        void Delete( string productID );
        void DeleteLocalesByCultureID( string cultureID );
        void DeleteAll();
        void DeleteProductMetaInformationByStoreID( string storeID );

        /// <summary>
        /// The parameterless overload has no input to narrow which products it covers.
        /// </summary>
        void RefreshProductUrlNameAll( string productName );
        void RefreshProductUrlNameAll();

        /// <summary>
        /// Single-product reads need Culture and store ID together. GetOneLargeProduct uses this
        /// same order, while GetOneBySku and GetOneByUrlName place storeID before the key.
        /// </summary>
        Product GetOne(Culture culture, string productID, string storeID);
        /// <summary>
        /// Returns only the ID string and takes no Culture or store ID, unlike GetOneByUrlName.
        /// </summary>
        String GetProductIDFromUrlName( string urlName );
        /// <summary>
        /// Each image check takes one path string and returns a bool, with one method per image
        /// kind.
        /// </summary>
        bool ImageIsUsedByAnotherProduct( string urlLargeImage );
        bool IsRegularImageExisting( string regularImagePath );
        bool IsLargeImageExisting( string largeImagePath );
        bool IsThumbnailImageExisting( string thumbnailImagePath );
        bool IsImageSecondaryExisting( string imageSecondary );

        /// <summary>
        /// GetProductIDBySku maps one SKU to an ID, while GetProductIDAndSku returns a whole
        /// string-to-string Dictionary.
        /// </summary>
        string GetProductIDBySku( string sku );
        Dictionary<string, string> GetProductIDAndSku();

        /// <summary>
        /// The counts return int and none of them takes a Culture; among them, only
        /// GetAllProductInLowStockCount takes a threshold and a flag.
        /// </summary>
        int GetAllProductCount();
        int GetAllProductCountBySku( string sku );
        int GetAllProductInactiveCount();
        int GetAllProductInLowStockCount( int lowStock, bool useStockInventoryControl );
        /// <summary>
        /// Category and department counts each come in two forms: a single ID with a BoolFilter, or
        /// an ID array with no BoolFilter.
        /// </summary>
        int GetProductCountByCategoryID( string categoryID, BoolFilter isEnabled );
        int GetProductCountByCategoryID( string[] categoryIDs );
        int GetProductCountByDepartmentID( string departmentID, BoolFilter isEnabled );
        int GetProductCountByDepartmentID( string[] departmentIDs );
        int GetProductCountByManufacturerID( string manufacturerID, BoolFilter isEnabled );

        /// <summary>
        /// Returns counts as a Dictionary of string keys to int values and takes no filter at all.
        /// </summary>
        Dictionary<string, int> GetProductCountGroupByCategoryID();
        Dictionary<string, int> GetProductCountGroupByDepartmentID();

        /// <summary>
        /// Takes the same facet inputs as GetFacetResultByCategoryID, minus the paging window and
        /// out count, so one set of values can feed both calls.
        /// </summary>
        int GetFacetCount( Culture culture, string[] categoryIDs, string[] departmentIDs, string manufacturerID, string minPrice, string maxPrice, IList<Torvalio.Domain.Products.SpecificationItemValue> specValueList,
            string sortBy, BoolFilter isEnabled, string storeID );


        /// <summary>
        /// Returns a decimal maximum, whereas the facet members take their price bounds as strings.
        /// </summary>
        decimal GetMaxPriceByCategoryDepartment( Culture culture, string[] categoryIDs, string[] departmentIDs, BoolFilter isEnabled, string storeID );
        /// <summary>
        /// Returns product IDs only, for the same category, department and manufacturer selection
        /// that the facet members use.
        /// </summary>
        IList<string> GetProductIDListByCategoryDepartment( string[] categoryIDs, string[] departmentIDs, string manufacturerID, BoolFilter isEnabled, string storeID );

        IList<Product> GetByCategoryID( Culture culture, string categoryID, string sortBy, BoolFilter isEnabled, string storeID );
        /// <summary>
        /// This overload adds isAffiliate just before storeID.
        /// </summary>
        IList<Product> GetByCategoryID( Culture culture, string categoryID, string sortBy, BoolFilter isEnabled, bool isAffiliate, string storeID );
        IList<Product> GetByDepartmentID( Culture culture, string departmentID, string sortBy, BoolFilter isEnabled, string storeID );
        /// <summary>
        /// This paged overload carries isIncludeProductKit, and the next one omits it. In the paged
        /// listings from here through the array form of GetByDepartmentID, the out howmanyItems
        /// comes before storeID.
        /// </summary>
        IList<Product> GetByCategoryID( Culture culture, string categoryID, string sortBy, int startIndex, int endIndex,
            BoolFilter isEnabled, bool isIncludeProductKit, out int howmanyItems, string storeID );
        IList<Product> GetByCategoryID( Culture culture, string categoryID, string sortBy, int startIndex, int endIndex,
            BoolFilter isEnabled, out int howmanyItems, string storeID );
        IList<Product> GetByManufacturerID( Culture culture, string manufacturerID, string sortBy, int startIndex, int endIndex,
            BoolFilter isEnabled, out int howmanyItems, string storeID );
        IList<Product> GetFacetResultByCategoryID( Culture culture, string[] categoryIDs, string[] departmentIDs, string manufacturerID, string minPrice, string maxPrice, IList<Torvalio.Domain.Products.SpecificationItemValue> specValueList, string sortBy, int startIndex, int endIndex, BoolFilter isEnabled, out int howmanyItems, string storeID );

        /// <summary>
        /// The new-arrival lists take a limitCount instead of a paging window and return no total
        /// count.
        /// </summary>
        IList<Product> GetNewArrivalByCategoryDepartmentID( Culture culture, string[] categoryIDs, string[] departmentIDs, int limitCount, string storeID );
        IList<Product> GetNewArrivalByManufacturerID( Culture culture, string manufacturerID, int limitCount, string storeID );

        IList<Product> GetByDepartmentID( Culture culture, string departmentID, string sortBy, int startIndex, int endIndex,
            BoolFilter isEnabled, out int howmanyItems, string storeID );
        /// <summary>
        /// This is the array form of GetByDepartmentID; overload resolution selects it from the
        /// string[] argument.
        /// </summary>
        IList<Product> GetByDepartmentID( Culture culture, string[] departmentIDs, string sortBy, int startIndex, int endIndex,
            BoolFilter isEnabled, out int howmanyItems, string storeID );

        void RefreshIsParentVisibleByCategoryID( string categoryID, string storeID );
        void RefreshIsParentVisibleByDepartmentID( string departmentID, string storeID );

        /// <summary>
        /// Each featured list has two overloads, and the longer one adds isIncludeProductKit as its
        /// last argument. outOfStockValue and useStockInventoryControl are passed on every call.
        /// </summary>
        IList<Product> GetAllByBestSelling( Culture culture, int numberOfResult, int outOfStockValue, bool useStockInventoryControl, string storeID, string rootCategoryID, bool isIncludeProductKit );
        IList<Product> GetAllByBestSelling( Culture culture, int numberOfResult, int outOfStockValue, bool useStockInventoryControl, string storeID, string rootCategoryID );

        IList<Product> GetAllByRandom( Culture culture, int numberOfRandomProducts, int outOfStockValue, bool useStockInventoryControl, string storeID, string rootCategoryID, bool isIncludeProductKit );
        IList<Product> GetAllByRandom( Culture culture, int numberOfRandomProducts, int outOfStockValue, bool useStockInventoryControl, string storeID, string rootCategoryID );

        IList<Product> GetAllByNewArrival( Culture culture, int numberOfRandomProducts, int outOfStockValue, bool useStockInventoryControl, string storeID, string rootCategoryID, bool isIncludeProductKit );
        IList<Product> GetAllByNewArrival( Culture culture, int numberOfRandomProducts, int outOfStockValue, bool useStockInventoryControl, string storeID, string rootCategoryID );

        /// <summary>
        /// The today-special lists take no result count, unlike the other featured lists.
        /// </summary>
        IList<Product> GetAllByTodaySpecial( Culture culture, int outOfStockValue, bool useStockInventoryControl, string storeID, string rootCategoryID, bool isIncludeProductKit );
        IList<Product> GetAllByTodaySpecial( Culture culture, int outOfStockValue, bool useStockInventoryControl, string storeID, string rootCategoryID );
        IList<Product> GetAllByTaxClassID( Culture culture, string taxClassID, string storeID );
        /// <summary>
        /// existList is a string, not a collection; the order contract's GetByIsQBExported takes
        /// the same flag, store ID and existList inputs.
        /// </summary>
        IList<Product> GetByIsQBExported( Culture culture, bool isQBExported, string rootCategoryID, string storeID, string existList );
        IList<Product> GetAllQBProduct( Culture culture, string rootCategoryID, string storeID );
        IList<TableSchemaItem> GetTableSchema();
        /// <summary>
        /// The search puts categoryID before sortBy and ends with storeID and rootCategoryID after
        /// the out count.
        /// </summary>
        IList<Product> SearchProduct( Culture culture, string categoryID, string sortBy, SearchFilter searchFilter,
            int startIndex, int endIndex, out int howManyItems, string storeID, string rootCategoryID );
        bool HasProductInDiscountGroup( string discountgroupID );
        /// <summary>
        /// searchFieldList is a string array and searchType is a trailing string.
        /// CountQuickSearchResult below takes the same inputs without the paging window or out
        /// count.
        /// </summary>
        IList<Product> QuickSearch( Culture culture, string searchTerm, string[] searchFieldList, string sortBy, int startIndex, int endIndex, out int howManyItems, string storeID, string rootCategoryID, string searchType );
        /// <summary>
        /// Category IDs arrive here as one string, not an array, and the price bounds are strings.
        /// The overloads add department and manufacturer selection with a rootDepartmentID, or an
        /// isIncludeProductKit flag placed just before searchType.
        /// </summary>
        IList<Product> AdvancedSearch( Culture culture, string categoryIDs, string sortBy, string searchTerm, string price1, string price2, string[] searchFieldList, int startIndex, int endIndex, out int howManyItems, string storeID, string rootCategoryID, string searchType );
        IList<Product> AdvancedSearch( Culture culture, string categoryIDs, string departmentIDs, string manufacturerID, string sortBy, string searchTerm, string price1, string price2, string[] searchFieldList, int startIndex, int endIndex, out int howManyItems, string storeID, string rootCategoryID, string rootDepartmentID, string searchType );
        IList<Product> AdvancedSearch( Culture culture, string categoryIDs, string sortBy, string searchTerm, string price1, string price2, string[] searchFieldList, int startIndex, int endIndex, out int howManyItems, string storeID, string rootCategoryID, bool isIncludeProductKit, string searchType );
        /// <summary>
        /// This department-only variant takes rootDepartmentID where the others take
        /// rootCategoryID.
        /// </summary>
        IList<Product> AdvancedSearchDepartment( Culture culture, string departmentIDs, string sortBy, string searchTerm, string price1, string price2, string[] searchFieldList, int startIndex, int endIndex, out int howManyItems, string storeID, string rootDepartmentID, string searchType );

        /// <summary>
        /// Returns a raw DataTable for a set of option group IDs instead of entities.
        /// </summary>
        DataTable GetStockOptionLine( Culture culture, string[] optionGroupIDs );
        /// <summary>
        /// Each sort update takes a parent ID and an array whose element order is the only ordering
        /// input.
        /// </summary>
        void UpdateSortOrder( String categoryID, String[] sortedProductIDs );
        void UpdateSortOrderDepartment( string departmentID, string[] sortedProductIDs );

        /// <summary>
        /// UpdateQBData targets one product ID, while SetDefaultQBData takes only the list ID and
        /// no product ID.
        /// </summary>
        void UpdateQBData( string productID, string qbListID, bool isQBExported );
        void SetDefaultQBData( string qbListID );

        int CountQuickSearchResult( Culture culture, string searchTerm, string[] searchFieldList, string sortBy, string storeID, string rootCategoryID, string searchType );

        Product GetOneLargeProduct(Culture culture, string productID, string storeID);
        /// <summary>
        /// The large-product writers take visible category IDs as an untyped ArrayList, plus flags
        /// for image processing and option use; only the create form takes a separate
        /// ProductLocale.
        /// </summary>
        Product CreateLargeProductItem( Product product, ProductLocale locale, ArrayList categoryVisibleIDList, bool processImage, bool isUseOption );
        Product UpdateLargeProductItem( Product product, ArrayList categoryVisibleIDList, bool processImage, bool isUseOption );
        Product GetOneBySku(Culture culture, string storeID, string sku);

        Product GetOneByUrlName(Culture culture, string storeID, string name);
        IList<Product> GetProductByName( Culture culture, string storeID, string name );
        bool IsUseCustomPrice( string productID );
        IList<Product> GetAllBySubscriptionLevelID( Culture culture, string subscriptionID, string storeID );

        #endregion

        #region Product Kit
        IList<Product> GetAllProductKit( Culture culture );
        /// <summary>
        /// This returns Product entities for a kit group, while the same-named member in
        /// IProductKitGroupRepository returns ProductKitItem entries and takes sortBy before
        /// Culture.
        /// </summary>
        IList<Product> GetProductKitItems( Culture culture, string ProductKitGroupID, string sortBy );
        bool CheckIsProductKitByProductID( string productID );
        void IncreaseViewCount( string productID );
        #endregion

        /// <summary>
        /// Both members take no arguments and return a string-to-string Dictionary.
        /// </summary>
        Dictionary<string, string> GetMultipleCategoryProduct();
        Dictionary<string, string> GetMultipleDepartmentProduct();

        /// <summary>
        /// Unlike the other paged listings, this one takes both limitResult and a paging window,
        /// and the out count comes last, after rootCategoryID.
        /// </summary>
        IList<Product> GetProductNewArrival( Culture culture, string storeID, int limitResult, string sortBy, BoolFilter isEnabled,
            int startIndex, int endIndex, string rootCategoryID, out int howManyItems );
     }
}
