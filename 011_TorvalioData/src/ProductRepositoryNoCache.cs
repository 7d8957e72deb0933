/*
 * Builds and runs this repository's product searches: a quick search and two forms of advanced
 * search. Each one assembles a SQL statement from fixed text plus optional condition fragments.
 * Every helper that adds a fragment also appends the matching values to a shared ArrayList of
 * parameters, in the same order their placeholders appear in the final text. The statement is
 * wrapped in a common table expression that numbers rows with ROW_NUMBER and keeps one page.
 * ConvertProductTableToList turns that page into Product objects, and a per-product category
 * visibility check runs after paging.
 */
#region using
using System;
using System.Data;
using System.Collections.Generic;
using System.Collections;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Products;
using Torvalio.Shared.Utilities;
using Torvalio.DataAccessLib;
using Torvalio.Shared.DataAccess;
using Torvalio.Domain;
using Torvalio.Base.Domain;
#endregion

namespace Torvalio.Data
{
    public partial class ProductRepositoryNoCache : IProductRepository
    {
        /// <summary>
        /// Comma-separated column lists for the locale, image locale and meta information tables,
        /// each ending in a space so it can be followed directly by the next SQL keyword.
        /// </summary>
        private const string AllProductLocaleFields = "ProductID, CultureID, Name, ShortDescription, LongDescription, UrlName ";
        private const string AllProductImageLocaleFields = "ProductImageID, CultureID, AltTag, TitleTag ";
        private const string AllProductMetaInformationFields = "ProductID, CultureID, StoreID, MetaKeyword, MetaDescription, UseDefaultMetaKeyword, UseDefaultMetaDescription ";

        #region Private Methods

        #region For GetAll Product
        private const string SQLSelectProductString =
        "SELECT Product.ProductID, Name, ShortDescription, LongDescription, UrlName, Sku, Model, " +
        "    ImageSecondary, SumStock, Weight, FixedShippingCost, FreeShippingCost, " +
        "    ShippingCost, Manufacturer, " +
        "    Keywords, " +
        "    IsTodaySpecial, MinQuantity, MaxQuantity, IsDownloadable, DownloadPath, Product.IsEnabled, RelatedProducts, " +
        "    MerchantRating, Product.DiscountGroupID as ProductDiscountGroupID, " +
        "    IsGiftCertificate, IsFixedPrice, ManufacturerPartNumber, Upc, TaxClassID, IsParentVisible, " +
        "    Product.Other1, Product.Other2, Product.Other3, Product.Other4, Product.Other5, " +
        "    UseInventory, ProductDetailsLayoutPath, IsAffiliate, IsCallForPrice, Brand, ReturnTime, IsProductKit, IsDynamicProductKitPrice, IsDynamicProductKitWeight,CreateDate,ViewCount," +
        "    Length, Width, Height, " +
        "    IsRecurring, RecurringInterval, RecurringIntervalUnit, RecurringNumberOfCycles,  " +
        "   RecurringNumberOfTrialCycles, RecurringTrialAmount, M.MetaKeyword AS MetaKeyword, M.MetaDescription AS MetaDescription, " +
        "    IsCustomPrice, DefaultPrice, MinimumPrice, " +
        "    QBListID, IsQBExported FROM " +
        "    ((((Product INNER JOIN " +
        "        (SELECT ProductID, " +
        "            SUM( Stock ) AS SumStock FROM ProductStock GROUP By ProductID) AS S " +
        "        ON Product.ProductID = S.ProductID) " +
        "    LEFT JOIN (SELECT * FROM ProductLocale WHERE CultureID = @CultureID) AS L " +
        "        ON Product.ProductID = L.ProductID) " +
        "    LEFT JOIN ProductCustomPrice CP ON Product.ProductID = CP.ProductID) " +
        "    LEFT JOIN ProductRecurring E ON Product.ProductID = E.ProductID) " +
        "    LEFT JOIN (SELECT * FROM ProductMetaInformation " +
        "    WHERE CultureID = @CultureID2 AND StoreID = @StoreID) M ON Product.ProductID = M.ProductID ";

