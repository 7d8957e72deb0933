/*
 * Stores and loads shop categories and their per-culture locale rows through parameterised SQL,
 * and turns result tables into Category objects without any caching layer. Writes go through Save
 * or SaveWithIdentity, which open a DataTransactionScope. Inside it they insert or update the
 * Category row, place a new category after its siblings, and rewrite its CategoryLocale rows. Most
 * reads are handed to a CategoryHelperRepository bound to the Category table, and its DataTables
 * are mapped row by row into Category or CategoryLocale objects. Paged overloads mostly load the
 * full list and slice it in memory, and sort-order maintenance routes back through the repository
 * held by DataAccessContext.
 */
namespace Torvalio.Data
{
    using System.Data;
    using System.Linq;
    using System.Collections.Generic;
    using System.Data.Common;
    using Torvalio.Domain;
    using Torvalio.Domain.DataInterfaces;
    using Torvalio.Domain.Products;
    using Torvalio.Shared.DataAccess;
    using Torvalio.Shared.Utilities;
    using Torvalio.Base.Domain;
    using Torvalio.Domain.Stores;
    using Torvalio.Domain.Base;
    using Torvalio.DataAccessLib;


    /// <summary>
    /// Implements ICategoryRepository by querying the database on each call; apart from the two
    /// helper objects, no state is kept on the instance.
    /// </summary>
    public class CategoryRepositoryNoCache : ICategoryRepository
    {
        /// <summary>
        /// Per-instance helper that runs the shared read, delete and lookup queries; it is
        /// constructed with the table name "Category".
        /// </summary>
        private CategoryHelperRepository _categoryHelperRepository = new CategoryHelperRepository("Category");

        /// <summary>
        /// Category column list with CategoryID qualified by table name, so it stays unambiguous
        /// when Category is joined to CategoryLocale; the trailing space lets another clause be
        /// appended directly.
        /// </summary>
        private const string AllCategoryFields =
            "Category.CategoryID, ImageFile, ParentCategoryID, " +
            "Category.IsEnabled, SortOrder, DiscountGroupID, Other1, Other2, Other3, Other4, Other5, " +
            "CategoryListLayoutPath, ProductListLayoutPath, RootID, IsAnchor, " +
            "IsShowNewArrival, NewArrivalAmount ";
        /// <summary>
        /// Column list for CategoryLocale rows; CategoryID is left unqualified, so it suits queries
        /// over that table alone.
        /// </summary>
        private const string AllCategoryLocaleFields =
            "CategoryID, CultureID, Name, Description, MetaKeyword, MetaDescription, ImageAlt, " +
            "ImageTitle, UrlName ";

        /// <summary>
        /// Combined Category and CategoryLocale columns for a joined query that yields one row per
        /// category in one culture, the same columns CreateOneCategoryFromRow reads.
        /// </summary>
        private const string AllCategoryFieldsWithLocale =
            "Category.CategoryID, Name, Description, ImageFile, " +
            "ParentCategoryID, UrlName, " +
            "Category.IsEnabled, SortOrder, DiscountGroupID, Other1, Other2, Other3, Other4, Other5, " +
            "IsAnchor, IsShowNewArrival, NewArrivalAmount, CategoryListLayoutPath, ProductListLayoutPath, " +
            "RootID, MetaKeyword, MetaDescription, ImageAlt, ImageTitle ";

        /// <summary>
        /// Static, so every repository instance shares one helper; it builds locale URL names
        /// against CategoryLocale keyed by CategoryID.
        /// </summary>
        private static UrlNameAccessHelper _urlNameHelper = new UrlNameAccessHelper( "CategoryLocale", "CategoryID" );

        /// <summary>
        /// Qualifies a column name for joined queries. The match is case-insensitive, so
        /// "CategoryID" or "categoryid" becomes "Category.CategoryID", while any other name, such
        /// as "SortOrder", is returned unchanged.
        /// </summary>
        private static string ConvertFieldName( string fieldName )
        {
            switch ( fieldName.ToLower() )
            {
                case "categoryid":
                    return "Category.CategoryID";
                default:
                    return fieldName;
            }
        }

        // Helper Methods

        private string GetCultureID( Culture culture )
        {
            return culture.CultureID;
        }

        /// <summary>
        /// Removes the locale rows of one category for every culture; Update pairs this with
        /// InsertCategoryLocales to replace the whole set rather than edit rows one by one.
        /// </summary>
        private void DeleteCategoryLocales( string categoryID )
        {
            string sql = "DELETE FROM CategoryLocale " +
                "WHERE CategoryID = @CategoryID; ";

            DbParameter[] dbParams = new DbParameter[]
            {
                DataAccess.CreateParameterString( categoryID ),
            };

            DataAccess.ExecuteNonQuery( sql, dbParams );
        }

