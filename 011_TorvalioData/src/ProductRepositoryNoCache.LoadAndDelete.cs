/*
 * Writes, reads, deletes and counts products directly against the database through DataAccess,
 * with no caching layer. An update writes the Product row first, then hands each child collection
 * to its own access object, and lets the gift-certificate, recurring and custom-price accessors
 * replace the product instance it returns. Reads join Product with its summed stock, its
 * culture-specific locale and meta rows, its custom price and its recurring data, and turn each
 * row into a Product; the list helpers take inclusive index windows. Deletion removes image files
 * from disk before deleting the Product row and its dependent rows. The count helpers build their
 * WHERE clauses from stock, enabled and visibility flags.
 */
namespace Torvalio.Data
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
using System.IO;
    using System.Web;
    using Torvalio.Base.Data;
    using Torvalio.Data.Implementation;
    using Torvalio.Domain;
    using Torvalio.Domain.Base;
    using Torvalio.Domain.DataInterfaces;
    using Torvalio.Domain.Products;
    using Torvalio.Domain.Stores;
    using Torvalio.Shared.DataAccess;
    using Torvalio.Shared.Utilities;

    public partial class ProductRepositoryNoCache : IProductRepository
    {
        /// <summary>
        /// Saves a product and its dependent collections and returns the product instance that the
        /// last applicable accessor handed back. Callers should use the return value, because the
        /// gift-certificate, recurring and custom-price branches each replace it. processImage and
        /// isUseOption decide whether images and option groups are rewritten. The category list
        /// decides the parent-visibility value that is compared at the end.
        /// </summary>
        private Product UpdateLargeProduct( Product product, ArrayList categoryVisibleIDList,
            bool processImage, bool isUseOption )
        {
            // Covers only Product's own columns. Names, descriptions and URL names live in locale
            // rows and are written by LocalesSaveAll further down.
            string update = @"UPDATE Product SET sku = @sku, 
    model = @model, 
    imageSecondary = @ImageFile, 
    weight = @weight, 
    freeShippingCost = @FreeShippingCost, 
    manufacturer = @manufacturer, 
    keywords = @keywords, 
    isTodaySpecial = @isTodaySpecial, 
    MinQuantity = @MinQuantity, 
    MaxQuantity = @MaxQuantity, 
    IsDownloadable = @IsDownloadable, 
    DownloadPath = @DownloadPath, 
    IsEnabled = @isEnable, 
    RelatedProducts = @relatedProducts, 
    MerchantRating = @MerchantRating, 
    DiscountGroupID = @discountGroupID, 
    Other1 = @Other1, 
    Other2 = @Other2, 
    Other3 = @Other3, 
    Other4 = @Other4, 
    Other5 = @Other5, 
    IsFixedPrice = @isFixedPrice, 
    ManufacturerPartNumber = @manufacturerPartNumber, 
    Upc = @upc, 
    TaxClassID = @taxClassID, 
    UseInventory = @useInventory, 
    IsAffiliate = @IsAffiliate, 
    IsRecurring = @IsRecurring, 
    ProductDetailsLayoutPath = @ProductDetailsLayoutPath, 
    QBListID = @QBListID, 
    IsQBExported = @IsQBExported, 
    IsCustomPrice = @IsCustomPrice, 
    IsCallForPrice = @IsCallForPrice, 
    Brand = @Brand, 
    ReturnTime = @ReturnTime, 
    IsProductKit = @IsProductKit, 
    IsDynamicProductKitPrice = @IsDynamicProductKitPrice, 
    IsDynamicProductKitWeight = @IsDynamicProductKitWeight, 
    CreateDate = @CreateDate,
    ViewCount = @ViewCount,
    Length = @Length,
    Width = @Width,
    Height = @Height
WHERE ProductID = @ProductID; ";

            // Filled by the category save as an out value and compared with the product's stored
            // flag after every other save.
            bool isParentVisible;

            // The parameters are built from values alone and listed in the same order as their
            // placeholders in the UPDATE, with ProductID last for the WHERE. Adding or moving a
            // column means putting its parameter at the matching position.
            DbParameter[] updateParams = new DbParameter[]
            {
                DataAccess.CreateParameterString( product.Sku ),
                DataAccess.CreateParameterString( product.Model ),
                DataAccess.CreateParameterString( product.ImageSecondary ),
                DataAccess.CreateParameterDouble( product.Weight ),
                DataAccess.CreateParameterBool( product.FreeShippingCost ),
                DataAccess.CreateParameterString( product.Manufacturer ),
                DataAccess.CreateParameterString( product.Keywords ),
                DataAccess.CreateParameterBool( product.IsTodaySpecial ),
                DataAccess.CreateParameterInt32( product.MinQuantity ),
                DataAccess.CreateParameterInt32( product.MaxQuantity ),
                DataAccess.CreateParameterBool( product.IsDownloadable ),
                DataAccess.CreateParameterString( product.DownloadPath ),
                DataAccess.CreateParameterBool( product.IsEnabled ),
                DataAccess.CreateParameterString( product.RelatedProducts ),
                DataAccess.CreateParameterDouble( product.MerchantRating ),
                DataAccess.CreateParameterString( product.DiscountGroupID ),
                DataAccess.CreateParameterString( product.Other1 ),
                DataAccess.CreateParameterString( product.Other2 ),
                DataAccess.CreateParameterString( product.Other3 ),
                DataAccess.CreateParameterString( product.Other4 ),
                DataAccess.CreateParameterString( product.Other5 ),
                DataAccess.CreateParameterBool( product.IsFixedPrice ),
                DataAccess.CreateParameterString( product.ManufacturerPartNumber ),
                DataAccess.CreateParameterString( product.Upc ),
                DataAccess.CreateParameterString( product.TaxClassID ),
                DataAccess.CreateParameterBool( product.UseInventory ),
                DataAccess.CreateParameterBool( product.IsAffiliate ),
                DataAccess.CreateParameterBool( product.IsRecurring ),
                DataAccess.CreateParameterString( product.ProductDetailsLayoutPath ),
                DataAccess.CreateParameterString( product.QBListID ),
                DataAccess.CreateParameterBool( product.IsQBExported ),
                DataAccess.CreateParameterBool( product.IsCustomPrice ),
                DataAccess.CreateParameterBool( product.IsCallForPrice ),
                DataAccess.CreateParameterString(product.Brand),
                DataAccess.CreateParameterInt32( product.ReturnTime ),
                DataAccess.CreateParameterBool( product.IsProductKit ),
                DataAccess.CreateParameterBool( product.IsDynamicProductKitPrice ),
                DataAccess.CreateParameterBool( product.IsDynamicProductKitWeight ),
                DataAccess.CreateParameterDateTime( product.CreateDate ),
                DataAccess.CreateParameterInt32( product.ViewCount ),
                DataAccess.CreateParameterDouble( product.Length ),
                DataAccess.CreateParameterDouble (product.Width),
                DataAccess.CreateParameterDouble (product.Height),
                DataAccess.CreateParameterString( product.ProductID )
            };

            // The Product row is written first; each collection below is then saved under the same
            // ProductID.
            DataAccess.ExecuteNonQuery( update, updateParams );
            // The category save reports through isParentVisible whether the product's categories
            // make it visible. That value is held until the end to decide whether
            // RefreshIsParentVisible must run.
            _productCategoryAccess.SaveAll( product.ProductID, product.CategoryIDs, categoryVisibleIDList, out isParentVisible );
            _productDepartmentAccess.SaveAll( product.ProductID, product.DepartmentIDs );
            LocalesSaveAll( product.ProductID, product.Locales );
            MetaInformationsSaveAll( product.ProductID, product.MetaInformations );
            // Option groups and images are rewritten only when the caller asks for it; otherwise
            // this method leaves their stored rows untouched.
            if ( isUseOption )
                _productOptionGroupAccess.SaveAll( product.ProductID, product.ProductOptionGroups );
            _productStockAccess.SaveAll( product.ProductID, product.ProductStocks );
            if ( processImage )
                _productImageAccess.SaveAll( product.ProductID, product.ProductImages );
            // The price save is the only SaveAll here that takes the whole product rather than
            // just its ID.
            _productPriceAccess.SaveAll( product, product.ProductPrices );
            // Kit contents are saved only while IsProductKit is set on the product.
            if ( product.IsProductKit )
                _productKitAccess.SaveAll( product.ProductID, product.ProductKits );

            // The cast requires any product flagged IsGiftCertificate to be a
            // GiftCertificateProduct instance; any other type throws InvalidCastException. The
            // returned object replaces product for the remaining steps.
            if ( product.IsGiftCertificate )
                product = _productGiftCertificateAccess.Update( (GiftCertificateProduct)product );

            if ( product.IsRecurring )
                product = _productRecurringAccess.Update( product );

            // Works as an insert-or-update: IsExistItem chooses Update when a custom-price row
            // already exists for the ID and Create when it doesn't.
            if ( product.IsCustomPrice )
            {
                if ( _productCustomPriceAccess.IsExistItem( product.ProductID ) )
                    product = _productCustomPriceAccess.Update( product );
                else
                    product = _productCustomPriceAccess.Create( product );
            }

            // Runs only when the visibility derived from the categories differs from the flag on
            // the product. For example, if the stored flag is true and the categories now give
            // false, RefreshIsParentVisible runs with false.
            if ( product.IsParentVisible != isParentVisible )
                RefreshIsParentVisible( product.ProductID, isParentVisible );

            return product;
        }

        /// <summary>
        /// Loads one product for a culture and store, or returns Product.Null when no row comes
        /// back. The INNER JOIN with the summed ProductStock rows means a product that has no stock
        /// rows is not found at all. Locale, custom price, recurring and meta data are LEFT JOINed,
        /// so their columns come back null when missing.
        /// </summary>
        private Product GetOneFromDatabase( Culture culture, string productID, string storeID )
        {
            string sqlCmd = @"SELECT Product.ProductID, Name, ShortDescription, LongDescription, UrlName, Sku, Model,
    ImageSecondary, SumStock, Weight, FixedShippingCost, FreeShippingCost,
    ShippingCost, Manufacturer, 
    Keywords, 
    IsTodaySpecial, MinQuantity, MaxQuantity, IsDownloadable, DownloadPath, Product.IsEnabled, RelatedProducts,
    MerchantRating, Product.DiscountGroupID as ProductDiscountGroupID, 
    IsGiftCertificate, IsFixedPrice, ManufacturerPartNumber, Upc, TaxClassID, IsParentVisible,
    Product.Other1, Product.Other2, Product.Other3, Product.Other4, Product.Other5,
    UseInventory, ProductDetailsLayoutPath, IsAffiliate, IsCallForPrice, Brand, ReturnTime, IsProductKit, IsDynamicProductKitPrice, IsDynamicProductKitWeight,CreateDate,ViewCount,
    Length, Width, Height,
    IsRecurring, RecurringInterval, RecurringIntervalUnit, RecurringNumberOfCycles, 
   RecurringNumberOfTrialCycles, RecurringTrialAmount, M.MetaKeyword AS MetaKeyword, M.MetaDescription AS MetaDescription, 
    IsCustomPrice, DefaultPrice, MinimumPrice, 
    QBListID, IsQBExported FROM 
    ((((Product INNER JOIN 
        (SELECT ProductID,
            SUM( Stock ) AS SumStock FROM ProductStock GROUP By ProductID) AS S
        ON Product.ProductID = S.ProductID)
    LEFT JOIN (SELECT * FROM ProductLocale WHERE CultureID = @CultureID) AS L
        ON Product.ProductID = L.ProductID)
    LEFT JOIN ProductCustomPrice CP ON Product.ProductID = CP.ProductID)
    LEFT JOIN ProductRecurring E ON Product.ProductID = E.ProductID)
    LEFT JOIN (SELECT * FROM ProductMetaInformation
    WHERE CultureID = @CultureID2 AND StoreID = @StoreID) M ON Product.ProductID = M.ProductID WHERE Product.ProductID = @productID; ";

            // The culture ID is supplied twice because the query uses it in two placeholders:
            // @CultureID for the locale join and @CultureID2 for the meta join. The four
            // parameters follow the placeholders' order.
            DbParameter param1 = DataAccess.CreateParameterString( GetCultureID( culture ) );
            DbParameter param2 = DataAccess.CreateParameterString( GetCultureID( culture ) );
            DbParameter param3 = DataAccess.CreateParameterString( storeID );
            DbParameter param4 = DataAccess.CreateParameterString( productID );

            DataTable productTable = DataAccess.ExecuteSelect( sqlCmd, param1, param2, param3, param4 );

            // Only the first row is turned into a product; any further rows are ignored.
            if ( productTable.Rows.Count > 0 )
                return CreateOneProductFromRow( culture, productTable.Rows[0], storeID );
            else
                return Product.Null;
        }

        /// <summary>
        /// Copies one ProductLocale row. Null text columns become empty strings, because
        /// DBNull.ToString returns String.Empty, while CultureID goes through ConvertUtilities.
        /// </summary>
        private ProductLocale CreateOneLocaleFromRow( DataRow row )
        {
            ProductLocale locale = new ProductLocale();

            locale.CultureID = ConvertUtilities.ToString( row["CultureID"] );
            locale.Name = row["Name"].ToString();
            locale.ShortDescription = row["ShortDescription"].ToString();
            locale.LongDescription = row["LongDescription"].ToString();
            locale.UrlName = row["UrlName"].ToString();

            return locale;
        }

        /// <summary>
        /// Image-locale counterpart: alt and title tags per culture, with the same empty-string
        /// result for null columns.
        /// </summary>
        private ProductImageLocale CreateOneImageLocaleFromRow( DataRow row )
        {
            ProductImageLocale locale = new ProductImageLocale();

            locale.CultureID = ConvertUtilities.ToString( row["CultureID"] );
            locale.AltTag = row["AltTag"].ToString();
            locale.TitleTag = row["TitleTag"].ToString();

            return locale;
        }
        /// <summary>
        /// Meta rows carry their product, culture and store keys, plus the two UseDefault flags
        /// converted through ConvertUtilities.ToBoolean.
        /// </summary>
        private ProductMetaInformation CreateOneMetaInformationFromRow( DataRow row )
        {
            ProductMetaInformation metaInformation = new ProductMetaInformation();

            metaInformation.ProductID = ConvertUtilities.ToString( row["ProductID"] );
            metaInformation.CultureID = ConvertUtilities.ToString( row["CultureID"] );
            metaInformation.StoreID = ConvertUtilities.ToString( row["StoreID"] );
            metaInformation.MetaKeyword = row["MetaKeyword"].ToString();
            metaInformation.MetaDescription = row["MetaDescription"].ToString();
            metaInformation.UseDefaultMetaKeyword = ConvertUtilities.ToBoolean( row["UseDefaultMetaKeyword"] );
            metaInformation.UseDefaultMetaDescription = ConvertUtilities.ToBoolean( row["UseDefaultMetaDescription"] );

            return metaInformation;
        }

        /// <summary>
        /// Builds one Product per row, in the table's row order, each made by
        /// CreateOneProductFromRow with the same culture and store.
        /// </summary>
        private IList<Product> ConvertProductTableToList( Culture culture, DataTable table, string storeID )
        {
            IList<Product> list = new List<Product>();
            foreach ( DataRow row in table.Rows )
                list.Add( CreateOneProductFromRow( culture, row, storeID ) );

            return list;
        }

        /// <summary>
        /// Returns the slice from startIndex to endIndex inclusive, cut short at the end of the
        /// list. For example, start 10 and end 19 on a 15-item list yields items 10 to 14; a
        /// startIndex past the end yields an empty list.
        /// </summary>
        private IList<Product> GetOnlyIndex( IList<Product> productList, int startIndex, int endIndex )
        {
            IList<Product> list = new List<Product>();
            for ( int i = startIndex; i <= endIndex && i < productList.Count; i++ )
                list.Add( productList[i] );

            return list;
        }

        /// <summary>
        /// Uses the same inclusive window as GetOnlyIndex, but only the rows inside it are turned
        /// into products. Rows outside the page never go through CreateOneProductFromRow.
        /// </summary>
        private IList<Product> ConvertProductTableToList( Culture culture, DataTable table, int startIndex,
            int endIndex, string storeID )
        {
            IList<Product> list = new List<Product>();
            for ( int i = startIndex; i <= endIndex && i < table.Rows.Count; i++ )
                list.Add( CreateOneProductFromRow( culture, table.Rows[i], storeID ) );

            return list;
        }

        /// <summary>
        /// All three table conversions return List&lt;ILocale&gt;, with one entry per row in row
        /// order.
        /// </summary>
        private List<ILocale> ConvertLocaleTableToList( DataTable localeTable )
        {
            List<ILocale> list = new List<ILocale>();
            foreach ( DataRow row in localeTable.Rows )
                list.Add( CreateOneLocaleFromRow( row ) );

            return list;
        }
        private List<ILocale> ConvertImageLocaleTableToList( DataTable localeTable )
        {
            List<ILocale> list = new List<ILocale>();
            foreach ( DataRow row in localeTable.Rows )
                list.Add( CreateOneImageLocaleFromRow( row ) );

            return list;
        }

        private List<ILocale> ConvertMetaInformationTableToList( DataTable metaInformationTable )
        {
            List<ILocale> list = new List<ILocale>();
            foreach ( DataRow row in metaInformationTable.Rows )
                list.Add( CreateOneMetaInformationFromRow( row ) );

            return list;
        }

        // Delete Section
        private void DeleteImageAll( string productID )
        {
            // Reads the stored product with neutral culture and store to get its image paths, so
            // this must run while the Product row still exists. Each image's files go through
            // DeleteImageFiles.
            Product product = GetOne( Culture.Null, productID, Store.Null.StoreID );

            foreach ( ProductImage productImage in product.ProductImages )
            {
                DeleteImageFiles( productImage );
            }

            // The secondary image file is deleted only when its path is non-empty and
            // IsImageSecondaryExisting returns false for it.
            if ( !IsImageSecondaryExisting( product.ImageSecondary ) && !String.IsNullOrEmpty( product.ImageSecondary ) )
                FileUtilities.Delete( GetLocalPath( product.ImageSecondary ) );
        }

        /// <summary>
        /// Each of the three image sizes is handled on its own. A file is removed only when its
        /// path is non-empty and the matching Is...Existing check on
        /// DataAccessContext.ProductRepository returns false; a path that the check reports keeps
        /// its file.
        /// </summary>
        private void DeleteImageFiles( ProductImage productImage )
        {
            if ( !DataAccessContext.ProductRepository.IsRegularImageExisting( productImage.RegularImage ) && !String.IsNullOrEmpty( productImage.RegularImage ) )
                FileUtilities.Delete( GetLocalPath( productImage.RegularImage ) );

            if ( !DataAccessContext.ProductRepository.IsLargeImageExisting( productImage.LargeImage ) && !String.IsNullOrEmpty( productImage.LargeImage ) )
                 FileUtilities.Delete( GetLocalPath( productImage.LargeImage ) );

            if ( !DataAccessContext.ProductRepository.IsThumbnailImageExisting( productImage.ThumbnailImage ) && !String.IsNullOrEmpty( productImage.ThumbnailImage ) )
                FileUtilities.Delete( GetLocalPath( productImage.ThumbnailImage ) );
         }

         /// <summary>
         /// Turns a stored relative image path into a physical path. A trimmed path that already
         /// starts with "~/" is mapped as is; any other path gets "~/" prepended, so "Images/a.jpg"
         /// maps "~/Images/a.jpg". It goes through HttpContext.Current, so it needs an active HTTP
         /// request.
         /// </summary>
         private string GetLocalPath( string relativePath )
         {
             if ( relativePath.Trim().StartsWith( "~/" ) )
                 return HttpContext.Current.Server.MapPath( relativePath.Trim() );
             else
                 return HttpContext.Current.Server.MapPath( "~/" + relativePath.Trim() );
         }

        /// <summary>
        /// Order of steps: files on disk go first, then the Product row, then the rows in each
        /// dependent table keyed by the same productID.
        /// </summary>
        private void DeleteProduct( string productID )
        {
            DeleteImageAll( productID );

            string sqlCmd = @"DELETE FROM Product WHERE ProductID = @ProductID; ";

            DbParameter param = DataAccess.CreateParameterString( productID );

            DataAccess.ExecuteNonQuery( sqlCmd, param );

            DeleteLocales( productID );
            DeleteMetaInformations( productID );
            _productCategoryAccess.DeleteByProductID( productID );
            _productDepartmentAccess.DeleteByProductID( productID );
            _productStockAccess.DeleteByProductID( productID );
            _productShippingCostAccess.DeleteByProductID( productID );
            _productGiftCertificateAccess.DeleteByProductID( productID );
            _productImageAccess.DeleteByProductID( productID );
            _customerReviewAccess.DeleteByProductID( productID );
            _productPriceAccess.DeleteByProductID( productID );
            _productCustomPriceAccess.DeleteByProductID( productID );
            _productSpecificationAccess.DeleteByProductID( productID );
            _productKitAccess.DeleteByProductID( productID );
            _productKitItemAccess.DeleteByProductID( productID );
        }

        /// <summary>
        /// Returns the highest ProductID among products that are enabled, parent-visible and, when
        /// inventory control is on, in stock. Products with no ProductStock rows drop out through
        /// the INNER JOIN. Any scalar that doesn't parse as an Int32 gives 0.
        /// </summary>
        private static int ProductIDMax( int outOfStockValue, bool useStockInventoryControl )
        {
            ArrayList paramList = new ArrayList();
            string cmdText = @"SELECT MAX(Product.ProductID) FROM (Product INNER JOIN 
(SELECT ProductID, SUM( Stock ) AS SumStock FROM ProductStock GROUP BY ProductID) AS S
ON Product.ProductID = S.ProductID ) WHERE ";
            if ( useStockInventoryControl )
            {
                // A product passes when it tracks inventory and its summed stock exceeds
                // outOfStockValue, or when it doesn't track inventory at all. With outOfStockValue
                // 0, a tracked product with total stock 3 passes and one with 0 is left out, while
                // an untracked product passes either way. The three parameters are added in
                // placeholder order.
                cmdText += @"((SumStock > @outOfStockValue AND UseInventory = @trueCondition) OR UseInventory = @falseCondotion) AND ";
                paramList.Add( DataAccess.CreateParameterInt32( outOfStockValue ) );
                paramList.Add( DataAccess.CreateParameterBool( true ) );
                paramList.Add( DataAccess.CreateParameterBool( false ) );
            }

            // The enabled and visibility conditions always apply. Their two true parameters are
            // appended last, so they match the placeholder order whether or not the stock clause
            // was added.
            cmdText += @"IsEnabled = @isEnable AND IsParentVisible = @isParentVisible ";
            paramList.Add( DataAccess.CreateParameterBool( true ) );
            paramList.Add( DataAccess.CreateParameterBool( true ) );

            string value = DataAccess.ExecuteScalar( cmdText, DataAccess.ConvertArrayListToDbParameters( paramList ) );
            int intVal = 0;

            if ( Int32.TryParse( value, out intVal ) )
                return intVal;
            else
                return 0;
        }

        /// <summary>
        /// Lowest-ID counterpart of ProductIDMax, with the same filter, the same parameter order
        /// and the same fallback of 0.
        /// </summary>
        private static int ProductIDMin( int outOfStockValue, bool useStockInventoryControl )
        {
            ArrayList paramList = new ArrayList();
            string cmdText = @"SELECT MIN(Product.ProductID) FROM (Product INNER JOIN 
(SELECT ProductID, SUM( Stock ) AS SumStock FROM ProductStock GROUP BY ProductID) AS S
ON Product.ProductID = S.ProductID ) WHERE ";
            if ( useStockInventoryControl )
            {
                cmdText += @"((SumStock > @outOfStockValue AND UseInventory = @trueCondition) OR UseInventory = @falseCondotion) AND ";
                paramList.Add( DataAccess.CreateParameterInt32( outOfStockValue ) );
                paramList.Add( DataAccess.CreateParameterBool( true ) );
                paramList.Add( DataAccess.CreateParameterBool( false ) );
            }

            cmdText += @" IsEnabled = @isEnable AND IsParentVisible = @isParentVisible ";
             paramList.Add( DataAccess.CreateParameterBool( true ) );
            paramList.Add( DataAccess.CreateParameterBool( true ) );

            string value = DataAccess.ExecuteScalar( cmdText, DataAccess.ConvertArrayListToDbParameters( paramList ) );
            int intVal = 0;

            if ( Int32.TryParse( value, out intVal ) )
                return intVal;
            else
                return 0;
        }

        /// <summary>
        /// Counts products that pass the same stock, enabled and visibility filter used by
        /// ProductIDMax and ProductIDMin; a non-numeric scalar gives 0.
        /// </summary>
        private static int GetProductTotalAmount( int outOfStockValue, bool useStockInventoryControl )
        {
            ArrayList paramList = new ArrayList();
            string cmdText = @"SELECT COUNT(Product.ProductID) FROM Product INNER JOIN
(SELECT ProductID, SUM( Stock ) AS SumStock FROM ProductStock GROUP BY ProductID ) AS S
ON Product.ProductID = S.ProductID WHERE ";
            if ( useStockInventoryControl )
            {
                cmdText += @"((SumStock > @outOfStockValue AND UseInventory = @trueCondition) OR UseInventory = @falseCondotion) AND ";
                paramList.Add( DataAccess.CreateParameterInt32( outOfStockValue ) );
                paramList.Add( DataAccess.CreateParameterBool( true ) );
                paramList.Add( DataAccess.CreateParameterBool( false ) );
            }

            cmdText += @" IsEnabled = @isEnable AND IsParentVisible = @IsParentVisible";
            paramList.Add( DataAccess.CreateParameterBool( true ) );
            paramList.Add( DataAccess.CreateParameterBool( true ) ); 

            string value = DataAccess.ExecuteScalar( cmdText, DataAccess.ConvertArrayListToDbParameters(paramList) );
            int intVal;

            if ( Int32.TryParse( value, out intVal ) )
                return intVal;
            else
                return 0;
        }

        /// <summary>
        /// Walks the folder tree depth first and deletes every file it finds. The directories
        /// themselves are left in place, empty.
        /// </summary>
        private void DeleteAllFiles( string folderName )
        {
            DirectoryInfo dir = new DirectoryInfo( folderName );

            // remove all files in current folder
            FileInfo[] fileInfoList = dir.GetFiles();
            foreach ( FileInfo fileInfo in fileInfoList )
            {
                fileInfo.Delete();
            }

            // remove all subfolder
            DirectoryInfo[] directoryList = dir.GetDirectories();
            foreach ( DirectoryInfo subFolder in directoryList )
            {
                DeleteAllFiles( subFolder.FullName );
            }
        }

        /// <summary>
        /// Counts the rows of a ranked top-N product query within one root category.
        /// TOP(limitResult) caps the result, so the count is at most limitResult. The inner product
        /// select has the same shape as in GetOneFromDatabase, plus the IsEnabled filter from
        /// FlagFilterHelper. The join to productCategory yields one row for each product-category
        /// pair whose category has the given rootID.
        /// </summary>
        private int CountTopProduct( Culture culture, string storeID, int limitResult, string sortBy, BoolFilter isEnabled,
            string rootCategoryID )
        {
            // limitResult and the bracket-quoted sortBy are concatenated into the SQL text rather
            // than bound as parameters. ORDER BY sortBy DESC decides the row numbers and which
            // rows TOP keeps.
            string sqlCmd = "SELECT TOP( " + limitResult +
                @" ) ROW_NUMBER() over ( ORDER BY " + QuoteSortColumn( sortBy ) + @" DESC ) as rownum, * FROM (
( SELECT Product.ProductID, Name, ShortDescription, LongDescription, UrlName, Sku, Model,
    ImageSecondary, SumStock, Weight, FixedShippingCost, FreeShippingCost,
    ShippingCost, Manufacturer, 
    Keywords, 
    IsTodaySpecial, MinQuantity, MaxQuantity, IsDownloadable, DownloadPath, Product.IsEnabled, RelatedProducts,
    MerchantRating, Product.DiscountGroupID as ProductDiscountGroupID, 
    IsGiftCertificate, IsFixedPrice, ManufacturerPartNumber, Upc, TaxClassID, IsParentVisible,
    Product.Other1, Product.Other2, Product.Other3, Product.Other4, Product.Other5,
    UseInventory, ProductDetailsLayoutPath, IsAffiliate, IsCallForPrice, Brand, ReturnTime, IsProductKit, IsDynamicProductKitPrice, IsDynamicProductKitWeight,CreateDate,ViewCount,
    Length, Width, Height,
    IsRecurring, RecurringInterval, RecurringIntervalUnit, RecurringNumberOfCycles, 
   RecurringNumberOfTrialCycles, RecurringTrialAmount, M.MetaKeyword AS MetaKeyword, M.MetaDescription AS MetaDescription, 
    IsCustomPrice, DefaultPrice, MinimumPrice, 
    QBListID, IsQBExported FROM 
    ((((Product INNER JOIN 
        (SELECT ProductID,
            SUM( Stock ) AS SumStock FROM ProductStock GROUP By ProductID) AS S
        ON Product.ProductID = S.ProductID)
    LEFT JOIN (SELECT * FROM ProductLocale WHERE CultureID = @CultureID) AS L
        ON Product.ProductID = L.ProductID)
    LEFT JOIN ProductCustomPrice CP ON Product.ProductID = CP.ProductID)
    LEFT JOIN ProductRecurring E ON Product.ProductID = E.ProductID)
    LEFT JOIN (SELECT * FROM ProductMetaInformation
    WHERE CultureID = @CultureID2 AND StoreID = @StoreID) M ON Product.ProductID = M.ProductID " + FlagFilterHelper.CreateFlagFilterWithWhere( "Product.IsEnabled", isEnabled.ConvertToFlagFilter() ) + @") AS Product
JOIN (SELECT productCategory.ProductID AS ID from category,productCategory WHERE category.rootID = @rootID AND category.CategoryID = productCategory.CategoryID) AS ProductByRoot
ON  ProductByRoot.ID = Product.ProductID )  ";

            // The query is wrapped in a CTE and all its rows are fetched. The answer is the number
            // of rows returned, not a SQL COUNT.
            string sqlColumnCount = "with SearchResult as (" + sqlCmd +
                    ") select * from SearchResult;";

            // Four parameters in placeholder order: the culture ID twice, the store ID, then
            // rootCategoryID for @rootID.
            DbParameter param1 = DataAccess.CreateParameterString( GetCultureID( culture ) );
            DbParameter param2 = DataAccess.CreateParameterString( GetCultureID( culture ) );
            DbParameter param3 = DataAccess.CreateParameterString( storeID );
            DbParameter param4 = DataAccess.CreateParameterString( rootCategoryID );
            DataTable productTable = DataAccess.ExecuteSelect( sqlColumnCount, param1, param2, param3, param4 );

            return productTable.Rows.Count;
        }

        /// <summary>
        /// Splits on dots, then for each part trims spaces, strips leading '[' and trailing ']',
        /// doubles any ']' left inside and wraps it in brackets. For example, "Product.Name"
        /// becomes "[Product].[Name]", " [Sku] " becomes "[Sku]" and "a]b" becomes "[a]]b]".
        /// </summary>
        private static string QuoteSortColumn( string sortBy )
        {
            string[] parts = sortBy.Trim().Split( '.' );
            for ( int i = 0; i < parts.Length; i++ )
                parts[i] = "[" + parts[i].Trim().TrimStart( '[' ).TrimEnd( ']' ).Replace( "]", "]]" ) + "]";

            return String.Join( ".", parts );
        }
        
        /// <summary>
        /// Counts distinct products linked to one category; DISTINCT keeps a product from being
        /// counted once per join row. The same isEnabled filter is applied to both the category and
        /// the product, so a filter for enabled items requires both to be enabled. int.Parse throws
        /// if the scalar isn't numeric.
        /// </summary>
        public int GetProductCountByCategoryID( string categoryID, BoolFilter isEnabled )
        {
            string count =
                DataAccess.ExecuteScalar(
                    "SELECT" + " " +
                    "COUNT(distinct P.ProductID)" + " " +
                    "FROM " +
                    "Product P," + " " +
                    "ProductCategory PC," + " " +
                    "Category C" + " " +
                    "WHERE" + " " +
                    "PC.CategoryID=@CategoryID" + 
                    " AND P.ProductID = PC.ProductID AND PC.CategoryID = C.CategoryID " +
                    
                    // Add filter for C.IsEnabled
                    FlagFilterHelper.CreateFlagFilterWithAnd( "C.IsEnabled", isEnabled.ConvertToFlagFilter() ) +
                     // Add filter for P.IsEnabled
                    FlagFilterHelper.CreateFlagFilterWithAnd( "P.IsEnabled", isEnabled.ConvertToFlagFilter() ),
                    new DbParameter[] { DataAccess.CreateParameterString( categoryID ) } );

            return ( int.Parse( count ) );
        }

        public int GetProductCountByCategoryID( string[] categoryIDs )
        {
            string sqlString = string.Empty;
            ArrayList paramList = new ArrayList();
            for ( int i = 0 ; i <= categoryIDs.Length - 1 ; i++ )
            {
                sqlString += "C.CategoryID = @ID" + i.ToString();
                paramList.Add( DataAccess.CreateParameterString( categoryIDs[i].ToString() ) );
                if ( i < categoryIDs.Length - 1 )
                {
                    sqlString += " or ";
                }
            }
            if ( !string.IsNullOrEmpty( sqlString ) )
            {
                sqlString = " WHERE  ( " + sqlString + " ) " +
                    " and P.ProductID = PC.ProductID and P.IsEnabled = 1 AND PC.CategoryID = C.CategoryID and C.IsEnabled = 1";
            }
            string count = DataAccess.ExecuteScalar( "SELECT COUNT(distinct P.ProductID) FROM Product P, ProductCategory PC, Category C " + sqlString, DataAccess.ConvertArrayListToDbParameters(paramList));
            return ( int.Parse( count ) );
        }
        
        /// <summary>
        /// Department counterpart of the single-category count: it counts distinct products in the
        /// department, with the isEnabled filter applied to both the department and the product.
        /// </summary>
        public int GetProductCountByDepartmentID( string departmentID, BoolFilter isEnabled )
        {
            string count =
                DataAccess.ExecuteScalar(
                    "SELECT" + " " +
                    "COUNT(distinct P.ProductID)" + " " +
                    "FROM " +
                    "Product P," + " " +
                    "ProductDepartment PD," + " " +
                    "Department D" + " " +
                    "WHERE" + " " +
                    "PD.DepartmentID=@DepartmentID" +
                    " AND P.ProductID = PD.ProductID AND PD.DepartmentID = D.DepartmentID " +

                    // Add filter for D.IsEnabled
                    FlagFilterHelper.CreateFlagFilterWithAnd( "D.IsEnabled", isEnabled.ConvertToFlagFilter() ) +
                     // Add filter for P.IsEnabled
                    FlagFilterHelper.CreateFlagFilterWithAnd( "P.IsEnabled", isEnabled.ConvertToFlagFilter() ),
                    new DbParameter[] { DataAccess.CreateParameterString( departmentID ) } );

            return ( int.Parse( count ) );
        }

        /// <summary>
        /// Matches the Product.Manufacturer column against manufacturerID and applies the isEnabled
        /// filter to the product only.
        /// </summary>
        public int GetProductCountByManufacturerID( string manufacturerID, BoolFilter isEnabled )
        {
            string count =
                   DataAccess.ExecuteScalar(
                        "SELECT COUNT(distinct P.ProductID) FROM Product P WHERE Manufacturer = @Manufacturer" +
                        FlagFilterHelper.CreateFlagFilterWithAnd( "P.IsEnabled", isEnabled.ConvertToFlagFilter() ),
                        new DbParameter[] { DataAccess.CreateParameterString( manufacturerID ) } );

            return ( int.Parse( count ) );
        }
        
    }
}