        /// <summary>
        /// Column list that refers to the PP (price) and M (meta information) aliases, so any query
        /// that uses it must define both aliases. The trailing space allows a following FROM to be
        /// appended directly.
        /// </summary>
        private const string AllProductFields =
        " Product.ProductID, Name, ShortDescription, LongDescription, UrlName, Sku, Manufacturer, " +
        " Model, ImageSecondary, SumStock, Weight, FixedShippingCost, ShippingCost, " +
        " PP.WholesalePrice, PP.Price, PP.RetailPrice, Keywords, Other1, Other2, Other3, Other4, Other5, " +
        " IsTodaySpecial, MinQuantity, MaxQuantity, IsDownloadable, DownloadPath, Product.IsEnabled, RelatedProducts, DiscountGroupID, PP.WholesalePrice2, PP.WholesalePrice3, " +
        " PP.UseDefaultPrice, PP.UseDefaultRetailPrice, PP.UseDefaultWholeSalePrice, PP.UseDefaultWholeSalePrice2, PP.UseDefaultWholeSalePrice3, " +
        " IsGiftCertificate, IsFixedPrice, ManufacturerPartNumber, Upc, TaxClassID, IsParentVisible, UseInventory , M.MetaKeyword AS MetaKeyword, M.MetaDescription AS MetaDescription, M.UseDefaultMetaKeyword AS UseDefaultMetaKeyword, M.UseDefaultMetaDescription AS UseDefaultMetaDescription, " +
        " QBListID, IsQBExported, IsCustomPrice, IsCallForPrice, Brand, ReturnTime, IsProductKit, IsDynamicProductKitPrice, IsDynamicProductKitWeight, CreateDate,ViewCount, " +
        " Length, Width, Height ";

        /// <summary>
        /// Returns a parenthesised subquery of option item IDs and localized names for one option
        /// group, aliased as alias.
        /// </summary>
        private string GenerateSqlSelectByOptionGroup( string cultureID, string optionGroupID, string alias )
        {
            // The format indexes are not in argument order: {0} is optionGroupID, {2} is cultureID
            // and {1} is alias. All three are written into the text as they are, not passed as
            // parameters.
            return String.Format(
                "(SELECT OptionItem.OptionItemID, Name FROM OptionItem " +
                "INNER JOIN OptionItemLocale " +
                "ON OptionItem.OptionItemID = OptionItemLocale.OptionItemID " +
                "WHERE OptionGroupID = {0} AND CultureID = {2}) AS {1}", optionGroupID, alias, cultureID );
        }
        #endregion