        /// <summary>
        /// Writes one CategoryLocale row per locale, one statement each. The category must already
        /// have its CategoryID set, because every row is keyed by it.
        /// </summary>
        private void InsertCategoryLocales( Category category )
        {
            foreach ( BaseCategoryLocale locale in category.Locales )
            {
                // The URL name is rebuilt from the locale name on every insert and written back
                // onto the locale object, so renaming a category during Update also changes its
                // URL name.
                locale.UrlName = _urlNameHelper.CreateLocaleUrlName( locale.Name );

                string sql = "INSERT INTO CategoryLocale ( " +
                    "CategoryID, CultureID, Name, Description, " +
                    "MetaKeyword, MetaDescription, ImageAlt, ImageTitle, UrlName ) " +
                    "VALUES ( @CategoryID, @CultureID, @Name, @Description, " +
                    "@MetaKeyword, @MetaDescription, @ImageAlt, @ImageTitle, @UrlName ); SELECT @@Identity; ";

                DbParameter[] dbParams = new DbParameter[]
                {
                    DataAccess.CreateParameterString( category.CategoryID ),
                    DataAccess.CreateParameterString( locale.CultureID ),
                    DataAccess.CreateParameterString( locale.Name ),
                    DataAccess.CreateParameterString( locale.Description ),
                    DataAccess.CreateParameterString( locale.MetaKeyword ),
                    DataAccess.CreateParameterString( locale.MetaDescription ),
                    DataAccess.CreateParameterString( locale.ImageAlt ),
                    DataAccess.CreateParameterString( locale.ImageTitle ),
                    DataAccess.CreateParameterString( locale.UrlName )
                };

                DataAccess.ExecuteNonQuery( sql, dbParams );
            }
        }

        /// <summary>
        /// Inserts a new Category row and then its locales; Save calls it inside its transaction
        /// scope, so both inserts run in the same scope.
        /// </summary>
        private Category Create( Category category )
        {
            // A new category goes to the end of its sibling list, and siblings are rows that share
            // both the parent and the root.
            string sql = "SELECT COUNT(*) FROM Category " +
                         "WHERE ParentCategoryID = @ParentCategoryID and RootID = @RootID;";

            DbParameter[] dbParams = new DbParameter[]
            {
                DataAccess.CreateParameterString( category.ParentCategoryID ), 
                DataAccess.CreateParameterString( category.RootID ),
            };

            // ExecuteScalar returns the count as a string, which is parsed here. The
            // post-increment below binds the count itself, so with three existing siblings the new
            // row gets SortOrder 3.
            int sortOrder = int.Parse( DataAccess.ExecuteScalar( sql, dbParams ) );

            // The trailing SELECT @@Identity returns the identity value the insert generated, and
            // ExecuteScalar hands it back as the new CategoryID.
            sql = "INSERT INTO Category ( " +
                  "ImageFile, ParentCategoryID, " +
                  "SortOrder, DiscountGroupID, IsEnabled,  " +
                  "Other1, Other2, Other3, Other4, Other5, " +
                  "CategoryListLayoutPath, ProductListLayoutPath, RootID, IsAnchor, " +
                  "IsShowNewArrival, NewArrivalAmount ) " +
                  "VALUES ( @Image, @ParentCategoryID, " +
                  "@SortOrder, @DiscountGroupID, @IsEnabled,  " +
                  "@Other1, @Other2, @Other3, @Other4, @Other5, " +
                  "@CategoryListLayoutPath, @ProductListLayoutPath, @RootID, @IsAnchor, " +
                  "@IsShowNewArrival, @NewArrivalAmount ); " +
                  "SELECT @@Identity; ";

            // The parameter factories are given no names, so this array must follow the order of
            // the @ placeholders above; @Image receives ImageFile.
            dbParams = new DbParameter[]
            {
                DataAccess.CreateParameterString( category.ImageFile ),
                DataAccess.CreateParameterString( category.ParentCategoryID ),
                DataAccess.CreateParameterInt32( sortOrder++ ),
                DataAccess.CreateParameterInt32( category.DiscountGroupID ),
                DataAccess.CreateParameterBool( category.IsEnabled ),
                DataAccess.CreateParameterString( category.Other1 ),
                DataAccess.CreateParameterString( category.Other2 ),
                DataAccess.CreateParameterString( category.Other3 ),
                DataAccess.CreateParameterString( category.Other4 ),
                DataAccess.CreateParameterString( category.Other5 ),
                DataAccess.CreateParameterString( category.CategoryListLayoutPath ),
                DataAccess.CreateParameterString( category.ProductListLayoutPath ),
                DataAccess.CreateParameterString( category.RootID ),
                DataAccess.CreateParameterBool( category.IsAnchor ),
                DataAccess.CreateParameterBool( category.IsShowNewArrival ),
                DataAccess.CreateParameterInt32( category.NewArrivalAmount ),
            };

            string id = DataAccess.ExecuteScalar( sql, dbParams );
            // The ID has to be stored before InsertCategoryLocales runs, since each locale row is
            // written with category.CategoryID.
            category.CategoryID = id;
            InsertCategoryLocales( category );

            return category;
        }

