/*
 * Builds and runs the department-based advanced search, and the counts behind the quick and
 * advanced searches, for this product repository. Each query method collects positional parameters
 * in an ArrayList in the same order as its placeholders appear in the SQL text. The Condition*
 * helpers then append their own parameters as their fragments are concatenated, and DataAccess
 * runs the query. The private helpers quote sort expressions, build products from rows, and walk
 * category and department parent chains to decide visibility, stored in Product.IsParentVisible.
 * Locale and meta-information saves replace all stored rows for a product.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Data.Common;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.Products;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Shared.DataAccess;
using Torvalio.Data.Implementation;

namespace Torvalio.Data
{
    public partial class ProductRepositoryNoCache : IProductRepository
    {
        #region Advanced Search Department

        /// <summary>
        /// Returns one page of enabled, parent-visible products under rootDepartmentID, numbered by
        /// ROW_NUMBER in sortBy order. Only rows that also pass IsDepartmentVisible are kept, so a
        /// page can hold fewer products than endIndex - startIndex + 1.
        /// </summary>
        private IList<Product> ExecuteAdvancedSearchDepartment( Culture culture,
            string departmentIDs,
            string searchTerm,
            string price1,
            string price2,
            string[] searchFieldList,
            string sortBy,
            string storeID,
            string rootDepartmentID,
            int startIndex,
            int endIndex,
            string searchType )
        {
            // Parameters are positional: each Add must match the order its placeholder first
            // appears in the SQL below (@StoreID1, @CultureID, @StoreID2, @CultureID2, @IsEnabled,
            // @IsParentVisible, @RootID). Reordering these lines or the SQL would bind values to
            // the wrong placeholders.
            ArrayList paraList = new ArrayList();

            paraList.Add( DataAccess.CreateParameterString( storeID ) );
            paraList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paraList.Add( DataAccess.CreateParameterString( storeID ) );
            paraList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            // Both flags are true, so only enabled products whose IsParentVisible column is set
            // are returned; RefreshIsParentVisible keeps that column current.
            paraList.Add( DataAccess.CreateParameterBool( true ) );
            paraList.Add( DataAccess.CreateParameterBool( true ) );
            paraList.Add( DataAccess.CreateParameterString( rootDepartmentID ) );

            string sql;
            string sql2;

            // C# evaluates the concatenated operands left to right, so ConditionDepartmentID,
            // ConditionPrice and ConditionSearchField add their parameters in the same order as
            // their fragments appear after @RootID. The INNER JOIN on the summed ProductStock
            // excludes products with no stock rows. The D.RootID test in WHERE also drops rows
            // where the department left join found nothing.
            sql = @"SELECT ROW_NUMBER() over ( ORDER BY " + QuoteSortExpression( sortBy ) + @") as rownum,  * FROM
(SELECT DISTINCT Product.ProductID, Name, ShortDescription, LongDescription, UrlName,
    Sku, Model,
    ImageSecondary, SumStock, Weight, FixedShippingCost, FreeShippingCost, ShippingCost, Manufacturer,
    C.WholesalePrice, C.Price, C.RetailPrice, Keywords, MinQuantity, MaxQuantity,
    Product.IsEnabled,
    C.WholesalePrice2, C.WholesalePrice3,
    C.UseDefaultPrice, C.UseDefaultRetailPrice, C.UseDefaultWholeSalePrice, C.UseDefaultWholeSalePrice2, C.UseDefaultWholeSalePrice3,
    IsGiftCertificate, IsFixedPrice, ManufacturerPartNumber, Upc,
    Product.DiscountGroupID As ProductDiscountGroupID,
    D.DiscountGroupID As DepartmentDiscountGroupID,
    Product.Other1, Product.Other2, Product.Other3, Product.Other4, Product.Other5, UseInventory, IsCallForPrice, Brand, ReturnTime, IsProductKit,
    IsDynamicProductKitPrice, IsDynamicProductKitWeight,CreateDate,ViewCount,
    IsCustomPrice, DefaultPrice, MinimumPrice,
    IsRecurring, RecurringInterval, RecurringIntervalUnit, RecurringNumberOfCycles ,
    RecurringNumberOfTrialCycles, RecurringTrialAmount,
    M.MetaKeyword AS MetaKeyword, M.MetaDescription AS MetaDescription, M.UseDefaultMetaKeyword AS UseDefaultMetaKeyword, M.UseDefaultMetaDescription AS UseDefaultMetaDescription

FROM
    ((((( (Product LEFT JOIN ProductLocale L ON Product.ProductID = L.ProductID)
    LEFT JOIN (SELECT PC.ProductID, DepartmentID, SortOrder, StoreID, Price, RetailPrice,
    WholesalePrice, WholesalePrice2, WholesalePrice3,
    UseDefaultPrice, UseDefaultRetailPrice, UseDefaultWholeSalePrice, UseDefaultWholeSalePrice2, UseDefaultWholeSalePrice3
    FROM (Productdepartment PC INNER JOIN (SELECT * FROM ProductPrice WHERE StoreID = @StoreID1 ) as PP
    ON PC.ProductID = PP.ProductID )) AS C ON Product.ProductID = C.ProductID )
    INNER JOIN ( SELECT ProductID, SUM( Stock ) AS SumStock FROM ProductStock
    GROUP BY ProductID ) AS S ON Product.ProductID = S.ProductID )
    LEFT JOIN Department D ON C.DepartmentID = D.DepartmentID )
    LEFT JOIN ProductRecurring E ON E.ProductID = Product.ProductID)
    LEFT JOIN ProductCustomPrice CP ON Product.ProductID = CP.ProductID)
    LEFT JOIN (SELECT * FROM ProductMetaInformation AS N
    WHERE N.CultureID = @CultureID AND N.StoreID = @StoreID2) AS M ON Product.ProductID = M.ProductID
WHERE L.CultureID = @CultureID2 AND Product.IsEnabled = @IsEnabled AND IsParentVisible = @IsParentVisible
AND D.RootID = @RootID " + ConditionDepartmentID( departmentIDs, paraList ) +
ConditionPrice( price1, price2, "C.", paraList ) +
ConditionSearchField( searchTerm, searchFieldList, paraList, searchType ) +
") AS Product";

            // startIndex and endIndex are zero-based and inclusive, while rownum starts at 1,
            // hence the +1 on both ends; startIndex 0 and endIndex 9 select rownum 1 through 10.
            sql2 = @"with SearchResult as (" + sql + @")  select * from SearchResult where rownum between " + ( startIndex + 1 ) + " and " + ( endIndex + 1 ) + ";";
            
           DataTable table = DataAccess.ExecuteSelect( sql2, DataAccess.ConvertArrayListToDbParameters( paraList ) );

           IList<Product> resultList;
           IList<Product> returnList = new List<Product>();

           // ConvertProductTableToList turns every fetched row into a Product before the
           // visibility filter runs.
           resultList = ConvertProductTableToList( culture, table, storeID );

           foreach ( Product product in resultList )
           {
               // Each call loads the product again and then each of its departments, so this
               // filter costs several repository calls per result row.
               if ( IsDepartmentVisible( product.ProductID, rootDepartmentID, storeID, culture ) )
               {
                    returnList.Add( product );
               }
           }

            return returnList;
        }

        #endregion

        #region Count Functions

        /// <summary>
        /// Counts enabled, parent-visible products that belong to a category under rootCategoryID
        /// (INNER JOIN). Optional filters can narrow the result by department IDs, manufacturer,
        /// price range and search term. DISTINCT over the selected columns removes duplicates from
        /// multiple category or department links before COUNT.
        /// </summary>
        private int CountAdvanceSearchResult( Culture culture,
            string categoryIDs,
            string departmentIDs,
            string manufacturerID,
            string searchTerm,
            string price1,
            string price2,
            string[] searchFieldList,
            string sortBy,
            string storeID,
            string rootCategoryID,
            string rootDepartmentID,
            string searchType )
        {
            // Order matches the placeholders in the SQL below: @RootCategoryID, @RootDepartmentID,
            // @CultureID, @CultureID1, @StoreID, @StoreID1, @IsEnabled, @IsParentVisible.
            ArrayList paraList = new ArrayList();

            paraList.Add( DataAccess.CreateParameterString( rootCategoryID ) );
            paraList.Add( DataAccess.CreateParameterString( rootDepartmentID ) );
            paraList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paraList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paraList.Add( DataAccess.CreateParameterString( storeID ) );
            paraList.Add( DataAccess.CreateParameterString( storeID ) );
            paraList.Add( DataAccess.CreateParameterBool( true ) );
            paraList.Add( DataAccess.CreateParameterBool( true ) );

            // Each optional condition is built only when its input is non-empty, so no parameter
            // is appended for an omitted filter and the positional order still matches the text.
            string sqlcategoryID = String.Empty;
            if ( !String.IsNullOrEmpty( categoryIDs ) )
            {
                // ConditionCategoryID emits " C.CategoryID", but this query aliases the category
                // join as PC, so the column reference is rewritten; the leading space in the
                // pattern limits the replacement to that qualified name.
                sqlcategoryID = ConditionCategoryID( categoryIDs, paraList ).Replace( " C.CategoryID", " PC.CategoryID" );
            }

            string sqldepartmentID = String.Empty;
            if ( !String.IsNullOrEmpty( departmentIDs ) )
            {
                // Same rewrite for departments, whose join is aliased PD here rather than D.
                sqldepartmentID = ConditionDepartmentID( departmentIDs, paraList ).Replace( " D.DepartmentID", " PD.DepartmentID" );
            }

            string sqlmanufacturerID = String.Empty;
            if ( !String.IsNullOrEmpty( manufacturerID ) )
            {
                // The manufacturer parameter is added after the category and department
                // parameters, matching where this fragment is concatenated below.
                sqlmanufacturerID = " AND Product.Manufacturer = @ManufacturerID ";
                paraList.Add( DataAccess.CreateParameterString( manufacturerID ) );
            }

            string sql;
            // Prices are filtered through the PP alias, the store-specific ProductPrice rows.
            sql = @"SELECT COUNT(*) FROM (
  SELECT DISTINCT Product.ProductID, Product.Sku, Product.MinQuantity, Product.MaxQuantity, Product.IsCustomPrice, Product.IsCallForPrice,
  Product.FreeShippingCost, Product.IsGiftCertificate, Product.IsFixedPrice, Product.DiscountGroupID as ProductDiscountGroupID,
  PL.Name, PL.UrlName, PP.Price,
  PP.RetailPrice,PP.WholesalePrice,PP.WholesalePrice2,PP.WholesalePrice3, PP.UseDefaultPrice,
  PP.UseDefaultRetailPrice, PP.UseDefaultWholeSalePrice, PP.UseDefaultWholeSalePrice2,PP.UseDefaultWholeSalePrice3,
  PM.MetaKeyword, PM.MetaDescription
  FROM Product
  INNER JOIN (SELECT Category.CategoryID, ProductCategory.ProductID FROM Category, ProductCategory
  WHERE RootID = @RootCategoryID AND Category.CategoryID = ProductCategory.CategoryID) as PC
   ON Product.ProductID = PC.ProductID
  LEFT JOIN (SELECT Department.DepartmentID, ProductDepartment.ProductID FROM Department, ProductDepartment
  WHERE RootID = @RootDepartmentID AND Department.DepartmentID = ProductDepartment.DepartmentID) as PD
  ON Product.ProductID = PD.ProductID
  LEFT JOIN (SELECT * FROM ProductLocale WHERE cultureID = @CultureID) as PL
  ON Product.ProductID = PL.ProductID
  LEFT JOIN (SELECT * FROM ProductMetaInformation WHERE CultureID = @CultureID1 AND StoreID = @StoreID ) as PM
  ON Product.ProductID = PM.ProductID
  LEFT JOIN (SELECT * FROM ProductPrice WHERE StoreID = @StoreID1 ) as PP
  ON Product.ProductID = PP.ProductID
  WHERE Product.IsEnabled = @IsEnabled AND Product.IsParentVisible = @IsParentVisible "
+ sqlcategoryID
+ sqldepartmentID
+ sqlmanufacturerID
+ ConditionPrice( price1, price2, "PP.", paraList )
+ ConditionSearchField( searchTerm, searchFieldList, paraList, searchType )
+ ") AS row";

            object result = DataAccess.ExecuteScalar( sql, DataAccess.ConvertArrayListToDbParameters( paraList ) );

            return Convert.ToInt32( result );
        }

        /// <summary>
        /// Counts distinct enabled, parent-visible products in categories under rootCategoryID. It
        /// uses the same join shape as the department search, with ProductCategory and Category in
        /// place of the department tables. Products without any ProductStock row are not counted
        /// because of the INNER JOIN on SumStock.
        /// </summary>
        private int CountAdvanceSearchResult( Culture culture,
            string categoryIDs,
            string searchTerm,
            string price1,
            string price2,
            string[] searchFieldList,
            string sortBy,
            string storeID,
            string rootCategoryID,
            string searchType )
        {
            ArrayList paraList = new ArrayList();

            // Positional order matches @StoreID1, @CultureID, @StoreID2, @CultureID2, @IsEnabled,
            // @IsParentVisible, @RootID as they appear in the SQL text.
            paraList.Add( DataAccess.CreateParameterString( storeID ) );
            paraList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paraList.Add( DataAccess.CreateParameterString( storeID ) );
            paraList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paraList.Add( DataAccess.CreateParameterBool( true ) );
            paraList.Add( DataAccess.CreateParameterBool( true ) );
            paraList.Add( DataAccess.CreateParameterString( rootCategoryID ) );

            string sql;

            // ConditionCategoryID, ConditionPrice and ConditionSearchField append parameters in
            // concatenation order, after the seven added above.
            sql = @"SELECT COUNT(*) FROM ( SELECT DISTINCT Product.ProductID FROM
    ((((( (Product LEFT JOIN ProductLocale L ON Product.ProductID = L.ProductID)
    LEFT JOIN (SELECT PC.ProductID, CategoryID, SortOrder, StoreID, Price, RetailPrice,
    WholesalePrice, WholesalePrice2, WholesalePrice3,
    UseDefaultPrice, UseDefaultRetailPrice, UseDefaultWholeSalePrice, UseDefaultWholeSalePrice2, UseDefaultWholeSalePrice3
    FROM (Productcategory PC INNER JOIN (SELECT * FROM ProductPrice WHERE StoreID = @StoreID1 ) as PP
    ON PC.ProductID = PP.ProductID )) AS C ON Product.ProductID = C.ProductID )
    INNER JOIN ( SELECT ProductID, SUM( Stock ) AS SumStock FROM ProductStock
    GROUP BY ProductID ) AS S ON Product.ProductID = S.ProductID )
    LEFT JOIN Category D ON C.CategoryID = D.CategoryID )
    LEFT JOIN ProductRecurring E ON E.ProductID = Product.ProductID)
    LEFT JOIN ProductCustomPrice CP ON Product.ProductID = CP.ProductID)
    LEFT JOIN (SELECT * FROM ProductMetaInformation AS N
    WHERE N.CultureID = @CultureID AND N.StoreID = @StoreID2) AS M ON Product.ProductID = M.ProductID
WHERE L.CultureID = @CultureID2 AND Product.IsEnabled = @IsEnabled AND IsParentVisible = @IsParentVisible
AND D.RootID = @RootID " +
ConditionCategoryID( categoryIDs, paraList ) +
ConditionPrice( price1, price2, "C.", paraList ) +
ConditionSearchField( searchTerm, searchFieldList, paraList, searchType ) + " ) AS row";

            object result = DataAccess.ExecuteScalar( sql, DataAccess.ConvertArrayListToDbParameters( paraList ) );

            return Convert.ToInt32( result );
        }

        /// <summary>
        /// Counts distinct enabled, parent-visible products under rootCategoryID that match the
        /// search term, with no category, price or manufacturer filter. An INNER JOIN on
        /// ProductPrice for the store means products without a price row for storeID are not
        /// counted.
        /// </summary>
        public int CountQuickSearchResult( Culture culture,
            string searchTerm,
            string[] searchFieldList,
            string sortBy,
            string storeID,
            string rootCategoryID,
            string searchType )
        {
            ArrayList paraList = new ArrayList();

            // Order matches @StoreID1, @CultureID, @StoreID, @CultureID2, @IsEnabled,
            // @IsParentVisible, @RootID in the SQL text.
            paraList.Add( DataAccess.CreateParameterString( storeID ) );
            paraList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paraList.Add( DataAccess.CreateParameterString( storeID ) );
            paraList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paraList.Add( DataAccess.CreateParameterBool( true ) );
            paraList.Add( DataAccess.CreateParameterBool( true ) );
            paraList.Add( DataAccess.CreateParameterString( rootCategoryID ) );

            string sql = @"SELECT COUNT(*) FROM (SELECT DISTINCT Product.ProductID FROM
    (((((( (Product LEFT JOIN ProductLocale L ON Product.ProductID = L.ProductID)
    LEFT JOIN ProductCategory AS C ON Product.ProductID = C.ProductID )
    INNER JOIN ( SELECT ProductID, SUM( Stock ) AS SumStock FROM ProductStock
    GROUP BY ProductID ) AS S ON Product.ProductID = S.ProductID )
    INNER JOIN (SELECT * FROM ProductPrice WHERE StoreID = @StoreID1 ) as PP ON Product.ProductID = PP.ProductID)
    LEFT JOIN Category D ON C.CategoryID = D.CategoryID )
    LEFT JOIN ProductRecurring E ON E.ProductID = Product.ProductID)
    LEFT JOIN ProductCustomPrice CP ON Product.ProductID = CP.ProductID)
    LEFT JOIN (SELECT * FROM ProductMetaInformation
    WHERE CultureID = @CultureID AND StoreID = @StoreID) M ON Product.ProductID = M.ProductID
WHERE L.CultureID = @CultureID2 AND Product.IsEnabled = @IsEnabled AND IsParentVisible = @IsParentVisible
AND D.RootID = @RootID " +
ConditionSearchField( searchTerm, searchFieldList, paraList, searchType ) + ") AS Row";

            object result = DataAccess.ExecuteScalar( sql, DataAccess.ConvertArrayListToDbParameters( paraList ) );

            return Convert.ToInt32( result );
        }

        /// <summary>
        /// Gives the total for ExecuteAdvancedSearchDepartment using the same FROM and WHERE text
        /// and parameter order. It counts rows before the per-product IsDepartmentVisible check
        /// that the search applies, so the total can exceed the number of products pages return.
        /// </summary>
        private int CountAdvanceSearchDepartmentResult( Culture culture,
            string departmentIDs,
            string searchTerm,
            string price1,
            string price2,
            string[] searchFieldList,
            string sortBy,
            string storeID,
            string rootDepartmentID,
            string searchType )
        {
            ArrayList paraList = new ArrayList();

            paraList.Add( DataAccess.CreateParameterString( storeID ) );
            paraList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paraList.Add( DataAccess.CreateParameterString( storeID ) );
            paraList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paraList.Add( DataAccess.CreateParameterBool( true ) );
            paraList.Add( DataAccess.CreateParameterBool( true ) );
            paraList.Add( DataAccess.CreateParameterString( rootDepartmentID ) );

            string sql;

            // Only DISTINCT Product.ProductID is selected, so a product linked to several matching
            // departments is counted once.
            sql = @"SELECT COUNT(*) FROM ( SELECT DISTINCT Product.ProductID FROM
    ((((( (Product LEFT JOIN ProductLocale L ON Product.ProductID = L.ProductID)
    LEFT JOIN (SELECT PC.ProductID, DepartmentID, SortOrder, StoreID, Price, RetailPrice,
    WholesalePrice, WholesalePrice2, WholesalePrice3,
    UseDefaultPrice, UseDefaultRetailPrice, UseDefaultWholeSalePrice, UseDefaultWholeSalePrice2, UseDefaultWholeSalePrice3
    FROM (Productdepartment PC INNER JOIN (SELECT * FROM ProductPrice WHERE StoreID = @StoreID1 ) as PP
    ON PC.ProductID = PP.ProductID )) AS C ON Product.ProductID = C.ProductID )
    INNER JOIN ( SELECT ProductID, SUM( Stock ) AS SumStock FROM ProductStock
    GROUP BY ProductID ) AS S ON Product.ProductID = S.ProductID )
    LEFT JOIN Department D ON C.DepartmentID = D.DepartmentID )
    LEFT JOIN ProductRecurring E ON E.ProductID = Product.ProductID)
    LEFT JOIN ProductCustomPrice CP ON Product.ProductID = CP.ProductID)
    LEFT JOIN (SELECT * FROM ProductMetaInformation AS N
    WHERE N.CultureID = @CultureID AND N.StoreID = @StoreID2) AS M ON Product.ProductID = M.ProductID
WHERE L.CultureID = @CultureID2 AND Product.IsEnabled = @IsEnabled AND IsParentVisible = @IsParentVisible
AND D.RootID = @RootID " +
ConditionDepartmentID( departmentIDs, paraList ) +
ConditionPrice( price1, price2, "C.", paraList ) +
ConditionSearchField( searchTerm, searchFieldList, paraList, searchType ) + " ) AS row";

            object result = DataAccess.ExecuteScalar( sql, DataAccess.ConvertArrayListToDbParameters( paraList ) );

            return Convert.ToInt32( result );
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Maps a field name, case-insensitively, to the column reference these queries use;
        /// "stock" becomes the SumStock alias produced by the ProductStock aggregation. Any other
        /// name is returned unchanged, keeping its original casing.
        /// </summary>
        private string ConvertFieldName( string fieldName )
        {
            string field = fieldName.ToLower();

            switch ( field )
            {
                case "productid": return "Product.ProductID";
                case "stock": return "SumStock";
            }

            return fieldName;
        }

        /// <summary>
        /// Rewrites a comma-separated sort list so that every identifier part is bracket-quoted and
        /// only ASC or DESC may follow it. For example "Name desc, C.Price" becomes "[Name] DESC,
        /// [C].[Price]", and "[Price]" stays "[Price]". Anything else throws ArgumentException.
        /// </summary>
        private string QuoteSortExpression( string sortBy )
        {
            // Null, empty or whitespace-only input is returned as given, not converted to an empty
            // string.
            if ( sortBy == null || sortBy.Trim() == "" )
                return sortBy;

            List<string> terms = new List<string>();
            foreach ( string term in sortBy.Split( ',' ) )
            {
                // Splitting on spaces, tabs and line breaks with empty entries removed lets "Name
                // DESC" yield exactly two tokens.
                List<string> tokens = new List<string>( term.Split( new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries ) );
                string direction = String.Empty;
                // The direction is taken only when another token precedes it, so a lone column
                // named "Desc" is still treated as a column.
                if ( tokens.Count > 1 &&
                    ( tokens[ tokens.Count - 1 ].Equals( "ASC", StringComparison.OrdinalIgnoreCase ) ||
                      tokens[ tokens.Count - 1 ].Equals( "DESC", StringComparison.OrdinalIgnoreCase ) ) )
                {
                    direction = " " + tokens[ tokens.Count - 1 ].ToUpper();
                    tokens.RemoveAt( tokens.Count - 1 );
                }
                // After removing the direction, exactly one identifier must remain; "Name Price"
                // or an empty term such as the middle of "Name,,Price" throws here.
                if ( tokens.Count != 1 )
                    throw new ArgumentException( "Invalid sort expression.", "sortBy" );

                // Each dot-separated part is quoted on its own, so "C.Price" becomes
                // "[C].[Price]".
                string[] parts = tokens[ 0 ].Split( '.' );
                for ( int i = 0; i < parts.Length; i++ )
                {
                    string part = parts[ i ];
                    // A part that is already bracketed is unwrapped and its doubled "]]"
                    // collapsed, so quoting it again does not nest brackets. The length check
                    // stops a bare "[" from being stripped.
                    if ( part.Length >= 2 && part.StartsWith( "[" ) && part.EndsWith( "]" ) )
                        part = part.Substring( 1, part.Length - 2 ).Replace( "]]", "]" );
                    // Every remaining "]" is doubled before wrapping; "a]b" becomes "[a]]b]".
                    parts[ i ] = "[" + part.Replace( "]", "]]" ) + "]";
                }
                terms.Add( String.Join( ".", parts ) + direction );
            }
            return String.Join( ", ", terms.ToArray() );
        }

        /// <summary>
        /// Builds an ORDER BY clause, prefixing product IDs with Product. and sort order with C.;
        /// for example "ProductID DESC" gives " ORDER BY Product.[ProductID] DESC ". Null or blank
        /// input gives an empty string, so no ORDER BY is added.
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            if ( sortBy == null || sortBy.Trim() == "" )
                return "";
            else if ( sortBy.Trim().ToLower().StartsWith( "productid" ) )
                return " ORDER BY Product." + QuoteSortExpression( sortBy.Trim() ) + " ";
            else if ( sortBy.Trim().ToLower().StartsWith( "sortorder" ) )
                return " ORDER BY C." + QuoteSortExpression( sortBy.Trim() ) + " ";
            else
                return " ORDER BY " + QuoteSortExpression( sortBy );
        }

        //Custom for advanced search
        private string CreateAdvancedSearchSortByText( string sortBy )
        {
            // Same as CreateSortByText but for advanced-search aliases. Names sort through the
            // locale alias L, while sort order and price sort through C; "Price DESC" gives "
            // ORDER BY C.[Price] DESC ". Prefix matching means any field starting with these words
            // takes the same alias.
            if ( sortBy == null || sortBy.Trim() == "" )
                return "";
            else if ( sortBy.Trim().ToLower().StartsWith( "name" ) )
                return " ORDER BY L." + QuoteSortExpression( sortBy.Trim() ) + " ";
            else if ( sortBy.Trim().ToLower().StartsWith( "sortorder" ) )
                return " ORDER BY C." + QuoteSortExpression( sortBy.Trim() ) + " ";
            else if ( sortBy.Trim().ToLower().StartsWith( "price" ) )
                return " ORDER BY C." + QuoteSortExpression( sortBy.Trim() ) + " ";
            else
                return " ORDER BY " + QuoteSortExpression( sortBy );
        }

        /// <summary>
        /// Returns an INNER JOIN fragment that limits products to ProductCategory rows, optionally
        /// for one category and one category root, exposing aliases PC and D. With both inputs
        /// empty it returns an empty string and adds no join.
        /// </summary>
        private string CreateCategoryInnerJoinSql( string categoryID, string rootID )
        {
            if ( String.IsNullOrEmpty( categoryID ) && String.IsNullOrEmpty( rootID ) )
                return String.Empty;

            string sqlRoot = String.Empty;
            // The root ID is embedded as a literal with single quotes doubled, rather than passed
            // as a parameter, so this fragment adds nothing to a caller's parameter list.
            if ( !String.IsNullOrEmpty( rootID ) )
                sqlRoot = "INNER JOIN (SELECT CategoryID, RootID FROM Category WHERE RootID = '" + rootID.Replace( "'", "''" ) + "' ) AS D ON PC.CategoryID = D.CategoryID ";
            else
                sqlRoot = "INNER JOIN (SELECT CategoryID, RootID FROM Category ) AS D ON PC.CategoryID = D.CategoryID ";

            if ( !String.IsNullOrEmpty( categoryID ) )
            {
                // DISTINCT removes duplicate ProductCategory rows before they join to Product.
                return " INNER JOIN ( (SELECT DISTINCT * FROM ProductCategory WHERE CategoryID = '" + categoryID.Replace( "'", "''" ) + "' ) AS PC "
                                    + sqlRoot
                                    + " )  ON Product.ProductID = PC.ProductID ";
            }
            else
                return " INNER JOIN ( (SELECT DISTINCT * FROM ProductCategory ) AS PC "
                        + sqlRoot
                       + " )  ON Product.ProductID = PC.ProductID ";
        }

        private string GetCultureID( Culture culture )
        {
            return culture.CultureID;
        }

        //create Product ไม่ใช่ product เบา
        private Product CreateOneProductFromRow( Culture culture, DataRow row, string storeID )
        {
            // A fresh factory per row is fully loaded before CreateProduct runs. It carries
            // culture, the row as a Hashtable, both parent ID lists, and gift certificate details
            // when needed.
            ProductFactory factory = new ProductFactory();
            factory.DefaultCulture = culture;

            factory.BaseData = DataAccessConverter.ConvertDataRowToHashtable( row );

            // Each row costs two extra lookups here, one for category IDs and one for department
            // IDs.
            factory.ParentCategoryIDs = _productCategoryAccess.GetByProductID( row[ "ProductID" ].ToString() );
            factory.ParentDepartmentIDs = _productDepartmentAccess.GetByProductID( row[ "ProductID" ].ToString() );

            // Gift certificate details are fetched only when the factory reports it needs them, so
            // other products skip that query.
            if ( factory.RequiresGiftCertificateData )
            {
                factory.GiftCertificateData = _productGiftCertificateAccess.GetDetails( row[ "ProductID" ].ToString() );
            }

            return factory.CreateProduct( storeID );
        }

        /// <summary>
        /// Builds a product from the row alone, without loading parent category or department IDs;
        /// only gift certificate details may add a lookup.
        /// </summary>
        private Product CreateOneLargeProductFromRow( Culture culture, DataRow row, string storeID )
        {
            ProductFactory factory = new ProductFactory();
            factory.DefaultCulture = culture;

            factory.BaseData = DataAccessConverter.ConvertDataRowToHashtable( row );

            if ( factory.RequiresGiftCertificateData )
            {
                factory.GiftCertificateData = _productGiftCertificateAccess.GetDetails( row[ "ProductID" ].ToString() );
            }

            return factory.CreateProduct( storeID );
        }

        /// <summary>
        /// Walks up the category chain through the repository until it reaches "0", the top. It
        /// returns false as soon as a category is missing or disabled. For example, category 12
        /// with parent 5 whose parent is "0" is visible only if both 12 and 5 are enabled.
        /// </summary>
        private bool CheckParentCategoryVisibility( string categoryID )
        {
            // "0" is treated as the top of the tree and always counts as visible.
            if ( categoryID == "0" )
                return true;
            else
            {
                Category category = Torvalio.Domain.DataAccessContext.CategoryRepository.GetOne( Culture.Null, categoryID );
                if ( category == null )
                {
                    return false;
                }
                else if ( category.IsEnabled == false )
                {
                    return false;
                }
                else if ( category.ParentCategoryID == "0" )
                {
                    // IsEnabled is already known to be true here, so this returns true.
                    return category.IsEnabled;
                }
                else
                {
                    return CheckParentCategoryVisibility( category.ParentCategoryID );
                }
            }
        }

        /// <summary>
        /// Department counterpart of CheckParentCategoryVisibility, with the same rules: "0" is the
        /// top, and a missing or disabled node anywhere in the chain gives false.
        /// </summary>
        private bool CheckParentDepartmentVisibility( string departmentID )
        {
            if ( departmentID == "0" )
                return true;
            else
            {
                Department department = Torvalio.Domain.DataAccessContext.DepartmentRepository.GetOne( Culture.Null, departmentID );
                if ( department == null )
                {
                    return false;
                }
                else if ( department.IsEnabled == false )
                {
                    return false;
                }
                else if ( department.ParentDepartmentID == "0" )
                {
                    return department.IsEnabled;
                }
                else
                {
                    return CheckParentDepartmentVisibility( department.ParentDepartmentID );
                }
            }

        }

        /// <summary>
        /// A product is parent-visible when at least one of its categories has a fully enabled
        /// chain up to "0". A product with no categories gives false.
        /// </summary>
        private bool EvaluateParentVisibility( string productID )
        {
            IList<string> categoryIDs = _productCategoryAccess.GetByProductID( productID );

            foreach ( string categoryID in categoryIDs )
            {
                if ( CheckParentCategoryVisibility( categoryID ) )
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Same answer as the productID overload, but from a list of category IDs already known to
        /// be visible, so no repository calls are made; an empty categoryIDs list gives false.
        /// </summary>
        private bool EvaluateParentVisibility( IList<string> categoryIDs, ArrayList categoryVisibleIDList )
        {
            foreach ( string id in categoryIDs )
            {
                if ( categoryVisibleIDList.Contains( id ) )
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Recomputes and stores Product.IsParentVisible, the flag the search and count queries
        /// here filter on, so it must be refreshed whenever categories or their enabled state
        /// change.
        /// </summary>
        private void RefreshIsParentVisible( string productID )
        {
            bool isParentVisible = EvaluateParentVisibility( productID );

            string sql =
             @"UPDATE Product SET IsParentVisible = @IsParentVisible WHERE ProductID = @ProductID; ";

            DbParameter[] parameters = new DbParameter[2];
            parameters[ 0 ] = DataAccess.CreateParameterBool( isParentVisible );
            parameters[ 1 ] = DataAccess.CreateParameterString( productID );

            DataAccess.ExecuteNonQuery( sql, parameters );
        }

        /// <summary>
        /// Stores a visibility value the caller has already decided, without evaluating any
        /// categories.
        /// </summary>
        private void RefreshIsParentVisible( string productID, bool isParentVisible )
        {
            string sql =
             @"UPDATE Product SET IsParentVisible = @IsParentVisible WHERE ProductID = @ProductID; ";

            DbParameter[] parameters = new DbParameter[2];
            parameters[ 0 ] = DataAccess.CreateParameterBool( isParentVisible );
            parameters[ 1 ] = DataAccess.CreateParameterString( productID );

            DataAccess.ExecuteNonQuery( sql, parameters );
        }

        /// <summary>
        /// Bulk-friendly variant that decides visibility from a precomputed list of visible
        /// category IDs before writing the flag.
        /// </summary>
        private void RefreshIsParentVisible( string productID, IList<string> categoryIDs, ArrayList categoryVisibleIDList )
        {
            bool isParentVisible = EvaluateParentVisibility( categoryIDs, categoryVisibleIDList );

            string sql =
             @"UPDATE Product SET IsParentVisible = @IsParentVisible WHERE ProductID = @ProductID; ";

            DbParameter[] parameters = new DbParameter[2];
            parameters[ 0 ] = DataAccess.CreateParameterBool( isParentVisible );
            parameters[ 1 ] = DataAccess.CreateParameterString( productID );

            DataAccess.ExecuteNonQuery( sql, parameters );
        }

        /// <summary>
        /// Visible only when the category belongs to rootID, is enabled, and every ancestor up to
        /// the one whose parent is rootID is also visible. A category from another root gives false
        /// at once.
        /// </summary>
        private bool IsParentCategoryVisible( Category category, string rootID, Culture culture )
        {
            if ( category.RootID == rootID )
            {
                if ( category.IsEnabled )
                {
                    // Recursion stops at the category directly under the root; otherwise the
                    // parent is loaded in the same culture and checked the same way.
                    if ( category.ParentCategoryID != rootID )
                    {
                        Category parentCategory = Torvalio.Domain.DataAccessContext.CategoryRepository.GetOne( culture, category.ParentCategoryID );
                        if ( IsParentCategoryVisible( parentCategory, rootID, culture ) )
                            return true;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Department counterpart of IsParentCategoryVisible: same root, enabled and ancestor
        /// rules, stopping at the department whose parent is rootID.
        /// </summary>
        private bool IsParentDepartmentVisible( Department department, string rootID, Culture culture )
        {
            if ( department.RootID == rootID )
            {
                if ( department.IsEnabled )
                {
                    if ( department.ParentDepartmentID != rootID )
                    {
                        Department parentDepartment = Torvalio.Domain.DataAccessContext.DepartmentRepository.GetOne( culture, department.ParentDepartmentID );
                        if ( IsParentDepartmentVisible( parentDepartment, rootID, culture ) )
                            return true;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Loads the product and returns true if any of its categories passes
        /// IsParentCategoryVisible for rootID; a product with no categories gives false.
        /// </summary>
        private bool IsCategoryVisible( string productID, string rootID, string storeID, Culture culture )
        {
            Product product = Torvalio.Domain.DataAccessContext.ProductRepository.GetOne( culture, productID, storeID );
            IList<string> categoryIDs = product.CategoryIDs;

            foreach ( string categoryID in categoryIDs )
            {
                Category category = Torvalio.Domain.DataAccessContext.CategoryRepository.GetOne( culture, categoryID );
                if ( IsParentCategoryVisible( category, rootID, culture ) )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Used by ExecuteAdvancedSearchDepartment for each result. Returns true if any of the
        /// product's departments has an enabled chain within rootDepartmentID; a product with no
        /// departments is dropped from the results.
        /// </summary>
        private bool IsDepartmentVisible( string productID, string rootID, string storeID, Culture culture )
        {
            Product product = Torvalio.Domain.DataAccessContext.ProductRepository.GetOne( culture, productID, storeID );
            IList<string> departmentIDs = product.DepartmentIDs;

            foreach ( string departmentID in departmentIDs )
            {
                Department department = Torvalio.Domain.DataAccessContext.DepartmentRepository.GetOne( culture, departmentID );
                if ( IsParentDepartmentVisible( department, rootID, culture ) )
                    return true;
            }
            return false;
        }

        #endregion

        #region Locales and MetaInformation

        /// <summary>
        /// Replaces all stored locales for the product with the collection's contents; an empty
        /// collection leaves the product with no locale rows.
        /// </summary>
        private void LocalesSaveAll( string productID, LocaleCollection<ProductLocale> productLocales )
        {
            // Load runs before DeleteLocales; reversing the order would delete the stored rows
            // before the collection is loaded.
            productLocales.Load();

            DeleteLocales( productID );
            InsertLocales( productID, productLocales );
        }

        /// <summary>
        /// Replaces all stored meta-information rows for the product with the collection's
        /// contents, loading the collection before the delete.
        /// </summary>
        private void MetaInformationsSaveAll( string productID, MetaInformationCollection<ProductMetaInformation> productMetaInformations )
        {
            productMetaInformations.Load();

            DeleteMetaInformations( productID );
            InsertMetaInformations( productID, productMetaInformations );
        }

        /// <summary>
        /// Removes every ProductLocale row for the product, in all cultures, before the fresh set
        /// is inserted.
        /// </summary>
        private void DeleteLocales( string productID )
        {
            string sql =
             @"DELETE FROM ProductLocale
            WHERE ProductID = @ProdutID; ";

            DbParameter[] parameters = new DbParameter[ 1 ];
            parameters[ 0 ] = DataAccess.CreateParameterString( productID );

            DataAccess.ExecuteNonQuery( sql, parameters );
        }

        /// <summary>
        /// Removes every ProductMetaInformation row for the product, across all cultures and
        /// stores.
        /// </summary>
        private void DeleteMetaInformations( string productID )
        {
            string sql =
             @"DELETE FROM ProductMetaInformation
            WHERE ProductID = @ProdutID; ";

            DbParameter[] parameters = new DbParameter[ 1 ];
            parameters[ 0 ] = DataAccess.CreateParameterString( productID );

            DataAccess.ExecuteNonQuery( sql, parameters );
        }

        /// <summary>
        /// Inserts one row per locale in collection order through InsertLocale.
        /// </summary>
        private void InsertLocales( string productID, LocaleCollection<ProductLocale> productLocales )
        {
            foreach ( ProductLocale productLocale in productLocales )
            {
                InsertLocale( productID, productLocale );
            }
        }
        #endregion
    }
}