        /// <summary>
        /// Quick search limited to products whose category has RootID equal to rootCategoryID,
        /// filtered by searchTerm over searchFieldList, ordered by sortBy and paged by zero-based
        /// inclusive indexes startIndex to endIndex.
        /// </summary>
        private IList<Product> ExecuteQuickSearch( Culture culture, string searchTerm,
                    string[] searchFieldList, string sortBy, string storeID, string rootCategoryID, int startIndex, int endIndex, string searchMode )
        {
            // The first seven values match, in order, @StoreID1, @CultureID, @StoreID,
            // @CultureID2, @IsEnabled, @IsParentVisible and @RootID as they appear in the text
            // below. Values from the search condition are appended after them, so this order must
            // stay in step with the text.
            ArrayList parameters = new ArrayList();
            parameters.Add( DataAccess.CreateParameterString( storeID ) );
            parameters.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            parameters.Add( DataAccess.CreateParameterString( storeID ) );
            parameters.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            parameters.Add( DataAccess.CreateParameterBool( true ) );
            parameters.Add( DataAccess.CreateParameterBool( true ) );
            parameters.Add( DataAccess.CreateParameterString( rootCategoryID ) );

            // sortBy is placed into the ORDER BY as text. DISTINCT folds the duplicate rows
            // produced when a product sits in several categories. The WHERE tests on L.CultureID
            // and D.RootID also drop rows where those left joins found nothing.
            string sqlCommand = "SELECT ROW_NUMBER() over ( ORDER BY " +
            sortBy + ") as rownum,  * FROM (SELECT DISTINCT Product.ProductID, Name, ShortDescription, LongDescription, UrlName, " +
                    "    Sku, Model, ImageSecondary, SumStock, Weight, MinQuantity, MaxQuantity, " +
                    "    FixedShippingCost, ShippingCost, Manufacturer, PP.WholesalePrice, PP.Price, " +
                    "    PP.RetailPrice, Keywords, IsDownloadable, DownloadPath, " +
                    "    Product.IsEnabled, PP.WholesalePrice2, PP.WholesalePrice3, " +
                    "    PP.UseDefaultPrice, PP.UseDefaultRetailPrice, PP.UseDefaultWholeSalePrice, PP.UseDefaultWholeSalePrice2, PP.UseDefaultWholeSalePrice3, " +
                    "    IsGiftCertificate, IsFixedPrice, ManufacturerPartNumber, Upc, TaxClassID, " +
                    "    Product.Other1, Product.Other2, Product.Other3, Product.Other4, Product.Other5, " +
                    "    UseInventory, Product.DiscountGroupID As ProductDiscountGroupID, " +
                    "    D.DiscountGroupID As CategoryDiscountGroupID, IsAffiliate, IsCallForPrice, Brand, ReturnTime, IsProductKit, IsDynamicProductKitPrice, IsDynamicProductKitWeight, CreateDate,ViewCount, " +
                    "    IsCustomPrice, DefaultPrice, MinimumPrice, " +
                    "    IsRecurring, RecurringInterval, RecurringIntervalUnit, RecurringNumberOfCycles, " +
                    "   RecurringNumberOfTrialCycles, RecurringTrialAmount, " +
                    "    M.MetaKeyword AS MetaKeyword, M.MetaDescription AS MetaDescription, M.UseDefaultMetaKeyword AS UseDefaultMetaKeyword, M.UseDefaultMetaDescription AS UseDefaultMetaDescription FROM " +
                    "    (((((( (Product LEFT JOIN ProductLocale L ON Product.ProductID = L.ProductID) " +
                    "    LEFT JOIN ProductCategory AS C ON Product.ProductID = C.ProductID ) " +
                    "    INNER JOIN ( SELECT ProductID, SUM( Stock ) AS SumStock FROM ProductStock " +
                    "    GROUP BY ProductID ) AS S ON Product.ProductID = S.ProductID ) " +
                    "    INNER JOIN (SELECT * FROM ProductPrice WHERE StoreID = @StoreID1 ) as PP ON Product.ProductID = PP.ProductID) " +
                    "    LEFT JOIN Category D ON C.CategoryID = D.CategoryID ) " +
                    "    LEFT JOIN ProductRecurring E ON E.ProductID = Product.ProductID) " +
                    "    LEFT JOIN ProductCustomPrice CP ON Product.ProductID = CP.ProductID) " +
                    "    LEFT JOIN (SELECT * FROM ProductMetaInformation " +
                    "    WHERE CultureID = @CultureID AND StoreID = @StoreID) M ON Product.ProductID = M.ProductID WHERE L.CultureID = @CultureID2 AND Product.IsEnabled = @IsEnabled AND IsParentVisible = @IsParentVisible AND D.RootID = @RootID " +
            ConditionSearchField( searchTerm, searchFieldList, parameters, searchMode ) + ") AS Product ";

            // ROW_NUMBER starts at 1, so the zero-based indexes are shifted by one. For example,
            // startIndex 0 and endIndex 9 select rownum 1 through 10.
            string selectCommnd = "with SearchResult as (" + sqlCommand + ") " +
            " select * from SearchResult where rownum between " + ( startIndex + 1 ) + " and " + ( endIndex + 1 ) + ";";

            DataTable table = DataAccess.ExecuteSelect( selectCommnd, DataAccess.ConvertArrayListToDbParameters( parameters ) );

            // The visibility check runs after paging, so the returned list can hold fewer products
            // than the requested page size.
            IList<Product> productsInCategoryWithoutCategoryHierarchy =
                ConvertProductTableToList( culture, table, storeID );
            IList<Product> productsInCategoryWithCategoryHierarchy =
                new List<Product>();

            foreach (Product product in productsInCategoryWithoutCategoryHierarchy)
            {
                if (IsCategoryVisible( product.ProductID, rootCategoryID, storeID, culture ))
                {
                    productsInCategoryWithCategoryHierarchy.Add( product );
                }
            }

            return productsInCategoryWithCategoryHierarchy;
        }

        /// <summary>
        /// Chooses the keyword condition by searchType. "all" requires every word, "exact" requires
        /// the whole phrase, and any other value, including null, matches any word. An empty or
        /// null searchTerm adds no condition and no parameters.
        /// </summary>
        private string ConditionSearchField( string searchTerm, string[] searchFieldList, ArrayList parameters, string searchType )
        {
            string condition = "";
            if (!String.IsNullOrEmpty( searchTerm ))
            {
                switch (searchType)
                {
                    case "all":
                        condition = GetAllWordsSearch( searchTerm, searchFieldList, parameters );
                        break;
                    case "exact":
                        condition = GetExactPhaseSearch( searchTerm, searchFieldList, parameters );
                        break;
                    default:
                        condition = GetAnyWordSearch( searchTerm, searchFieldList, parameters );
                        break;
                }
                return condition;
            }
            return "";
        }