        /// <summary>
        /// Inserts a category under the CategoryID already set on the object instead of a generated
        /// one, then inserts its locales. The sibling count and SortOrder rule are the same as in
        /// Create.
        /// </summary>
        private Category CreateWithIdentity( Category category )
        {
            string sql = "SELECT COUNT(*) FROM Category " +
                         "WHERE ParentCategoryID = @ParentCategoryID and RootID = @RootID;";

            DbParameter[] dbParams = new DbParameter[]
            {
                DataAccess.CreateParameterString( category.ParentCategoryID ),
                DataAccess.CreateParameterString( category.RootID ),
            };

            int sortOrder = int.Parse( DataAccess.ExecuteScalar( sql, dbParams ) );

            // IDENTITY_INSERT is turned on for the Category table so the explicit CategoryID value
            // is accepted, then turned off again in the same batch; this is SQL Server syntax.
            sql = "SET IDENTITY_INSERT [dbo].[Category] ON " +
                  "INSERT INTO Category (CategoryID, ImageFile, ParentCategoryID, " +
                  "SortOrder, DiscountGroupID, IsEnabled,  " +
                  "Other1, Other2, Other3, Other4, Other5, " +
                  "CategoryListLayoutPath, ProductListLayoutPath, RootID, IsAnchor, " +
                  "IsShowNewArrival, NewArrivalAmount ) " +
                  "VALUES ( @CategoryID, @Image, @ParentCategoryID, " +
                  "@SortOrder, @DiscountGroupID, @IsEnabled,  " +
                  "@Other1, @Other2, @Other3, @Other4, @Other5, " +
                  "@CategoryListLayoutPath, @ProductListLayoutPath, @RootID, @IsAnchor, " +
                  "@IsShowNewArrival, @NewArrivalAmount ); " +
                  "SET IDENTITY_INSERT [dbo].[Category] OFF ";

            dbParams = new DbParameter[]
            {
                DataAccess.CreateParameterString( category.CategoryID ),
                DataAccess.CreateParameterString( category.ImageFile ),
                DataAccess.CreateParameterString( category.ParentCategoryID ),
                DataAccess.CreateParameterInt32( sortOrder++ ),
                DataAccess.CreateParameterInt32( category.DiscountGroupID ),
                DataAccess.CreateParameterBool( category.IsEnabled ),
                DataAccess.CreateParameterString( category.Other1 ),
                DataAccess.CreateParameterString( category.Other2 ),
                DataAccess.CreateParameterString( category.Other3 ),
                DataAccess.CreateParameterString( category.Other4 ),
                DataAccess.CreateParameterString( category.Other5 ),
                DataAccess.CreateParameterString( category.CategoryListLayoutPath ),
                DataAccess.CreateParameterString( category.ProductListLayoutPath ),
                DataAccess.CreateParameterString( category.RootID ),
                DataAccess.CreateParameterBool( category.IsAnchor ),
                DataAccess.CreateParameterBool( category.IsShowNewArrival ),
                DataAccess.CreateParameterInt32( category.NewArrivalAmount ),
            };

            string id = DataAccess.ExecuteScalar( sql, dbParams );
            // The category keeps the CategoryID it came with, so its locales are written under
            // that ID.
            InsertCategoryLocales( category );

            return category;
        }

        /// <summary>
        /// Linear search over an in-memory list. When nothing matches it returns the Category.Null
        /// object rather than null, so callers test IsNull.
        /// </summary>
        private Category FindByCategoryID( IList<Category> allCategories, string categoryID )
        {
            foreach ( Category category in allCategories )
            {
                if ( category.CategoryID == categoryID )
                    return category;
            }

            return Category.Null;
        }

        /// <summary>
        /// Walks parent links upward from childID and reports whether parentID is reached before
        /// the root marker "0". Example: with A (parent 0), B (parent A) and C (parent B),
        /// IsChildOf(list, "C", "A") steps C to B to A and returns true, while IsChildOf(list, "A",
        /// "C") steps A to 0 and returns false. A childID equal to parentID returns true without
        /// any lookup.
        /// </summary>
        private bool IsChildOf( IList<Category> allCategories, string childID, string parentID )
        {
            string currentChildID = childID;
            int level = 0;
            // Both IDs are compared as strings, so a root's ParentCategoryID must read exactly "0"
            // for the walk to stop there.
            while ( currentChildID != parentID && currentChildID != "0" )
            {
                Category category = FindByCategoryID( allCategories, currentChildID );
                // A parent link that points to no known category throws instead of returning
                // false.
                if ( category.IsNull )
                {
                    throw new DataAccessException(
                        "Cannot find category with a category ID " + currentChildID + "." );
                }

                // Each step is counted. A true chain cannot be longer than the number of
                // categories, so passing that count means the links loop, and the walk ends with
                // an exception instead of running forever.
                level++;
                if ( level > allCategories.Count )
                    throw new DataAccessException( "Invalid parent-child category relationship. Possibly a circular list" );

                currentChildID = category.ParentCategoryID.ToString();
            }

            if ( currentChildID == parentID )
                return true;
            else
                return false;
        }

