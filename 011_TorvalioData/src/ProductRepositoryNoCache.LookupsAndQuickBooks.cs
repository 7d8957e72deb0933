/*
 * Reads and updates product rows through DataAccess: lookups by ID, SKU, URL name and name,
 * product-kit queries, a paged listing ordered by a caller-chosen column, sort-order and
 * view-count updates, and export bookkeeping in the QBListID and IsQBExported columns. Most reads
 * build SQL text with named placeholders, pass culture, store and key values in the order the
 * placeholders appear, and hand the resulting DataTable to ConvertProductTableToList or a
 * single-row factory. Two helpers check or rewrite caller text before it is spliced into SQL: a
 * character whitelist for ORDER BY expressions and a re-quoting routine for comma-separated ID
 * lists. Category and department ordering goes through two CategoryHelperRepository fields, and
 * the create and update calls run inside a DataTransactionScope.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using System.Web;

using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Data.Implementation;
using Torvalio.DataAccessLib;
using Torvalio.DataAccessLib.Cart;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Products;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using Torvalio.Domain.Stores;

namespace Torvalio.Data
{
    public partial class ProductRepositoryNoCache : IProductRepository
    {
        /// <summary>
        /// Builds one row per combination of options across the given option groups and adds a
        /// "CossGroup" column that joins one value per group with "-". Returns null when
        /// optionGroupIDs is empty, because no SQL fragment is produced.
        /// </summary>
        public DataTable GetStockOptionLine( Culture culture, string[] optionGroupIDs )
        {
            string sql = string.Empty;

            // Each group contributes one fragment from GenerateSqlSelectByOptionGroup, and the
            // fragments are concatenated straight after "SELECT * FROM". For three IDs the third
            // arguments are "G0,", "G1," and "G2": every label except the last carries the comma
            // that separates it from the next fragment.
            for ( int i = 0; i < optionGroupIDs.Length; i++ )
            {
                string number = ( i ).ToString();

                if ( i < optionGroupIDs.Length - 1 )
                    number += ",";

                sql += GenerateSqlSelectByOptionGroup( culture.CultureID, optionGroupIDs[i], string.Format( "G{0}", number ) );
            }

            // An empty sql string means the loop never ran, so there is nothing to select from and
            // "SELECT * FROM " alone would not be valid SQL.
            if ( sql == string.Empty )
                return null;

            DataTable result = DataAccess.ExecuteSelect( string.Format( "SELECT * FROM {0}", sql ) );

            DataColumn column = new DataColumn( "CossGroup", System.Type.GetType( "System.String" ) );

            // The column count is taken before CossGroup is added, so the loop below reads only
            // the selected columns and never the new, still empty one.
            int length = result.Columns.Count;

            result.Columns.Add( column );

            foreach ( DataRow dr in result.Rows )
            {
                string values = string.Empty;

                // Reads the columns at odd positions 1, 3, 5 and so on. For a row whose columns
                // are [id0, Red, id1, Large], CossGroup becomes "Red-Large". The first value is
                // assigned without a separator, so no leading "-" appears.
                for ( int i = 1; i < length; i += 2 )
                {
                    if ( values == string.Empty )
                        values = dr[i].ToString();
                    else
                        values = values + "-" + dr[i].ToString();
                }
                dr["CossGroup"] = values;
            }

            return result;
        }

        /// <summary>
        /// Accepts an ORDER BY expression only if every character is a letter, a digit, '_', '.',
        /// ',', a space or a square bracket. Quotes, parentheses, semicolons and dashes all fail.
        /// An empty string passes, so callers test IsNullOrEmpty first.
        /// </summary>
        private static bool IsSafeSortExpression( string sortBy )
        {
            foreach ( char c in sortBy )
            {
                if ( !char.IsLetterOrDigit( c ) && c != '_' && c != '.' && c != ',' && c != ' ' && c != '[' && c != ']' )
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Rewrites a comma-separated list into single-quoted SQL literals with every embedded
        /// quote doubled, so the list can be placed inside an IN ( ... ) clause. Example: "A, 'B',
        /// O'C" becomes "'A','B','O''C'".
        /// </summary>
        private static string ToQuotedSqlList( string list )
        {
            List<string> items = new List<string>();
            foreach ( string part in list.Split( ',' ) )
            {
                string value = part.Trim();
                // An item already wrapped in quotes has one pair stripped and its doubled quotes
                // undone first, so the re-escaping on the next line does not quote it twice. A
                // comma inside a quoted item still splits it, because Split runs before this
                // check.
                if ( value.Length >= 2 && value.StartsWith( "'" ) && value.EndsWith( "'" ) )
                    value = value.Substring( 1, value.Length - 2 ).Replace( "''", "'" );
                items.Add( "'" + value.Replace( "'", "''" ) + "'" );
            }
            return string.Join( ",", items.ToArray() );
        }


        #region IProductRepository Members

        /// <summary>
        /// Delegates to the helper built for the "Category" table; the department variant below is
        /// the same call on the "Department" helper.
        /// </summary>
        public void UpdateSortOrder( string categoryID, string[] sortedProductIDs )
        {
            _categoryHelper.UpdateSortOrder( categoryID, sortedProductIDs );
        }

        public void UpdateSortOrderDepartment( string departmentID, string[] sortedProductIDs )
        {
            _departmentHelper.UpdateSortOrder( departmentID, sortedProductIDs );
        }

        /// <summary>
        /// Returns the products in the given culture and store that sit in a category under
        /// rootCategoryID and whose IsQBExported flag equals isQBExported. When existList is
        /// non-empty, products whose QBListID is in that list are also left out.
        /// </summary>
        public IList<Product> GetByIsQBExported( Culture culture, bool isQBExported,
            string rootCategoryID, string storeID, string existList )
        {
            string notInExistList = "";
            if ( !string.IsNullOrEmpty( existList ) )
            {
                // existList is the only caller value written into the SQL text itself;
                // ToQuotedSqlList re-quotes each of its items before it is spliced in. Leaving
                // existList null or empty drops the NOT IN clause entirely.
                notInExistList = "AND QBListID NOT IN ( " + ToQuotedSqlList( existList ) + "  ) ";
            }

            // All three joins are INNER joins, so a product is returned only if it has a
            // ProductLocale row for the culture, at least one category whose root is @RootID, and
            // a ProductPrice row for the store. DISTINCT in the category subquery stops a product
            // in several categories under that root from repeating.
            string sql =
                "SELECT * FROM ((( product INNER JOIN (" +
                "   SELECT *" +
                "    FROM productlocale" +
                "    WHERE cultureid = @CultureID) as c" +
                " ON product.productid = c.productid" +
                "        AND IsQBExported = @IsQBExported " + notInExistList + ")" +
                "    INNER JOIN (" +
                "       SELECT DISTINCT productID" +
                "        FROM productcategory pc, category c" +
                "        WHERE pc.categoryid = c.categoryID AND rootid = @RootID) as pc" +
                " ON product.productid = pc.productid)" +
                "        INNER JOIN (" +
                "           SELECT *" +
                "            FROM ProductPrice" +
                "            WHERE storeid = @StoreID ) as PP ON Product.ProductID = PP.ProductID);";

            // Parameters follow the order of the placeholders in the text: @CultureID,
            // @IsQBExported, @RootID, @StoreID.
            DataTable result = DataAccess.ExecuteSelect(
                sql,
                DataAccess.CreateParameterString( culture.CultureID ),
                DataAccess.CreateParameterBool( isQBExported ),
                DataAccess.CreateParameterString( rootCategoryID ),
                DataAccess.CreateParameterString( storeID ) );

            return ConvertProductTableToList( culture, result, storeID );
        }

        /// <summary>
        /// Same three-way join as GetByIsQBExported without the IsQBExported and QBListID filters,
        /// so it returns every product in the culture, root category and store regardless of export
        /// state.
        /// </summary>
        public IList<Product> GetAllQBProduct( Culture culture,
            string rootCategoryID, string storeID )
        {
            string sql =
                "SELECT * FROM ((( product INNER JOIN (" +
                "   SELECT *" +
                "    FROM productlocale" +
                "    WHERE cultureid = @CultureID) as c" +
                " ON product.productid = c.productid)" +
                "    INNER JOIN (" +
                "       SELECT DISTINCT productID" +
                "        FROM productcategory pc, category c" +
                "        WHERE pc.categoryid = c.categoryID AND rootid = @RootID) as pc" +
                " ON product.productid = pc.productid)" +
                "        INNER JOIN (" +
                "           SELECT *" +
                "            FROM ProductPrice" +
                "            WHERE storeid = @StoreID ) as PP ON Product.ProductID = PP.ProductID);";

            DataTable result = DataAccess.ExecuteSelect(
                sql,
                DataAccess.CreateParameterString( culture.CultureID ),
                DataAccess.CreateParameterString( rootCategoryID ),
                DataAccess.CreateParameterString( storeID ) );

            return ConvertProductTableToList( culture, result, storeID );
        }

        /// <summary>
        /// Writes the list ID and export flag for exactly one product, matched on ProductID.
        /// </summary>
        public void UpdateQBData( string productID, string qbListID, bool isQBExported )
        {
            string query = "UPDATE Product SET QBListID = @QBListID, IsQBExported = @IsQBExported WHERE ProductID = @ProductID;";

            DataAccess.ExecuteNonQuery( query,
                DataAccess.CreateParameterString( qbListID ),
                DataAccess.CreateParameterBool( isQBExported ),
                DataAccess.CreateParameterString( productID ) );
        }

        /// <summary>
        /// Resets every product whose QBListID equals qbListID, not just one: QBListID becomes an
        /// empty string and IsQBExported becomes false.
        /// </summary>
        public void SetDefaultQBData( string qbListID )
        {
            string query = "UPDATE Product SET QBListID = '', IsQBExported = @IsQBExported WHERE QBListID = @QBListID;";

            DataAccess.ExecuteNonQuery( query,
                DataAccess.CreateParameterBool( false ),
                DataAccess.CreateParameterString( qbListID ) );
        }

        /// <summary>
        /// Loads one product with stock total, locale text, custom price, recurring settings and
        /// store-specific meta data, and builds it with CreateOneLargeProductFromRow. Returns
        /// Product.Null when no row matches.
        /// </summary>
        public Product GetOneLargeProduct( Culture culture, string productID, string storeID )
        {
            // The stock join is an INNER join on per-product SUM(Stock), so a product with no
            // ProductStock row yields no result here even if the Product row exists. The locale,
            // custom price, recurring and meta joins are LEFT joins and yield nulls when their
            // rows are missing.
            string sql = @"SELECT Product.ProductID, Name, ShortDescription, LongDescription, UrlName, Sku, Model,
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
    WHERE CultureID = @CultureID2 AND StoreID = @StoreID) M ON Product.ProductID = M.ProductID
WHERE Product.ProductID = @productID; ";

            // The culture ID is supplied twice, once for @CultureID and once for @CultureID2,
            // keeping the argument list in step with the four placeholders.
            DataTable result = DataAccess.ExecuteSelect( 
                sql, 
                DataAccess.CreateParameterString( GetCultureID( culture ) ),
                DataAccess.CreateParameterString( GetCultureID( culture ) ),
                DataAccess.CreateParameterString( storeID ),
                DataAccess.CreateParameterString( productID ) );

            if ( result.Rows.Count > 0 )
                return CreateOneLargeProductFromRow( culture, result.Rows[0], storeID );
            else
                return Product.Null;
        }

        /// <summary>
        /// Runs CreateLargeProduct inside a DataTransactionScope. Complete is reached only if
        /// CreateLargeProduct returns without throwing, so an exception leaves the scope
        /// uncompleted when it is disposed.
        /// </summary>
        public Product CreateLargeProductItem( Product product, ProductLocale locale,
            ArrayList categoryVisibleIDList, bool processImage, bool isUseOption )
        {
            Product newProduct;

            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                newProduct = CreateLargeProduct( product, locale, categoryVisibleIDList, processImage, isUseOption );

                scope.Complete();
            }

            return newProduct;
        }

        /// <summary>
        /// Same pattern as CreateLargeProductItem around UpdateLargeProduct: the scope is completed
        /// only after the update returns normally.
        /// </summary>
        public Product UpdateLargeProductItem( Product product, ArrayList categoryVisibleIDList,
            bool processImage, bool isUseOption )
        {
            Product updateProduct;

            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                updateProduct = UpdateLargeProduct( product, categoryVisibleIDList, processImage, isUseOption );

                scope.Complete();
            }

            return updateProduct;
        }

        /// <summary>
        /// Uses the same column list and joins as GetOneLargeProduct but matches on Sku and builds
        /// the result with CreateOneProductFromRow. If several products share a SKU, only the first
        /// returned row is used.
        /// </summary>
        public Product GetOneBySku( Culture culture, string storeID, string sku )
        {
            string sql = @"SELECT Product.ProductID, Name, ShortDescription, LongDescription, UrlName, Sku, Model,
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
    WHERE CultureID = @CultureID2 AND StoreID = @StoreID) M ON Product.ProductID = M.ProductID
WHERE Product.Sku = @sku; ";

            DataTable result = DataAccess.ExecuteSelect(
                sql,
                DataAccess.CreateParameterString( GetCultureID( culture ) ),
                DataAccess.CreateParameterString( GetCultureID( culture ) ),
                DataAccess.CreateParameterString( storeID ),
                DataAccess.CreateParameterString( sku ) );

            if ( result.Rows.Count > 0 )
                return CreateOneProductFromRow( culture, result.Rows[0], storeID );
            else
                return Product.Null;
        }

        /// <summary>
        /// Matches on UrlName and returns the first matching row or Product.Null. It shares the
        /// stock INNER join, so a product without stock rows is not found.
        /// </summary>
        public Product GetOneByUrlName( Culture culture, string storeID, string name )
        {
            string sql = @"SELECT Product.ProductID, Name, ShortDescription, LongDescription, UrlName, Sku, Model,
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
    WHERE CultureID = @CultureID2 AND StoreID = @StoreID) M ON Product.ProductID = M.ProductID
WHERE UrlName = @name; ";

            DataTable result = DataAccess.ExecuteSelect(
                sql,
                DataAccess.CreateParameterString( GetCultureID( culture ) ),
                DataAccess.CreateParameterString( GetCultureID( culture ) ),
                DataAccess.CreateParameterString( storeID ),
                DataAccess.CreateParameterString( name ) );

            if ( result.Rows.Count > 0 )
                return CreateOneProductFromRow( culture, result.Rows[0], storeID );
            else
                return Product.Null;
        }

        /// <summary>
        /// Matches on Name like GetOneByUrlName, but returns every matching row as a list instead
        /// of only the first.
        /// </summary>
        public IList<Product> GetProductByName( Culture culture, string storeID, string name )
        {
            string sql = @"SELECT Product.ProductID, Name, ShortDescription, LongDescription, UrlName, Sku, Model,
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
    WHERE CultureID = @CultureID2 AND StoreID = @StoreID) M ON Product.ProductID = M.ProductID
WHERE Name = @name; ";

            DataTable result = DataAccess.ExecuteSelect( 
                sql, 
                DataAccess.CreateParameterString( GetCultureID( culture ) ),
                DataAccess.CreateParameterString( GetCultureID( culture ) ),
                DataAccess.CreateParameterString( storeID ),
                DataAccess.CreateParameterString( name ) );

            return ConvertProductTableToList( culture, result, storeID );
        }

        /// <summary>
        /// True when the custom-price access object reports an existing entry for the product.
        /// </summary>
        public bool IsUseCustomPrice( string productID )
        {
            return _productCustomPriceAccess.IsExistItem( productID );
        }

        /// <summary>
        /// Returns every product flagged IsProductKit with its locale name for the culture. The
        /// LEFT join keeps kits that have no locale row, with a null Name. "0" is passed as the
        /// store ID to the converter because the query reads no store.
        /// </summary>
        public IList<Product> GetAllProductKit( Culture culture )
        {
            string sql = @"SELECT p.*, pl.CultureID, pl.Name 
FROM Product p
LEFT JOIN ( 
	SELECT * FROM ProductLocale
	WHERE CultureID = @CultureID) AS pl
ON p.ProductID = pl.ProductID
WHERE IsProductKit = @IsProductKit";

            DataTable result = DataAccess.ExecuteSelect(
                sql,
                DataAccess.CreateParameterString( GetCultureID( culture ) ),
                DataAccess.CreateParameterBool( true ) );
            return ConvertProductTableToList( culture, result, "0" );
        }

        /// <summary>
        /// Lists the products belonging to one kit group. An empty sortBy, or one that fails the
        /// character whitelist, quietly falls back to "SortOrder" instead of raising an error.
        /// </summary>
        public IList<Product> GetProductKitItems( Culture culture, string ProductKitGroupID, string sortBy )
        {
            if ( string.IsNullOrEmpty( sortBy ) || !IsSafeSortExpression( sortBy ) )
            {
                sortBy = "SortOrder";
            }

            // The query starts from ProductKitItem and LEFT joins the products, so a kit item
            // whose product row is missing still produces a row with null product columns.
            string sql = @"SELECT np.* FROM ProductKitItem pki
LEFT JOIN ( 
	SELECT p.*, pl.CultureID, pl.Name
	FROM Product p
	LEFT JOIN (
		SELECT *
		FROM ProductLocale
		WHERE CultureID = @CultureID
	) AS pl ON p.ProductID = pl.ProductID
) AS np ON pki.ProductID = np.ProductID
WHERE ProductKitGroupID = @ProductKitGroupID
ORDER BY " + sortBy + "; ";

            DataTable result = DataAccess.ExecuteSelect(
                sql,
                DataAccess.CreateParameterString( GetCultureID( culture ) ),
                DataAccess.CreateParameterString( ProductKitGroupID ) );
            return ConvertProductTableToList( culture, result, "0" );


        }

        /// <summary>
        /// Reads the IsProductKit flag as a scalar string and converts it with
        /// ConvertUtilities.ToBoolean.
        /// </summary>
        public bool CheckIsProductKitByProductID( string productID )
        {
            string sql = @"SELECT IsProductKit FROM Product WHERE ProductID = @ProductID; ";

            string result = DataAccess.ExecuteScalar( 
                sql, 
                DataAccess.CreateParameterString( productID ) );

            return ConvertUtilities.ToBoolean( result );
        }

        /// <summary>
        /// The increment runs in the database in one UPDATE rather than as a read and write in
        /// code, so concurrent calls each add one. The returned scalar is not read.
        /// </summary>
        public void IncreaseViewCount( string productID )
        {
            string sql = @"UPDATE Product SET ViewCount = ViewCount + 1 WHERE ProductID = @ProductID; ";
            string result = DataAccess.ExecuteScalar( 
                sql, 
                DataAccess.CreateParameterString( productID ) );
        }

        /// <summary>
        /// Both lookups delegate to the same helper method on the category and department helpers
        /// respectively.
        /// </summary>
        public Dictionary<string, string> GetMultipleCategoryProduct()
        {
            return _categoryHelper.GetMultipleCategoryDepartmentProduct();
        }

        public Dictionary<string, string> GetMultipleDepartmentProduct()
        {
            return _departmentHelper.GetMultipleCategoryDepartmentProduct();
        }

        /// <summary>
        /// Returns one page of at most limitResult products under a root category, numbered by
        /// sortBy descending. howManyItems gets its value from CountTopProduct with the same
        /// culture, store, limit, sort, enabled filter and root. Unlike GetProductKitItems, an
        /// invalid sort expression raises an ArgumentException instead of falling back.
        /// </summary>
        public IList<Product> GetProductNewArrival( Culture culture, string storeID, int limitResult, string sortBy,
           BoolFilter isEnabled, int startIndex, int endIndex, string rootCategoryID, out int howManyItems )
        {
            if ( string.IsNullOrEmpty( sortBy ) || !IsSafeSortExpression( sortBy ) )
                throw new ArgumentException( "Invalid sort expression.", "sortBy" );

            howManyItems = CountTopProduct( culture, storeID, limitResult, sortBy, isEnabled, rootCategoryID );

            // sortBy is spliced into both ROW_NUMBER's ORDER BY and the text, which is why it must
            // pass the whitelist above. limitResult, startIndex and endIndex are ints, so only
            // digits reach the SQL from them.
            string newTableSql = @"SELECT TOP( " + limitResult + " ) ROW_NUMBER() over ( ORDER BY " + sortBy + @" DESC ) as rownum, * FROM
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
        WHERE CultureID = @CultureID2 AND StoreID = @StoreID) M ON Product.ProductID = M.ProductID "
                                                                                + FlagFilterHelper.CreateFlagFilterWithWhere( "Product.IsEnabled",
                RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
@") AS Product
JOIN (SELECT productCategory.ProductID AS ID from category,productCategory
WHERE category.rootID = @rootID AND category.CategoryID = productCategory.CategoryID) AS ProductByRoot
ON  ProductByRoot.ID = Product.ProductID   ";

            // rownum starts at 1, so the zero-based inclusive indices are shifted by one. Example:
            // startIndex 10 and endIndex 19 select rownum 11 to 20, the second page of ten.
            string sql = @"with SearchResult as ("
            + newTableSql +
@")  select * from SearchResult where rownum between " + ( startIndex + 1 ) + @" and " + ( endIndex + 1 ) + ";";


            // Four values for @CultureID, @CultureID2, @StoreID and @rootID in that order; the
            // IsEnabled filter text from FlagFilterHelper needs no parameter here.
            DataTable result = DataAccess.ExecuteSelect( 
                sql, 
                DataAccess.CreateParameterString( GetCultureID( culture ) ),
                DataAccess.CreateParameterString( GetCultureID( culture ) ),
                DataAccess.CreateParameterString( storeID ),
                DataAccess.CreateParameterString( rootCategoryID ) );

            return ConvertProductTableToList( culture, result, storeID );
            
        } 

        #endregion

        /// <summary>
        /// The table names passed in pick which table each helper works on; the sort-order and
        /// multiple-membership calls above depend on these two being "Category" and "Department".
        /// </summary>
        private CategoryHelperRepository _categoryHelper = new CategoryHelperRepository( "Category" );
        private CategoryHelperRepository _departmentHelper = new CategoryHelperRepository( "Department" );
        /// <summary>
        /// Built for the ProductLocale table keyed by ProductID, the table whose LEFT join supplies
        /// the locale text in the lookups above.
        /// </summary>
        private UrlNameAccessHelper _urlNameHelper = new UrlNameAccessHelper( "ProductLocale", "ProductID" );        
        private ProductGiftCertificateAccess _productGiftCertificateAccess = new ProductGiftCertificateAccess();
        private ProductRecurringAccess _productRecurringAccess = new ProductRecurringAccess();
        /// <summary>
        /// The custom-price access object is the one IsUseCustomPrice asks about existing entries.
        /// Like the other access objects, it is created once per repository instance when the
        /// instance is constructed.
        /// </summary>
        private ProductCustomPriceAccess _productCustomPriceAccess = new ProductCustomPriceAccess();
        private ProductCategoryAccess _productCategoryAccess = new ProductCategoryAccess();
        private ProductDepartmentAccess _productDepartmentAccess = new ProductDepartmentAccess();
        private ProductOptionGroupAccess _productOptionGroupAccess = new ProductOptionGroupAccess();
        private ProductStockAccess _productStockAccess = new ProductStockAccess();
        private ProductShippingCostAccess _productShippingCostAccess = new ProductShippingCostAccess();
        private ProductImageAccess _productImageAccess = new ProductImageAccess();
        private Implementation.CustomerReviewAccess _customerReviewAccess = new Implementation.CustomerReviewAccess();
        private ProductPriceAccess _productPriceAccess = new ProductPriceAccess();
        private ProductSpecificationAccess _productSpecificationAccess = new ProductSpecificationAccess();
        private ProductKitAccess _productKitAccess = new ProductKitAccess();
        private ProductKitItemAccess _productKitItemAccess = new ProductKitItemAccess();
    }
}