        private string GetAllWordsSearch( string searchTerm, string[] searchFieldList, ArrayList parameters )
        {
            string[] searchTerms = StringUtilities.SplitString( searchTerm, ' ' );
            // When splitting yields no words, no condition and no parameters are added.
            if (searchTerms.Length == 0)
                return "";

            string condition = " AND (";

            for (int i = 0; i < searchFieldList.Length; ++i)
            {
                for (int j = 0; j < searchTerms.Length; ++j)
                {
                    // The first word of each field opens that field's group, and later words are
                    // joined with AND.
                    if (j == 0)
                    {
                        condition += " ( ";
                    }
                    else
                    {
                        condition += " AND ";
                    }
                    string field = searchFieldList[i];
                    condition += CreateColumnName( field );
                    parameters.Add( DataAccess.CreateParameterString( "%" + searchTerms[j] + "%" ) );
                    // The placeholder uses the raw field name plus the word index, while the
                    // column reference may be table-qualified by CreateColumnName.
                    condition = condition + " LIKE @" + field + j;
                    if (j == searchTerms.Length - 1)
                    {
                        condition += " ) ";
                    }
                }
                // Field groups are separated by OR, so a match in any single field is enough.
                if (!( i == searchFieldList.Length - 1 ))
                {
                    condition += " OR ";

                }
            }

            condition += " ) ";

            return condition;
        }

        private string GetExactPhaseSearch( string searchTerm, string[] searchFieldList, ArrayList parameters )
        {
            string condition = " AND (";
            for (int i = 0; i < searchFieldList.Length; i++)
            {
                string field = searchFieldList[i];
                if (i == 0)
                    condition += " ";
                else
                    condition += " OR ";

                condition += CreateColumnName( field );
                parameters.Add( DataAccess.CreateParameterString( "%" + searchTerm + "%" ) );
                condition = condition + " LIKE @" + field;

            }
            condition += " ) ";
            return condition;
        }

        private string GetAnyWordSearch( string searchTerm, string[] searchFieldList, ArrayList parameters )
        {
            string[] searchTerms = StringUtilities.SplitString( searchTerm, ' ', '@', ';', '\'' );
            string condition = "";
            for (int i = 0; i < searchTerms.Length; i++)
            {
                // The opening " AND (" is written only when the first word is processed, so zero
                // words leave the condition empty.
                if (i == 0)
                {
                    condition = " AND (";
                }
                for (int j = 0; j < searchFieldList.Length; j++)
                {
                    string field = searchFieldList[j];
                    // Only the very first test has no leading OR, because the OR chain runs across
                    // words as well as fields.
                    if (j == 0 && i == 0)
                        condition += " ";
                    else
                        condition += " OR ";
                    condition += CreateColumnName( field );
                    parameters.Add( DataAccess.CreateParameterString( "%" + searchTerms[i] + "%" ) );
                    condition = condition + " LIKE @" + field + i;
                }

                // The group is closed after the last word's fields.
                if (i == searchTerms.Length - 1)
                    condition += " ) ";
            }
            return condition;
        }

        /// <summary>
        /// Builds an OR list of enabled leaf category IDs under rootID against a table referenced
        /// as category. For IDs 3 and 7 it yields " and (  category.categoryid = 3 or
        /// category.categoryid = 7 ) ".
        /// </summary>
        private string EnabledCategoryListCondition( Culture culture,
            string rootID )
        {
            IList<Category> categoryList = GetEnabledLeafCategoryList( culture, rootID );
            // Used when no leaf category qualifies, keeping the clause well formed by testing
            // against ID 0.
            string condition = " and ( category.categoryid = 0 ) ";

            if (categoryList.Count > 0)
            {
                condition = " and ( ";

                for (int i = 0 ; i < categoryList.Count ; ++i)
                {
                    condition =
                        condition + " category.categoryid = " + categoryList[i].CategoryID;

                    if (i != categoryList.Count - 1)
                        condition += " or ";
                }

                condition += " ) ";
            }

            return condition;
        }

        /// <summary>
        /// Department counterpart of EnabledCategoryListCondition, testing department.departmentid
        /// with the same fallback to ID 0 when the list is empty.
        /// </summary>
        private string EnabledDepartmentListCondition( Culture culture,
            string rootID )
        {
            IList<Department> departmentList = GetEnabledLeafDepartmentList( culture, rootID );
            string condition = " and ( department.departmentid = 0 ) ";

            if (departmentList.Count > 0)
            {
                condition = " and ( ";

                for (int i = 0; i < departmentList.Count; ++i)
                {
                    condition =
                        condition + " department.departmentid = " + departmentList[i].DepartmentID;

                    if (i != departmentList.Count - 1)
                        condition += " or ";
                }

                condition += " ) ";
            }

            return condition;
        }