        /// <summary>
        /// Updates a category's own row and replaces its locales. Before writing, it refuses a
        /// parent that would place the category under itself or under one of its own descendants.
        /// </summary>
        private Category Update( Category category )
        {
            // Loads every category in the default culture so parent chains can be traced in
            // memory; those chains reflect the stored parents, not the new one being saved.
            IList<Category> allCategories = GetAll( category.DefaultCulture, "CategoryID" );

            // Asks whether the proposed parent descends from this category. Example: if B's parent
            // is A and A is edited to take B as its parent, the walk from B reaches A and the
            // update throws; choosing the category as its own parent throws the same way.
            if ( IsChildOf( allCategories, category.ParentCategoryID, category.CategoryID ) )
            {
                Category parent = FindByCategoryID( allCategories, category.ParentCategoryID );
                throw new DataAccessException( "Category '" + category.Name +
                    "' is already the parent of category '" + parent.Name + "'. Cannot be chosen as the parent." );
            }

            // SortOrder and RootID are not in the SET list, so an update keeps the stored position
            // and root.
            string sql =
                "UPDATE Category " +
                "SET ImageFile = @ImageFile, ParentCategoryID = @ParentCategoryID, " +
                "    DiscountGroupID = @DiscountGroupID, IsEnabled = @IsEnabled, " +
                "    Other1 = @Other1, Other2 = @Other2, Other3 = @Other3, Other4 = @Other4, Other5 = @Other5, " +
                "    CategoryListLayoutPath = @CategoryListLayoutPath, ProductListLayoutPath = @ProductListLayoutPath, " +
                "IsAnchor = @IsAnchor, IsShowNewArrival = @IsShowNewArrival, NewArrivalAmount = @NewArrivalAmount " +
                "WHERE CategoryID = @CategoryID; ";

            // Bound by position like the other writes, with CategoryID last to match the WHERE
            // clause.
            DbParameter[] dbParams = new DbParameter[]
            {
                DataAccess.CreateParameterString( category.ImageFile ),
                DataAccess.CreateParameterString( category.ParentCategoryID ),
                DataAccess.CreateParameterInt32( category.DiscountGroupID ),
                DataAccess.CreateParameterBool( category.IsEnabled ),
                DataAccess.CreateParameterString( category.Other1 ),
                DataAccess.CreateParameterString( category.Other2 ),
                DataAccess.CreateParameterString( category.Other3 ),
                DataAccess.CreateParameterString( category.Other4 ),
                DataAccess.CreateParameterString( category.Other5 ),
                DataAccess.CreateParameterString( category.CategoryListLayoutPath ),
                DataAccess.CreateParameterString( category.ProductListLayoutPath ),
                DataAccess.CreateParameterBool( category.IsAnchor ),
                DataAccess.CreateParameterBool( category.IsShowNewArrival ),
                DataAccess.CreateParameterInt32( category.NewArrivalAmount ),
            
                DataAccess.CreateParameterString( category.CategoryID ),
            };

            int affected = DataAccess.ExecuteNonQuery( sql, dbParams );

            // Zero affected rows means no row has this ID; throwing here keeps Save from reaching
            // scope.Complete.
            if ( affected == 0 )
                throw new DataAccessException( "Category Update Failed. Not Found category with ID: " + category.CategoryID + ", Name: " + category.Name );

            // Load runs before the old locale rows are deleted, so anything it reads from storage
            // is read while they still exist; the delete and insert then swap in the in-memory
            // set.
            category.Locales.Load();
            DeleteCategoryLocales( category.CategoryID );
            InsertCategoryLocales( category );

            return category;
        }

