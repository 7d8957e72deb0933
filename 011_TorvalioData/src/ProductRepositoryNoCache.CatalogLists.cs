/*
 * Reads product lists and counts for the catalog from the database. Most methods build SQL text
 * with an ordered parameter list, run it through DataAccess, and turn the resulting DataTable into
 * Product objects with ConvertProductTableToList. Each paged method first fetches the requested
 * page and then fills its out total from a separate count call, so the two results come from
 * independent queries. Category, department, facet and image questions are passed on to the
 * _categoryHelper, _departmentHelper and _productImageAccess members. The two refresh methods walk
 * the category or department tree recursively and call RefreshIsParentVisible for each product
 * found at the leaves.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Products;
using Torvalio.Shared.Utilities;
using Torvalio.Base.Domain;
using System.Collections;
using Torvalio.Shared.DataAccess;
using Torvalio.Domain.Stores;
using Torvalio.Data.Implementation;
using Torvalio.Base.Data;

namespace Torvalio.Data
{
    public partial class ProductRepositoryNoCache : IProductRepository
    {
        #region Public Methods

        /// <summary>
        /// Lists today-special products that are enabled and have a visible parent, sit in a
        /// category under rootCategoryID and have a locale row for the culture. When
        /// isIncludeProductKit is false, product kits are left out. Rows are de-duplicated on
        /// ProductID before conversion, so a product listed in several matching categories is
        /// returned once.
        /// </summary>
        public IList<Product> GetAllByTodaySpecial( Culture culture, int outOfStockValue, bool useStockInventoryControl, string storeID, string rootCategoryID, bool isIncludeProductKit )
        {
            // The returned text is spliced into the Category subquery right after the RootID test,
            // so it narrows which categories under the root take part in the join.
            string categoryInnerJoin = EnabledCategoryListCondition( culture, rootCategoryID );
            ArrayList parameterList = new ArrayList();
            // The inner join on summed ProductStock drops products that have no stock rows, and
            // the ProductCategory join yields one row per product and category pair. The RIGHT
            // JOIN keeps every category of the root, but the later inner join on ProductLocale
            // needs a matching product ID, so categories without products drop out again.
            string sql = @"SELECT Product.ProductID, ImageSecondary, C.CategoryID, L.UrlName 
                            FROM ((Product INNER JOIN (SELECT ProductID, SUM( Stock ) AS SumStock
                            FROM ProductStock GROUP BY ProductID)
                            AS S ON Product.ProductID = S.ProductID ) INNER JOIN ProductCategory C                                 
                            ON Product.ProductID = C.ProductID RIGHT JOIN (SELECT CategoryID, RootID FROM Category WHERE RootID = @RootID " + categoryInnerJoin + @" ) AS D 
                            ON C.CategoryID = D.CategoryID)
                            INNER JOIN (SELECT UrlName, CultureID, ProductID FROM ProductLocale WHERE CultureID = @CultureID) AS L ON Product.ProductID = L.ProductID
                            WHERE IsTodaySpecial = @IsTodaySpecial ";

            // The parameters are added in the order their placeholders appear in the text:
            // @RootID, @CultureID, then @IsTodaySpecial, which is always true.
            parameterList.Add( DataAccess.CreateParameterString( rootCategoryID ) );
            parameterList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            parameterList.Add( DataAccess.CreateParameterBool( true ) );

            // With inventory control on, a product passes if it tracks inventory and its summed
            // stock is above outOfStockValue, or if it does not track inventory at all. Example:
            // with outOfStockValue 0, SumStock 3 and UseInventory true passes, SumStock 0 and
            // UseInventory true fails, and SumStock 0 and UseInventory false passes.
            if ( useStockInventoryControl )
            {
                sql +=
                    @"AND ((SumStock > @outOfStockValue AND UseInventory = @trueCondition) OR UseInventory = @falseCondotion) ";
                // These three values follow the order of the clause's placeholders: the stock
                // threshold, then true, then false.
                parameterList.Add( DataAccess.CreateParameterInt32( outOfStockValue ) );
                parameterList.Add( DataAccess.CreateParameterBool( true ) );
                parameterList.Add( DataAccess.CreateParameterBool( false ) );
            }

            sql +=
                    @"AND Product.IsEnabled = @IsEnabled AND IsParentVisible = @IsParentVisible ";

            // This kit filter is a literal with no placeholder, so it adds nothing to the
            // parameter list, and the two flags below still line up with @IsEnabled and
            // @IsParentVisible.
            if ( !isIncludeProductKit )
                sql += " AND Product.IsProductKit = 0 ";

            // Both flags are true, so only enabled products whose parent is visible are kept.
            parameterList.Add( DataAccess.CreateParameterBool( true ) );
            parameterList.Add( DataAccess.CreateParameterBool( true ) );

            DataTable table = DataAccess.ExecuteSelect( sql, DataAccess.ConvertArrayListToDbParameters( parameterList ) );

            // Remove Duplicated ProductID
            DataTable removeDuplicateTable = new DataTable();
            // Clone copies only the column structure, giving an empty table with the same schema
            // in which to collect unique rows.
            removeDuplicateTable = table.Clone();
            foreach ( DataRow row in table.Rows )
            {

                // Keeps the first row seen for each ProductID and skips the rest. For example,
                // product 7 in categories 3 and 9 yields two rows, and only the one that comes
                // first is imported. The query has no ORDER BY, so which category row survives is
                // not fixed.
                if ( removeDuplicateTable.Select( "ProductID = " + row["ProductID"].ToString() ).Length == 0 )
                {
                    removeDuplicateTable.ImportRow( row );
                }

            }
            // The de-duplicated table, not the raw query result, is what gets converted.
            return ConvertProductTableToList( culture, removeDuplicateTable, storeID );

        }


        /// <summary>
        /// Runs the same query as the overload above but has no kit option and adds no kit clause,
        /// so product kits are never filtered out here.
        /// </summary>
        public IList<Product> GetAllByTodaySpecial( Culture culture, int outOfStockValue, bool useStockInventoryControl, string storeID, string rootCategoryID )
        {
            string categoryInnerJoin = EnabledCategoryListCondition( culture, rootCategoryID );
            ArrayList parameterList = new ArrayList();
            string sql = @"SELECT Product.ProductID, ImageSecondary, C.CategoryID, L.UrlName 
                            FROM ((Product INNER JOIN (SELECT ProductID, SUM( Stock ) AS SumStock
                            FROM ProductStock GROUP BY ProductID)
                            AS S ON Product.ProductID = S.ProductID ) INNER JOIN ProductCategory C                                 
                            ON Product.ProductID = C.ProductID RIGHT JOIN (SELECT CategoryID, RootID FROM Category WHERE RootID = @RootID " + categoryInnerJoin + @" ) AS D 
                            ON C.CategoryID = D.CategoryID)
                            INNER JOIN (SELECT UrlName, CultureID, ProductID FROM ProductLocale WHERE CultureID = @CultureID) AS L ON Product.ProductID = L.ProductID
                            WHERE IsTodaySpecial = @IsTodaySpecial ";

            parameterList.Add( DataAccess.CreateParameterString( rootCategoryID ) );
            parameterList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            parameterList.Add( DataAccess.CreateParameterBool( true ) );

            // Applies the same stock rule and parameter order as in the overload above.
            if ( useStockInventoryControl )
            {
                sql +=
                    @"AND ((SumStock > @outOfStockValue AND UseInventory = @trueCondition) OR UseInventory = @falseCondotion) ";
                parameterList.Add( DataAccess.CreateParameterInt32( outOfStockValue ) );
                parameterList.Add( DataAccess.CreateParameterBool( true ) );
                parameterList.Add( DataAccess.CreateParameterBool( false ) );
            }

            sql +=
                    @"AND Product.IsEnabled = @IsEnabled AND IsParentVisible = @IsParentVisible ";
            parameterList.Add( DataAccess.CreateParameterBool( true ) );
            parameterList.Add( DataAccess.CreateParameterBool( true ) );

            // Unlike the overload above, no literal is inserted between the visibility clause and
            // the query run, so the final text ends with the @IsParentVisible test.
            DataTable table = DataAccess.ExecuteSelect( sql, DataAccess.ConvertArrayListToDbParameters( parameterList ) );

            // Remove Duplicated ProductID
            DataTable removeDuplicateTable = new DataTable();
            removeDuplicateTable = table.Clone();
            // De-duplicates on ProductID in the same way as the overload above, keeping the first
            // row for each product.
            foreach ( DataRow row in table.Rows )
            {

                if ( removeDuplicateTable.Select( "ProductID = " + row["ProductID"].ToString() ).Length == 0 )
                {
                    removeDuplicateTable.ImportRow( row );
                }

            }
            return ConvertProductTableToList( culture, removeDuplicateTable, storeID );

        }


        /// <summary>
        /// Returns every product with the given tax class. No enabled, stock or locale condition
        /// applies, and storeID is used only in the conversion step.
        /// </summary>
        public IList<Product> GetAllByTaxClassID( Culture culture, string taxClassID, string storeID )
        {
            // SELECT * returns only Product columns, with no locale or price join.
            const string sql = "SELECT * FROM Product WHERE TaxClassID = @TaxClassID;";

            DataTable table;
            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString( taxClassID )
            };

            table = DataAccess.ExecuteSelect( sql, parameters );

            return ConvertProductTableToList( culture, table, storeID );
        }


        /// <summary>
        /// Returns the products linked to a subscription level through ProductSubscription. The
        /// LEFT JOIN on ProductLocale keeps products that have no locale row for the culture,
        /// leaving their UrlName null.
        /// </summary>
        public IList<Product> GetAllBySubscriptionLevelID( Culture culture, string subscriptionID, string storeID )
        {
            const string sql = "SELECT * FROM Product LEFT JOIN " +
                    "(SELECT ProductID,UrlName FROM ProductLocale WHERE CultureID = @cultureID ) as PL " +
                    "ON Product.ProductID = PL.ProductID INNER JOIN " +
                    "ProductSubscription PS ON Product.ProductID = PS.ProductID " +
                    "WHERE PS.SubscriptionLevelID = @SubscriptionLevelID;";

            DataTable table;
            // The order matches the placeholders in the text: @cultureID first, then
            // @SubscriptionLevelID.
            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString( culture.CultureID ),
                DataAccess.CreateParameterString( subscriptionID )
            };

            table = DataAccess.ExecuteSelect( sql, parameters );

            return ConvertProductTableToList( culture, table, storeID );
        }


        /// <summary>
        /// The WHERE 0 = 1 condition returns no rows, only the combined column set of the joined
        /// product tables, and the schema list is built from that set.
        /// </summary>
        public IList<TableSchemaItem> GetTableSchema()
        {
            const string sql = @"SELECT Product.ProductID, Name, ShortDescription, LongDescription, Sku, Manufacturer,
                    Model, ImageSecondary, Stock, Weight, FixedShippingCost, FreeShippingCost, ShippingCost,
                    PP.WholesalePrice, PP.Price, PP.RetailPrice, Keywords, Other1, Other2, Other3, Other4, Other5,
                    UrlName, IsTodaySpecial, MinQuantity, MaxQuantity, IsDownloadable, DownloadPath, IsEnabled,
                    RelatedProducts, DiscountGroupID, PP.WholesalePrice2, PP.WholesalePrice3,
                    PP.UseDefaultPrice, PP.UseDefaultRetailPrice, PP.UseDefaultWholeSalePrice, PP.UseDefaultWholeSalePrice2, PP.UseDefaultWholeSalePrice3,
                    IsGiftCertificate, IsFixedPrice, ManufacturerPartNumber, Upc, TaxClassID, UseInventory, IsCallForPrice, Brand, ReturnTime, IsProductKit,
                    IsDynamicProductKitPrice, IsDynamicProductKitWeight, CreateDate,ViewCount,
                    M.MetaKeyword AS MetaKeyword , M.MetaDescription AS MetaDescription, M.UseDefaultMetaKeyword AS UseDefaultMetaKeyword, M.UseDefaultMetaDescription AS UseDefaultMetaDescription
                FROM (((Product INNER JOIN ProductStock ON Product.ProductID = ProductStock.ProductID )
                    INNER JOIN ProductLocale L
                    ON Product.ProductID = L.ProductID)
                    INNER JOIN (SELECT * FROM ProductPrice ) as PP ON Product.ProductID = PP.ProductID)
                    INNER JOIN ProductMetaInformation M ON Product.ProductID = M.ProductID WHERE 0 = 1; ";

            DataTable table = DataAccess.ExecuteSelect( sql );
            DataColumn[] key = {
                                  table.Columns[ "ProductID" ]
                              };
            // ProductID is set as the primary key on the empty table before it is handed to the
            // converter, so the key is part of the table it receives.
            table.PrimaryKey = key;
            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }


        /// <summary>
        /// The lookup has no CultureID condition, so a URL name from any culture matches. The value
        /// is returned just as ExecuteScalar gives it.
        /// </summary>
        public string GetProductIDFromUrlName( string urlName )
        {
            const string sql = "SELECT ProductID FROM ProductLocale WHERE UrlName = @urlName; ";

            string productID;
            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString( urlName )
            };

            productID = DataAccess.ExecuteScalar( sql, parameters );

            return productID;
        }

        /// <summary>
        /// Recurses down the category tree. A category with children passes each child back into
        /// this method, and only a category with no children has its products loaded and refreshed
        /// one by one. Products attached directly to a category that has children are not visited
        /// by this call. Lists are requested with Culture.Null and BoolFilter.ShowAll.
        /// </summary>
        public void RefreshIsParentVisibleByCategoryID( string categoryID, string storeID )
        {
            // The child count decides the branch taken: zero children means this category is a
            // leaf.
            IList<Category> childCategoryList = DataAccessContext.CategoryRepository.GetByParentID( Culture.Null, categoryID, "CategoryID", BoolFilter.ShowAll );

            if ( childCategoryList.Count == 0 )
            {
                IList<Product> productList = GetByCategoryID( Culture.Null, categoryID, "ProductID", BoolFilter.ShowAll, storeID );
                foreach ( Product product in productList )
                {
                    RefreshIsParentVisible( product.ProductID );
                }
            }
            else
            {
                foreach ( Category category in childCategoryList )
                {
                    RefreshIsParentVisibleByCategoryID( category.CategoryID, storeID );
                }
            }
        }

        /// <summary>
        /// Walks departments in the same way as the category walk above: it recurses through the
        /// children and refreshes products only at leaf departments.
        /// </summary>
        public void RefreshIsParentVisibleByDepartmentID( string departmentID, string storeID )
        {
            IList<Department> childDepartmentList = DataAccessContext.DepartmentRepository.GetByParentID( Culture.Null, departmentID, "DepartmentID", BoolFilter.ShowAll );

            if ( childDepartmentList.Count == 0 )
            {
                IList<Product> productList = GetByDepartmentID( Culture.Null, departmentID, "ProductID", BoolFilter.ShowAll, storeID );
                foreach ( Product product in productList )
                {
                    RefreshIsParentVisible( product.ProductID );
                }
            }
            else
            {
                foreach ( Department department in childDepartmentList )
                {
                    RefreshIsParentVisibleByDepartmentID( department.DepartmentID, storeID );
                }
            }
        }

        /// <summary>
        /// Returns an unpaged list: _categoryHelper produces the table, and it is converted here.
        /// </summary>
        public IList<Product> GetByCategoryID( Culture culture, string categoryID, string sortBy, BoolFilter isEnabled, string storeID )
        {

            DataTable table = _categoryHelper.GetByCategoryDepartmentID( culture, categoryID, sortBy, isEnabled, storeID );

            return ConvertProductTableToList( culture, table, storeID );
        }

        /// <summary>
        /// Same as above, but the isAffiliate flag is passed on to the helper.
        /// </summary>
        public IList<Product> GetByCategoryID( Culture culture, string categoryID, string sortBy, BoolFilter isEnabled, bool isAffiliate, string storeID )
        {

            DataTable table = _categoryHelper.GetByCategoryDepartmentID( culture, categoryID, sortBy, isEnabled, isAffiliate, storeID );

            return ConvertProductTableToList( culture, table, storeID );
        }

        /// <summary>
        /// The department version calls the same-named method on _departmentHelper.
        /// </summary>
        public IList<Product> GetByDepartmentID( Culture culture, string departmentID, string sortBy, BoolFilter isEnabled, string storeID )
        {

            DataTable table = _departmentHelper.GetByCategoryDepartmentID( culture, departmentID, sortBy, isEnabled, storeID );

            return ConvertProductTableToList( culture, table, storeID );
        }


        /// <summary>
        /// The page comes from the private overload, which takes startIndex and endIndex last. The
        /// total comes from GetProductCountByCategoryID, which receives only categoryID and
        /// isEnabled, so storeID, sortBy and the kit flag play no part in it.
        /// </summary>
        public IList<Product> GetByCategoryID( Culture culture, string categoryID, string sortBy, int startIndex, int endIndex, BoolFilter isEnabled, bool isIncludeProductKit, out int howmanyItems, string storeID )
        {
            IList<Product> productList = GetByCategoryID( culture, categoryID, sortBy, isEnabled, isIncludeProductKit, storeID, startIndex, endIndex );

            howmanyItems = GetProductCountByCategoryID( categoryID, isEnabled );

            return productList;
        }

        /// <summary>
        /// Works like the overload above, without the kit flag.
        /// </summary>
        public IList<Product> GetByCategoryID( Culture culture, string categoryID, string sortBy, int startIndex, int endIndex, BoolFilter isEnabled, out int howmanyItems, string storeID )
        {
            IList<Product> productList = GetByCategoryID( culture, categoryID, sortBy, isEnabled, storeID, startIndex, endIndex );

            howmanyItems = GetProductCountByCategoryID( categoryID, isEnabled );

            return productList;
        }

        /// <summary>
        /// The page and the total use the same facet filters. The total comes from
        /// _categoryHelper.GetFacetCount, the same call that the public GetFacetCount below
        /// forwards to.
        /// </summary>
        public IList<Product> GetFacetResultByCategoryID( Culture culture, string[] categoryIDs, string[] departmentIDs, string manufacturerID, string minPrice, string maxPrice,
            IList<SpecificationItemValue> specValueList, string sortBy,
            int startIndex, int endIndex, BoolFilter isEnabled, out int howmanyItems, string storeID )
        {

            IList<Product> productList = GetFacetResultByCategoryID( culture, categoryIDs, departmentIDs, manufacturerID, minPrice, maxPrice, specValueList, sortBy, isEnabled, storeID, startIndex, endIndex );

            howmanyItems = _categoryHelper.GetFacetCount( culture, categoryIDs, departmentIDs, manufacturerID, minPrice, maxPrice, specValueList, sortBy, isEnabled, storeID );

            return productList;
        }

        /// <summary>
        /// This and the next two methods pass their arguments unchanged to _categoryHelper.
        /// </summary>
        public decimal GetMaxPriceByCategoryDepartment( Culture culture, string[] categoryIDs, string[] departmentIDs, BoolFilter isEnabled, string storeID )
        {
            return _categoryHelper.GetMaxPriceByCategoryDepartment( culture, categoryIDs, departmentIDs, isEnabled, storeID );
        }

        public IList<string> GetProductIDListByCategoryDepartment( string[] categoryIDs, string[] departmentIDs, string manufacturerID, BoolFilter isEnabled, string storeID )
        {
            return _categoryHelper.GetProductIDListByCategoryDepartment( categoryIDs, departmentIDs, manufacturerID, isEnabled, storeID );
        }

        public int GetFacetCount( Culture culture, string[] categoryIDs, string[] departmentIDs, string manufacturerID, string minPrice, string maxPrice, IList<SpecificationItemValue> specValueList, string sortBy, BoolFilter isEnabled, string storeID )
        {
            return _categoryHelper.GetFacetCount( culture, categoryIDs, departmentIDs, manufacturerID, minPrice, maxPrice, specValueList, sortBy, isEnabled, storeID );
        }


        /// <summary>
        /// The page comes from the private overload. The total counts by departmentID and isEnabled
        /// only.
        /// </summary>
        public IList<Product> GetByDepartmentID( Culture culture, string departmentID, string sortBy, int startIndex, int endIndex, BoolFilter isEnabled, out int howmanyItems, string storeID )
        {

            IList<Product> productList = GetByDepartmentID( culture, departmentID, sortBy, isEnabled, storeID, startIndex, endIndex );

            howmanyItems = GetProductCountByDepartmentID( departmentID, isEnabled );

            return productList;
        }

        /// <summary>
        /// For the array overload, the count call receives only the department IDs, not isEnabled.
        /// </summary>
        public IList<Product> GetByDepartmentID( Culture culture, string[] departmentIDs, string sortBy, int startIndex, int endIndex, BoolFilter isEnabled, out int howmanyItems, string storeID )
        {

            IList<Product> productList = GetByDepartmentID( culture, departmentIDs, sortBy, isEnabled, storeID, startIndex, endIndex );

            howmanyItems = GetProductCountByDepartmentID( departmentIDs );

            return productList;
        }


        /// <summary>
        /// The total counts by manufacturerID and isEnabled only, independent of sortBy and
        /// storeID.
        /// </summary>
        public IList<Product> GetByManufacturerID( Culture culture, string manufacturerID, string sortBy, int startIndex, int endIndex, BoolFilter isEnabled, out int howmanyItems, string storeID )
        {
            IList<Product> productList = GetByManufacturerID( culture, manufacturerID, sortBy, isEnabled, storeID, startIndex, endIndex );

            howmanyItems = GetProductCountByManufacturerID( manufacturerID, isEnabled );

            return productList;
        }

        /// <summary>
        /// This and the three existence checks below forward to _productImageAccess.
        /// </summary>
        public bool ImageIsUsedByAnotherProduct( string urlLargeImage )
        {
            return _productImageAccess.ImageIsUsedByAnotherProduct( urlLargeImage );
        }

        public bool IsRegularImageExisting( string regularImagePath )
        {
            return _productImageAccess.IsRegularImageExisting( regularImagePath );
        }

        public bool IsLargeImageExisting( string largeImagePath )
        {
            return _productImageAccess.IsLargeImageExisting( largeImagePath );
        }

        public bool IsThumbnailImageExisting( string thumbnailImagePath )
        {
            return _productImageAccess.IsThumbnailImageExisting( thumbnailImagePath );
        }

        /// <summary>
        /// Loads the full rows of every product that uses this secondary image path. The result is
        /// true only when two or more products use it: zero or one match gives false.
        /// </summary>
        public bool IsImageSecondaryExisting( string imageSecondary )
        {
            const string sql = "SELECT * FROM Product WHERE ImageSecondary = @ImageSecondary";

            DataTable table;
            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString( imageSecondary )
            };

            table = DataAccess.ExecuteSelect( sql, parameters );

            // exceed 1 because our query condition will includes itself. so if there are 2 then image is in used.
            if ( table.Rows.Count > 1 )
                return true;
            else
                return false;
        }

        /// <summary>
        /// Counts products that have at least one ProductStock row. The summed-stock subquery
        /// serves only as a join, and no condition is placed on it.
        /// </summary>
        public int GetAllProductCount()
        {
            string result = DataAccess.ExecuteScalar( "SELECT COUNT(Product.ProductID) FROM Product INNER JOIN (SELECT ProductID, SUM( Stock ) AS SumStock FROM ProductStock GROUP BY ProductID ) AS S ON Product.ProductID = S.ProductID;" );

            int countNum;

            // A null or non-numeric scalar result falls through to 0.
            if ( int.TryParse( result, out countNum ) )
                return countNum;

            return 0;
        }

        /// <summary>
        /// Uses the same stock join as the total count, filtered by SKU. For example, two products
        /// with SKU "ABC" and stock rows give 2.
        /// </summary>
        public int GetAllProductCountBySku( string sku )
        {
            string sql = "SELECT COUNT(Product.ProductID) AS 'Count' " +
                         "FROM Product INNER JOIN " +
                         "(SELECT ProductID, SUM( Stock ) AS SumStock FROM ProductStock GROUP BY ProductID ) AS S ON Product.ProductID = S.ProductID " +
                         "WHERE Product.Sku = @sku";

            string result;
            int countNum;

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString( sku )
            };

            result = DataAccess.ExecuteScalar( sql, parameters );

            if ( int.TryParse( result, out countNum ) )
                return countNum;

            return 0;
        }

        /// <summary>
        /// Counts disabled products (IsEnabled false) that have stock rows.
        /// </summary>
        public int GetAllProductInactiveCount()
        {
            string sql = "SELECT COUNT(Product.ProductID) FROM Product INNER JOIN (SELECT ProductID, SUM( Stock ) AS SumStock FROM ProductStock GROUP BY ProductID ) AS S ON Product.ProductID = S.ProductID WHERE IsEnabled = @IsEnabled;";

            string result;
            int countNum;
            DbParameter[] parameters =
            {
                DataAccess.CreateParameterBool( false )
            };

            result = DataAccess.ExecuteScalar( sql, parameters );

            if ( int.TryParse( result, out countNum ) )
                return countNum;

            return 0;
        }

        public int GetAllProductInLowStockCount( int lowStock, bool useStockInventoryControl )
        {
            // When inventory control is off, the method returns 0 without running a query.
            if ( !useStockInventoryControl )
                return 0;

            // Counts inventory-tracked products whose summed stock is at or below the threshold.
            // The @outOfStockValue placeholder receives lowStock. For example, with lowStock 5,
            // SumStock 5 is counted and SumStock 6 is not.
            string sql = "SELECT COUNT(Product.ProductID) FROM Product INNER JOIN (SELECT ProductID, SUM( Stock ) AS SumStock FROM ProductStock GROUP BY ProductID ) AS S ON Product.ProductID = S.ProductID WHERE SumStock <= @outOfStockValue AND Product.UseInventory = @UseInventory;";

            string result;
            int countNum;
            DbParameter[] parameters =
            {
                DataAccess.CreateParameterInt32( lowStock ),
                DataAccess.CreateParameterBool( true )
            };

            result = DataAccess.ExecuteScalar( sql, parameters );

            if ( int.TryParse( result, out countNum ) )
                return countNum;

            return 0;
        }

        /// <summary>
        /// Returns false only when ConvertUtilities.ToInt32 turns the count result into 0, and true
        /// otherwise.
        /// </summary>
        public bool HasProductInDiscountGroup( string discountgroupID )
        {
            const string sql = "SELECT Count(*) FROM Product WHERE DiscountGroupID = @DiscountGroupID;";

            object result;
            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString( discountgroupID )
            };

            result = DataAccess.ExecuteScalar( sql, parameters );

            if ( ConvertUtilities.ToInt32( result ) == 0 )
                return false;
            else
                return true;
        }

        /// <summary>
        /// Builds one paged search query. Rows are numbered in sort order inside a derived table,
        /// and a CTE keeps the requested range. The total comes from a separate count call.
        /// </summary>
        public IList<Product> SearchProduct( Culture culture, string categoryID, string sortBy, SearchFilter searchFilter, int startIndex, int endIndex,
                                             out int howManyItems, string storeID, string rootCategoryID )
        {
            // ConvertFieldName maps the filter's field name before the WHERE text is built from
            // it.
            string field = ConvertFieldName( searchFilter.FieldName );
            ArrayList parameterList = new ArrayList();
            SearchFilterHelperNew filter = new SearchFilterHelperNew();

            // The four values follow the placeholder order @CultureID, @StoreID1, @CultureID2,
            // @StoreID. The filter helper then appends its own values to the same list.
            parameterList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            parameterList.Add( DataAccess.CreateParameterString( storeID ) );
            parameterList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            parameterList.Add( DataAccess.CreateParameterString( storeID ) );
            string whereSQL = filter.CreateCommandWithWhere( searchFilter, field, parameterList );

            // Products need stock rows and a price row for the store, because those are inner
            // joins. Locale and meta rows are optional, because those are left joins. The inner
            // select is wrapped as a derived table named Product so that the ROW_NUMBER sort text
            // can refer to Product columns. A null or blank sortBy numbers the rows by
            // Product.ProductID.
            string sql =
                @"SELECT DISTINCT  ROW_NUMBER() over (" +
                CreateSortByText( ( sortBy == null || sortBy.Trim() == "" ) ? "Product.ProductID" : sortBy ) + ") as rownum, * FROM ( " +
                @"SELECT DISTINCT  Product.ProductID, Name, ShortDescription, LongDescription, UrlName, Sku, Manufacturer, 
                Model, ImageSecondary, SumStock, Weight, FixedShippingCost, ShippingCost,  PP.WholesalePrice, PP.Price, PP.RetailPrice,
                Keywords, Other1, Other2, Other3, Other4, Other5, 
                IsTodaySpecial, MinQuantity, MaxQuantity, IsDownloadable, DownloadPath, Product.IsEnabled, RelatedProducts,
                DiscountGroupID, PP.WholesalePrice2, PP.WholesalePrice3, 
                PP.UseDefaultPrice, PP.UseDefaultRetailPrice, PP.UseDefaultWholeSalePrice, PP.UseDefaultWholeSalePrice2, PP.UseDefaultWholeSalePrice3, 
                IsGiftCertificate, IsFixedPrice, ManufacturerPartNumber, Upc, TaxClassID, IsParentVisible, UseInventory ,
                M.MetaKeyword AS MetaKeyword, M.MetaDescription AS MetaDescription, M.UseDefaultMetaKeyword AS UseDefaultMetaKeyword, M.UseDefaultMetaDescription AS UseDefaultMetaDescription, 
                QBListID, IsQBExported, IsCustomPrice, IsCallForPrice, Brand, ReturnTime, IsProductKit, IsDynamicProductKitPrice, IsDynamicProductKitWeight, CreateDate,ViewCount, 
                Length, Width, Height
                FROM    (((
                    ( Product INNER JOIN ( SELECT ProductID, SUM( Stock ) AS SumStock FROM ProductStock 
                    GROUP BY ProductID ) AS S ON Product.ProductID = S.ProductID )
                    LEFT JOIN
                    (SELECT * FROM ProductLocale WHERE CultureID = @CultureID) AS L 
                    ON Product.ProductID = L.ProductID)
                    INNER JOIN (SELECT * FROM ProductPrice WHERE StoreID = @StoreID1 ) as PP ON Product.ProductID = PP.ProductID)
                    LEFT JOIN (SELECT * FROM ProductMetaInformation
                    WHERE CultureID = @CultureID2 AND StoreID = @StoreID) M ON Product.ProductID = M.ProductID) " +
                       CreateCategoryInnerJoinSql( categoryID, rootCategoryID ) +
                       whereSQL +
                       @") AS Product";

            // ROW_NUMBER starts at 1, so the zero-based startIndex and endIndex shift by one, and
            // both ends are inclusive. For example, start 0 and end 9 return rownum 1 to 10, which
            // is ten products.
            string pagingSql =
            @"with DataSearch as (" + sql + @")
                        select * from DataSearch where rownum between " + ( startIndex + 1 ) +
                            " and " + ( endIndex + 1 ) + ";";

            DataTable table = DataAccess.ExecuteSelect( pagingSql, DataAccess.ConvertArrayListToDbParameters( parameterList ) );

            // The total runs as a separate query with the same search inputs, so it does not
            // depend on the page fetched above.
            howManyItems = GetSearchProductCount( culture, categoryID, sortBy, searchFilter, startIndex, endIndex, storeID, rootCategoryID );

            return ConvertProductTableToList( culture, table, storeID );

        }

        /// <summary>
        /// Fetches the page first, then counts every match with the same term, fields, store and
        /// root.
        /// </summary>
        public IList<Product> QuickSearch( Culture culture, string searchTerm, string[] searchFieldList, string sortBy,
            int startIndex, int endIndex, out int howManyItems, string storeID, string rootCategoryID, string searchType )
        {
            IList<Product> productList = ExecuteQuickSearch( culture, searchTerm, searchFieldList, sortBy, storeID, rootCategoryID, startIndex, endIndex, searchType );

            howManyItems = CountQuickSearchResult( culture, searchTerm, searchFieldList, sortBy, storeID, rootCategoryID, searchType );

            return productList;
        }

        /// <summary>
        /// This overload always passes true for the kit flag, so product kits are included.
        /// </summary>
        public IList<Product> AdvancedSearch( Culture culture, string categoryIDs, string sortBy, string searchTerm, string price1, string price2,
            string[] searchFieldList, int startIndex, int endIndex, out int howManyItems, string storeID, string rootCategoryID, string searchType )
        {
            IList<Product> productList = ExecuteAdvancedSearch( culture, categoryIDs, searchTerm, price1, price2,
            searchFieldList, sortBy, storeID, rootCategoryID, startIndex, endIndex, true, searchType );

            howManyItems = CountAdvanceSearchResult( culture, categoryIDs, searchTerm, price1, price2, searchFieldList, sortBy, storeID, rootCategoryID, searchType );

            return productList;
        }


        /// <summary>
        /// The kit flag reaches the page query only. The count call receives no kit flag.
        /// </summary>
        public IList<Product> AdvancedSearch( Culture culture, string categoryIDs, string sortBy, string searchTerm, string price1, string price2,
            string[] searchFieldList, int startIndex, int endIndex, out int howManyItems, string storeID, string rootCategoryID, bool isIncludeProductKit, string searchType )
        {
            IList<Product> productList = ExecuteAdvancedSearch( culture, categoryIDs, searchTerm, price1, price2,
            searchFieldList, sortBy, storeID, rootCategoryID, startIndex, endIndex, isIncludeProductKit, searchType );

            howManyItems = CountAdvanceSearchResult( culture, categoryIDs, searchTerm, price1, price2, searchFieldList, sortBy, storeID, rootCategoryID, searchType );

            return productList;
        }

        /// <summary>
        /// Adds department, manufacturer and root-department filters to both the page call and the
        /// count call.
        /// </summary>
        public IList<Product> AdvancedSearch( Culture culture, string categoryIDs, string departmentIDs, string manufacturerID, string sortBy, string searchTerm, string price1, string price2,
            string[] searchFieldList, int startIndex, int endIndex, out int howManyItems, string storeID, string rootCategoryID, string rootDepartmentID, string searchType )
        {
            IList<Product> productList = ExecuteAdvancedSearch( culture, categoryIDs, departmentIDs, manufacturerID, searchTerm, price1, price2,
            searchFieldList, sortBy, storeID, rootCategoryID, rootDepartmentID, startIndex, endIndex, true, searchType );

            howManyItems = CountAdvanceSearchResult( culture, categoryIDs, departmentIDs, manufacturerID, searchTerm, price1, price2, searchFieldList, sortBy, storeID, rootCategoryID, rootDepartmentID, searchType );

            return productList;
        }

        /// <summary>
        /// A department-only search that takes rootDepartmentID in place of a root category. It
        /// counts matches with the same inputs.
        /// </summary>
        public IList<Product> AdvancedSearchDepartment( Culture culture, string departmentIDs, string sortBy, string searchTerm, string price1, string price2,
            string[] searchFieldList, int startIndex, int endIndex, out int howManyItems, string storeID, string rootDepartmentID, string searchType )
        {
            IList<Product> productList = ExecuteAdvancedSearchDepartment( culture, departmentIDs, searchTerm, price1, price2,
            searchFieldList, sortBy, storeID, rootDepartmentID, startIndex, endIndex, searchType );

            howManyItems = CountAdvanceSearchDepartmentResult( culture, departmentIDs, searchTerm, price1, price2, searchFieldList, sortBy, storeID, rootDepartmentID, searchType );

            return productList;
        }

        #endregion
    }
}