        /// <summary>
        /// Loads categories through the CategoryRepository with BoolFilter.ShowTrue, then keeps
        /// those that are leaves and pass IsParentCategoryVisible for rootID. This makes one IsLeaf
        /// call per category.
        /// </summary>
        private IList<Category> GetEnabledLeafCategoryList( Culture culture,
            string rootID )
        {
            IList<Category> tempList =
                DataAccessContext.CategoryRepository.GetAll( culture, "CategoryID", BoolFilter.ShowTrue );

            IList<Category> categoryList = new List<Category>();

            foreach (Category category in tempList)
            {
                if (DataAccessContext.CategoryRepository.IsLeaf( category.CategoryID ))
                {
                    if (IsParentCategoryVisible( category, rootID, culture ))
                        categoryList.Add( category );
                }
            }

            return categoryList;
        }

        /// <summary>
        /// Same selection as GetEnabledLeafCategoryList, applied to departments through the
        /// DepartmentRepository.
        /// </summary>
        private IList<Department> GetEnabledLeafDepartmentList( Culture culture,
            string rootID )
        {
            IList<Department> tempList =
                DataAccessContext.DepartmentRepository.GetAll( culture, "DepartmentID", BoolFilter.ShowTrue );

            IList<Department> departmentList = new List<Department>();

            foreach (Department department in tempList)
            {
                if (DataAccessContext.DepartmentRepository.IsLeaf( department.DepartmentID ))
                {
                    if (IsParentDepartmentVisible( department, rootID, culture ))
                        departmentList.Add( department );
                }
            }

            return departmentList;
        }

        /// <summary>
        /// Compares case-insensitively against Other1 through Other5 and prefixes a match with
        /// "Product.", as the select lists do for those columns. The name keeps the caller's
        /// casing, and any other name is returned unchanged.
        /// </summary>
        private string CreateColumnName( string columnName )
        {
            if (
                   String.Compare( columnName, "Other1", true ) == 0
                || String.Compare( columnName, "Other2", true ) == 0
                || String.Compare( columnName, "Other3", true ) == 0
                || String.Compare( columnName, "Other4", true ) == 0
                || String.Compare( columnName, "Other5", true ) == 0 )
            {
                return "Product." + columnName;
            }
            else
            {
                return columnName;
            }
        }

        private string ConditionCategoryID( string categoryIDList, ArrayList parameters )
        {
            if (!String.IsNullOrEmpty( categoryIDList ))
            {
                string condition = " AND C.CategoryID IN (";

                // Only single spaces separate IDs. Empty pieces from repeated spaces are skipped
                // but still use up an index, so "4  9" gives @CategoryID0 and @CategoryID2.
                string[] IDs = categoryIDList.Trim().Split( ' ' );

                for (int i = 0 ; i < IDs.Length ; ++i)
                {
                    if (!String.IsNullOrEmpty( IDs[i].Trim() ))
                    {
                        condition += "@CategoryID" + i + ",";
                        parameters.Add( DataAccess.CreateParameterString( IDs[i] ) );
                    }
                }

                // Removes the comma left after the last placeholder before closing the list.
                condition = condition.TrimEnd( ',' ) + ") ";

                return condition;
            }
            else
                return "";
        }

        private string ConditionDepartmentID( string departmentIDList, ArrayList parameters )
        {
            if (!String.IsNullOrEmpty( departmentIDList ))
            {
                string condition = " AND D.DepartmentID IN (";

                string[] IDs = departmentIDList.Trim().Split( ' ' );

                for (int i = 0; i < IDs.Length; ++i)
                {
                    if (!String.IsNullOrEmpty( IDs[i].Trim() ))
                    {
                        condition += "@DepartmentID" + i + ",";
                        parameters.Add( DataAccess.CreateParameterString( IDs[i] ) );
                    }
                }

                condition = condition.TrimEnd( ',' ) + ") ";

                return condition;
            }
            else
                return "";
        }

        private string ConditionPrice( string price1, string price2, string prefix, ArrayList parameters )
        {
            if (!String.IsNullOrEmpty( price1 ) && String.IsNullOrEmpty( price2 ))
            {
                parameters.Add( DataAccess.CreateParameterDecimalMoney( Convert.ToDecimal( price1 ) ) );
                return " AND " + prefix + "[Price] >= @Price1 ";
            }
            else if (String.IsNullOrEmpty( price1 ) && !String.IsNullOrEmpty( price2 ))
            {
                parameters.Add( DataAccess.CreateParameterDecimalMoney( Convert.ToDecimal( price2 ) ) );
                return " AND " + prefix + "[Price] <= @Price2 ";
            }
            else if (!String.IsNullOrEmpty( price1 ) && !String.IsNullOrEmpty( price2 ))
            {
                parameters.Add( DataAccess.CreateParameterDecimalMoney( Convert.ToDecimal( price1 ) ) );
                parameters.Add( DataAccess.CreateParameterDecimalMoney( Convert.ToDecimal( price2 ) ) );
                return " AND " + prefix + "[Price] BETWEEN @Price1 AND @Price2 ";
            }
            else
                return "";
        }