        /// <summary>
        /// Maps one row of a joined category-and-locale query into a Category for the given
        /// culture. The row must carry the locale columns Name through UrlName as well as the
        /// Category columns, or the indexer throws.
        /// </summary>
        private Category CreateOneCategoryFromRow( Culture defaultCulture, DataRow row )
        {
            Category category = new Category( defaultCulture );

            category.CategoryID = row["CategoryID"].ToString();
            category.ImageFile = row["ImageFile"].ToString();
            category.ParentCategoryID = row["ParentCategoryID"].ToString();
            // The direct casts need the column to hold a real int or bool, and a DBNull value
            // throws InvalidCastException; the ToString calls instead turn DBNull into an empty
            // string.
            category.DiscountGroupID = (int)row["DiscountGroupID"];
            category.IsEnabled = (bool)row["IsEnabled"];
            category.Other1 = row["Other1"].ToString();
            category.Other2 = row["Other2"].ToString();
            category.Other3 = row["Other3"].ToString();
            category.Other4 = row["Other4"].ToString();
            category.Other5 = row["Other5"].ToString();
            category.CategoryListLayoutPath = ConvertUtilities.ToString( row["CategoryListLayoutPath"] );
            category.ProductListLayoutPath = ConvertUtilities.ToString( row["ProductListLayoutPath"] );
            category.RootID = row["RootID"].ToString();
            category.IsAnchor = (bool)row["IsAnchor"];
            category.IsShowNewArrival = (bool)row["IsShowNewArrival"];
            category.NewArrivalAmount = (int)row["NewArrivalAmount"];

            category.Name = row["Name"].ToString();
            category.Description = row["Description"].ToString();
            category.MetaKeyword = row["MetaKeyword"].ToString();
            category.MetaDescription = row["MetaDescription"].ToString();
            category.ImageAlt = row["ImageAlt"].ToString();
            category.ImageTitle = row["ImageTitle"].ToString();
            category.UrlName = row["UrlName"].ToString();

            return category;
        }

        /// <summary>
        /// Maps a CategoryLocale row; CategoryID is not copied, so within its category the locale
        /// is told apart only by CultureID.
        /// </summary>
        private CategoryLocale CreateOneCategoryLocaleFromRow( DataRow row )
        {
            CategoryLocale locale = new CategoryLocale();

            locale.CultureID = row["CultureID"].ToString();
            locale.Name = row["Name"].ToString();
            locale.Description = row["Description"].ToString();
            locale.MetaKeyword = row["MetaKeyword"].ToString();
            locale.MetaDescription = row["MetaDescription"].ToString();
            locale.ImageAlt = row["ImageAlt"].ToString();
            locale.ImageTitle = row["ImageTitle"].ToString();
            locale.UrlName = row["UrlName"].ToString();

            return locale;
        }

        /// <summary>
        /// Keeps the table's row order, one locale per row.
        /// </summary>
        private List<ILocale> ConvertCategoryLocaleTableToList( DataTable localeTable )
        {
            List<ILocale> locales = new List<ILocale>();

            foreach ( DataRow row in localeTable.Rows )
                locales.Add( CreateOneCategoryLocaleFromRow( row ) );

            return locales;
        }

        /// <summary>
        /// Keeps the table's row order, so any sort applied by the helper's query carries into the
        /// list.
        /// </summary>
        private IList<Category> ConvertCategoryTableToList(
            Culture defaultCulture, DataTable table )
        {
            IList<Category> categoryList = new List<Category>();

            foreach ( DataRow row in table.Rows )
                categoryList.Add( CreateOneCategoryFromRow( defaultCulture, row ) );

            return categoryList;
        }

        /// <summary>
        /// Returns the items from startIndex to endIndex inclusive, stopping at the end of the
        /// list. Example: with 15 items, startIndex 10 and endIndex 19 give items 10 to 14. A
        /// startIndex past the end gives an empty list, and a negative one makes the list indexer
        /// throw.
        /// </summary>
        private IList<Category> GetOnlyIndex( IList<Category> categoryList, int startIndex, int endIndex )
        {
            IList<Category> list = new List<Category>();
            for ( int i = startIndex; i <= endIndex && i < categoryList.Count; i++ )
            {
                list.Add( categoryList[i] );
            }

            return list;
        }

        // ICategoryRepository Implementation

        public Category Save( Category category )
        {
            Category returnCategory;

            // Create or Update runs inside the scope, and Complete is reached only if it returns
            // without throwing.
            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                // The string "0" marks a category that has never been stored; any other ID takes
                // the Update path.
                if ( category.CategoryID == "0" )
                    returnCategory = Create( category );
                else
                    returnCategory = Update( category );

                scope.Complete();
            }

            return returnCategory;
        }

        public Category SaveWithIdentity( Category category )
        {
            Category returnCategory;

            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                // Never takes the Update path, whatever the CategoryID.
                returnCategory = CreateWithIdentity( category );

                scope.Complete();
            }

