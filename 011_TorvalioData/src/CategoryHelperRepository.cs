/*
 * Builds and runs SQL for one hierarchical table whose name is passed to the constructor, together
 * with its "<name>Locale" text table and its "Product<name>" link table. Results come back as
 * DataTables, counts, ID lists or a dictionary. Each command is assembled as a string around
 * _tableName. The field lists built in the constructor keep the column sets of the item queries
 * the same. Private helpers turn a sort text into a checked ORDER BY clause, turn ID arrays into
 * OR lists of numbered placeholders, and add specification and price conditions. Public methods
 * collect values in the order of those placeholders and pass text and values to DataAccess; paged
 * queries number rows with ROW_NUMBER in a CTE and keep a zero-based, inclusive range.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Text;
using Torvalio.Domain;
using Torvalio.DataAccessLib;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.DataAccess.Implementation;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Domain.Products;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    /// <summary>
    /// One instance serves one table family, so the same class can back two trees that share a
    /// schema shape, such as the Category and Department tables that
    /// GetProductIDListByCategoryDepartment names directly. No state changes after construction:
    /// every field is set in the constructor and only read afterwards.
    /// </summary>
    public class CategoryHelperRepository : ICategoryHelperRepository
    {
        /// <summary>
        /// Base name that every table and column name here is built from. With "Category" the code
        /// reads Category, CategoryLocale and ProductCategory, and the columns CategoryID,
        /// ParentCategoryID and CategoryListLayoutPath.
        /// </summary>
        private string _tableName;

        private string AllFields;
        /// <summary>
        /// Column list for GetLocales, which reads the locale table alone, so the ID column needs
        /// no table prefix here.
        /// </summary>
        private string AllLocaleFields;
        /// <summary>
        /// Column list shared by the item queries that join the main table to its locale rows under
        /// the alias L; its ID and IsEnabled columns carry the table prefix.
        /// </summary>
        private string AllFieldsWithLocale;

        /// <summary>
        /// Keeps URL names in the locale table; it is built once in the constructor and used only
        /// by RefreshUrlName.
        /// </summary>
        private UrlNameAccessHelper _urlNameHelper;


        /// <summary>
        /// Qualifies the table's own ID column for the search methods. The locale alias L also
        /// carries a "&lt;name&gt;ID" column, so a bare name would be ambiguous in the join. With
        /// table "Category", "categoryid" becomes "Category.CategoryID"; any other name, such as
        /// "Name", is returned unchanged.
        /// </summary>
        private string ConvertFieldName( string fieldName )
        {
            string fieldNameOfLowerCase = _tableName.ToLower() + "id";

            if( fieldName.ToLower() == fieldNameOfLowerCase )
                return _tableName + "." + _tableName + "ID";
            else
                return fieldName;
        }


        /// <summary>
        /// Checks sort text before it is pasted into ORDER BY, since it cannot be passed as a
        /// parameter. Each comma-separated item must be a column reference, optionally followed by
        /// ASC or DESC. Example: "Name DESC, SortOrder" passes; "Name;" fails on the semicolon;
        /// "Name," fails because the empty item after the comma has no parts.
        /// </summary>
        private static bool IsValidSortExpression( string sortBy )
        {
            foreach ( string item in sortBy.Split( ',' ) )
            {
                // A null separator array makes Split break on whitespace, and RemoveEmptyEntries
                // drops runs of spaces. So "  Price   desc " gives two parts, while "[Unit Price]"
                // gives "[Unit" and "Price]" and is rejected because the second part is not a
                // direction.
                string[] parts = item.Split( (char[]) null, StringSplitOptions.RemoveEmptyEntries );
                if ( parts.Length == 0 || parts.Length > 2 )
                    return false;

                foreach ( char c in parts[0] )
                {
                    // Only letters, digits, underscore, dot and square brackets are allowed. The
                    // dot allows "Product.ProductID" and the brackets allow "[Price]". Quotes,
                    // parentheses, semicolons and dashes cause rejection. char.IsLetterOrDigit
                    // also accepts non-Latin letters.
                    if ( !char.IsLetterOrDigit( c ) && c != '_' && c != '.' && c != '[' && c != ']' )
                        return false;
                }

                // The direction is compared case-insensitively, so "asc", "Desc" and "DESC" are
                // all accepted; any other second word makes the whole expression invalid.
                if ( parts.Length == 2 &&
                    !parts[1].Equals( "ASC", StringComparison.OrdinalIgnoreCase ) &&
                    !parts[1].Equals( "DESC", StringComparison.OrdinalIgnoreCase ) )
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the ORDER BY clause for queries that join the main table to its locale alias L.
        /// Only the first column of a multi-column sort gets a table prefix, because the prefix is
        /// chosen from how the trimmed text starts.
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            string fieldNameOfLowerCase = _tableName.ToLower() + "id";

            // Table "Category": null or blank gives "" and no ordering; "CategoryID DESC" gives
            // "ORDER BY Category.CategoryID DESC "; "Name" gives "ORDER BY L.Name "; "SortOrder"
            // falls through unprefixed. Validation runs before any branch, so an invalid text
            // throws ArgumentException even when it starts with a known column name.
            if( sortBy == null || sortBy.Trim() == "")
                return "";
            else if ( !IsValidSortExpression( sortBy ) )
                throw new ArgumentException( "Invalid sort expression.", "sortBy" );
            else if ( sortBy.Trim().ToLower().StartsWith( fieldNameOfLowerCase ) )
                return "ORDER BY " + _tableName+"." + sortBy.Trim() + " ";
            else if ( sortBy.Trim().ToLower().StartsWith( "name" ) )
                return "ORDER BY L." + sortBy.Trim() + " ";
            else
                return "ORDER BY " + sortBy + " ";
        }

        /// <summary>
        /// Variant for the paged product queries. There, Name is a plain column of the selected
        /// rows and SortOrder is qualified with C. The callers pass "Product.ProductID" when sortBy
        /// is blank. That text passes validation and matches no prefix, so it becomes "ORDER BY
        /// Product.ProductID ".
        /// </summary>
        private string CreateSortByTextGetByCategoryDepartment( string sortBy )
        {
            string fieldNameOfLowerCase = _tableName.ToLower() + "id";

            // Table "Category": "Name DESC" gives "ORDER BY Name DESC " with no alias, "sortorder"
            // gives "ORDER BY C.sortorder ", and "CategoryID" gives "ORDER BY Category.CategoryID
            // ". The blank case returns "", which the callers avoid by substituting the product ID
            // first.
            if ( sortBy == null || sortBy.Trim() == "" )
                return "";
            else if ( !IsValidSortExpression( sortBy ) )
                throw new ArgumentException( "Invalid sort expression.", "sortBy" );
            else if ( sortBy.Trim().ToLower().StartsWith( fieldNameOfLowerCase ) )
                return "ORDER BY " + _tableName + "." + sortBy.Trim() + " ";
            else if ( sortBy.Trim().ToLower().StartsWith( "name" ) )
                return "ORDER BY " + sortBy.Trim() + " ";
            else if ( sortBy.Trim().ToLower().StartsWith( "sortorder" ) )
                return "ORDER BY C." + sortBy.Trim() + " ";
            else
                return "ORDER BY " + sortBy + " ";
        }

        /// <summary>
        /// Variant for the unpaged product lists. It maps the product ID, name, link-table sort
        /// order and store price to the aliases Product, L, C and PP used by those queries. Each
        /// result starts with a space, so it can be appended right after a filter clause.
        /// </summary>
        private string CreateSortByTextForProduct( string sortBy )
        {
            // "Price DESC" gives " ORDER BY PP.Price DESC "; "ProductID" gives " ORDER BY
            // Product.ProductID "; "Weight" falls to the last branch and is returned without a
            // trailing space, which is harmless because callers append "; " after it.
            if ( sortBy == null || sortBy.Trim() == "" )
                return "";
            else if ( !IsValidSortExpression( sortBy ) )
                throw new ArgumentException( "Invalid sort expression.", "sortBy" );
            else if ( sortBy.Trim().ToLower().StartsWith( "productid" ) )
                return " ORDER BY Product." + sortBy.Trim() + " ";
            else if ( sortBy.Trim().ToLower().StartsWith( "name" ) )
                return " ORDER BY L." + sortBy.Trim() + " ";
            else if ( sortBy.Trim().ToLower().StartsWith( "sortorder" ) )
                return " ORDER BY C." + sortBy.Trim() + " ";
            else if ( sortBy.Trim().ToLower().StartsWith( "price" ) )
                return " ORDER BY PP." + sortBy.Trim() + " ";
            else
                return " ORDER BY " + sortBy;
        }

        private string GetCultureID( Culture culture )
        {
            return culture.CultureID;
        }

        /// <summary>
        /// Removes every translation row of one item. Delete calls it inside its transaction scope,
        /// after the main row is gone.
        /// </summary>
        private void DeleteLocales( string ID )
        {
            string cmdText = "DELETE FROM " + _tableName + "Locale WHERE " + _tableName + "ID = @ID; ";

            DbParameter[] parameterArray =
			{
				DataAccess.CreateParameterString( ID )
			};
            DataAccess.ExecuteNonQuery( cmdText, parameterArray );
        }

        /// <summary>
        /// Returns the product query for one linked item that the affiliate overload of
        /// GetByCategoryDepartmentID extends. Its text ends inside the WHERE clause with no ORDER
        /// BY and no terminator, so the caller can append more AND conditions and a sort.
        /// </summary>
        private String GenerateQueryStringGetByCategoryDepartmentID(BoolFilter isEnabled)
        {
            String cmdText;

            // Product rows without ProductStock rows, or without a ProductPrice row for @StoreID1,
            // drop out because those joins are INNER. Locale, link, item, recurring and meta joins
            // are LEFT, but "WHERE C.<name>ID = @ID" still keeps only products linked to the item.
            // The locale subquery filters by culture before joining, so a product with no text in
            // that culture keeps NULL names instead of vanishing.
            cmdText =
                "SELECT DISTINCT Product.ProductID, Name, ShortDescription, LongDescription, UrlName, Sku, " +
                "    Model, ImageSecondary, SumStock, Weight, FixedShippingCost, FreeShippingCost, " +
                "    ShippingCost, Manufacturer, Keywords, PP.Price, " +
				"    IsTodaySpecial, IsDownloadable, DownloadPath, Product.IsEnabled, " +
				"    RelatedProducts, MerchantRating, " +
                "    Product.DiscountGroupID As ProductDiscountGroupID, " +
                "    D.DiscountGroupID As " + _tableName + "DiscountGroupID, " +
				"    IsGiftCertificate, IsFixedPrice, ManufacturerPartNumber, Upc, TaxClassID, " +
                "    Product.Other1, Product.Other2, Product.Other3, Product.Other4, Product.Other5, UseInventory, " +
                "    ProductDetailsLayoutPath, IsAffiliate, IsCustomPrice, IsCallForPrice, Brand, IsProductKit, " +
                "    IsRecurring, RecurringInterval, RecurringIntervalUnit, RecurringNumberOfCycles," +
                "    RecurringNumberOfTrialCycles, RecurringTrialAmount, " +
                "    C.SortOrder " +
                "    FROM " +
                "    ((((( " +
                "    (Product INNER JOIN (SELECT ProductID, SUM( Stock ) AS SumStock " +
                "    FROM ProductStock GROUP BY ProductID ) AS S ON Product.ProductID = S.ProductID ) " +
                "    LEFT JOIN " +
                "        (SELECT * FROM ProductLocale WHERE CultureID = @CultureID) AS L " +
                "     ON Product.ProductID = L.ProductID) " +
                "    INNER JOIN (SELECT * FROM ProductPrice WHERE StoreID = @StoreID1 ) as PP ON Product.ProductID = PP.ProductID) " +
                "    LEFT JOIN Product" + _tableName + " C ON Product.ProductID = C.ProductID ) " +
                "    LEFT JOIN " + _tableName + " D ON C." + _tableName + "ID = D." + _tableName + "ID ) " +
                "    LEFT JOIN ProductRecurring E ON E.ProductID = Product.ProductID ) " +
                "    LEFT JOIN (SELECT * FROM ProductMetaInformation WHERE CultureID = @Culture2 AND StoreID = @StoreID) M ON Product.ProductID = M.ProductID WHERE C." + _tableName + "ID = @ID " +				
                FlagFilterHelper.CreateFlagFilterWithAnd(
                "Product.IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) );
    
            // Placeholders appear in the order @CultureID, @StoreID1, @Culture2, @StoreID, @ID,
            // and the caller supplies values in that same order.
            return cmdText;
        }


		/// <summary>
		/// tableName fixes every SQL name this instance uses. It is pasted into command text
		/// unescaped, so it must be a plain identifier that exists with its Locale and Product link
		/// tables.
		/// </summary>
		public CategoryHelperRepository( string tableName )
		{
			_tableName = tableName;

            // The helper is told the locale table and its key column, so URL names are kept per
            // locale row of this table.
            _urlNameHelper = new UrlNameAccessHelper( _tableName + "Locale", _tableName + "ID" );

			AllFields =
				_tableName + "." + _tableName + "ID, ImageFile, Parent" + _tableName + "ID, " +
				_tableName + ".IsEnabled, SortOrder, DiscountGroupID, Other1, Other2, Other3, Other4, Other5, IsAnchor, IsShowNewArrival, NewArrivalAmount, " +
                _tableName + "ListLayoutPath, ProductListLayoutPath, RootID ";

            AllLocaleFields = _tableName + "ID, CultureID, Name, Description, MetaKeyword, MetaDescription, ImageAlt, ImageTitle, UrlName ";

			// Each list ends with a space because several queries append "FROM" directly after it,
			// as in "SELECT " + AllFieldsWithLocale + "FROM ".
			AllFieldsWithLocale =
				_tableName + "." + _tableName + "ID, Name, Description, ImageFile, Parent" + _tableName + "ID, UrlName, " +
                _tableName  + ".IsEnabled, SortOrder, DiscountGroupID, Other1, Other2, Other3, Other4, Other5, IsAnchor, IsShowNewArrival, NewArrivalAmount, " +
                _tableName + "ListLayoutPath, ProductListLayoutPath, RootID, MetaKeyword, MetaDescription, ImageAlt, ImageTitle ";
		}
        
        /// <summary>
        /// Removes one item and all of its locale rows together. Child items and product links are
        /// not touched here.
        /// </summary>
        public void Delete( string ID )
        {
            // This will delete row in Category and CategoryLocales

            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                string cmdText = "DELETE FROM " + _tableName + " WHERE " + _tableName + "ID = @ID; ";

                DbParameter[] parameterArray =
				{
					DataAccess.CreateParameterString( ID )
				};
                DataAccess.ExecuteNonQuery( cmdText, parameterArray );

                DeleteLocales( ID );

                // Complete runs only if both deletes return without an exception; a throw skips it
                // and leaves the scope to be disposed uncommitted.
                scope.Complete();
            }
        }

        /// <summary>
        /// Removes one culture's translation rows for every item of the table at once, leaving the
        /// main rows and other cultures' text in place.
        /// </summary>
        public void DeleteLocalesByCultureID( string cultureID )
        {
            string cmdText = "DELETE FROM " + _tableName + "Locale WHERE CultureID = @CultureID ;";

            DbParameter[] parameterArray =
			{
				DataAccess.CreateParameterString( cultureID )
			};

            DataAccess.ExecuteNonQuery( cmdText, parameterArray );
        }

        /// <summary>
        /// Numbers the given IDs in array order starting at 1. ["7","3","9"] stores SortOrder 1 for
        /// 7, 2 for 3 and 3 for 9. Each UPDATE runs as its own statement with no scope around them.
        /// An empty array changes nothing, and a repeated ID keeps its last position.
        /// </summary>
        public void UpdateSortOrder( string[] sortedIDs )
        {
            int sortOrder = 0;

            foreach ( string ID in sortedIDs )
            {
                // Incrementing before building the statement is what makes the first ID get 1
                // rather than 0.
                sortOrder++;
                string cmdText = "UPDATE " + _tableName + " SET SortOrder = @SortOrder WHERE " +
                    _tableName + "ID = @ID;";

                DbParameter[] parameterArray =
				{
					DataAccess.CreateParameterString( sortOrder.ToString() ),
					DataAccess.CreateParameterString( ID )
				};

                DataAccess.ExecuteNonQuery( cmdText, parameterArray );
            }
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            // "WHERE 0 = 1" matches no row, so the query returns only the column layout of the
            // joined tables, which is what the schema list is built from.
            string cmdText =
                "SELECT " + _tableName + "." + _tableName + "ID, Name, Description, ImageFile, Parent" + _tableName + "ID, " +
                "UrlName, " +
                "IsEnabled,  Other1, Other2, Other3, Other4, Other5, " +
                "MetaKeyword, MetaDescription, ImageAlt, ImageTitle, IsAnchor " +
				"FROM " + _tableName + " LEFT JOIN " + _tableName + "Locale L " +
                "    ON " + _tableName + "." + _tableName + "ID = L." + _tableName + "ID WHERE 0 = 1; ";

            DataTable table = DataAccess.ExecuteSelect( cmdText );
            // The result column is named after the selected "<name>.<name>ID" field without its
            // prefix, so it is found as "<name>ID" and marked as the single key column.
            DataColumn[] keys = new DataColumn[1];
            keys[0] = table.Columns[ _tableName + "ID" ];
            table.PrimaryKey = keys;

            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }

        /// <summary>
        /// An item is a leaf when no row names it as its parent. For a parent with two children,
        /// COUNT(*) is 2 and the result is false.
        /// </summary>
        public bool IsLeaf( string parentID )
        {
            string cmdText =
                "SELECT COUNT(*) FROM " + _tableName + " WHERE Parent" + _tableName + "ID = @ParentID; ";

            DbParameter[] parameterArray =
			{
				DataAccess.CreateParameterString( parentID )
			};

            string count = DataAccess.ExecuteScalar( cmdText, parameterArray );
            return int.Parse( count ) == 0;
        }

        /// <summary>
        /// Negation of IsLeaf using the same count: true as soon as one row has this parent ID.
        /// </summary>
        public bool IsNotLeaf( string parentID )
        {
            string cmdText =
                "SELECT COUNT(*) FROM " + _tableName + " WHERE Parent" + _tableName + "ID = @ParentID; ";

            DbParameter[] parameterArray =
			{
				DataAccess.CreateParameterString( parentID )
			};

            string count = DataAccess.ExecuteScalar( cmdText, parameterArray );
            return int.Parse( count ) > 0;
        }

        /// <summary>
        /// Finds the parent by URL name instead of ID. Each item is joined to its parent row P and
        /// then to P's locale rows with that UrlName. Rows are counted once per matching parent
        /// locale row, across all cultures, so any count above zero means the named item has
        /// children.
        /// </summary>
        public bool IsUrlNameNotLeaf( string parentUrlName )
        {
            string cmdText =
                "SELECT COUNT(*) FROM (" + _tableName + " " +
                        "INNER JOIN " + _tableName + " AS P " +
                            "ON " + _tableName + ".Parent" + _tableName + "ID = P." + _tableName + "ID)  " +
                        "INNER JOIN " + _tableName + "Locale L " +
                            "ON P." + _tableName + "ID = L." + _tableName + "ID " +
                            "WHERE L.UrlName = @ParentName; ";

            DbParameter[] parameterArray =
			{
				DataAccess.CreateParameterString( parentUrlName )
			};

            string count = DataAccess.ExecuteScalar( cmdText, parameterArray );
            return int.Parse( count ) > 0;
        }

        /// <summary>
        /// Blank names are skipped, so an existing URL name is kept when no name is given.
        /// </summary>
        public void RefreshUrlName( string ID, string name )
        {
            if ( !string.IsNullOrEmpty( name ) )
                _urlNameHelper.UpdateUrlName( ID, name );
        }

        /// <summary>
        /// Reports whether any item of this table points at the discount group. All matching rows
        /// are loaded only to check that there is at least one.
        /// </summary>
        public bool HasItInDiscountGroup( string discountgroupID )
        {
            string cmdText =
                "SELECT * FROM " + _tableName + " WHERE DiscountGroupID = @DiscountGroupID;";


            DataTable dt;

            DbParameter[] parameterArray =
			{
				DataAccess.CreateParameterString( discountgroupID )
			};
            dt = DataAccess.ExecuteSelect( cmdText, parameterArray );

            if ( dt.Rows.Count == 0 )
                return false;
            else
                return true;
        }
        #region Get for category   


        /// <summary>
        /// Returns the item with its text in one culture. The culture filter sits inside the joined
        /// subquery, so an item with no translation still comes back with NULL text columns.
        /// Filtering on CultureID in the outer WHERE would drop it.
        /// </summary>
        public DataTable GetOne( Culture culture, string categoryID )
        {
            DataTable dt;

            string cmdText =
               "SELECT " + AllFieldsWithLocale + 
                "FROM " + _tableName + " LEFT JOIN \n" +
                "       (SELECT * FROM " + _tableName + "Locale WHERE CultureID = @CultureID) AS L \n" +
                "         ON " + _tableName + "." + _tableName + "ID = L." + _tableName + "ID WHERE " +
                _tableName + "." + _tableName + "ID = @ID; ";

            DbParameter[] parameterArray =
			{
				DataAccess.CreateParameterString( culture.CultureID ),
				DataAccess.CreateParameterString( categoryID )
			};

            dt = DataAccess.ExecuteSelect( cmdText, parameterArray );
            return dt;
        }

        /// <summary>
        /// UrlName comes from the culture-filtered locale rows, so the URL name must belong to this
        /// culture's text; a name stored only under another culture returns no rows.
        /// </summary>
        public DataTable GetOneByUrlName( Culture culture, string urlName )
        {
            DataTable dt;

            string cmdText =
                "SELECT " + AllFieldsWithLocale + " FROM " + _tableName + " LEFT JOIN \n" +
                "       (SELECT * FROM " + _tableName + "Locale WHERE CultureID = @CultureID) AS L \n" +
                "         ON " + _tableName + "." + _tableName + "ID = L." + _tableName + "ID WHERE UrlName = @UrlName; ";

            DbParameter[] parameterArray =
			{
				DataAccess.CreateParameterString( culture.CultureID ),
				DataAccess.CreateParameterString( urlName )
			};

            dt = DataAccess.ExecuteSelect( cmdText, parameterArray );
            return dt;
        }

        public DataTable GetByParentID( Culture culture, string parentID, string sortBy, BoolFilter isEnabled )
        {
            DataTable dt;

            string cmdText =
                "SELECT " + AllFieldsWithLocale + " FROM " + _tableName + " LEFT JOIN " +
                "      (SELECT * FROM " + _tableName + "Locale WHERE CultureID = @CultureID) AS L " +
                "ON " + _tableName + "." + _tableName + "ID = L." + _tableName + "ID WHERE Parent" +
                _tableName + "ID = @ParentCategoryID " +                
                FlagFilterHelper.CreateFlagFilterWithAnd( "IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
                CreateSortByText( sortBy ) + "; ";

            // Values follow the placeholders in text order: @CultureID in the locale subquery,
            // then @ParentCategoryID.
            DbParameter[] parameterArray =
			{
				DataAccess.CreateParameterString( GetCultureID( culture ) ),
				DataAccess.CreateParameterString( parentID )
			};

            dt = DataAccess.ExecuteSelect( cmdText, parameterArray );
            return dt;
        }

        /// <summary>
        /// Same as GetByParentID but also restricted to one root; values follow the placeholder
        /// order culture, parent, root.
        /// </summary>
        public DataTable GetByParentIDAndRootID( Culture culture, string parentID, string rootID, string sortBy, BoolFilter isEnabled )
        {
            DataTable dt;

            string cmdText =
                "SELECT " + AllFieldsWithLocale + " FROM " + _tableName + " LEFT JOIN " +
                "      (SELECT * FROM " + _tableName + "Locale WHERE CultureID = @CultureID) AS L " +
                "ON " + _tableName + "." + _tableName + "ID = L." + _tableName + "ID WHERE Parent" +
                _tableName + "ID = @ParentCategoryID AND RootID = @RootID " +
                FlagFilterHelper.CreateFlagFilterWithAnd( "IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
                CreateSortByText( sortBy ) + "; ";


            DbParameter[] parameterArray =
			{
				DataAccess.CreateParameterString( GetCultureID( culture ) ),
				DataAccess.CreateParameterString( parentID ),
                DataAccess.CreateParameterString( rootID )
			};
            dt = DataAccess.ExecuteSelect( cmdText, parameterArray );
            return dt;
        }

        /// <summary>
        /// All items below one root in the given culture, at any depth, since the match is on the
        /// RootID column rather than on the parent link.
        /// </summary>
        public DataTable GetByRootID( Culture culture, string rootID, string sortBy, BoolFilter isEnabled )
        {
            DataTable dt;
            string cmdText =
                "SELECT " + AllFieldsWithLocale + " FROM " + _tableName + " LEFT JOIN " +
                "      (SELECT * FROM " + _tableName + "Locale WHERE CultureID = @CultureID) AS L " +
                "ON " + _tableName + "." + _tableName + "ID = L." + _tableName + "ID WHERE RootID = @RootID " +
                FlagFilterHelper.CreateFlagFilterWithAnd( "IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +

                CreateSortByText( sortBy ) + "; ";

            DbParameter[] parameterArray =
			{
				DataAccess.CreateParameterString( GetCultureID( culture ) ),
				DataAccess.CreateParameterString( rootID )
			};
            dt = DataAccess.ExecuteSelect( cmdText, parameterArray );
            return dt;
        }

        /// <summary>
        /// Keeps items under the root whose ID never appears as another row's parent ID, so only
        /// items without children are returned. GROUP BY makes the subquery list each parent ID
        /// once.
        /// </summary>
        public DataTable GetByRootIDLeafOnly( Culture culture, string rootID, string sortBy,
            BoolFilter isEnabled )
        {
            DataTable dt;

            string cmdText = "SELECT " + AllFieldsWithLocale + " FROM " +
                _tableName + " LEFT JOIN " +
                "      (SELECT * FROM " + _tableName + "Locale WHERE CultureID = @CultureID) AS L " +
                "ON " + _tableName + "." + _tableName + "ID = L." + _tableName + "ID " +
                "WHERE RootID = @RootID AND "+_tableName+"."+_tableName+"ID NOT IN (SELECT C.Parent" + _tableName + "ID AS " + _tableName + "ID FROM " +
                _tableName + " AS C Group by C.Parent" + _tableName + "ID)" +
                FlagFilterHelper.CreateFlagFilterWithAnd( "IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
                CreateSortByText( sortBy ) + "; ";

            DbParameter[] parameterArray =
			{
				DataAccess.CreateParameterString( GetCultureID( culture ) ),
				DataAccess.CreateParameterString( rootID )
			};
            dt = DataAccess.ExecuteSelect( cmdText, parameterArray );
            return dt;
        }

        /// <summary>
        /// Opposite of GetByRootIDLeafOnly: IN keeps only items that are the parent of at least one
        /// row, so leaves are excluded.
        /// </summary>
        public DataTable GetByRootIDNotLeaf( Culture culture, string rootID, string sortBy,
            BoolFilter isEnabled )
        {
            DataTable dt;

            string cmdText = "SELECT " + AllFieldsWithLocale + " FROM " +
                _tableName + " LEFT JOIN " +
                "      (SELECT * FROM " + _tableName + "Locale WHERE CultureID = @CultureID) AS L " +
                "ON " + _tableName + "." + _tableName + "ID = L." + _tableName + "ID " +
                "WHERE RootID = @RootID AND "+_tableName+"."+_tableName+"ID IN (SELECT C.Parent" + _tableName + "ID AS " + _tableName + "ID FROM " +
                _tableName + " AS C Group by C.Parent" + _tableName + "ID)" +
                FlagFilterHelper.CreateFlagFilterWithAnd( "IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
                CreateSortByText( sortBy ) + "; ";

            DbParameter[] parameterArray =
			{
				DataAccess.CreateParameterString( GetCultureID( culture ) ),
				DataAccess.CreateParameterString( rootID )
			};
            dt = DataAccess.ExecuteSelect( cmdText, parameterArray );
            return dt;
        }

        /// <summary>
        /// Excludes items that have any row in the product link table, so only items under the root
        /// with no products linked directly are returned.
        /// </summary>
        public DataTable GetByRootIDNoProduct( Culture culture, string rootID, string sortBy,
            BoolFilter isEnabled )
        {
            DataTable dt;

            String cmdText = "SELECT " + AllFieldsWithLocale + " FROM " +
                _tableName + " LEFT JOIN " +
                "      (SELECT * FROM " + _tableName + "Locale WHERE CultureID = @CultureID) AS L " +
                "ON " + _tableName + "." + _tableName + "ID = L." + _tableName + "ID " +
                "WHERE RootID = @RootID AND " + _tableName + "." + _tableName + "ID NOT IN (SELECT distinct C." + _tableName + "ID AS " + _tableName + "ID FROM Product" +
                _tableName + " AS C) " +
                FlagFilterHelper.CreateFlagFilterWithAnd( "IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
                CreateSortByText( sortBy ) + "; ";

            DbParameter[] parameterArray =
			{
				DataAccess.CreateParameterString( GetCultureID( culture ) ),
				DataAccess.CreateParameterString( rootID )
			};
            dt = DataAccess.ExecuteSelect( cmdText, parameterArray );
            return dt;
        }

        /// <summary>
        /// RootID = 0 marks a top-level item, so this returns the tree roots; only the culture
        /// value is needed.
        /// </summary>
        public DataTable GetRootCategory( Culture culture, string sortBy, BoolFilter isEnabled )
        {
            DataTable dt;

            string cmdText =
                "SELECT " + AllFieldsWithLocale + " FROM " + _tableName + " LEFT JOIN " +
                "      (SELECT * FROM " + _tableName + "Locale WHERE CultureID = @CultureID) AS L " +
                "ON " + _tableName + "." + _tableName + "ID = L." + _tableName +
                "ID WHERE RootID = 0 " +

                 FlagFilterHelper.CreateFlagFilterWithAnd( "IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +

                 CreateSortByText( sortBy ) + "; ";
            DbParameter[] parameterArray =
			{
				DataAccess.CreateParameterString( GetCultureID( culture ) )
			};
            dt = DataAccess.ExecuteSelect( cmdText, parameterArray );
            return dt;
        }

       

        /// <summary>
        /// Pages the children of the item whose locale row has the given URL name. The INNER JOIN
        /// to the locale table keeps only children with text in the requested culture. The derived
        /// table is aliased Product even though it holds item rows.
        /// </summary>
        public DataTable GetByParentUrlName( Culture culture, string parentName, string sortBy, BoolFilter isEnabled, int startIndex, int endIndex )
        {
            DataTable dt;

            // ROW_NUMBER needs an ORDER BY, so a blank sort falls back to the ID column instead of
            // the empty text CreateSortByText returns.
            string sortByText = CreateSortByText( sortBy );
            if ( sortByText == "" )
                sortByText = "ORDER BY " + _tableName + "ID ";

            // ROW_NUMBER numbers the rows in the requested sort order, and the outer query keeps a
            // zero-based page. startIndex 0 and endIndex 9 select rownum 1 to 10, both ends
            // included. When sortBy is empty, the rows are numbered by the ID column.
            String innerCommandText = "SELECT ROW_NUMBER() over ( "+ sortByText + ") as rownum, * FROM "+
                                        "( SELECT DISTINCT C.*, CultureID, Name, Description, ImageAlt, ImageTitle, MetaKeyword, MetaDescription, UrlName FROM "+_tableName+" C INNER JOIN " +_tableName + "Locale L " +
                                        "ON C." + _tableName + "ID = L." + _tableName + "ID WHERE Parent" + _tableName + "ID = " +
                                        "( SELECT " + _tableName + "ID FROM " + _tableName + "Locale WHERE UrlName = @ParentName) AND CultureID = @CultureID " +
                                        FlagFilterHelper.CreateFlagFilterWithAnd( "C.IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) + ") AS Product";
            // The row range is pasted in as integers, so no parameter is needed for it; values
            // follow the placeholders @ParentName then @CultureID.
            String cmdText =
               "with SearchResult as (" + innerCommandText + ")"+
                " select * from SearchResult where rownum between " + (startIndex + 1) + " and " + (endIndex + 1) + ";";




            DbParameter[] parameterArray =
			{
				DataAccess.CreateParameterString( parentName ),
                DataAccess.CreateParameterString( culture.CultureID )
			};
            dt = DataAccess.ExecuteSelect( cmdText, parameterArray );

            return dt;
        }

        /// <summary>
        /// Counts the same rows that GetByParentUrlName pages over: same joins and filters, and
        /// ROW_NUMBER is ordered by SortOrder only to satisfy its syntax. The count does not depend
        /// on sortBy.
        /// </summary>
        public int GetCountByParentUrlName( Culture culture, string parentName, string sortBy, BoolFilter isEnabled )
        {
            string innerCommandText = "SELECT ROW_NUMBER() over ( ORDER BY SortOrder ) as rownum, * FROM "+
                                        "( SELECT DISTINCT C.*, CultureID, Name, Description, ImageAlt, ImageTitle, MetaKeyword, MetaDescription, UrlName FROM "+_tableName+" C INNER JOIN " +_tableName + "Locale L " +
                                        "ON C." + _tableName + "ID = L." + _tableName + "ID WHERE Parent" + _tableName + "ID = " +
                                        "( SELECT " + _tableName + "ID FROM " + _tableName + "Locale WHERE UrlName = @ParentName) AND CultureID = @CultureID  " +
                                        FlagFilterHelper.CreateFlagFilterWithAnd( "C.IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) + " ) AS Product" ;

            string cmdText =
                "with SearchResult as (" + innerCommandText + ")" +
                "  select COUNT(rownum) from SearchResult";

            string count;
            DbParameter[] parameterArray =
			{
				DataAccess.CreateParameterString( parentName ),
                DataAccess.CreateParameterString( culture.CultureID )
			};
            count = DataAccess.ExecuteScalar( cmdText, parameterArray );
            return Convert.ToInt32( count );
        }
        #endregion

        #region Get for CategoryDepartment

        /// <summary>
        /// Reads the ProductID column of each row as text, in row order; an empty table gives an
        /// empty list.
        /// </summary>
        private IList<String> ConvertProductIDTableToList( DataTable table )
        {
            IList<String> result = new List<String>();
            foreach ( DataRow row in table.Rows )
                result.Add( row["ProductID"].ToString() );
            return result;
        }

        /// <summary>
        /// Returns the distinct IDs of products linked to any of the given categories and, when
        /// departments are also given, to any of those departments. Category and Department are
        /// named directly here, while the ID conditions come from CreateCategoryDepartmentQuery
        /// with the prefix "D.".
        /// </summary>
        public IList<String> GetProductIDListByCategoryDepartment( string[] categoryIDs, string[] departmentIDs, string manufacturerID, BoolFilter isEnabled, String storeID )
        {
            ArrayList paramList = new ArrayList();

            // Category values come first and department values next, matching @ID0..@IDn and then
            // @DepID0..@DepIDn in the WHERE text built below.
            for ( int i = 0; i <= categoryIDs.Length - 1; i++ )
            {
                paramList.Add( DataAccess.CreateParameterString(categoryIDs[i] ));
            }

            for ( int i = 0; i <= departmentIDs.Length - 1; i++ )
            {
                paramList.Add( DataAccess.CreateParameterString( departmentIDs[i] ));
            }

            StringBuilder outerCommandText = new StringBuilder();
            outerCommandText.Append( "SELECT DISTINCT pc.ProductID " );

            // The department tables are joined only when both lists are non-empty. These are comma
            // joins: CreateCategoryDepartmentQuery writes the ID conditions with the prefix "D.",
            // and linkText links each product to its category and department rows.
            string linkText = " AND p.ProductID = pc.ProductID AND pc.CategoryID = D.CategoryID ";
            if ( categoryIDs.Length > 0 && departmentIDs.Length > 0 )
            {
                outerCommandText.Append( "FROM Product p, ProductCategory pc, ProductDepartment pd, Category D, Department DD " );
                linkText += "AND p.ProductID = pd.ProductID AND pd.DepartmentID = DD.DepartmentID ";
            }
            else
            {
                outerCommandText.Append( "FROM Product p, ProductCategory pc, Category D " );
            }

            // The manufacturer value is added last because its condition is appended after the ID
            // conditions. It is skipped entirely when null or empty.
            if ( !String.IsNullOrEmpty( manufacturerID ) )
            {
                linkText += "AND p.Manufacturer = @ManufacturerID ";
                paramList.Add( DataAccess.CreateParameterString( manufacturerID ) );
            }

            DataTable dt = DataAccess.ExecuteSelect( outerCommandText.ToString() + CreateCategoryDepartmentQuery( categoryIDs, departmentIDs, "D." ) + linkText,
                DataAccess.ConvertArrayListToDbParameters( paramList )
            );
            return ConvertProductIDTableToList( dt );
        }

        /// <summary>
        /// Returns the highest store price among enabled products matching the category and
        /// department lists. The inner select applies the joins and filters, and the outer select
        /// takes Max over its Price column.
        /// </summary>
        public decimal GetMaxPriceByCategoryDepartment( Culture culture, String[] categoryID, string[] departmentID, BoolFilter isEnabled, String storeID )
        {
            ArrayList paramList = new ArrayList();
            // These four values match @CultureID, @StoreID1, @Culture2 and @StoreID in the order
            // the joins name them; the ID values and a final boolean follow after the text is
            // built.
            paramList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paramList.Add( DataAccess.CreateParameterString( storeID ) );
            paramList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paramList.Add( DataAccess.CreateParameterString( storeID ) );

            string outerCommandText;
            int i;
            // The item table is joined as A through the link table and as D for its discount
            // group, and departments through PD and DD. Those aliases are what the three-argument
            // CreateCategoryDepartmentQuery writes its conditions against.
            outerCommandText =
                 "SELECT Max(Price) FROM( SELECT C.ProductID, Name, ShortDescription, LongDescription, UrlName, C.Sku, " +
                "  C.Model, C.ImageSecondary, SumStock, C.Weight, C.FixedShippingCost, " +
                "  C.ShippingCost, C.Manufacturer, C.Keywords,C.Price, " +
                "  C.IsTodaySpecial, C.IsDownloadable, C.DownloadPath, Product.IsEnabled, " +
                "  C.RelatedProducts, C.MerchantRating, Product.DiscountGroupID As ProductDiscountGroupID, " +
                "  C." + _tableName + "DiscountGroupID," +
                "     C.IsGiftCertificate, C.IsFixedPrice, C.ManufacturerPartNumber, C.Upc, " +
                "             C.TaxClassID, Product.Other1, Product.Other2, Product.Other3, Product.Other4, Product.Other5, C.UseInventory, " +
                "  C.ProductDetailsLayoutPath, C.IsAffiliate, C.IsCustomPrice, C.IsCallForPrice, Product.Brand, C.ReturnTime, C.IsProductKit, " +
                "  C.IsRecurring, RecurringInterval, RecurringIntervalUnit, RecurringNumberOfCycles, " +
                "  RecurringNumberOfTrialCycles, RecurringTrialAmount, " +
                "  C.SortOrder " +
                "   from " +
                "    (Product INNER JOIN " +

           "    ( SELECT DISTINCT Product.ProductID, Name, ShortDescription, LongDescription, UrlName, Sku," +
           "    Model, ImageSecondary, SumStock, Weight, FixedShippingCost," +
           "    ShippingCost, Manufacturer, Keywords,PP.Price," +
           "    IsTodaySpecial, IsDownloadable, DownloadPath, Product.IsEnabled," +
           "    RelatedProducts, MerchantRating," +
                "    Product.DiscountGroupID As ProductDiscountGroupID," +
                "    D.DiscountGroupID As " + _tableName + "DiscountGroupID," +
           "    IsGiftCertificate, IsFixedPrice, ManufacturerPartNumber, Upc, TaxClassID," +
                     "    Product.Other1, Product.Other2, Product.Other3, Product.Other4, Product.Other5, UseInventory," +
           "    ProductDetailsLayoutPath, IsAffiliate, IsCustomPrice, IsCallForPrice, Brand, ReturnTime, IsProductKit," +
           "    IsRecurring, RecurringInterval, RecurringIntervalUnit, RecurringNumberOfCycles," +
           "    RecurringNumberOfTrialCycles, RecurringTrialAmount," +
           "    A.SortOrder " +
           "    FROM " +
           "    ((((((( " +

           "        (Product INNER JOIN (SELECT ProductID, SUM( Stock ) AS SumStock" +
           "    FROM ProductStock GROUP BY ProductID ) AS S ON Product.ProductID = S.ProductID ) " +
           "    LEFT JOIN " +

           "        (SELECT * FROM ProductLocale WHERE CultureID = @CultureID) AS L ON Product.ProductID = L.ProductID)" +

           "    INNER JOIN (SELECT * FROM ProductPrice WHERE StoreID = @StoreID1 ) as PP ON Product.ProductID = PP.ProductID)" +

           "    LEFT JOIN Product" + _tableName + " A ON Product.ProductID = A.ProductID )" +
           "    LEFT JOIN " + _tableName + " D ON A." + _tableName + "ID = D." + _tableName + "ID )" +
           "    LEFT JOIN ProductDepartment PD ON Product.ProductID = PD.ProductID )" +
           "    LEFT JOIN Department DD ON PD.DepartmentID = DD.DepartmentID ) " +

           "    LEFT JOIN ProductRecurring E ON E.ProductID = Product.ProductID )" +
                  "    LEFT JOIN (SELECT * FROM ProductMetaInformation WHERE CultureID = @Culture2 AND StoreID = @StoreID) M ON Product.ProductID = M.ProductID "+

           CreateCategoryDepartmentQuery( categoryID, departmentID, "A." ) +

           FlagFilterHelper.CreateFlagFilterWithAnd( "Product.IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
                "       )" +
           "     as C on Product.ProductID = C.ProductID)" +
           "    where C.ProductID = product.ProductID  ) AS rownum"
                     ;


            for ( i = 0; i <= categoryID.Length - 1; i++ )
            {
                paramList.Add( DataAccess.CreateParameterString( categoryID[i] ) );
            }

            for ( i = 0; i <= departmentID.Length - 1; i++ )
            {
                paramList.Add( DataAccess.CreateParameterString( departmentID[i] ) );
            }

            // A boolean true is appended after all ID values, as the last value in the list.
            paramList.Add( DataAccess.CreateParameterBool( true ) );


            string maxPriceText = DataAccess.ExecuteScalar( outerCommandText,
            DataAccess.ConvertArrayListToDbParameters( paramList ) );
            // Max over no rows yields NULL, which arrives as an empty or null text and is mapped
            // to 0, so a filter matching nothing returns 0m rather than throwing.
            if ( String.IsNullOrEmpty( maxPriceText ) )
                maxPriceText = "0";
            return Convert.ToDecimal( maxPriceText );
        }

        /// <summary>
        /// Counts products that pass the facet filters: category and department lists,
        /// specification values, price range and manufacturer. The query has the same shape as
        /// GetFacetResultByCategoryID, with COUNT(*) over the outer select, so the two stay
        /// consistent for paging.
        /// </summary>
        public int GetFacetCount( Culture culture, string[] categoryID, string[] departmentID, string manufacturerID, string minPrice, string maxPrice,
            IList<SpecificationItemValue> specValueList, string sortBy, BoolFilter isEnabled, String storeID )
        {
            ArrayList paramList = new ArrayList();
            paramList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paramList.Add( DataAccess.CreateParameterString( storeID ) );
            paramList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paramList.Add( DataAccess.CreateParameterString( storeID ) );

            // With specification filters, PS is joined by CreateSpecificationCondition, and its
            // ProductID is selected instead of Product's. A product that fails the filters gets
            // NULL there and is then dropped by the join "Product.ProductID = C.ProductID".
            String productOrPSProductID = "Product.";
            if ( specValueList.Count > 0 )
            {
                productOrPSProductID = "PS.";
            }

            String conditionSearchBrand = String.Empty;

            // The manufacturer is compared as a literal with quotes doubled, so O'Neil becomes
            // 'O''Neil'. It is not added to the parameter list, so it does not shift the
            // placeholder order.
            if ( !String.IsNullOrEmpty( manufacturerID ) )
            {
                conditionSearchBrand = "   and c.Manufacturer = '" + manufacturerID.Replace( "'", "''" ) + "'";
            }

            string outerCommandText;
            int i;
            // Condition order in the inner WHERE is: specification join, category and department
            // conditions, enabled flag, then price range. The outer query adds the manufacturer
            // check on the inner column c.Manufacturer.
            outerCommandText =
                 "SELECT COUNT(*) FROM( SELECT C.ProductID, Name, ShortDescription, LongDescription, UrlName, C.Sku, " +
                "  C.Model, C.ImageSecondary, SumStock, C.Weight, C.FixedShippingCost, " +
                "  C.ShippingCost, C.Manufacturer, C.Keywords,C.Price, " +
                "  C.IsTodaySpecial, C.IsDownloadable, C.DownloadPath, Product.IsEnabled, " +
                "  C.RelatedProducts, C.MerchantRating, Product.DiscountGroupID As ProductDiscountGroupID, " +
                "  C." + _tableName + "DiscountGroupID," +
                "     C.IsGiftCertificate, C.IsFixedPrice, C.ManufacturerPartNumber, C.Upc, " +
                "             C.TaxClassID, Product.Other1, Product.Other2, Product.Other3, Product.Other4, Product.Other5, C.UseInventory, " +
                "  C.ProductDetailsLayoutPath, C.IsAffiliate, C.IsCustomPrice, C.IsCallForPrice, Product.Brand, C.ReturnTime, C.IsProductKit, " +
                "  C.IsRecurring, RecurringInterval, RecurringIntervalUnit, RecurringNumberOfCycles, " +
                "  RecurringNumberOfTrialCycles, RecurringTrialAmount " +
                "  from " +
                "    (Product INNER JOIN " +

           "    ( SELECT DISTINCT " + productOrPSProductID + "ProductID, Name, ShortDescription, LongDescription, UrlName, Sku," +
           "    Model, ImageSecondary, SumStock, Weight, FixedShippingCost," +
           "    ShippingCost, Manufacturer, Keywords,PP.Price," +
           "    IsTodaySpecial, IsDownloadable, DownloadPath, Product.IsEnabled," +
           "    RelatedProducts, MerchantRating," +
                "    Product.DiscountGroupID As ProductDiscountGroupID," +
                "    D.DiscountGroupID As " + _tableName + "DiscountGroupID," +
           "    IsGiftCertificate, IsFixedPrice, ManufacturerPartNumber, Upc, TaxClassID," +
                     "    Product.Other1, Product.Other2, Product.Other3, Product.Other4, Product.Other5, UseInventory," +
           "    ProductDetailsLayoutPath, IsAffiliate, IsCustomPrice, IsCallForPrice, Brand, ReturnTime, IsProductKit," +
           "    IsRecurring, RecurringInterval, RecurringIntervalUnit, RecurringNumberOfCycles," +
           "    RecurringNumberOfTrialCycles, RecurringTrialAmount" +

           "    FROM " +
           "    ((((((( " +

           "        (Product INNER JOIN (SELECT ProductID, SUM( Stock ) AS SumStock" +
           "    FROM ProductStock GROUP BY ProductID ) AS S ON Product.ProductID = S.ProductID ) " +
           "    LEFT JOIN " +

           "        (SELECT * FROM ProductLocale WHERE CultureID = @CultureID) AS L ON Product.ProductID = L.ProductID)" +
           "    INNER JOIN (SELECT * FROM ProductPrice WHERE StoreID = @StoreID1 ) as PP ON Product.ProductID = PP.ProductID)" +

           "    LEFT JOIN Product" + _tableName + " A ON Product.ProductID = A.ProductID )" +
           "    LEFT JOIN " + _tableName + " D ON A." + _tableName + "ID = D." + _tableName + "ID )" +
           "    LEFT JOIN ProductDepartment PD ON Product.ProductID = PD.ProductID )" +
           "    LEFT JOIN Department DD ON PD.DepartmentID = DD.DepartmentID ) " +

           "    LEFT JOIN ProductRecurring E ON E.ProductID = Product.ProductID )" +
                    "    LEFT JOIN (SELECT * FROM ProductMetaInformation  WHERE CultureID = @Culture2 AND StoreID = @StoreID) M ON Product.ProductID = M.ProductID "+

           CreateSpecificationCondition( specValueList, "" ) +
           CreateCategoryDepartmentQuery( categoryID, departmentID, "A." ) +

           FlagFilterHelper.CreateFlagFilterWithAnd( "Product.IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
           ConditionPrice( minPrice, maxPrice, "PP." ) +        
                "       )" +
           "     as C on Product.ProductID = C.ProductID)" +
           "    where C.ProductID = product.ProductID " +
           conditionSearchBrand 
                +
                      ") AS rownum";

            // Each specification filter contributes its Value and then its SpecificationItemID,
            // matching "@Value<i>" and "@SpecificationItemID<i>" in CreateSpecificationCondition.
            // Category and department IDs follow.
            for ( i = 0; i <= specValueList.Count - 1; i++ )
            {
                paramList.Add( DataAccess.CreateParameterString( specValueList[i].Value ) );
                paramList.Add( DataAccess.CreateParameterString( specValueList[i].SpecificationItemID ) );
            }
            for ( i = 0; i <= categoryID.Length - 1; i++ )
            {
                paramList.Add( DataAccess.CreateParameterString( categoryID[i] ) );
            }

            for ( i = 0; i <= departmentID.Length - 1; i++ )
            {
                paramList.Add( DataAccess.CreateParameterString( departmentID[i] ) );
            }
            // Prices are added only when the text is non-empty, mirroring the branches of
            // ConditionPrice. A min-only filter therefore adds one value for @Price1. The text is
            // parsed with Convert.ToDecimal using the current culture's number format.
            if ( !String.IsNullOrEmpty( minPrice ) )
            {
                paramList.Add( DataAccess.CreateParameterDecimalMoney( Convert.ToDecimal( minPrice ) ) );
            }
            if ( !String.IsNullOrEmpty( maxPrice ) )
            {
                paramList.Add( DataAccess.CreateParameterDecimalMoney( Convert.ToDecimal( maxPrice ) ) );
            }

            paramList.Add( DataAccess.CreateParameterBool( true ) );


            string count = DataAccess.ExecuteScalar( outerCommandText,
            DataAccess.ConvertArrayListToDbParameters( paramList ) );
            return Convert.ToInt32( count );
        }
        #endregion


        #region Get for Category, CategoryDepartment


        /// <summary>
        /// Every item with its text in one culture, unfiltered; the "\n" line breaks are only
        /// layout in the command text.
        /// </summary>
        public DataTable GetAll( Culture culture, string sortBy )
        {
            DataTable dt;

            string cmdText =
                "SELECT " + AllFieldsWithLocale +
                "FROM " + _tableName + " LEFT JOIN \n" +
                "      (SELECT * FROM " + _tableName + "Locale WHERE CultureID = @CultureID) AS L \n" +
                "            ON " + _tableName + "." + _tableName + "ID = L." + _tableName + "ID \n" +
                 CreateSortByText( sortBy ) + "; ";

            DbParameter[] parameterArray =
			{
				DataAccess.CreateParameterString( culture.CultureID )
			};

            dt = DataAccess.ExecuteSelect( cmdText, parameterArray );
            return dt;
        }

        /// <summary>
        /// Leaf test on L's ID column. Items with no locale row in the culture have a NULL L ID and
        /// are dropped, so only translated leaves come back.
        /// </summary>
        public DataTable GetAllLeafOnly( Culture culture, string sortBy )
        {
            DataTable dt;

            string cmdText = "SELECT " + AllFieldsWithLocale + 
                " FROM " + _tableName + " LEFT JOIN " +
                "      (SELECT * FROM " + _tableName + "Locale WHERE CultureID = @CultureID) AS L " +
                "ON " + _tableName + "." + _tableName + "ID = L." + _tableName + "ID " +
                "WHERE L." + _tableName + "ID NOT IN  (SELECT C.Parent" + _tableName + "ID AS " + _tableName + "ID FROM " +
                _tableName + " AS C Group by C.Parent" + _tableName + "ID) " +
                CreateSortByText( sortBy ) + "; ";

            DbParameter[] parameterArray =
			{
				DataAccess.CreateParameterString( culture.CultureID )
			};
            dt = DataAccess.ExecuteSelect( cmdText, parameterArray );
            return dt;
        }

        /// <summary>
        /// "WHERE 1 = 1" gives the appended enabled filter a WHERE to attach to.
        /// </summary>
        public DataTable GetAll( Culture culture, string sortBy, BoolFilter isEnabled )
        {
            DataTable dt;
            string cmdText =
                 "SELECT " + AllFieldsWithLocale +
                "FROM " + _tableName + " LEFT JOIN " +
                "      (SELECT * FROM " + _tableName + "Locale WHERE CultureID = @CultureID) AS L " +
                "ON " + _tableName + "." + _tableName + "ID = L." + _tableName + "ID WHERE 1 = 1 " +          
                FlagFilterHelper.CreateFlagFilterWithAnd( "IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
                CreateSortByText( sortBy ) + "; ";

            DbParameter[] parameterArray =
			{
				DataAccess.CreateParameterString( culture.CultureID )
			};
            dt = DataAccess.ExecuteSelect( cmdText, parameterArray );
            return dt;
        }

        /// <summary>
        /// RootID != 0 excludes the top-level items that GetRootCategory returns, leaving every
        /// nested item.
        /// </summary>
        public DataTable GetAllWithoutRootCategory( Culture culture, string sortBy )
        {
            DataTable dt;

            string cmdText =
                "SELECT " + AllFieldsWithLocale +
                "FROM " + _tableName + " LEFT JOIN " +
                "      (SELECT * FROM " + _tableName + "Locale WHERE CultureID = @CultureID) AS L " +
                "ON " + _tableName + "." + _tableName + "ID = L." + _tableName + "ID " +
                " WHERE RootID != 0 " +
                CreateSortByText( sortBy ) + "; ";

            DbParameter[] parameterArray =
			{
				DataAccess.CreateParameterString( culture.CultureID )
			};

            dt = DataAccess.ExecuteSelect( cmdText, parameterArray );
            return dt;
        }

        /// <summary>
        /// All cultures' text rows for one item, for editing translations side by side.
        /// </summary>
        public DataTable GetLocales( string ID )
        {
            DataTable dt;

            string cmdText =
                "SELECT " + AllLocaleFields + "FROM " + _tableName + "Locale WHERE " + _tableName + "ID = @ID; ";

            DbParameter[] parameterArray =
			{
				DataAccess.CreateParameterString( ID )
			};

            dt = DataAccess.ExecuteSelect( cmdText, parameterArray );
            return dt;

        }


        /// <summary>
        /// Free search over the items in one culture. SearchFilterHelperNew writes the WHERE clause
        /// for the field in searchFilter and receives the parameter list, so its values follow the
        /// culture value.
        /// </summary>
        public DataTable Search( Culture culture, string sortBy, SearchFilter searchFilter )
        {
            DataTable dt;

            // Qualifies the table's own ID column so a search on it is not ambiguous against the
            // locale alias L.
            string fieldName = ConvertFieldName( searchFilter.FieldName );

            ArrayList paramList = new ArrayList();
            SearchFilterHelperNew searchHelper = new SearchFilterHelperNew();

            // The culture value goes in first because @CultureID appears in the locale subquery
            // before any filter placeholder.
            paramList.Add( DataAccess.CreateParameterString( culture.CultureID ) );

            // The With-Where form is used because this query has no WHERE of its own yet; the
            // search methods below use the With-And form after their fixed RootID condition.
            string whereClause = searchHelper.CreateCommandWithWhere( searchFilter, fieldName, paramList );
            string cmdText =
                "SELECT " + AllFieldsWithLocale + "FROM " + _tableName + " LEFT JOIN " +
                "      (SELECT * FROM " + _tableName + "Locale WHERE CultureID = @CultureID) AS L " +
                "      ON " + _tableName + "." + _tableName + "ID = L." + _tableName +
                "ID " + whereClause +          
                CreateSortByText( sortBy ) + "; ";

            dt = DataAccess.ExecuteSelect( cmdText, DataAccess.ConvertArrayListToDbParameters( paramList ) );
            return dt;
        }

        public DataTable SearchByRootID( Culture culture, string sortBy, SearchFilter searchFilter, string rootID )
        {
            DataTable dt;

            string fieldName = ConvertFieldName( searchFilter.FieldName );

            ArrayList paramList = new ArrayList();
            SearchFilterHelperNew searchHelper = new SearchFilterHelperNew();

            paramList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paramList.Add( DataAccess.CreateParameterString( rootID ) );

            // The And form attaches the search condition to "Where RootID = @RootID" already in
            // the text.
            string whereClause = searchHelper.CreateCommandWithAnd( searchFilter, fieldName, paramList );

            string cmdText =
                "SELECT " + AllFieldsWithLocale + "FROM " + _tableName + " LEFT JOIN " +
                "      (SELECT * FROM " + _tableName + "Locale WHERE CultureID = @CultureID) AS L " +
                "      ON " + _tableName + "." + _tableName + "ID = L." + _tableName + 
                "ID " + " Where RootID = @RootID " + whereClause +
                CreateSortByText( sortBy ) + "; ";

            dt = DataAccess.ExecuteSelect( cmdText, DataAccess.ConvertArrayListToDbParameters( paramList ) );
            return dt;
        }

        /// <summary>
        /// Search among top-level items only. RootID is compared with the constant 0, so only the
        /// culture value precedes the filter values.
        /// </summary>
        public DataTable SearchRoot( Culture culture, string sortBy, SearchFilter searchFilter )
        {
            DataTable dt;

            string fieldName = ConvertFieldName( searchFilter.FieldName );

            ArrayList paramList = new ArrayList();
            SearchFilterHelperNew searchHelper = new SearchFilterHelperNew();

            paramList.Add( DataAccess.CreateParameterString( culture.CultureID ) );

            string whereClause = searchHelper.CreateCommandWithAnd( searchFilter, fieldName, paramList );

            string cmdText =
                "SELECT " + AllFieldsWithLocale + "FROM " + _tableName + " LEFT JOIN " +
                "      (SELECT * FROM " + _tableName + "Locale WHERE CultureID = @CultureID) AS L " +
                "      ON " + _tableName + "." + _tableName + "ID = L." + _tableName +
                "ID " + " Where RootID = 0 " + whereClause +
                CreateSortByText( sortBy ) + "; ";

            dt = DataAccess.ExecuteSelect( cmdText, DataAccess.ConvertArrayListToDbParameters( paramList ) );
            return dt;
        }
        #endregion


        private String CreateCategoryDepartmentQuery( string[] categoryList, string tablePrefix )
        {
            String cmdText = String.Empty;

            for ( int i = 0; i <= categoryList.Length - 1; i++ )
            {
                cmdText = cmdText + tablePrefix + _tableName + "ID = @ID" + i;
                if ( i < categoryList.Length - 1 )
                {
                    cmdText = cmdText + " or ";
                }
            }

            if ( !String.IsNullOrEmpty( cmdText ) )
            {
                cmdText = " WHERE  ( " + cmdText + " ) ";
            }
            return cmdText;
        }

        /// <summary>
        /// Builds the WHERE clause for category and department filtering. It requires the caller's
        /// query to alias the item table as D, the product-department link as PD and the department
        /// table as DD, since those names are fixed here. The ID placeholders are numbered from 0
        /// in list order.
        /// </summary>
        private String CreateCategoryDepartmentQuery( string[] categoryList, string[] departmentList, string tablePrefix )
        {
            String cmdText = String.Empty;
            String cmdTextC = String.Empty;
            String cmdTextD = String.Empty;

            for ( int i = 0; i <= categoryList.Length - 1; i++ )
            {
                cmdTextC = cmdTextC + tablePrefix + _tableName + "ID = @ID" + i;
                if ( i < categoryList.Length - 1 )
                {
                    cmdTextC = cmdTextC + " or ";
                }
            }

            if ( !String.IsNullOrEmpty( cmdTextC ) )
            {
                // Requiring D.IsEnabled = 1 means a product reached only through a disabled item
                // is excluded even if its ID was requested.
                cmdTextC = " ( " + cmdTextC + " ) and D.IsEnabled = 1 ";
            }

            if ( departmentList.Length > 0 )
            {
                for ( int i = 0; i <= departmentList.Length - 1; i++ )
                {
                    cmdTextD = cmdTextD + "PD.DepartmentID = @DepID" + i;
                    if ( i < departmentList.Length - 1 )
                    {
                        cmdTextD = cmdTextD + " or ";
                    }
                }
            }
            // Example: one category and departments ["2","4"] give " WHERE ( ( A.CategoryID = @ID0
            // ) and D.IsEnabled = 1  and ( PD.DepartmentID = @DepID0 or PD.DepartmentID = @DepID1
            // ) and DD.IsEnabled = 1  )". Both groups must hold, while IDs within a group are
            // alternatives.
            if ( !String.IsNullOrEmpty( cmdTextD ) )
            {
                cmdTextD = " ( " + cmdTextD + " ) and DD.IsEnabled = 1 ";
                if ( !String.IsNullOrEmpty( cmdTextC ) )
                {
                    cmdText = " WHERE ( " + cmdTextC + " and " + cmdTextD + " )";
                }
                else
                {
                    cmdText = " WHERE ( " + cmdTextD + " )";
                }
            }
            else
                cmdText = " WHERE " + cmdTextC;

            return cmdText;
        }

        /// <summary>
        /// Adds a LEFT JOIN to a subquery of products matching all given specification pairs. Each
        /// pair is a Value and SpecificationItemID condition, and the pairs are ORed. An empty list
        /// adds nothing, and the callers then keep selecting Product.ProductID.
        /// </summary>
        private String CreateSpecificationCondition( IList<SpecificationItemValue> specValueList, String tablePrefix )
        {
            String cmdText = String.Empty;
            String subCommandValue = String.Empty;

            if ( specValueList.Count > 0 )
            {
                cmdText += " LEFT JOIN (  SELECT ProductID FROM ProductSpecification WHERE";
                for ( int i = 0; i <= specValueList.Count - 1; i++ )
                {
                    subCommandValue = subCommandValue + "( " + tablePrefix + "Value = @Value" + i + " and " + tablePrefix + "SpecificationItemID = @SpecificationItemID" + i + " ) ";
                    if ( i < specValueList.Count - 1 )
                    {
                        subCommandValue = subCommandValue + " or ";
                    }
                }

                cmdText = cmdText + " ( " + subCommandValue + " ) ";

                // HAVING Count = number of pairs turns the OR into "all pairs". With (Red, color)
                // and (M, size), a product with both rows counts 2 and is kept. One with only Red
                // counts 1 and gets NULL PS columns from the LEFT JOIN.
                cmdText = cmdText + " GROUP BY ProductID " +
                          "  HAVING Count(ProductID) = " + specValueList.Count + " ) PS ON PS.ProductID = Product.ProductID ";
            }

            return cmdText;
        }

        private String ConditionPrice( string price1, string price2, string prefix )
        {
            if ( !String.IsNullOrEmpty( price1 ) && String.IsNullOrEmpty( price2 ) )
            {
                return " AND " + prefix + "[Price] >= @Price1 ";
            }
            else if ( String.IsNullOrEmpty( price1 ) && !String.IsNullOrEmpty( price2 ) )
            {
                return " AND " + prefix + "[Price] <= @Price2 ";
            }
            else if ( !String.IsNullOrEmpty( price1 ) && !String.IsNullOrEmpty( price2 ) )
            {
                return " AND " + prefix + "[Price] BETWEEN @Price1 AND @Price2 ";
            }
            else
                return "";
        }




        /// <summary>
        /// Returns enabled products linked to the given categories and departments, newest first by
        /// CreateDate, up to limitCount rows. The enabled flag is always ShowTrue here rather than
        /// a caller's filter.
        /// </summary>
        public DataTable GetNewArrivalByCategoryDepartmentID( Culture culture, string[] categoryID, string[] departmentID, int limitCount, string storeID )
        {
            ArrayList paramList = new ArrayList();

            paramList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paramList.Add( DataAccess.CreateParameterString( storeID ) );

            paramList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paramList.Add( DataAccess.CreateParameterString( storeID ) );

           String innerCommandText;

            String productOrPSProductID = "Product.";

            // limitCount is pasted in as an integer, so TOP takes no parameter.
            innerCommandText = "SELECT DISTINCT TOP " + limitCount + " C.ProductID, Name, ShortDescription," +
                "    LongDescription, UrlName, C.Sku, " +
                "        C.Model, C.ImageSecondary, SumStock, C.Weight, C.FixedShippingCost, C.FreeShippingCost, " +
                "        C.ShippingCost, C.Manufacturer, " +
                "        C.Keywords,C.Price, " +
                "        C.IsTodaySpecial, C.IsDownloadable, C.DownloadPath, Product.IsEnabled, " +
                "        C.RelatedProducts, C.MerchantRating, " +
                "    Product.DiscountGroupID As ProductDiscountGroupID, " +
                "        C.CategoryDiscountGroupID," +
                "    C.IsGiftCertificate, C.IsFixedPrice, C.ManufacturerPartNumber, C.Upc, " +
                "            C.TaxClassID, " +
                "    Product.Other1, Product.Other2, Product.Other3, Product.Other4, Product.Other5, C.UseInventory, " +
                "        C.ProductDetailsLayoutPath, C.IsAffiliate, C.IsCustomPrice, C.IsCallForPrice, Product.Brand, C.ReturnTime, C.IsProductKit, " +
                "        C.IsRecurring, RecurringInterval, RecurringIntervalUnit, RecurringNumberOfCycles, " +
                "       RecurringNumberOfTrialCycles, RecurringTrialAmount,C.CreateDate" +
                "      FROM " +
                "    (Product INNER JOIN " +
                "    ( SELECT DISTINCT " + productOrPSProductID + "ProductID, Name, ShortDescription, LongDescription, UrlName, Sku," +
                "    Model, ImageSecondary, SumStock, Weight, FixedShippingCost, FreeShippingCost," +
                "   ShippingCost, Manufacturer, Keywords,PP.Price," +
                "    IsTodaySpecial, IsDownloadable, DownloadPath, Product.IsEnabled," +
                "    RelatedProducts, MerchantRating," +
                "    Product.DiscountGroupID As ProductDiscountGroupID," +
                "    D.DiscountGroupID As " + _tableName + "DiscountGroupID," +
                "    IsGiftCertificate, IsFixedPrice, ManufacturerPartNumber, Upc, TaxClassID," +
                "    Product.Other1, Product.Other2, Product.Other3, Product.Other4, Product.Other5, UseInventory," +
                "    ProductDetailsLayoutPath, IsAffiliate, IsCustomPrice, IsCallForPrice, Brand, ReturnTime, IsProductKit,CreateDate," +
                "    IsRecurring, RecurringInterval, RecurringIntervalUnit, RecurringNumberOfCycles," +
                "    RecurringNumberOfTrialCycles, RecurringTrialAmount" +
                "    FROM " +
                "    ((((((( " +

                "        (Product INNER JOIN (SELECT ProductID, SUM( Stock ) AS SumStock" +
                "    FROM ProductStock GROUP BY ProductID ) AS S ON Product.ProductID = S.ProductID ) " +
                "    LEFT JOIN " +

                "        (SELECT * FROM ProductLocale WHERE CultureID = @CultureID) AS L " +
                "      ON Product.ProductID = L.ProductID) " +
                "    INNER JOIN (SELECT * FROM ProductPrice WHERE StoreID = @StoreID1 ) as PP ON Product.ProductID = PP.ProductID) " +
                "    LEFT JOIN Product" + _tableName + " A ON Product.ProductID = A.ProductID ) " +
                "    LEFT JOIN " + _tableName + " D ON A." + _tableName + "ID = D." + _tableName + "ID ) " +
                "    LEFT JOIN ProductDepartment PD ON Product.ProductID = PD.ProductID ) " +
                "    LEFT JOIN Department DD ON PD.DepartmentID = DD.DepartmentID ) " +

                "    LEFT JOIN ProductRecurring E ON E.ProductID = Product.ProductID) " +
                    "    LEFT JOIN (SELECT * FROM ProductMetaInformation  WHERE CultureID = @Culture2 AND StoreID = @StoreID) M ON Product.ProductID = M.ProductID " +

                CreateCategoryDepartmentQuery( categoryID, departmentID, "A." ) +

                FlagFilterHelper.CreateFlagFilterWithAnd( "Product.IsEnabled", FlagFilter.ShowTrue ) +

                "       ) " +
                "     as C on Product.ProductID = C.ProductID) " +
                "    where C.ProductID = product.ProductID ";


            for ( int i = 0; i <= categoryID.Length - 1; i++ )
            {
                paramList.Add( DataAccess.CreateParameterString( categoryID[i] ) );
            }

            for ( int i = 0; i <= departmentID.Length - 1; i++ )
            {
                paramList.Add( DataAccess.CreateParameterString( departmentID[i] ) );
            }

            // The inner select has no ORDER BY of its own; ordering by CreateDate DESC is done by
            // the outer select on the CTE.
            string cmdText = "with DataByCategoryDepartmentID as (" + innerCommandText + ")" +
                 " select * from DataByCategoryDepartmentID ORDER BY CreateDate DESC;";

            DataTable dt = DataAccess.ExecuteSelect( cmdText, DataAccess.ConvertArrayListToDbParameters( paramList ) );
            return dt;
        }

        /// <summary>
        /// Returns one page of facet results. The joins and filters are the same as GetFacetCount;
        /// rows are numbered by the requested sort, and rows startIndex to endIndex, counted from
        /// zero and inclusive, are kept.
        /// </summary>
        public DataTable GetFacetResultByCategoryID( Culture culture, string[] categoryID, string[] departmentID, string manufacturerID, string minPrice, string maxPrice,
            IList<SpecificationItemValue> specValueList, string sortBy, BoolFilter isEnabled, String storeID, int startIndex, int endIndex )
        {
            ArrayList paramList = new ArrayList();
            paramList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paramList.Add( DataAccess.CreateParameterString( storeID ) );
            paramList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paramList.Add( DataAccess.CreateParameterString( storeID ) );

            String productOrPSProductID = "Product.";
            if ( specValueList.Count > 0 )
            {
                productOrPSProductID = "PS.";
            }

            String conditionSearchBrand = String.Empty;

            if ( !String.IsNullOrEmpty( manufacturerID ) )
            {
                conditionSearchBrand = "   and c.Manufacturer = '" + manufacturerID.Replace( "'", "''" ) + "'";
            }

            String innerCommandText;
            int i;
            // A blank sort becomes "Product.ProductID" before
            // CreateSortByTextGetByCategoryDepartment runs, so ROW_NUMBER always gets an ORDER BY.
            innerCommandText = "SELECT ROW_NUMBER() over ( " + CreateSortByTextGetByCategoryDepartment( ( sortBy == null || sortBy.Trim() == "" ) ? "Product.ProductID" : sortBy ) + ") as rownum, C.ProductID, Name, ShortDescription," +
                "    LongDescription, UrlName, C.Sku, " +
                "        C.Model, C.ImageSecondary, SumStock, C.Weight, C.FixedShippingCost, C.FreeShippingCost, " +
                "        C.ShippingCost, C.Manufacturer, " +
                "        C.Keywords,C.Price, " +
                "        C.IsTodaySpecial, C.IsDownloadable, C.DownloadPath, Product.IsEnabled, " +
                "        C.RelatedProducts, C.MerchantRating, " +
                "    Product.DiscountGroupID As ProductDiscountGroupID, " +
                "        C.CategoryDiscountGroupID," +
                "    C.IsGiftCertificate, C.IsFixedPrice, C.ManufacturerPartNumber, C.Upc, " +
                "            C.TaxClassID, " +
                "    Product.Other1, Product.Other2, Product.Other3, Product.Other4, Product.Other5, C.UseInventory, " +
                "        C.ProductDetailsLayoutPath, C.IsAffiliate, C.IsCustomPrice, C.IsCallForPrice, Product.Brand, C.ReturnTime, C.IsProductKit, " +
                "        C.IsRecurring, RecurringInterval, RecurringIntervalUnit, RecurringNumberOfCycles, " +
                "       RecurringNumberOfTrialCycles, RecurringTrialAmount" +
                "       FROM " +
                "    (Product INNER JOIN " +
                "    ( SELECT DISTINCT " + productOrPSProductID + "ProductID, Name, ShortDescription, LongDescription, UrlName, Sku," +
                "    Model, ImageSecondary, SumStock, Weight, FixedShippingCost,FreeShippingCost," +
                "    ShippingCost, Manufacturer, Keywords,PP.Price," +
                "    IsTodaySpecial, IsDownloadable, DownloadPath, Product.IsEnabled," +
                "    RelatedProducts, MerchantRating," +
                "    Product.DiscountGroupID As ProductDiscountGroupID," +
                "    D.DiscountGroupID As " + _tableName + "DiscountGroupID," +
                "    IsGiftCertificate, IsFixedPrice, ManufacturerPartNumber, Upc, TaxClassID," +
                "    Product.Other1, Product.Other2, Product.Other3, Product.Other4, Product.Other5, UseInventory," +
                "    ProductDetailsLayoutPath, IsAffiliate, IsCustomPrice, IsCallForPrice, Brand, ReturnTime, IsProductKit," +
                "    IsRecurring, RecurringInterval, RecurringIntervalUnit, RecurringNumberOfCycles," +
                "    RecurringNumberOfTrialCycles, RecurringTrialAmount" +

                "    FROM " +
                "    ((((((( " +

                "        (Product INNER JOIN (SELECT ProductID, SUM( Stock ) AS SumStock" +
                "    FROM ProductStock GROUP BY ProductID ) AS S ON Product.ProductID = S.ProductID ) " +
                "    LEFT JOIN " +

                "        (SELECT * FROM ProductLocale WHERE CultureID = @CultureID) AS L " +
                "      ON Product.ProductID = L.ProductID) " +
                "    INNER JOIN (SELECT * FROM ProductPrice WHERE StoreID = @StoreID1 ) as PP ON Product.ProductID = PP.ProductID) " +
                "    LEFT JOIN Product" + _tableName + " A ON Product.ProductID = A.ProductID ) " +
                "    LEFT JOIN " + _tableName + " D ON A." + _tableName + "ID = D." + _tableName + "ID ) " +
                "    LEFT JOIN ProductDepartment PD ON Product.ProductID = PD.ProductID ) " +
                "    LEFT JOIN Department DD ON PD.DepartmentID = DD.DepartmentID ) " +

                "    LEFT JOIN ProductRecurring E ON E.ProductID = Product.ProductID) " +
                     "    LEFT JOIN (SELECT * FROM ProductMetaInformation  WHERE CultureID = @Culture2 AND StoreID = @StoreID) M ON Product.ProductID = M.ProductID " +

                CreateSpecificationCondition( specValueList, "" ) +
                CreateCategoryDepartmentQuery( categoryID, departmentID, "A." ) +

                FlagFilterHelper.CreateFlagFilterWithAnd( "Product.IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
                ConditionPrice( minPrice, maxPrice, "PP." ) +            
                "       ) " +
                "     as C on Product.ProductID = C.ProductID) " +
                "    where C.ProductID = product.ProductID " +
                conditionSearchBrand + " ";




            // Values are appended in the same sequence as GetFacetCount: specification pairs,
            // category IDs, department IDs, then any price bounds. The final boolean is added
            // after the command text is built.
            for ( i = 0; i <= specValueList.Count - 1; i++ )
            {
                paramList.Add( DataAccess.CreateParameterString( specValueList[i].Value ) );
                paramList.Add( DataAccess.CreateParameterString( specValueList[i].SpecificationItemID ) );
            }

            for ( i = 0; i <= categoryID.Length - 1; i++ )
            {
                paramList.Add( DataAccess.CreateParameterString( categoryID[i] ) );
            }

            for ( i = 0; i <= departmentID.Length - 1; i++ )
            {
                paramList.Add( DataAccess.CreateParameterString( departmentID[i] ) );
            }

            if ( !String.IsNullOrEmpty( minPrice ) )
            {
                paramList.Add( DataAccess.CreateParameterDecimalMoney( Convert.ToDecimal( minPrice ) ) );
            }
            if ( !String.IsNullOrEmpty( maxPrice ) )
            {
                paramList.Add( DataAccess.CreateParameterDecimalMoney( Convert.ToDecimal( maxPrice ) ) );
            }

            // startIndex 20 and endIndex 29 select rownum 21 to 30, ten rows.
            String cmdText = "with DataByCategoryDepartmentID as (" + innerCommandText + ")" +
                " select * from DataByCategoryDepartmentID where rownum between " + (startIndex + 1) + " and " + (endIndex + 1) + ";";
            paramList.Add( DataAccess.CreateParameterBool( true ) );
            DataTable dt = DataAccess.ExecuteSelect( cmdText, DataAccess.ConvertArrayListToDbParameters( paramList ) );
            return dt;
        }


        /// <summary>
        /// Pages the products linked to any of several items. It uses the two-argument ID helper on
        /// the link table alias C, so there is no department join and no D.IsEnabled check. The
        /// product-kit exclusion is optional.
        /// </summary>
        public DataTable GetByCategoryDepartmentID( Culture culture, string[] categorydepartmentIDs, string sortBy, BoolFilter isEnabled,
            Boolean isIncludeProductKit, String storeID, int startIndex, int endIndex )
        {
            ArrayList paramList = new ArrayList();
            paramList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paramList.Add( DataAccess.CreateParameterString( storeID ) );
            paramList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paramList.Add( DataAccess.CreateParameterString( storeID ) );

            String innerCommandText;
            String cmdText;

            int i;


            // The outer select reads the derived table C, while the inner select joins the link
            // table under the same alias C. Each C refers to the table of its own select.
            innerCommandText = "SELECT ROW_NUMBER() over ( " + CreateSortByTextGetByCategoryDepartment( ( sortBy == null || sortBy.Trim() == "" ) ? "Product.ProductID" : sortBy ) +
                ") as rownum, C.ProductID, Name, ShortDescription," +
                "    LongDescription, UrlName, C.Sku, " +
                "        C.Model, C.ImageSecondary, SumStock, C.Weight, C.FixedShippingCost, C.FreeShippingCost, " +
                "       C.ShippingCost, C.Manufacturer, " +
                "        C.Keywords,C.Price, " +
                "        C.IsTodaySpecial, C.IsDownloadable, C.DownloadPath, Product.IsEnabled, " +
                "        C.RelatedProducts, C.MerchantRating, " +
                "    Product.DiscountGroupID As ProductDiscountGroupID, " +
                "        C." + _tableName + "DiscountGroupID," +
                "    C.IsGiftCertificate, C.IsFixedPrice, C.ManufacturerPartNumber, C.Upc, " +
                "            C.TaxClassID, " +
                "    Product.Other1, Product.Other2, Product.Other3, Product.Other4, Product.Other5, C.UseInventory, " +
                "        C.ProductDetailsLayoutPath, C.IsAffiliate, C.IsCustomPrice, C.IsCallForPrice, Product.Brand, C.ReturnTime, C.IsProductKit, " +
                "        C.IsRecurring, RecurringInterval, RecurringIntervalUnit, RecurringNumberOfCycles, " +
                "       RecurringNumberOfTrialCycles, RecurringTrialAmount " +
                   "   FROM" +
                "  (Product INNER JOIN " +
                "    ( SELECT DISTINCT Product.ProductID, Name, ShortDescription, LongDescription, UrlName, Sku," +
                "    Model, ImageSecondary, SumStock, Weight, FixedShippingCost, FreeShippingCost," +
                "    ShippingCost, Manufacturer, Keywords,PP.Price," +
                "    IsTodaySpecial, IsDownloadable, DownloadPath, Product.IsEnabled," +
                "    RelatedProducts, MerchantRating," +
                "    Product.DiscountGroupID As ProductDiscountGroupID," +
                "    D.DiscountGroupID As " + _tableName + "DiscountGroupID," +
                "    IsGiftCertificate, IsFixedPrice, ManufacturerPartNumber, Upc, TaxClassID," +
                "    Product.Other1, Product.Other2, Product.Other3, Product.Other4, Product.Other5, UseInventory," +
                "    ProductDetailsLayoutPath, IsAffiliate, IsCustomPrice, IsCallForPrice, Brand, ReturnTime, IsProductKit," +
                "    IsRecurring, RecurringInterval, RecurringIntervalUnit, RecurringNumberOfCycles," +
                "    RecurringNumberOfTrialCycles, RecurringTrialAmount" +
                "    FROM " +
                "    ((((( " +

                "        (Product INNER JOIN (SELECT ProductID, SUM( Stock ) AS SumStock" +
                "    FROM ProductStock GROUP BY ProductID ) AS S ON Product.ProductID = S.ProductID ) " +
                "    LEFT JOIN " +

                "        (SELECT * FROM ProductLocale WHERE CultureID = @CultureID) AS L " +
                "     ON Product.ProductID = L.ProductID) " +
                "    INNER JOIN (SELECT * FROM ProductPrice WHERE StoreID = @StoreID1 ) as PP ON Product.ProductID = PP.ProductID) " +
                "    LEFT JOIN Product" + _tableName + " C ON Product.ProductID = C.ProductID ) " +
                "    LEFT JOIN " + _tableName + " D ON C." + _tableName + "ID = D." + _tableName + "ID ) " +
                "    LEFT JOIN ProductRecurring E ON E.ProductID = Product.ProductID ) " +
                      "    LEFT JOIN (SELECT * FROM ProductMetaInformation WHERE CultureID = @Culture2 AND StoreID = @StoreID) M ON Product.ProductID = M.ProductID " +
                CreateCategoryDepartmentQuery( categorydepartmentIDs, "C." ) +
                FlagFilterHelper.CreateFlagFilterWithAnd( "Product.IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
                " ";


            // The kit exclusion must be appended before the text that closes the derived table, so
            // it filters the inner rows and sits next to the enabled filter.
            if ( !isIncludeProductKit )
                innerCommandText += " AND Product.IsProductKit = 0 ";

            // This closing text finishes the inner select begun above; any condition added after
            // it would land in the outer query instead.
            innerCommandText +=
           "       )" +
           "     as C on Product.ProductID = C.ProductID)" +
           "    where C.ProductID = product.ProductID ";

            // Rows are numbered before paging, so the page range applies to the sorted, filtered
            // list; an empty match returns an empty table.
            cmdText = "with DataByCategoryDepartmentID as (" + innerCommandText + ")" +
                " select * from DataByCategoryDepartmentID where rownum between " + (startIndex + 1)
                + " and " + (endIndex + 1) + ";";


            for ( i = 0; i <= categorydepartmentIDs.Length - 1; i++ )
            {
                paramList.Add( DataAccess.CreateParameterString( categorydepartmentIDs[i] ) );
            }


            paramList.Add( DataAccess.CreateParameterBool( true ) );

            DataTable dt = DataAccess.ExecuteSelect( cmdText, DataAccess.ConvertArrayListToDbParameters( paramList ) );
            return dt;
        }



        public DataTable GetByCategoryDepartmentID( Culture culture, string categorydepartmentID, string sortBy, BoolFilter isEnabled,
            String storeID, int startIndex, int endIndex )
        {
            ArrayList paramList = new ArrayList();
            paramList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paramList.Add( DataAccess.CreateParameterString( storeID ) );
            paramList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paramList.Add( DataAccess.CreateParameterString( storeID ) );

            String innerCommandText;
            String cmdText;


            innerCommandText = "SELECT DISTINCT ROW_NUMBER() over ( " + CreateSortByTextGetByCategoryDepartment( ( sortBy == null || sortBy.Trim() == "" ) ? "Product.ProductID" : sortBy ) +
                ") as rownum,Product.ProductID, Name, ShortDescription, LongDescription, UrlName, Sku, FreeShippingCost," +
                "    Model, ImageSecondary, SumStock, Weight, FixedShippingCost," +
                "    ShippingCost, Manufacturer, Keywords,PP.Price," +
                "    IsTodaySpecial, IsDownloadable, DownloadPath, Product.IsEnabled," +
                "    RelatedProducts, MerchantRating," +
                "    Product.DiscountGroupID As ProductDiscountGroupID," +
                "    D.DiscountGroupID As " + _tableName + "DiscountGroupID," +
                "    IsGiftCertificate, IsFixedPrice, ManufacturerPartNumber, Upc, TaxClassID," +
                "    Product.Other1, Product.Other2, Product.Other3, Product.Other4, Product.Other5, UseInventory," +
                "    ProductDetailsLayoutPath, IsAffiliate, IsCustomPrice, IsCallForPrice, Brand, ReturnTime, IsProductKit," +
                "    IsRecurring, RecurringInterval, RecurringIntervalUnit, RecurringNumberOfCycles," +
                "    RecurringNumberOfTrialCycles, RecurringTrialAmount," +
                "    C.SortOrder " +

                "    FROM " +
                "    ((((( " +

                "        (Product INNER JOIN (SELECT ProductID, SUM( Stock ) AS SumStock" +
                "    FROM ProductStock GROUP BY ProductID ) AS S ON Product.ProductID = S.ProductID ) " +
                "    LEFT JOIN " +

                "        (SELECT * FROM ProductLocale WHERE CultureID = @CultureID) AS L " +
                "      ON Product.ProductID = L.ProductID) " +
                "    INNER JOIN (SELECT * FROM ProductPrice WHERE StoreID = @StoreID1 ) as PP ON Product.ProductID = PP.ProductID) " +
                "    LEFT JOIN Product" + _tableName + " C ON Product.ProductID = C.ProductID ) " +
                "    LEFT JOIN " + _tableName + " D ON C." + _tableName + "ID = D." + _tableName + "ID ) " +
                "    LEFT JOIN ProductRecurring E ON E.ProductID = Product.ProductID ) " +
                "    LEFT JOIN (SELECT * FROM ProductMetaInformation WHERE CultureID = @Culture2 AND StoreID = @StoreID) M ON Product.ProductID = M.ProductID WHERE C." + _tableName + "ID = @ID " +

                FlagFilterHelper.CreateFlagFilterWithAnd( "Product.IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
                " ";



            cmdText = "with DataByCategoryDepartmentID as (" + innerCommandText + ")" +
                " select * from DataByCategoryDepartmentID where rownum between " + (startIndex + 1) + " and " + (endIndex + 1) + ";";

            paramList.Add( DataAccess.CreateParameterBool( true ) );

            // The values are passed in this array in placeholder order: culture, store, culture,
            // store, item ID, then a boolean true.
            DataTable dt = DataAccess.ExecuteSelect( cmdText, new DbParameter[] {
                DataAccess.CreateParameterString( culture.CultureID ),
                DataAccess.CreateParameterString( storeID ),
                DataAccess.CreateParameterString( culture.CultureID ),
                DataAccess.CreateParameterString( storeID ),
                DataAccess.CreateParameterString( categorydepartmentID ),
                DataAccess.CreateParameterBool( true )
             } );
            return dt;
        }

        /// <summary>
        /// Same as the single-item paging overload, with an option to leave out product kits.
        /// </summary>
        public DataTable GetByCategoryDepartmentID( Culture culture, string categorydepartmentID, string sortBy, BoolFilter isEnabled,
                   Boolean isIncludeProductKit, String storeID, int startIndex, int endIndex )
        {
            String innerCommandText;
            String cmdText;


            innerCommandText = "SELECT DISTINCT ROW_NUMBER() over ( " + CreateSortByTextGetByCategoryDepartment( ( sortBy == null || sortBy.Trim() == "" ) ? "Product.ProductID" : sortBy ) +
                ") as rownum,Product.ProductID, Name, ShortDescription, LongDescription, UrlName, Sku, FreeShippingCost," +
                "    Model, ImageSecondary, SumStock, Weight, FixedShippingCost," +
                "    ShippingCost, Manufacturer, Keywords,PP.Price," +
                "    IsTodaySpecial, IsDownloadable, DownloadPath, Product.IsEnabled," +
                "    RelatedProducts, MerchantRating," +
                "    Product.DiscountGroupID As ProductDiscountGroupID," +
                "    D.DiscountGroupID As " + _tableName + "DiscountGroupID," +
                "    IsGiftCertificate, IsFixedPrice, ManufacturerPartNumber, Upc, TaxClassID," +
                "    Product.Other1, Product.Other2, Product.Other3, Product.Other4, Product.Other5, UseInventory," +
                "    ProductDetailsLayoutPath, IsAffiliate, IsCustomPrice, IsCallForPrice, Brand, ReturnTime, IsProductKit," +
                "    IsRecurring, RecurringInterval, RecurringIntervalUnit, RecurringNumberOfCycles," +
                "    RecurringNumberOfTrialCycles, RecurringTrialAmount," +
                "    C.SortOrder " +

                "    FROM " +
                "    ((((( " +

                "        (Product INNER JOIN (SELECT ProductID, SUM( Stock ) AS SumStock" +
                "    FROM ProductStock GROUP BY ProductID ) AS S ON Product.ProductID = S.ProductID ) " +
                "    LEFT JOIN " +

                "        (SELECT * FROM ProductLocale WHERE CultureID = @CultureID) AS L " +
                "      ON Product.ProductID = L.ProductID) " +
                "    INNER JOIN (SELECT * FROM ProductPrice WHERE StoreID = @StoreID1 ) as PP ON Product.ProductID = PP.ProductID) " +
                "    LEFT JOIN Product" + _tableName + " C ON Product.ProductID = C.ProductID ) " +
                "    LEFT JOIN " + _tableName + " D ON C." + _tableName + "ID = D." + _tableName + "ID ) " +
                "    LEFT JOIN ProductRecurring E ON E.ProductID = Product.ProductID ) " +
                    "    LEFT JOIN (SELECT * FROM ProductMetaInformation WHERE CultureID = @Culture2 AND StoreID = @StoreID) M ON Product.ProductID = M.ProductID WHERE C." + _tableName + "ID = @ID " +

                FlagFilterHelper.CreateFlagFilterWithAnd( "Product.IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +

                " ";

            // Appended after the enabled filter and before the CTE wraps the text, so it restricts
            // the rows before they are numbered.
            if ( !isIncludeProductKit )
                innerCommandText += " AND Product.IsProductKit = 0 ";

            cmdText = "with DataByCategoryDepartmentID as (" + innerCommandText + ")" +
                " select * from DataByCategoryDepartmentID where rownum between " + (startIndex + 1) + " and " + (endIndex + 1) + ";";

            DataTable dt = DataAccess.ExecuteSelect( cmdText, new DbParameter[] {
                DataAccess.CreateParameterString( culture.CultureID ),
                DataAccess.CreateParameterString( storeID ),
                DataAccess.CreateParameterString( culture.CultureID ),
                DataAccess.CreateParameterString( storeID ),
                DataAccess.CreateParameterString( categorydepartmentID ),
                DataAccess.CreateParameterBool( true )
             } );
            return dt;
        }

        /// <summary>
        /// Unpaged product list for one item, restricted to affiliate or non-affiliate products and
        /// sorted by CreateSortByTextForProduct.
        /// </summary>
        public DataTable GetByCategoryDepartmentID( Culture culture, string categorydepartmentID, string sortBy, BoolFilter isEnabled,
            Boolean isAffiliate, String storeID )
        {
            string cmdText = GenerateQueryStringGetByCategoryDepartmentID(isEnabled);           

            // This condition is appended to the end of the shared query's WHERE, so its value goes
            // last in the parameter array.
            cmdText += " AND Product.IsAffiliate = @IsAffiliate ";            

            // The sort comes after the affiliate condition because ORDER BY must follow the whole
            // WHERE clause.
            cmdText = cmdText + " " + CreateSortByTextForProduct( sortBy ) + "; ";

            DataTable dt = DataAccess.ExecuteSelect( cmdText, new DbParameter[] {
                DataAccess.CreateParameterString( culture.CultureID ),
                DataAccess.CreateParameterString( storeID ),
                DataAccess.CreateParameterString( culture.CultureID ),
                DataAccess.CreateParameterString( storeID ),
                DataAccess.CreateParameterString( categorydepartmentID ),
                DataAccess.CreateParameterBool( true ),
                DataAccess.CreateParameterBool( isAffiliate )
             } );
            return dt;
        }
         

        /// <summary>
        /// Unpaged product list for one item in the given store and culture, sorted through
        /// CreateSortByTextForProduct; the select list has no IsAffiliate or IsProductKit columns.
        /// </summary>
        public DataTable GetByCategoryDepartmentID( Culture culture, string categorydepartmentID, string sortBy, BoolFilter isEnabled, String storeID )
        {
            String cmdText;

            cmdText = "SELECT DISTINCT Product.ProductID, Name, ShortDescription, LongDescription, UrlName, Sku, " +
                "    Model, ImageSecondary, SumStock, Weight, FixedShippingCost, FreeShippingCost, " +
                "    ShippingCost, Manufacturer, Keywords,PP.Price, " +
                "    IsTodaySpecial, IsDownloadable, DownloadPath, Product.IsEnabled, " +
                "    RelatedProducts, MerchantRating, " +
                "    Product.DiscountGroupID As ProductDiscountGroupID, " +
                "    D.DiscountGroupID As " + _tableName + "DiscountGroupID, " +
                "    IsGiftCertificate, IsFixedPrice, ManufacturerPartNumber, Upc, TaxClassID, " +
                "    Product.Other1, Product.Other2, Product.Other3, Product.Other4, Product.Other5, UseInventory, " +
                "    ProductDetailsLayoutPath, IsCustomPrice, IsCallForPrice, Brand," +
                "    IsRecurring, RecurringInterval, RecurringIntervalUnit, RecurringNumberOfCycles," +
                "    RecurringNumberOfTrialCycles, RecurringTrialAmount, " +
                "    C.SortOrder " +
                "    FROM " +
                "    ((((( " +
                "    (Product INNER JOIN (SELECT ProductID, SUM( Stock ) AS SumStock " +
                "    FROM ProductStock GROUP BY ProductID ) AS S ON Product.ProductID = S.ProductID ) " +
                "    LEFT JOIN " +
                "        (SELECT * FROM ProductLocale WHERE CultureID = @CultureID) AS L " +
                "      ON Product.ProductID = L.ProductID) " +
                "    INNER JOIN (SELECT * FROM ProductPrice WHERE StoreID = @StoreID1 ) as PP ON Product.ProductID = PP.ProductID) " +
                "    LEFT JOIN Product" + _tableName + " C ON Product.ProductID = C.ProductID ) " +
                "    LEFT JOIN " + _tableName + " D ON C." + _tableName + "ID = D." + _tableName +
                "ID ) LEFT JOIN ProductRecurring E ON E.ProductID = Product.ProductID )" +
                   "    LEFT JOIN (SELECT * FROM ProductMetaInformation WHERE CultureID = @Culture2 AND StoreID = @StoreID) M ON Product.ProductID = M.ProductID " +
                "WHERE C." + _tableName + "ID = @ID " +
                FlagFilterHelper.CreateFlagFilterWithAnd( "Product.IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
                CreateSortByTextForProduct( sortBy ) + "; ";

            // Values follow the placeholders @CultureID, @StoreID1, @Culture2, @StoreID, @ID, then
            // a boolean true.
            DataTable dt = DataAccess.ExecuteSelect( cmdText, new DbParameter[] {
                DataAccess.CreateParameterString( culture.CultureID ),
                DataAccess.CreateParameterString( storeID ),
                DataAccess.CreateParameterString( culture.CultureID ),
                DataAccess.CreateParameterString( storeID ),
                DataAccess.CreateParameterString( categorydepartmentID ),
                DataAccess.CreateParameterBool( true ) }
             );
            return dt;
        }

        #region Generate Special Product

        /// <summary>
        /// Top sellers under one root. Quantities in OrderItem are summed per product, and the
        /// INNER JOIN keeps only products ordered at least once. PC limits products to those linked
        /// to an item with this RootID, plus the caller's enabledListCondition text, which is
        /// inserted as written.
        /// </summary>
        public DataTable GetAllByBestSelling( Culture culture, int numberOfResult, int outOfStockValue,
            bool useStockInventoryControl, String storeID, String rootID, String enabledListCondition, bool isIncludeProductKit )
        {
            ArrayList paramList = new ArrayList();

            // The command text ends with "WHERE ", so the conditions appended below must start a
            // valid condition; the optional stock block ends with AND so it chains into the
            // IsEnabled check.
            string cmdText =
                    "SELECT TOP " + numberOfResult + " Product.ProductID,  L.Name, L.ShortDescription, L.LongDescription, L.UrlName, " +
                    "Product.ImageSecondary, SumStock, " +
                    " IsFixedPrice, UseInventory, IsCustomPrice, IsCallForPrice, Brand, Product.DiscountGroupID As ProductDiscountGroupID, " +
                    " IsRecurring, RecurringInterval, RecurringIntervalUnit, RecurringNumberOfCycles, RecurringNumberOfTrialCycles, RecurringTrialAmount," +
                    "M.MetaKeyword AS MetaKeyword, M.MetaDescription AS MetaDescription " +
                    " FROM (((( ( " +
                    "   Product LEFT JOIN ProductRecurring ON Product.ProductID = ProductRecurring.ProductID ) " +
                    "LEFT JOIN (SELECT * FROM ProductLocale WHERE CultureID = @CultureID) AS L ON Product.ProductID = L.ProductID) " +
                    " INNER JOIN (SELECT ProductID, SUM( Stock ) AS SumStock FROM ProductStock GROUP BY ProductID ) AS S ON Product.ProductID = S.ProductID) " +
                    " INNER JOIN (SELECT SUM (Quantity) AS ProductIDQty, ProductID FROM OrderItem Group By ProductID) AS OI ON Product.ProductID = OI.ProductID ) " +
                    " INNER JOIN (SELECT DISTINCT ProductID FROM Product" +
                    _tableName + ", " + _tableName + " WHERE Product" + _tableName + "." + _tableName + "ID = " + _tableName + "." + _tableName + "ID and RootID = @RootID " +
                    enabledListCondition + " )AS PC ON Product.ProductID = PC.ProductID ) " +
                    "LEFT JOIN (SELECT * FROM ProductMetaInformation WHERE CultureID = @Culture2 AND StoreID = @StoreID2) M ON Product.ProductID = M.ProductID WHERE ";

            paramList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paramList.Add( DataAccess.CreateParameterString( rootID ) );
            paramList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paramList.Add( DataAccess.CreateParameterString( storeID ) );
            

            // With stock control on, a product that tracks inventory is kept only if SumStock is
            // greater than outOfStockValue; with 0, a tracked product with 0 in stock is dropped.
            // Products that do not track inventory are kept whatever their stock.
            if ( useStockInventoryControl )
            {
                cmdText += "((SumStock > @outOfStockValue AND UseInventory = @trueCondition) OR " +
                    "UseInventory = @falseCondotion) AND";

                paramList.Add( DataAccess.CreateParameterInt32( outOfStockValue ) );
                paramList.Add( DataAccess.CreateParameterBool( true ) );
                paramList.Add( DataAccess.CreateParameterBool( false ) );
            }

            // The enabled check uses a boolean literal from DbImplementation.Sql rather than a
            // parameter, so only the parent-visibility check takes a value here.
            cmdText += " Product.IsEnabled = " + DbImplementation.Sql.CreateBoolText( true ) +
                       " AND IsParentVisible = @isParentVisible";

            if ( !isIncludeProductKit ) cmdText += " AND Product.IsProductKit = 0 ";

            // Sorting by summed quantity, largest first, and then taking TOP numberOfResult gives
            // the best sellers.
            cmdText += " ORDER BY ProductIDQty DESC ";

            paramList.Add( DataAccess.CreateParameterBool(true) );

            DataTable dt = DataAccess.ExecuteSelect( cmdText, DataAccess.ConvertArrayListToDbParameters( paramList ) );
            return dt;
        }

        /// <summary>
        /// Random picks under one root. The filters and value order are the same as
        /// GetAllByBestSelling, except that the enabled check uses a parameter, so two booleans
        /// close the list.
        /// </summary>
        public DataTable GetAllByRandom( Culture culture, int numberOfRandomProducts, int outOfStockValue,
            bool useStockInventoryControl, String storeID, String rootID, String enabledListCondition, bool isIncludeProductKit )
        {
            ArrayList paramList = new ArrayList();

            // RandID is a new GUID per row, so DISTINCT treats every row as distinct; the locale
            // alias here is C, not L.
            string cmdText =
                    "SELECT DISTINCT TOP " + numberOfRandomProducts + " RandID = NEWID(), Product.ProductID, Name, " +
                    "    ShortDescription, LongDescription, UrlName, Sku, Model, ImageSecondary, " +
                    "    SumStock, Weight, FixedShippingCost, FreeShippingCost, ShippingCost, Manufacturer, Keywords, " +
                    "    IsTodaySpecial, IsDownloadable, DownloadPath, Product.IsEnabled, RelatedProducts, MerchantRating, " +
                    "    UseInventory, Product.DiscountGroupID As ProductDiscountGroupID, IsFixedPrice, ManufacturerPartNumber, Upc, " +
                    "IsCustomPrice, IsCallForPrice, Brand, " +
                    "    IsRecurring, RecurringInterval, RecurringIntervalUnit, RecurringNumberOfCycles," +
                    "    RecurringNumberOfTrialCycles, RecurringTrialAmount " +
                    "FROM (((( Product INNER JOIN ( SELECT ProductID, SUM( Stock ) AS SumStock FROM ProductStock " +
                    "GROUP BY ProductID ) AS S ON Product.ProductID = S.ProductID ) " +
                    "Left JOIN " +
                    "    (SELECT * FROM ProductLocale WHERE CultureID = @CultureID) AS C ON Product.ProductID = C.ProductID) " +
                    "INNER JOIN (SELECT  Distinct productID FROM Product" +
                        _tableName + ","+_tableName+" WHERE Product"+_tableName+"."+_tableName+"ID = "+_tableName+"."+_tableName+"ID and RootID = @RootID "
                        + enabledListCondition + " ) AS PC ON Product.ProductID = PC.ProductID ) " +
                        "LEFT JOIN ProductRecurring E ON E.ProductID = Product.ProductID) " +
                        "LEFT JOIN (SELECT * FROM ProductMetaInformation WHERE CultureID = @Culture2 AND StoreID = @StoreID) M ON Product.ProductID = M.ProductID WHERE ";


            paramList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paramList.Add( DataAccess.CreateParameterString( rootID ) );
            paramList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paramList.Add( DataAccess.CreateParameterString( storeID ) );

            if ( useStockInventoryControl )
            {
                cmdText += "( (SumStock > @SumStock AND UseInventory = @trueCondition) OR UseInventory = @falseCondotion ) AND";
                paramList.Add( DataAccess.CreateParameterInt32( outOfStockValue ) );
                paramList.Add( DataAccess.CreateParameterBool( true ) );
                paramList.Add( DataAccess.CreateParameterBool( false ) );
            }

            cmdText += " Product.IsEnabled = @ProductIsEnabled AND IsParentVisible = @IsParentVisible  ";

            if ( !isIncludeProductKit )
                cmdText += " AND Product.IsProductKit = 0 ";

            // ORDER BY NEWID() shuffles the rows before TOP takes numberOfRandomProducts of them.
            cmdText = cmdText + " ORDER BY NEWID();";

            // The two true values match @ProductIsEnabled and @IsParentVisible, which follow the
            // optional stock values in the text.
            paramList.Add( DataAccess.CreateParameterBool( true ) );
            paramList.Add( DataAccess.CreateParameterBool( true ) );

            DataTable dt = DataAccess.ExecuteSelect( cmdText, DataAccess.ConvertArrayListToDbParameters( paramList ) );
            return dt;
        }

        /// <summary>
        /// Same text, filters and value order as GetAllByRandom, with the same optional stock block
        /// and two closing boolean values.
        /// </summary>
        public DataTable GetAllByNewArrival( Culture culture, int numberOfRandomProducts, int outOfStockValue,
            bool useStockInventoryControl, String storeID, String rootID, String enabledListCondition, bool isIncludeProductKit )
        {
            ArrayList paramList = new ArrayList();

            string cmdText =
                    "SELECT DISTINCT TOP " + numberOfRandomProducts + " RandID = NEWID(), Product.ProductID, Name, " +
                    "    ShortDescription, LongDescription, UrlName, Sku, Model, ImageSecondary, " +
                    "    SumStock, Weight, FixedShippingCost, FreeShippingCost, ShippingCost, Manufacturer, Keywords, " +
                    "    IsTodaySpecial, IsDownloadable, DownloadPath, Product.IsEnabled, RelatedProducts, MerchantRating, " +
                    "    UseInventory, Product.DiscountGroupID As ProductDiscountGroupID, IsFixedPrice, ManufacturerPartNumber, Upc, " +
                    "IsCustomPrice, IsCallForPrice, Brand, " +
                    "    IsRecurring, RecurringInterval, RecurringIntervalUnit, RecurringNumberOfCycles," +
                    "    RecurringNumberOfTrialCycles, RecurringTrialAmount " +
                    "FROM (((( Product INNER JOIN ( SELECT ProductID, SUM( Stock ) AS SumStock FROM ProductStock " +
                    "GROUP BY ProductID ) AS S ON Product.ProductID = S.ProductID ) " +
                    "Left JOIN " +
                    "    (SELECT * FROM ProductLocale WHERE CultureID = @CultureID) AS C ON Product.ProductID = C.ProductID) " +
                    "INNER JOIN (SELECT  Distinct productID FROM Product" +
                        _tableName + ","+_tableName+" WHERE Product"+_tableName+"."+_tableName+"ID = "+_tableName+"."+_tableName+"ID and RootID = @RootID "
                        + enabledListCondition + " ) AS PC ON Product.ProductID = PC.ProductID ) " +
                        "LEFT JOIN ProductRecurring E ON E.ProductID = Product.ProductID) " +
                        "LEFT JOIN (SELECT * FROM ProductMetaInformation WHERE CultureID = @Culture2 AND StoreID = @StoreID) M ON Product.ProductID = M.ProductID WHERE ";


            paramList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paramList.Add( DataAccess.CreateParameterString( rootID ) );
            paramList.Add( DataAccess.CreateParameterString( culture.CultureID ) );
            paramList.Add( DataAccess.CreateParameterString( storeID ) );

            if ( useStockInventoryControl )
            {
                cmdText += "( (SumStock > @SumStock AND UseInventory = @trueCondition) OR UseInventory = @falseCondotion ) AND";
                paramList.Add( DataAccess.CreateParameterInt32( outOfStockValue ) );
                paramList.Add( DataAccess.CreateParameterBool( true ) );
                paramList.Add( DataAccess.CreateParameterBool( false ) );
            }

            cmdText += " Product.IsEnabled = @ProductIsEnabled AND IsParentVisible = @IsParentVisible  ";

            if ( !isIncludeProductKit )
                cmdText += " AND Product.IsProductKit = 0 ";

            cmdText = cmdText + " ORDER BY NEWID();";

            paramList.Add( DataAccess.CreateParameterBool( true ) );
            paramList.Add( DataAccess.CreateParameterBool( true ) );

            DataTable dt = DataAccess.ExecuteSelect( cmdText, DataAccess.ConvertArrayListToDbParameters( paramList ) );
            return dt;
        }

        #endregion

        /// <summary>
        /// Numbers products within one linked item from 1 in array order: ["12","4"] stores 1 for
        /// product 12 and 2 for product 4. All IDs are converted with ConvertUtilities.ToInt32, and
        /// each row is updated by its own statement.
        /// </summary>
        public void UpdateSortOrder( String categoryID, string[] sortedProductIDs )
        {
            for ( int i = 0; i < sortedProductIDs.Length; i++ )
            {
                string cmd = "UPDATE Product" + _tableName + " SET SortOrder = @SortOrder WHERE ProductID = @ProductID AND  " + _tableName + "ID = @CategoryID;";
                DbParameter[] param =
				{
					DataAccess.CreateParameterInt32( ConvertUtilities.ToInt32( i + 1 ) ),
					DataAccess.CreateParameterInt32( ConvertUtilities.ToInt32( sortedProductIDs[i] ) ),
					DataAccess.CreateParameterInt32( ConvertUtilities.ToInt32( categoryID ) )
				};

                DataAccess.ExecuteNonQuery( cmd, param );
            }
        }

        /// <summary>
        /// Counts link rows for one item; a result that does not parse as an integer is reported as
        /// 0.
        /// </summary>
        public int GetProductCountByCategoryDepartmentID( String ID )
        {
            string cmdText = "SELECT COUNT(ProductID) from Product" + _tableName + " WHERE " + _tableName + "ID = @ID;";

            int count;
            DbParameter[] parameterArray =
			{
				DataAccess.CreateParameterString( ID )
			};

            string countText = DataAccess.ExecuteScalar( cmdText, parameterArray );
            // TryParse keeps a null or non-numeric scalar from throwing, so a missing result
            // counts as zero.
            if ( Int32.TryParse( countText, out count ) )
                return count;
            else
                return 0;
        }

        /// <summary>
        /// Counts items that have a root or a parent, so top-level items with both values 0 are
        /// left out.
        /// </summary>
        public int GetCountAllWithoutRootCategoryDepartment()
        {
            string cmdText =
                "SELECT COUNT(" + _tableName + "ID) from " + _tableName + " WHERE RootID <> 0 OR Parent" + _tableName + "ID <> 0;";

            int count;
            string countText = DataAccess.ExecuteScalar( cmdText );

            if( int.TryParse( countText, out count ))
                return count;
            else
                return 0;
        }

        /// <summary>
        /// Maps each item ID to the comma-joined IDs of enabled products that are linked to more
        /// than one item. Products 5 (items 1 and 2) and 9 (items 1 and 3) give
        /// {"1":"5,9","2":"5","3":"9"}, with products in the order the rows arrive.
        /// </summary>
        public Dictionary<String, String> GetMultipleCategoryDepartmentProduct()
        {
            // ProductDup keeps products with more than one link row, and the comma join back to
            // the link table returns each of their links with the item ID.
            string innerCommandText =
                 "SELECT Product"+_tableName+".ProductID,Product"+_tableName+"."+_tableName+"ID from Product"+_tableName+",(SELECT ProductID,Count("+_tableName+"ID) as "+_tableName+"Count from Product"+_tableName+" Group by ProductID Having Count("+_tableName+"ID) > 1) as ProductDup,Product Where Product"+_tableName+".ProductID = ProductDup.ProductID AND Product"+_tableName+".ProductID = Product.ProductID AND Product.IsEnabled = 1";

            DataTable dt;


            dt = DataAccess.ExecuteSelect( innerCommandText);

            Dictionary<String, String> listProductDup = new Dictionary<String, String>();

            // The first product for an item creates the entry and later ones are appended after a
            // comma, so a product ID appears once per link row.
            foreach ( DataRow row in dt.Rows )
            {
                if ( !listProductDup.ContainsKey( row[_tableName+"ID"].ToString() ) )
                    listProductDup.Add( row[_tableName+"ID"].ToString(), row["ProductID"].ToString() );
                else
                    listProductDup[row[_tableName+"ID"].ToString()] += "," + row["ProductID"].ToString();
            }

            return listProductDup;
        }
	}
}