        /// <summary>
        /// Advanced search over products in categories whose RootID is rootCategoryID. Optional
        /// filters are category IDs, department IDs, manufacturer, price range and keywords.
        /// Product kits are kept only when isIncludeProductKit is true.
        /// </summary>
        private IList<Product> ExecuteAdvancedSearch( Culture culture,
            string categoryIDs, string departmentIDs, string manufacturerID, string searchTerm, string price1, string price2,
                    string[] searchFieldList, string sortBy, string storeID, string rootCategoryID, string rootDepartmentID
            , int startIndex, int endIndex, bool isIncludeProductKit, string searchType )
        {
            // These eight values match, in order, @RootCategoryID, @RootDepartmentID, @CultureID,
            // @CultureID1, @StoreID, @StoreID1, @IsEnabled and @IsParentVisible. The category,
            // department, manufacturer, price and keyword values follow in the same order as their
            // fragments are appended to the WHERE clause.
            ArrayList parameters = new ArrayList();
            parameters.Add( DataAccess.CreateParameterString( rootCategoryID ) );
            parameters.Add( DataAccess.CreateParameterString( rootDepartmentID ) );
            parameters.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            parameters.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            parameters.Add( DataAccess.CreateParameterString( storeID ) );
            parameters.Add( DataAccess.CreateParameterString( storeID ) );
            parameters.Add( DataAccess.CreateParameterBool( true ) );
            parameters.Add( DataAccess.CreateParameterBool( true ) );


            string categoryCondition = string.Empty;
            if (!string.IsNullOrEmpty( categoryIDs ))
            {
                // The shared helper writes C.CategoryID, so the alias is rewritten to PC to match
                // this query's category subquery.
                categoryCondition = ConditionCategoryID( categoryIDs, parameters ).Replace( " C.CategoryID", " PC.CategoryID" );
            }
            
            string departmentCondition = string.Empty;
            if (!string.IsNullOrEmpty( departmentIDs ))
            {
                // Retargets the helper's D alias to PD. A department filter then requires a
                // matching PD row, even though PD is joined with LEFT JOIN.
                departmentCondition = ConditionDepartmentID( departmentIDs, parameters ).Replace( " D.DepartmentID", " PD.DepartmentID" );
            }

            string manufacturerCondition = string.Empty;
            if (!string.IsNullOrEmpty( manufacturerID ))
            {
                manufacturerCondition = " AND Product.Manufacturer = @ManufacturerID ";
                parameters.Add( DataAccess.CreateParameterString( manufacturerID ) );
            }

            // The INNER JOIN on PC requires at least one category under the root, while the
            // locale, meta and price joins may be empty. The price and keyword helpers run in
            // concatenation order, left to right, so their parameters land after the manufacturer
            // value, matching the text.
            string sqlCommand = "SELECT ROW_NUMBER() over ( ORDER BY " +
            sortBy + ") as rownum,  * FROM (  SELECT DISTINCT Product.ProductID, Product.Sku, Product.MinQuantity, Product.MaxQuantity, Product.IsCustomPrice, Product.IsCallForPrice, " +
                    "Product.FreeShippingCost, Product.IsGiftCertificate, Product.UseInventory, Product.IsFixedPrice, Product.DiscountGroupID as ProductDiscountGroupID, " +
                    "PL.Name, PL.UrlName, PP.Price, " +
                    "PP.RetailPrice,PP.WholesalePrice,PP.WholesalePrice2,PP.WholesalePrice3, PP.UseDefaultPrice, " +
                    "PP.UseDefaultRetailPrice, PP.UseDefaultWholeSalePrice, PP.UseDefaultWholeSalePrice2,PP.UseDefaultWholeSalePrice3, " +
                    "PM.MetaKeyword, PM.MetaDescription " +
                    "FROM Product " +
                    "INNER JOIN (SELECT Category.CategoryID, ProductCategory.ProductID FROM Category, ProductCategory " +
                    "WHERE RootID = @RootCategoryID AND Category.CategoryID = ProductCategory.CategoryID) as PC " +
                    "ON Product.ProductID = PC.ProductID " +
                    "LEFT JOIN (SELECT Department.DepartmentID, ProductDepartment.ProductID FROM Department, ProductDepartment " +
                    "WHERE RootID = @RootDepartmentID AND Department.DepartmentID = ProductDepartment.DepartmentID) as PD " +
                    "ON Product.ProductID = PD.ProductID " +
                    "LEFT JOIN (SELECT * FROM ProductLocale WHERE cultureID = @CultureID) as PL " +
                    "ON Product.ProductID = PL.ProductID " +
                    "LEFT JOIN (SELECT * FROM ProductMetaInformation WHERE CultureID = @CultureID1 AND StoreID = @StoreID ) as PM " +
                    "ON Product.ProductID = PM.ProductID " +
                    "LEFT JOIN (SELECT * FROM ProductPrice WHERE StoreID = @StoreID1 ) as PP " +
                    "ON Product.ProductID = PP.ProductID " +
                    "WHERE Product.IsEnabled = @IsEnabled AND Product.IsParentVisible = @IsParentVisible " +
            categoryCondition + departmentCondition + manufacturerCondition +
            ConditionPrice( price1, price2, "PP.", parameters ) + ConditionSearchField( searchTerm, searchFieldList, parameters, searchType ) + ") AS Product";

            // Same paging as the quick search: zero-based startIndex and endIndex become rownum
            // startIndex+1 through endIndex+1.
            string selectCommnd = "with SearchResult as (" + sqlCommand + ") " +
            " select * from SearchResult where rownum between " + ( startIndex + 1 ) + " and " + ( endIndex + 1 ) + ";";

            DataTable table = DataAccess.ExecuteSelect( selectCommnd, DataAccess.ConvertArrayListToDbParameters( parameters ) );

            IList<Product> productsInCategoryWithoutCategoryHierarchy =
                ConvertProductTableToList( culture, table, storeID );
            IList<Product> productsInCategoryWithCategoryHierarchy =
                new List<Product>();

            foreach (Product product in productsInCategoryWithoutCategoryHierarchy)
            {
                if (IsCategoryVisible( product.ProductID, rootCategoryID, storeID, culture ))
                {
                    // Kits are dropped only when isIncludeProductKit is false, and only after the
                    // category visibility check has passed.
                    if (isIncludeProductKit == false)
                    {
                        if (product.IsProductKit == false)
                            productsInCategoryWithCategoryHierarchy.Add( product );
                    }
                    else productsInCategoryWithCategoryHierarchy.Add( product );
                }
            }

            return productsInCategoryWithCategoryHierarchy;
        }