            return returnCategory;
        }

        /// <summary>
        /// Deletion is left entirely to the helper repository.
        /// </summary>
        public void Delete( string categoryID )
        {
            _categoryHelperRepository.Delete( categoryID );
        }

        public void DeleteLocalesByCultureID( string cultureID )
        {
            _categoryHelperRepository.DeleteLocalesByCultureID( cultureID );
        }

        /// <summary>
        /// Moves categoryID to the end of its siblings and renumbers the whole group. Example:
        /// siblings A, B, C in SortOrder plus a new D give the array [A, B, C, D] and SortOrder
        /// values 1 to 4.
        /// </summary>
        public void ReArrangeSortOrder( Culture culture, string parentCategoryID, string categoryID, BoolFilter isEnabled )
        {
            // Reads through the repository held by DataAccessContext rather than this instance, so
            // whichever repository is configured there answers the query.
            IList<Category> categories =
                Torvalio.Domain.DataAccessContext.CategoryRepository.GetByParentID(
                    culture, parentCategoryID, "SortOrder", isEnabled );

            int i = 0;
            // The extra slot holds categoryID. If categoryID is already among the siblings it
            // appears twice; UpdateSortOrder writes in array order, so the later entry wins and
            // the category ends up last.
            string[] sortedList = new string[categories.Count + 1];

            foreach ( Category category in categories )
            {
                sortedList[i] = category.CategoryID;
                i++;
            }

            sortedList[i] = categoryID;
            Torvalio.Domain.DataAccessContext.CategoryRepository.UpdateSortOrder( sortedList );
        }

        /// <summary>
        /// Renumbers a parent's children 1 to n in their current SortOrder order, closing any gaps,
        /// without adding an entry.
        /// </summary>
        public void ReArrangeSortOrderByParentCategoryID( Culture culture, string parentCategoryID, BoolFilter isEnabled )
        {
            IList<Category> categories =
                Torvalio.Domain.DataAccessContext.CategoryRepository.GetByParentID(
                culture, parentCategoryID, "sortOrder", isEnabled );

            string[] sortedList = new string[categories.Count];

            int i = 0;
            foreach ( Category category in categories )
            {
                sortedList[i] = category.CategoryID;
                i++;
            }

            Torvalio.Domain.DataAccessContext.CategoryRepository.UpdateSortOrder( sortedList );
        }

        /// <summary>
        /// Writes positions from 1 upward in array order, one UPDATE per ID; an empty array changes
        /// nothing.
        /// </summary>
        public void UpdateSortOrder( string[] sortedCategoryIDs )
        {
            int i = 0;
            foreach ( string id in sortedCategoryIDs )
            {
                // Incrementing before use gives the first ID position 1, not 0.
                ++i;

                string sql = "UPDATE Category SET SortOrder = @SortOrder WHERE CategoryID = @CategoryID;";

                // The position is bound as a string parameter, and conversion to the SortOrder
                // column's type is left to the database.
                DbParameter[] dbParams = new DbParameter[]
                {
                    DataAccess.CreateParameterString( i.ToString() ),
                    DataAccess.CreateParameterString( id ),
                };

                DataAccess.ExecuteNonQuery( sql, dbParams );
            }
        }

        /// <summary>
        /// Only the first row is used if the helper returns more than one; an empty table yields
        /// Category.Null.
        /// </summary>
        public Category GetOne( Culture culture, string categoryID )
        {
            DataTable categoryTable = _categoryHelperRepository.GetOne( culture, categoryID );

            if ( categoryTable.Rows.Count > 0 )
                return CreateOneCategoryFromRow( culture, categoryTable.Rows[0] );
            else
                return Category.Null;
        }

        /// <summary>
        /// Same lookup pattern as GetOne, keyed by URL name within the culture.
        /// </summary>
        public Category GetOneByUrlName( Culture culture, string urlName )
        {
            DataTable table = _categoryHelperRepository.GetOneByUrlName( culture, urlName );

            if ( table.Rows.Count > 0 )
                return CreateOneCategoryFromRow( culture, table.Rows[0] );
            else
                return Category.Null;
        }

        public IList<Category> GetByParentID( Culture culture, string parentCategoryID, string sortBy,
            BoolFilter isEnabled )
        {
            DataTable categoryTable = _categoryHelperRepository.GetByParentID( culture, parentCategoryID, sortBy, isEnabled );
            // Setting CategoryID as the primary key makes the DataTable enforce uniqueness, so
            // duplicate IDs in the result throw here.
            categoryTable.PrimaryKey = new DataColumn[] { categoryTable.Columns["CategoryID"] };

            return ConvertCategoryTableToList( culture, categoryTable );
        }

        public IList<Category> GetByParentIDAndRootID( Culture culture, string parentCategoryID, string rootID, 
            string sortBy, BoolFilter isEnabled )
        {
            DataTable categoryTable = _categoryHelperRepository.GetByParentIDAndRootID( culture, parentCategoryID, rootID, 
                sortBy, isEnabled );
            categoryTable.PrimaryKey = new DataColumn[] { categoryTable.Columns["CategoryID"] };

            return ConvertCategoryTableToList( culture, categoryTable );
        }

        /// <summary>
        /// Paging is done in memory: the whole child list is loaded, howManyItems reports its full
        /// length, and only the requested slice is returned.
        /// </summary>
        public IList<Category> GetByParentID( Culture culture, string parentCategoryID, string sortBy,
            BoolFilter isEnabled, int startIndex, int endIndex, out int howManyItems )
        {
            IList<Category> categoryList = GetByParentID( culture, parentCategoryID, sortBy, isEnabled );
            howManyItems = categoryList.Count;

            return GetOnlyIndex( categoryList, startIndex, endIndex );
        }

        public IList<Category> GetByRootID( Culture culture, string rootID, string sortBy,
            BoolFilter isEnabled )
        {
            DataTable categoryTable = _categoryHelperRepository.GetByRootID( culture, rootID, sortBy, isEnabled );
            categoryTable.PrimaryKey = new DataColumn[] { categoryTable.Columns["CategoryID"] };

            return ConvertCategoryTableToList( culture, categoryTable );
        }

        public IList<Category> GetByRootIDLeafOnly( Culture culture, string rootID, string sortBy,
            BoolFilter isEnabled )
        {
            DataTable categoryTable = _categoryHelperRepository.GetByRootIDLeafOnly( culture, rootID, sortBy, isEnabled );
            categoryTable.PrimaryKey = new DataColumn[] { categoryTable.Columns["CategoryID"] };

            return ConvertCategoryTableToList( culture, categoryTable );
        }

        public IList<Category> GetByRootIDNotLeaf( Culture culture, string rootID, string sortBy, BoolFilter isEnabled )
        {
            DataTable categoryTable = _categoryHelperRepository.GetByRootIDNotLeaf( culture, rootID, sortBy, isEnabled );
            categoryTable.PrimaryKey = new DataColumn[] { categoryTable.Columns["CategoryID"] };

            return ConvertCategoryTableToList( culture, categoryTable );
        }

        public IList<Category> GetByRootIDNoProduct( Culture culture, string rootID, string sortBy, BoolFilter isEnabled )
        {
            DataTable categoryTable = _categoryHelperRepository.GetByRootIDNoProduct( culture, rootID, sortBy, isEnabled );
            categoryTable.PrimaryKey = new DataColumn[] { categoryTable.Columns["CategoryID"] };

            return ConvertCategoryTableToList( culture, categoryTable );
        }

        /// <summary>
        /// Same in-memory paging as the parent-ID overload.
        /// </summary>
        public IList<Category> GetByRootID( Culture culture, string rootID, string sortBy,
            BoolFilter isEnabled, int startIndex, int endIndex, out int howManyItems )
        {
            IList<Category> categoryList = GetByRootID( culture, rootID, sortBy, isEnabled );
            howManyItems = categoryList.Count;

            return GetOnlyIndex( categoryList, startIndex, endIndex );
        }

        public IList<Category> GetRootCategory( Culture culture, string sortBy,
            BoolFilter isEnabled )
        {
            DataTable categoryTable = _categoryHelperRepository.GetRootCategory( culture, sortBy, isEnabled );
            categoryTable.PrimaryKey = new DataColumn[] { categoryTable.Columns["CategoryID"] };

            return ConvertCategoryTableToList( culture, categoryTable );
        }

        public IList<Category> GetRootCategory( Culture culture, string sortBy,
            BoolFilter isEnabled, int startIndex, int endIndex, out int howManyItems )
        {
            IList<Category> categoryList = GetRootCategory( culture, sortBy, isEnabled );
            howManyItems = categoryList.Count;

            return GetOnlyIndex( categoryList, startIndex, endIndex );
        }

        /// <summary>
        /// Unlike the other paged reads, the helper pages inside the query, and howManyItems comes
        /// from a separate count query rather than from the length of the returned list.
        /// </summary>
        public IList<Category> GetByParentUrlName( Culture culture, string parentCategoryName, string sortBy, 
            BoolFilter isEnabled, int startIndex, int endIndex, out int howManyItems )
        {
            DataTable categoryTable = _categoryHelperRepository.GetByParentUrlName( culture,
                parentCategoryName, sortBy, isEnabled, startIndex, endIndex );

            howManyItems = _categoryHelperRepository.GetCountByParentUrlName( culture, parentCategoryName, sortBy, isEnabled );

            return ConvertCategoryTableToList( culture, categoryTable );
        }

        /// <summary>
        /// Unlike the filtered GetAll, this overload sets no primary key on the result table.
        /// </summary>
        public IList<Category> GetAll( Culture culture, string sortBy )
        {
            DataTable categoryTable = _categoryHelperRepository.GetAll( culture, sortBy );

            return ConvertCategoryTableToList( culture, categoryTable );
        }

        public IList<Category> GetAllLeafCategory( Culture culture, string sortBy )
        {
            DataTable categoryTable = _categoryHelperRepository.GetAllLeafOnly( culture, sortBy );

            return ConvertCategoryTableToList( culture, categoryTable );
        }

        public IList<Category> GetAll( Culture culture, string sortBy, BoolFilter isEnabled )
        {
            DataTable categoryTable = _categoryHelperRepository.GetAll( culture, sortBy, isEnabled );
            categoryTable.PrimaryKey = new DataColumn[] { categoryTable.Columns["CategoryID"] };

            return ConvertCategoryTableToList( culture, categoryTable );
        }

        /// <summary>
        /// Pages over the unfiltered GetAll in memory.
        /// </summary>
        public IList<Category> GetAll( Culture culture, string sortBy,
            int startIndex, int endIndex, out int howManyItems )
        {
            IList<Category> categoryList = GetAll( culture, sortBy );
            howManyItems = categoryList.Count;

            return GetOnlyIndex( categoryList, startIndex, endIndex );
        }

        public IList<Category> GetAllWithoutRootCategory( Culture culture, string sortBy )
        {
            DataTable categoryTable = _categoryHelperRepository.GetAllWithoutRootCategory( culture, sortBy );

            return ConvertCategoryTableToList( culture, categoryTable );
        }

        /// <summary>
        /// Reads the locales of one category for every culture.
        /// </summary>
        public IList<ILocale> GetLocales( string categoryID )
        {
            DataTable localeTable = _categoryHelperRepository.GetLocales( categoryID );

            return ConvertCategoryLocaleTableToList( localeTable );
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            return _categoryHelperRepository.GetTableSchema();
        }

        public bool IsLeaf( string categoryID )
        {
            return _categoryHelperRepository.IsLeaf( categoryID );
        }

        public bool IsCategoryIDNotLeaf( string parentCategoryID )
        {
            return _categoryHelperRepository.IsNotLeaf( parentCategoryID );
        }

        public bool IsUrlNameNotLeaf( string parentCategoryUrlName )
        {
            return _categoryHelperRepository.IsUrlNameNotLeaf( parentCategoryUrlName );
        }

        public void RefreshUrlName( string categoryID, string name )
        {
            _categoryHelperRepository.RefreshUrlName( categoryID, name );
        }


        public IList<Category> SearchCategory( Culture culture, string sortBy, SearchFilter searchFilter )
        {
            DataTable categoryTable = _categoryHelperRepository.Search( culture, sortBy, searchFilter );
            categoryTable.PrimaryKey = new DataColumn[] { categoryTable.Columns["CategoryID"] };

            return ConvertCategoryTableToList( culture, categoryTable );
        }

        public IList<Category> SearchCategoryByRootID( Culture culture, string sortBy, SearchFilter searchFilter,
            string rootID )
        {
            DataTable categoryTable = _categoryHelperRepository.SearchByRootID( culture, sortBy, searchFilter,  rootID );
            categoryTable.PrimaryKey = new DataColumn[] { categoryTable.Columns["CategoryID"] };

            return ConvertCategoryTableToList( culture, categoryTable );
        }

        public IList<Category> SearchRootCategory( Culture culture, string sortBy, SearchFilter searchFilter )
        {
            DataTable categoryTable = _categoryHelperRepository.SearchRoot( culture, sortBy, searchFilter );
            categoryTable.PrimaryKey = new DataColumn[] { categoryTable.Columns["CategoryID"] };

            return ConvertCategoryTableToList( culture, categoryTable );
        }

        /// <summary>
        /// Collects the leaf category IDs under parentCategoryID into list and returns that same
        /// list. A leaf passed in is added itself. Otherwise its direct children are appended, and
        /// each child that is not a leaf is removed and replaced by its own leaves through a
        /// recursive call.
        /// </summary>
        public IList<string> GetLeafFromCategoryID( string parentCategoryID, IList<string> list )
        {
            if ( _categoryHelperRepository.IsNotLeaf( parentCategoryID ) )
            {
                DbParameter[] dbParams = new DbParameter[]
                {
                    DataAccess.CreateParameterString( parentCategoryID ),
                };

                // Reads only the direct children, straight from the Category table and without
                // locale data.
                DataTable table = DataAccess.ExecuteSelect(
                " SELECT * FROM Category " +
                " WHERE ParentCategoryID = @ParentCategoryID", dbParams );

                foreach ( DataRow row in table.Rows )
                    list.Add( row["CategoryID"].ToString() );

                // Count is read on every pass, so entries appended by the recursive calls are
                // visited too, as are entries that were already in list before this call.
                for ( int i = 0; i <= list.Count - 1; i++ )
                {
                    string id = list[i];
                    if ( _categoryHelperRepository.IsNotLeaf( id ) )
                    {
                        list.RemoveAt( i );
                        
                        // The recursion goes through the repository held by DataAccessContext and
                        // appends to the same list instance.
                        Torvalio.Domain.DataAccessContext.CategoryRepository.GetLeafFromCategoryID( id, list );
                    }
                }
            }
            else
            {
                list.Add( parentCategoryID );
            }

            return list;
        }

        /// <summary>
        /// Delegates the discount-group membership check to the helper.
        /// </summary>
        public bool HasCategoryInDiscountGroup( string discountgroupID )
        {
            return _categoryHelperRepository.HasItInDiscountGroup( discountgroupID );
        }

        /// <summary>
        /// Delegates to the helper's count that leaves out root categories.
        /// </summary>
        public int GetCountAllWithoutRootCategory()
        {
            return _categoryHelperRepository.GetCountAllWithoutRootCategoryDepartment();
        }
    }
}
