/*
 * Reads and writes product data straight against the database with no caching layer:
 * enabled-product counts per department and category, paged and filtered product lists,
 * per-product child collections, locale and meta rows, and bulk deletes. List methods either build
 * SQL here and run it through DataAccess, or let _categoryHelper or _departmentHelper produce a
 * DataTable. In both cases the rows pass through ConvertProductTableToList with the same culture
 * and storeID. CreateParameterString takes only a value, so parameters line up with the SQL
 * placeholders by the order they are passed, not by name. Save, Delete and DeleteAll run inside a
 * DataTransactionScope and call Complete only after every statement has returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Web;
using System.Web.Caching;
using System.Collections;
using Torvalio;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Data.Implementation;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Products;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public partial class ProductRepositoryNoCache : IProductRepository
    {
        #region SQLGetProductCount

        public int GetProductCountByDepartmentID( string[] departmentIDs )
        {
            string whereSQLCommand = string.Empty;
            ArrayList parameters = new ArrayList();
            for ( int i = 0; i <= departmentIDs.Length - 1; i++ )
            {
                whereSQLCommand = whereSQLCommand + "D.DepartmentID = @ID" + i.ToString();
                // One parameter per ID, added in the same order as the @ID0, @ID1 … placeholders,
                // because binding is by position.
                parameters.Add( DataAccess.CreateParameterString( departmentIDs[i].ToString() ) );
                if ( i < departmentIDs.Length - 1 )
                {
                    // The separator goes between terms only, so the last term has no trailing
                    // "or".
                    whereSQLCommand += " or ";
                }
            }
            // The join and enabled conditions are attached only together with the department
            // filter. With an empty array no WHERE is added, the three tables are cross-joined,
            // and the count covers every Product row whenever ProductDepartment and Department
            // both have rows.
            if ( !String.IsNullOrEmpty( whereSQLCommand ) )
                whereSQLCommand = " WHERE  ( " + whereSQLCommand +
                    " ) and P.ProductID = PD.ProductID and P.IsEnabled = 1 "
                    + " AND PD.DepartmentID = D.DepartmentID and D.IsEnabled = 1 ";

            // DISTINCT matters because a product linked to two of the matched departments yields
            // two joined rows but must be counted once.
            var result = DataAccess.ExecuteScalar( "SELECT COUNT(distinct P.ProductID) FROM Product P, " +
                "ProductDepartment PD, Department D " + whereSQLCommand, DataAccess.ConvertArrayListToDbParameters( parameters ) );
            // COUNT always returns one row, so the scalar string is a number for int.Parse.
            return int.Parse( result );
        }

        /// <summary>
        /// Counts enabled products per category. The inner select keeps only enabled products
        /// joined to their ProductCategory rows. A category with no enabled product produces no row
        /// and so no key, which callers must read as zero.
        /// </summary>
        public Dictionary<string, int> GetProductCountGroupByCategoryID()
        {
            var table = DataAccess.ExecuteSelect( @"SELECT CategoryID, COUNT(ProductID) AS ProductCount FROM 
                (SELECT Product.ProductID,CategoryID,IsEnabled from Product,ProductCategory WHERE Product.IsEnabled = 1 AND
                Product.ProductID = ProductCategory.ProductID)
                as ProductCategoryEnabledOnly
                GROUP BY CategoryID" );

            Dictionary<string, int> result = new Dictionary<string, int>();
            foreach ( DataRow dataRow in table.Rows )
            {
                // GROUP BY yields one row per CategoryID, so Add does not meet the same key twice.
                result.Add( dataRow["CategoryID"].ToString(), int.Parse( dataRow["ProductCount"].ToString() ) );
            }

            return result;
        }

        /// <summary>
        /// Same shape as the category count, but grouped through ProductDepartment. Departments
        /// without enabled products are absent from the dictionary.
        /// </summary>
        public Dictionary<string, int> GetProductCountGroupByDepartmentID()
        {
            var table = DataAccess.ExecuteSelect( @"SELECT DepartmentID, COUNT(ProductID) AS ProductCount FROM 
                (SELECT Product.ProductID,DepartmentID,IsEnabled from Product,ProductDepartment WHERE Product.IsEnabled = 1 AND
                Product.ProductID = ProductDepartment.ProductID)
                as ProductDepartmentEnabledOnly
                GROUP BY DepartmentID" );

            Dictionary<string, int> result = new Dictionary<string, int>();
            foreach ( DataRow dataRow in table.Rows )
            {
                // One row per DepartmentID from the GROUP BY keeps Add free of duplicate keys.
                result.Add( dataRow["DepartmentID"].ToString(), int.Parse( dataRow["ProductCount"].ToString() ) );
            }

            return result;
        }

        /// <summary>
        /// Counts every Product row, enabled or not, with no join or filter.
        /// </summary>
        private int GetProductCount()
        {
            var result = DataAccess.ExecuteScalar( "SELECT COUNT(ProductID) " +
                "FROM Product" );
            return int.Parse( result );
        }

        /// <summary>
        /// Counts distinct products matching a search filter under the same joins the product lists
        /// use. The inner joins drop products with no ProductStock rows or no ProductPrice row for
        /// the store. Locale and meta rows are left-joined, so missing translations do not remove a
        /// product.
        /// </summary>
        private int GetSearchProductCount( Culture culture, string categoryID, string sortBy, SearchFilter searchFilter, int startIndex,
            int endIndex, string storeID, string rootCategoryID )
        {
            // The filter's field name is mapped to a column name before the WHERE text is built
            // from it.
            string fieldName = ConvertFieldName( searchFilter.FieldName );
            ArrayList sqlParams = new ArrayList();
            SearchFilterHelperNew filterHelper = new SearchFilterHelperNew();

            // These four values fill @CultureID, @StoreID1, @CultureID2 and @StoreID in the order
            // those placeholders appear in the SQL below.
            sqlParams.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            sqlParams.Add( DataAccess.CreateParameterString( storeID ) );
            sqlParams.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            sqlParams.Add( DataAccess.CreateParameterString( storeID ) );

            // The helper receives sqlParams and returns the WHERE text. Any values it appends come
            // after the four above, which matches whereSQL sitting at the very end of the SQL.
            string whereSQL = filterHelper.CreateCommandWithWhere( searchFilter, fieldName, sqlParams );

            // Prepare sql command
            string sql = "SELECT COUNT (DISTINCT  Product.ProductID) FROM " +
                "    ((( ( Product " +
                "        INNER JOIN ( " +
                "                SELECT ProductID, SUM( Stock ) AS SumStock " +
                "                FROM ProductStock " +
                "                GROUP BY ProductID ) AS S " +
                "        ON Product.ProductID = S.ProductID ) " +
                "    LEFT JOIN " +
                "    (SELECT * FROM ProductLocale WHERE CultureID = @CultureID) AS L " +
                "    ON Product.ProductID = L.ProductID) " +
                "    INNER JOIN (SELECT * FROM ProductPrice " +
                " WHERE StoreID = @StoreID1 ) as PP" +
                " ON Product.ProductID = PP.ProductID) " +
                "    LEFT JOIN (SELECT * FROM ProductMetaInformation " +
                "    WHERE CultureID = @CultureID2 AND StoreID = @StoreID) M ON Product.ProductID = M.ProductID) " +
                CreateCategoryInnerJoinSql( categoryID,rootCategoryID ) + whereSQL;

            string result = DataAccess.ExecuteScalar( sql,
                            DataAccess.ConvertArrayListToDbParameters( sqlParams ) );
            // Convert.ToInt32 turns the scalar string from COUNT into the result.
            return Convert.ToInt32( result );
        }

        /// <summary>
        /// Runs the category query in _categoryHelper and maps the table to products. This overload
        /// lets the caller choose whether product kits are included.
        /// </summary>
        private IList<Product> GetByCategoryID( Culture culture, string categoryID, string sortBy,
            BoolFilter isEnabled, bool isIncludeProductKit, string storeID, int startIndex, int endIndex )
        {
            var table = _categoryHelper.GetByCategoryDepartmentID( culture, categoryID, sortBy, isEnabled,
                isIncludeProductKit, storeID, startIndex, endIndex );
            return ConvertProductTableToList( culture, table, storeID );
        }

        /// <summary>
        /// Same as above but without the kit flag; the helper overload it calls decides about kits.
        /// </summary>
        private IList<Product> GetByCategoryID( Culture culture, string categoryID, string sortBy,
            BoolFilter isEnabled, string storeID, int startIndex, int endIndex )
        {
            var table = _categoryHelper.GetByCategoryDepartmentID( culture, categoryID, sortBy, isEnabled,
                storeID, startIndex, endIndex );
            return ConvertProductTableToList( culture, table, storeID );
        }

        /// <summary>
        /// Faceted search: every filter (categories, departments, manufacturer, price range,
        /// specification values) is passed through unchanged to _categoryHelper. Only the
        /// conversion of the resulting table happens here.
        /// </summary>
        private IList<Product> GetFacetResultByCategoryID( Culture culture, string[] categoryIDs, string[] departmentIDs,
            string manufacturerID, string minPrice,
            string maxPrice, IList<SpecificationItemValue> specValueList,
            string sortBy, BoolFilter isEnabled, string storeID, int startIndex, int endIndex )
        {
            var table = _categoryHelper.GetFacetResultByCategoryID( culture, categoryIDs, departmentIDs,
                manufacturerID,
                minPrice, maxPrice, specValueList, sortBy, isEnabled, storeID, startIndex, endIndex );
            return ConvertProductTableToList( culture, table, storeID );
        }


        /// <summary>
        /// Delegates the newest-first selection for the given categories and departments to
        /// _categoryHelper, capped by limitCount.
        /// </summary>
        public IList<Product> GetNewArrivalByCategoryDepartmentID( Culture culture, string[] categoryIDs, string[] departmentIDs, int limitCount, string storeID )
        {
            var table = _categoryHelper.GetNewArrivalByCategoryDepartmentID( culture, categoryIDs, departmentIDs, limitCount, storeID );
            return ConvertProductTableToList( culture, table, storeID );
        }

        /// <summary>
        /// Lists up to limitCount products, newest CreateDate first, optionally for one
        /// manufacturer. RandID = NEWID() adds a fresh GUID column to each row. The inner join to
        /// summed ProductStock and to the store's ProductPrice drops products lacking either.
        /// </summary>
        public IList<Product> GetNewArrivalByManufacturerID(Culture culture, string manufacturerID, int limitCount, string storeID)
        {
            DataTable table;
            
            string query = "SELECT DISTINCT TOP " + limitCount.ToString() + " RandID = NEWID(), Product.ProductID, Name, ShortDescription, LongDescription, "
                + "UrlName, Sku, Manufacturer, "
                + " Model, ImageSecondary, SumStock, Weight, FixedShippingCost, ShippingCost, "
                + " PP.WholesalePrice, PP.Price, PP.RetailPrice, Keywords, Other1, Other2, Other3, Other4, Other5,"
                + " IsTodaySpecial, MinQuantity, MaxQuantity, IsDownloadable, DownloadPath, Product.IsEnabled, RelatedProducts, DiscountGroupID, PP.WholesalePrice2, PP.WholesalePrice3,"
                + " PP.UseDefaultPrice, PP.UseDefaultRetailPrice, PP.UseDefaultWholeSalePrice, PP.UseDefaultWholeSalePrice2, PP.UseDefaultWholeSalePrice3,"
                + " IsGiftCertificate, IsFixedPrice, ManufacturerPartNumber, Upc, TaxClassID, IsParentVisible, UseInventory , M.MetaKeyword AS MetaKeyword, M.MetaDescription AS MetaDescription, M.UseDefaultMetaKeyword AS UseDefaultMetaKeyword, M.UseDefaultMetaDescription AS UseDefaultMetaDescription, "
                + " QBListID, IsQBExported, IsCustomPrice, IsCallForPrice, Brand, ReturnTime, IsProductKit, IsDynamicProductKitPrice, IsDynamicProductKitWeight, CreateDate,ViewCount, "
                + " Length, Width, Height FROM "
                + " ((( ( Product "
                + " INNER JOIN ( "
                + " SELECT ProductID, SUM( Stock ) AS SumStock "
                + " FROM ProductStock "
                + " GROUP BY ProductID ) AS S "
                + " ON Product.ProductID = S.ProductID ) "
                + " LEFT JOIN "
                + " (SELECT * FROM ProductLocale WHERE CultureID = @CultureID1) AS L "
                + " ON Product.ProductID = L.ProductID) INNER JOIN (SELECT * FROM ProductPrice "
                + "WHERE StoreID = @StoreID1 ) as PP ON Product.ProductID = PP.ProductID) "
                + "LEFT JOIN (SELECT * FROM ProductMetaInformation "
                + "WHERE CultureID = @CultureID2 AND StoreID = @StoreID2 ) M ON Product.ProductID = M.ProductID) ";

            // A manufacturer ID of "0" means no manufacturer filter. In that branch the query has
            // no WHERE. Both branches sort newest first by CreateDate.
            if (manufacturerID == "0")
            {
                query += " ORDER BY CreateDate DESC;";
                // Values bind in placeholder order: @CultureID1, @StoreID1, @CultureID2,
                // @StoreID2.
                table = DataAccess.ExecuteSelect(query,
                        DataAccess.CreateParameterString(GetCultureID(culture)),
                        DataAccess.CreateParameterString(storeID),
                        DataAccess.CreateParameterString(GetCultureID(culture)),
                        DataAccess.CreateParameterString(storeID));
                                            
            }
            else
            {
                // The WHERE comes after the last join, so @ManufacturerID is the fifth placeholder
                // and its value is passed fifth below.
                query += "WHERE Manufacturer = @ManufacturerID ";
                query += " ORDER BY CreateDate DESC;";

                table = DataAccess.ExecuteSelect(query,
                    DataAccess.CreateParameterString(GetCultureID(culture)),
                    DataAccess.CreateParameterString(storeID),
                    DataAccess.CreateParameterString(GetCultureID(culture)),
                    DataAccess.CreateParameterString(storeID),
                    DataAccess.CreateParameterString(manufacturerID));
            }

            // The same conversion as the other lists, using the caller's culture and store.
            return ConvertProductTableToList(culture, table, storeID);
        }
        
        /// <summary>
        /// Uses _departmentHelper for one department and passes true as the sixth argument.
        /// </summary>
        private IList<Product> GetByDepartmentID( Culture culture, string departmentID, string sortBy,
            BoolFilter isEnabled, string storeID, int startIndex, int endIndex )
        {
            var table = _departmentHelper.GetByCategoryDepartmentID( culture, departmentID, sortBy, isEnabled,
                true, storeID, startIndex, endIndex );
            return ConvertProductTableToList( culture, table, storeID );
        }

        /// <summary>
        /// Array form of the department lookup, forwarding all the department IDs to the helper in
        /// one call.
        /// </summary>
        private IList<Product> GetByDepartmentID( Culture culture, string[] departmentIDs, string sortBy,
            BoolFilter isEnabled, string storeID, int startIndex, int endIndex )
        {
            var table = _departmentHelper.GetByCategoryDepartmentID( culture, departmentIDs, sortBy, isEnabled,
                true, storeID, startIndex, endIndex );
            return ConvertProductTableToList( culture, table, storeID );
        }

        /// <summary>
        /// Turns a sort expression into an ORDER BY clause for the manufacturer query; null or
        /// blank yields "". After trimming, "Name DESC" becomes "ORDER BY Name DESC ", and
        /// "SortOrder" gets the C. qualifier, giving "ORDER BY C.SortOrder ". Any other value is
        /// inserted as given, untrimmed.
        /// </summary>
        private string CreateSortByTextGetByManufacturer( string sortBy )
        {
            string prefixForManufacturerID = "ManufacturerID";
            if ( sortBy == null || sortBy.Trim() == "" )
                return "";
            else if ( sortBy.Trim().ToLower().StartsWith( prefixForManufacturerID ) )
                return "ORDER BY Manufacturer." + sortBy.Trim() +
                " ";
            else if ( sortBy.Trim().ToLower().StartsWith( "name" ) )
                return "ORDER BY " + sortBy.Trim() + " ";
            else if ( sortBy.Trim().ToLower().StartsWith( "sortorder" ) )
                return "ORDER BY C." + sortBy.Trim() + " ";
            else
                return "ORDER BY " + sortBy + " ";
        }

        /// <summary>
        /// Returns one page of a manufacturer's products. ROW_NUMBER numbers the rows in a CTE and
        /// the outer select keeps a window of them. The joins match the other product lists, plus a
        /// left join to ProductRecurring for the recurring-billing columns.
        /// </summary>
        private IList<Product> GetByManufacturerID( Culture culture, string manufacturerID, string sortBy,
            BoolFilter isEnabled, string storeID, int startIndex, int endIndex )
        {
            string selectStr;
            DataTable table;
            string sql1;

            // ROW_NUMBER is ordered through the manufacturer sort helper by the caller's sortBy,
            // or by Product.ProductID when sortBy is empty.
            selectStr = "SELECT DISTINCT ROW_NUMBER() over ( "
                + CreateSortByTextGetByManufacturer( ( sortBy == null || sortBy.Trim() == "" ) ? "Product.ProductID" : sortBy ) +
                ") as rownum," +
                "Product.ProductID, Name, ShortDescription, LongDescription, UrlName, Sku, FreeShippingCost, " +
                "Model, ImageSecondary, SumStock, Weight, FixedShippingCost, " +
                "ShippingCost, Manufacturer, Keywords,PP.Price, " +
                "IsTodaySpecial, IsDownloadable, DownloadPath, Product.IsEnabled, " +
                "RelatedProducts, MerchantRating, " +
                "Product.DiscountGroupID As ProductDiscountGroupID, " +
                "IsGiftCertificate, IsFixedPrice, ManufacturerPartNumber, Upc, TaxClassID, " +
                "Product.Other1, Product.Other2, Product.Other3, Product.Other4, Product.Other5, UseInventory, " +
                "ProductDetailsLayoutPath, IsAffiliate, IsCustomPrice, IsCallForPrice, Brand, ReturnTime, IsProductKit, " +
                "IsRecurring, RecurringInterval, RecurringIntervalUnit, RecurringNumberOfCycles," +
                "RecurringNumberOfTrialCycles, RecurringTrialAmount " +
                " FROM " +
                "((( (Product " +
                "INNER JOIN (SELECT ProductID, SUM( Stock ) AS SumStock " +
                "FROM ProductStock GROUP BY ProductID ) AS S " +
                "ON Product.ProductID = S.ProductID ) " +
                "    LEFT JOIN " +
                "        (SELECT * FROM ProductLocale WHERE CultureID = @CultureID) AS L " +
                "    ON Product.ProductID = L.ProductID) " +
                "    INNER JOIN (SELECT * FROM ProductPrice " +
                " WHERE StoreID = @StoreID1 ) as PP" +
                " ON Product.ProductID = PP.ProductID) " +
                "    LEFT JOIN ProductRecurring E ON E.ProductID = Product.ProductID )" +
                "    LEFT JOIN (SELECT * FROM ProductMetaInformation WHERE CultureID = @Culture2 AND StoreID = @StoreID) M ON Product.ProductID = M.ProductID" +
                " WHERE Manufacturer = @ID " +
                FlagFilterHelper.CreateFlagFilterWithAnd( "Product.IsEnabled",
                RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
                " ";
            // Order follows the placeholders: @CultureID, @StoreID1, @Culture2, @StoreID, @ID. The
            // final true comes after @ID, so it fills whatever placeholder the flag filter text
            // adds after the manufacturer condition.
            DbParameter[] parameters = new DbParameter[] {
                DataAccess.CreateParameterString( culture.CultureID ),
                DataAccess.CreateParameterString( storeID ),
                DataAccess.CreateParameterString( culture.CultureID ),
                DataAccess.CreateParameterString( storeID ),
                DataAccess.CreateParameterString( manufacturerID ),
                DataAccess.CreateParameterBool( true ) };
            // startIndex and endIndex are zero-based and inclusive, while rownum starts at 1. With
            // startIndex 0 and endIndex 9 the filter is "between 1 and 10", giving ten rows.
            sql1 = "with DataByCategoryDepartmentID as (" +
                   selectStr +
                   ")"
                   + " select * from DataByCategoryDepartmentID where rownum between " + (startIndex + 1) + " and " + (endIndex + 1) + ";";

            table = DataAccess.ExecuteSelect( sql1, parameters );

            return ConvertProductTableToList( culture, table, storeID );
        }


        /// <summary>
        /// This accessor and the ones below forward to per-table access objects that own the SQL
        /// for each child collection of a product.
        /// </summary>
        public IEntityList<ProductImage> GetProductImages( string productID )
        {
            return _productImageAccess.GetByProductID( productID );
        }

        public IList<ProductOptionGroup> GetProductOptionGroups( Culture culture, string productID )
        {
            return _productOptionGroupAccess.GetByProductID( culture, productID );
        }

        public IList<ProductStock> GetProductStocks( string productID )
        {
            return _productStockAccess.GetByProductID( productID );
        }

        public IList<ProductShippingCost> GetProductShippingCosts( string productID )
        {
            return _productShippingCostAccess.GetByProductID( productID );
        }

        public IList<ProductPrice> GetProductPrices( string productID )
        {
            return _productPriceAccess.GetByProductID( productID );
        }

        /// <summary>
        /// Returns the default price list held by the price access object; here it is not limited
        /// to one product.
        /// </summary>
        public IList<ProductPrice> GetDefaultProductPriceList()
        {
            return _productPriceAccess.GetDefaultProductPriceList();
        }
        /// <summary>
        /// Single default price for one product, read through the same price access object.
        /// </summary>
        public ProductPrice GetDefaultProductPrice( string productID )
        {
            return _productPriceAccess.GetDefaultProductPrice( productID );
        }

        public IList<ProductSpecification> GetProductSpecifications( string productID )
        {
            return _productSpecificationAccess.GetByProductID( productID );
        }

        public IList<string> GetProductSpecificationsIDByProductIDs( IList<string> productIDs )
        {
            return _productSpecificationAccess.GetSpecificationsIDListByProductIDList( productIDs );
        }

        public IList<ProductSpecification> GetAllProductSpecifications()
        {
            return _productSpecificationAccess.GetAll();
        }

        /// <summary>
        /// Takes no arguments; what rows it removes is decided entirely by the specification access
        /// object's Delete.
        /// </summary>
        public void DeleteProductSpecification()
        {
            _productSpecificationAccess.Delete();
        }

        public IList<ProductKit> GetProductKits( Culture culture, string productID )
        {
            return _productKitAccess.GetByProductID( culture, productID );
        }

        /// <summary>
        /// Store price maintenance: removes every ProductPrice row for the store through the price
        /// access object.
        /// </summary>
        public void DeleteProductPricesByStoreID( string storeID )
        {
            _productPriceAccess.DeleteByStoreID( storeID );
        }

        /// <summary>
        /// Fills a store's prices from the default prices, again through the price access object.
        /// </summary>
        public void CreateProductPricesFromDefaultByStoreID( string storeID )
        {
            _productPriceAccess.CreateFromDefaultByStoreID( storeID );
        }

        /// <summary>
        /// Reads the product's ProductLocale rows, one per culture it has text for, and maps them
        /// to ILocale objects.
        /// </summary>
        public IList<ILocale> GetLocales( string productID )
        {
            string sqlCommand = "SELECT ProductID, CultureID, Name, ShortDescription, LongDescription, UrlName " +
                "FROM ProductLocale WHERE ProductID = @ProductID; ";

            DataTable table;
            table = DataAccess.ExecuteSelect( sqlCommand, DataAccess.CreateParameterString( productID ) );

            return ConvertLocaleTableToList( table );
        }

        /// <summary>
        /// Same pattern for image alt and title text, keyed by the image rather than the product.
        /// </summary>
        public IList<ILocale> GetImageLocales( string productImageID )
        {
            string sqlCommand = "SELECT ProductImageID, CultureID, AltTag, TitleTag " +
                "FROM ProductImageLocale WHERE ProductImageID = @ProductImageID; ";

            DataTable table;
            table = DataAccess.ExecuteSelect( sqlCommand, DataAccess.CreateParameterString( productImageID ) );

            return ConvertImageLocaleTableToList( table );
        }

        /// <summary>
        /// Meta keyword and description rows for one product in one store, one row per culture,
        /// ordered by culture.
        /// </summary>
        public IList<ILocale> GetMetaInformationsByStoreID( string productID, string storeID )
        {
            string sqlCommand = "SELECT ProductID, CultureID, StoreID, MetaKeyword, MetaDescription, " +
                "UseDefaultMetaKeyword, UseDefaultMetaDescription " +
                "FROM ProductMetaInformation WHERE ProductID = @ProductID AND StoreID = @StoreID ORDER BY ProductID, CultureID, StoreID; ";

            DataTable table;
            table = DataAccess.ExecuteSelect(
                sqlCommand, DataAccess.CreateParameterString( productID ), DataAccess.CreateParameterString( storeID ) );

            return ConvertMetaInformationTableToList( table );
        }

        /// <summary>
        /// Same columns as the store-specific version but for every store, ordered by culture then
        /// store.
        /// </summary>
        public IList<ILocale> GetMetaInformations( string productID )
        {
            string sqlCommand = "SELECT ProductID, CultureID, StoreID, MetaKeyword, MetaDescription, " +
                "UseDefaultMetaKeyword, UseDefaultMetaDescription " +
                "FROM ProductMetaInformation WHERE ProductID = @ProductID ORDER BY ProductID, CultureID, StoreID; ";

            DataTable table;
            table = DataAccess.ExecuteSelect( sqlCommand, DataAccess.CreateParameterString( productID ) );

            return ConvertMetaInformationTableToList( table );
        }

        /// <summary>
        /// A ProductID of "0" marks a product not yet stored, so it is created; any other ID
        /// updates the existing product.
        /// </summary>
        public Product Save( Product product )
        {
            Product result;

            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                if ( product.ProductID == "0" )
                    result = Create( product );
                else
                    result = Update( product );

                // Complete is reached only when Create or Update returns; an exception leaves the
                // using block without it.
                scope.Complete();
            }

            return result;
        }
        public void Delete( string productID )
        {
            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                // All the work happens in DeleteProduct; here it is only wrapped in the
                // transaction scope.
                DeleteProduct( productID );

                scope.Complete();
            }
        }

        /// <summary>
        /// Removes locale text for one culture across all products. Other product tables are
        /// untouched.
        /// </summary>
        public void DeleteLocalesByCultureID( string cultureID )
        {
            string sqlCommand = "DELETE FROM ProductLocale WHERE CultureID = @CultureID; ";

            DataAccess.ExecuteNonQuery( sqlCommand, DataAccess.CreateParameterString( cultureID ) );
        }

        /// <summary>
        /// Empties the product table and every related table listed, all inside one scope, so
        /// Complete runs only after all fifteen statements succeed.
        /// </summary>
        public void DeleteAll()
        {
            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                DataAccess.ExecuteNonQuery( "DELETE FROM Product" );
                DataAccess.ExecuteNonQuery( "DELETE FROM ProductLocale" );
                DataAccess.ExecuteNonQuery( "DELETE FROM ProductMetaInformation" );
                DataAccess.ExecuteNonQuery( "DELETE FROM ProductCategory" );
                DataAccess.ExecuteNonQuery( "DELETE FROM ProductDepartment" );
                DataAccess.ExecuteNonQuery( "DELETE FROM OptionCombination" );
                DataAccess.ExecuteNonQuery( "DELETE FROM ProductStock" );
                DataAccess.ExecuteNonQuery( "DELETE FROM ProductShippingCost" );
                DataAccess.ExecuteNonQuery( "DELETE FROM ProductGiftCertificate" );
                DataAccess.ExecuteNonQuery( "DELETE FROM ProductImage" );
                DataAccess.ExecuteNonQuery( "DELETE FROM CustomerReview" );
                DataAccess.ExecuteNonQuery( "DELETE FROM ProductPrice" );
                DataAccess.ExecuteNonQuery( "DELETE FROM ProductCustomPrice" );
                DataAccess.ExecuteNonQuery( "DELETE FROM ProductKit" );
                DataAccess.ExecuteNonQuery( "DELETE FROM ProductKitItem" );

                scope.Complete();
            }
        }

        /// <summary>
        /// Removes meta information for one store across all products and cultures.
        /// </summary>
        public void DeleteProductMetaInformationByStoreID( string storeID )
        {
            string sqlCommand = "DELETE FROM ProductMetaInformation WHERE StoreID = @StoreID; ";

            DataAccess.ExecuteNonQuery( sqlCommand, DataAccess.CreateParameterString( storeID ) );
        }

        public void RefreshProductUrlNameAll( string productName )
        {
        }

        public void RefreshProductUrlNameAll()
        {
        }

        /// <summary>
        /// ExecuteScalar takes the first row, and the query has no ORDER BY. When several products
        /// share a Sku, which ProductID comes back is not fixed by this code.
        /// </summary>
        public string GetProductIDBySku( string sku )
        {
            string sqlCommand = "SELECT ProductID FROM Product WHERE Sku = @sku; ";

            string result;
            result = DataAccess.ExecuteScalar( sqlCommand, DataAccess.CreateParameterString( sku ) );

            return result;
        }

        /// <summary>
        /// The dictionary is keyed by Sku. When a Sku appears more than once, the first ProductID
        /// read is kept.
        /// </summary>
        public Dictionary<string, string> GetProductIDAndSku()
        {
            Dictionary<string, string> results = new Dictionary<string, string>();
            DataTable dataTable = DataAccess.ExecuteSelect( "Select ProductID,Sku from Product" );
            foreach ( DataRow dataRow in dataTable.Rows )
            {
                // Sku values of DBNull become the empty string, so products without a Sku share
                // one key.
                if ( !results.ContainsKey( dataRow["Sku"].ToString() ) )
                    results.Add( dataRow["Sku"].ToString(), dataRow["ProductID"].ToString() );
            }
            return results;
        }

        /// <summary>
        /// Always reads from the database; this class keeps no cache to consult first.
        /// </summary>
        public Product GetOne( Culture culture, string productID, string storeID )
        {
            return GetOneFromDatabase( culture, productID, storeID );
        }
        /// <summary>
        /// Builds the enabled-category condition for the root category and hands it to
        /// _categoryHelper's best-seller query.
        /// </summary>
        public IList<Product> GetAllByBestSelling( Culture culture, int numberOfResult, int outOfStockValue,
            bool useStockInventoryControl, string storeID, string rootCategoryID, bool isIncludeProductKit )
        {
            string enabledCategoryIDList = EnabledCategoryListCondition( culture, rootCategoryID );
            DataTable table = _categoryHelper.GetAllByBestSelling( culture, numberOfResult, outOfStockValue,
                useStockInventoryControl, storeID, rootCategoryID,
                enabledCategoryIDList, isIncludeProductKit );
            // Cuts the table down to numberOfResult rows. With 15 rows and numberOfResult 10, i is
            // 5, and RemoveAt(10) runs five times; each removal shifts the next row into index 10,
            // leaving rows 0 to 9. With numberOfResult 0 every row is removed.
            if ( table.Rows.Count > numberOfResult )
            {
                for ( int i = table.Rows.Count - numberOfResult, j = 0; j < i; j++ )
                    table.Rows.RemoveAt( numberOfResult );
            }
            return ConvertProductTableToList( culture, table, storeID );
        }

        /// <summary>
        /// Same as the overload above but always passes true for the kit flag, then trims the rows
        /// to numberOfResult the same way.
        /// </summary>
        public IList<Product> GetAllByBestSelling( Culture culture, int numberOfResult, int outOfStockValue,
            bool useStockInventoryControl, string storeID, string rootCategoryID )
        {
            string enabledCategoryIDList = EnabledCategoryListCondition( culture, rootCategoryID );
            DataTable table = _categoryHelper.GetAllByBestSelling( culture, numberOfResult, outOfStockValue,
                useStockInventoryControl, storeID, rootCategoryID,
                enabledCategoryIDList, true );
            if ( table.Rows.Count > numberOfResult )
            {
                for ( int i = table.Rows.Count - numberOfResult, j = 0; j < i; j++ )
                    table.Rows.RemoveAt( numberOfResult );
            }
            return ConvertProductTableToList( culture, table, storeID );
        }

        /// <summary>
        /// Random selection via _categoryHelper under the same enabled-category condition. Unlike
        /// the best-seller methods, the returned rows are not trimmed here.
        /// </summary>
        public IList<Product> GetAllByRandom( Culture culture, int numberOfRandomProducts, int outOfStockValue,
            bool useStockInventoryControl, string storeID, string rootCategoryID,
            bool isIncludeProductKit )
        {
            string enabledCategoryIDList = EnabledCategoryListCondition( culture, rootCategoryID );
            DataTable table = _categoryHelper.GetAllByRandom( culture, numberOfRandomProducts, outOfStockValue,
                useStockInventoryControl, storeID, rootCategoryID,
                enabledCategoryIDList, isIncludeProductKit );
            return ConvertProductTableToList( culture, table, storeID );
        }

        /// <summary>
        /// Overload that passes true for the kit flag to the random query.
        /// </summary>
        public IList<Product> GetAllByRandom( Culture culture, int numberOfRandomProducts, int outOfStockValue,
            bool useStockInventoryControl, string storeID, string rootCategoryID )
        {
            string enabledCategoryIDList = EnabledCategoryListCondition( culture, rootCategoryID );
            DataTable table = _categoryHelper.GetAllByRandom( culture, numberOfRandomProducts, outOfStockValue,
                useStockInventoryControl, storeID, rootCategoryID,
                enabledCategoryIDList, true );
            return ConvertProductTableToList( culture, table, storeID );
        }

        /// <summary>
        /// Newest products under the root category via _categoryHelper. numberOfRandomProducts is
        /// passed as the row count, and the rows are not trimmed here.
        /// </summary>
        public IList<Product> GetAllByNewArrival( Culture culture, int numberOfRandomProducts, int outOfStockValue,
            bool useStockInventoryControl, string storeID, string rootCategoryID,
            bool isIncludeProductKit )
        {
            string enabledCategoryIDList = EnabledCategoryListCondition( culture, rootCategoryID );
            DataTable table = _categoryHelper.GetAllByNewArrival( culture, numberOfRandomProducts, outOfStockValue,
                useStockInventoryControl, storeID, rootCategoryID,
                enabledCategoryIDList, isIncludeProductKit );
            return ConvertProductTableToList( culture, table, storeID );
        }

        /// <summary>
        /// Overload that passes true for the kit flag to the new-arrival query.
        /// </summary>
        public IList<Product> GetAllByNewArrival( Culture culture, int numberOfRandomProducts, int outOfStockValue,
            bool useStockInventoryControl, string storeID, string rootCategoryID )
        {
            string enabledCategoryIDList = EnabledCategoryListCondition( culture, rootCategoryID );
            DataTable table = _categoryHelper.GetAllByNewArrival( culture, numberOfRandomProducts, outOfStockValue,
                useStockInventoryControl, storeID, rootCategoryID,
                enabledCategoryIDList, true );
            return ConvertProductTableToList( culture, table, storeID );
        }

        #endregion
    }
}