        /// <summary>
        /// Shorter advanced search with no department or manufacturer filter. Prices come from
        /// subquery C, which joins ProductCategory with the store's ProductPrice, and the category
        /// root is tested through D.RootID.
        /// </summary>
        private IList<Product> ExecuteAdvancedSearch( Culture culture,
            string categoryIDs, string searchTerm, string price1, string price2,
                    string[] searchFieldList, string sortBy, string storeID, string rootCategoryID
            , int startIndex, int endIndex, bool isIncludeProductKit, string searchType )
        {
            // Matches @StoreID1, @CultureID, @StoreID2, @CultureID2, @IsEnabled, @IsParentVisible
            // and @RootID in order. The category, price and keyword helpers below then append
            // their values in the order they are concatenated.
            ArrayList parameters = new ArrayList();
            parameters.Add( DataAccess.CreateParameterString( storeID ) );
            parameters.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            parameters.Add( DataAccess.CreateParameterString( storeID ) );
            parameters.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            parameters.Add( DataAccess.CreateParameterBool( true ) );
            parameters.Add( DataAccess.CreateParameterBool( true ) );
            parameters.Add( DataAccess.CreateParameterString( rootCategoryID ) );

            // C is left joined, but the WHERE test on D.RootID discards rows with no category, so
            // every result belongs to a category under rootCategoryID. ConditionCategoryID's
            // C.CategoryID alias matches C here unchanged, and prices are filtered through the
            // "C." prefix.
            string sqlCommand = "SELECT ROW_NUMBER() over ( ORDER BY " +
            sortBy + ") as rownum,  * FROM (SELECT DISTINCT Product.ProductID, Name, ShortDescription, LongDescription, UrlName, " +
                    "    Sku, Model,    ImageSecondary, SumStock, Weight, FixedShippingCost, FreeShippingCost, ShippingCost, Manufacturer, " +
                    "    C.WholesalePrice, C.Price, C.RetailPrice, Keywords, MinQuantity, MaxQuantity, " +
                    "    Product.IsEnabled, " +
                    "    C.WholesalePrice2, C.WholesalePrice3, " +
                    "    C.UseDefaultPrice, C.UseDefaultRetailPrice, C.UseDefaultWholeSalePrice, C.UseDefaultWholeSalePrice2, C.UseDefaultWholeSalePrice3, " +
                    "    IsGiftCertificate, IsFixedPrice, ManufacturerPartNumber, Upc, " +
                    "    Product.DiscountGroupID As ProductDiscountGroupID, " +
                    "    D.DiscountGroupID As CategoryDiscountGroupID, " +
                    "    Product.Other1, Product.Other2, Product.Other3, Product.Other4, Product.Other5, UseInventory, IsAffiliate, IsCallForPrice, Brand, ReturnTime, IsProductKit, " +
                    "    IsDynamicProductKitPrice, IsDynamicProductKitWeight,CreateDate,ViewCount, " +
                    "    IsCustomPrice, DefaultPrice, MinimumPrice, " +
                    "    IsRecurring, RecurringInterval, RecurringIntervalUnit, RecurringNumberOfCycles , " +
                    "   RecurringNumberOfTrialCycles, RecurringTrialAmount, " +
                    "    M.MetaKeyword AS MetaKeyword, M.MetaDescription AS MetaDescription, M.UseDefaultMetaKeyword AS UseDefaultMetaKeyword, M.UseDefaultMetaDescription AS UseDefaultMetaDescription FROM " +
                    "    ((((( (Product LEFT JOIN ProductLocale L ON Product.ProductID = L.ProductID) " +
                    "    LEFT JOIN (SELECT PC.ProductID, CategoryID, SortOrder, StoreID, Price, RetailPrice, " +
                    "    WholesalePrice, WholesalePrice2, WholesalePrice3, " +
                    "    UseDefaultPrice, UseDefaultRetailPrice, UseDefaultWholeSalePrice, UseDefaultWholeSalePrice2, UseDefaultWholeSalePrice3 " +
                    "    FROM (Productcategory PC INNER JOIN (SELECT * FROM ProductPrice WHERE StoreID = @StoreID1 ) as PP " +
                    "    ON PC.ProductID = PP.ProductID )) AS C ON Product.ProductID = C.ProductID ) " +
                    "    INNER JOIN ( SELECT ProductID, SUM( Stock ) AS SumStock FROM ProductStock " +
                    "    GROUP BY ProductID ) AS S ON Product.ProductID = S.ProductID ) " +
                    "    LEFT JOIN Category D ON C.CategoryID = D.CategoryID ) " +
                    "    LEFT JOIN ProductRecurring E ON E.ProductID = Product.ProductID) " +
                    "    LEFT JOIN ProductCustomPrice CP ON Product.ProductID = CP.ProductID) " +
                    "    LEFT JOIN (SELECT * FROM ProductMetaInformation AS N " +
                    "    WHERE N.CultureID = @CultureID AND N.StoreID = @StoreID2) AS M ON Product.ProductID = M.ProductID WHERE L.CultureID = @CultureID2 AND Product.IsEnabled = @IsEnabled AND IsParentVisible = @IsParentVisible AND D.RootID = @RootID " +
                    ConditionCategoryID( categoryIDs, parameters )
                    + ConditionPrice( price1, price2, "C.", parameters ) + ConditionSearchField( searchTerm, searchFieldList, parameters, searchType) + ") AS Product";

            // The page window is again rownum startIndex+1 through endIndex+1, taken before the
            // visibility and kit filters below.
            string selectCommnd = "with SearchResult as ("+ sqlCommand + ") "+
            " select * from SearchResult where rownum between "+ (startIndex+1) + " and " + (endIndex+1) +";";  

            DataTable table = DataAccess.ExecuteSelect( selectCommnd, DataAccess.ConvertArrayListToDbParameters( parameters ) );

            IList<Product> productsInCategoryWithoutCategoryHierarchy =
                ConvertProductTableToList( culture, table, storeID );
            IList<Product> productsInCategoryWithCategoryHierarchy =
                new List<Product>();

            // A product is kept only if IsCategoryVisible accepts it for this root and store. Kits
            // are then removed unless isIncludeProductKit is true.
            foreach (Product product in productsInCategoryWithoutCategoryHierarchy)
            {
                if (IsCategoryVisible( product.ProductID, rootCategoryID, storeID, culture ))
                {
                    if (isIncludeProductKit == false)
                    {
                        if (product.IsProductKit == false)
                            productsInCategoryWithCategoryHierarchy.Add( product );
                    }
                    else productsInCategoryWithCategoryHierarchy.Add( product );
                }
            }

            return productsInCategoryWithCategoryHierarchy;
        }

        #endregion
    }
}
