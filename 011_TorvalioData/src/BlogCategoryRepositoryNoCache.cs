/*
 * Reads and writes blog categories in SQL, joining each BlogCategory row to its BlogCategoryLocale
 * rows for one culture, with nothing cached. Save picks Create or Update inside a transaction
 * scope; both then call the URL-name helper and rewrite every locale row from the category's
 * Locales. The read methods build SELECT text from the shared column-list constants and turn rows
 * into BlogCategory or BlogCategoryLocale objects through the row-mapping helpers. Sorting,
 * enabled-flag filtering and search filters are added to the SQL text, with only the culture and
 * key values sent as parameters. When a lookup finds no row, the result is
 * NullBlogCategory.Instance or an empty string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.DataAccessLib;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.Blogs;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    /// <summary>
    /// Each query runs straight against the database through the static DataAccess methods, and the
    /// only field is the static URL-name helper.
    /// </summary>
    public class BlogCategoryRepositoryNoCache : IBlogCategoryRepository
    {
        /// <summary>
        /// Column lists are pasted into SELECT text, and each ends with a space so the next piece
        /// can follow it directly. The WithLocale list qualifies only BlogCategoryID, the one
        /// column found both in BlogCategory and in the locale rows joined as L.
        /// </summary>
        private const string AllBlogCategoryFields = "BlogCategory.BlogCategoryID, UrlName, SortOrder, IsEnabled ";

        private const string AllBlogCategoryLocaleFields =
            "BlogCategoryID, CultureID, Name, Description, MetaKeyword, MetaDescription ";

        private const string AllBlogCategoryFieldsWithLocale = 
            "BlogCategory.BlogCategoryID, Name, Description, UrlName, IsEnabled, SortOrder, MetaKeyword, MetaDescription ";

        /// <summary>
        /// Shared by every instance and bound to table BlogCategory keyed by BlogCategoryID; Create
        /// and Update call it once the row id is known so that UrlName is set from Name.
        /// </summary>
        private static UrlNameAccessHelper _urlNameHelper =
            new UrlNameAccessHelper( "BlogCategory", "BlogCategoryID" );

        #region Private

        /// <summary>
        /// Inserts the base row, takes its new identity as BlogCategoryID, sets UrlName, then
        /// writes the locale rows. Save is the caller that runs this inside a transaction scope.
        /// </summary>
        private BlogCategory Create( BlogCategory blogcategory )
        {
            // The current row count becomes the new row's SortOrder, so new categories sort after
            // the ones already there.
            int count = int.Parse( DataAccess.ExecuteScalar( "SELECT COUNT(*) FROM BlogCategory;" ) );
            string queryText =
                    "INSERT INTO BlogCategory ( " +
                        "SortOrder, " +
                        "IsEnabled " +
                    " ) VALUES ( " +
                        "@SortOrder, " +
                        "@IsEnabled " +
                    "); " +
                    "SELECT @@Identity; ";

            // The post-increment passes the value from before the increment, so a table with 3
            // rows gives the new row SortOrder 3.
            string id = DataAccess.ExecuteScalar( queryText,
                    DataAccess.CreateParameterInt32( count++ ),// @SortOrder
                    DataAccess.CreateParameterBool( blogcategory.IsEnabled )// @IsEnabled
                    );

            // The scalar returned by SELECT @@Identity is the id the insert just generated. Later
            // steps key on it, so it has to be set before the URL name and locales are written.
            blogcategory.BlogCategoryID = id;
            // UpdateUrlName needs the stored id, which is why it runs only after the insert.
            blogcategory.UrlName = _urlNameHelper.UpdateUrlName( blogcategory.BlogCategoryID.ToString(), blogcategory.Name );

            InsertBlogCategoryLocales( blogcategory );

            return blogcategory;
        }

        private void InsertBlogCategoryLocales( BlogCategory blogcategory )
        {
            foreach ( BlogCategoryLocale locale in blogcategory.Locales )
            {
                string queryText =
                    "INSERT INTO BlogCategoryLocale ( " +
                        "BlogCategoryID, " +
                        "CultureID, " +
                        "Name, " +
                        "Description, " +
                        "MetaKeyword, " +
                        "MetaDescription " +
                    " ) VALUES ( " +
                        "@BlogCategoryID, " +
                        "@CultureID, " +
                        "@Name, " +
                        "@Description, " +
                        "@MetaKeyword, " +
                        "@MetaDescription " +
                    "); " +
                    "SELECT @@Identity; ";

                DataAccess.ExecuteNonQuery( queryText,
                        DataAccess.CreateParameterString( blogcategory.BlogCategoryID ),// @BlogCategoryID
                        DataAccess.CreateParameterString( locale.CultureID ),// @CultureID
                        DataAccess.CreateParameterString( locale.Name ),// @Name
                        DataAccess.CreateParameterString( locale.Description ), // @Description
                        DataAccess.CreateParameterString( locale.MetaKeyword ), // @MetaKeyword
                        DataAccess.CreateParameterString( locale.MetaDescription ) // @MetaDescription
                        );
            }
        }

        /// <summary>
        /// Changes only IsEnabled on the base row and leaves SortOrder alone. It then replaces all
        /// locale rows with the contents of Locales and recomputes UrlName from Name.
        /// </summary>
        private BlogCategory Update( BlogCategory blogcategory )
        {
            string queryText =
                "UPDATE BlogCategory SET " +
                    "IsEnabled = @IsEnabled " +
                "WHERE BlogCategoryID = @BlogCategoryID; ";

            int rows = DataAccess.ExecuteNonQuery( queryText,
                    DataAccess.CreateParameterBool( blogcategory.IsEnabled ),// @IsEnabled
                    DataAccess.CreateParameterString( blogcategory.BlogCategoryID ) );// @BlogCategoryID

            // Zero affected rows means no row has that id. Throwing here stops the locale rewrite,
            // and Save's scope is never completed.
            if ( rows == 0 )
                throw new DataAccessException( "BlogCategory Update Failed. Not Found BlogCategory with ID: " +
                    blogcategory.BlogCategoryID + ", Name: " + blogcategory.Name );

            // Locales.Load runs before DeleteLocales removes the stored rows.
            // InsertBlogCategoryLocales then writes back whatever blogcategory.Locales holds.
            blogcategory.Locales.Load();
            DeleteLocales( blogcategory.BlogCategoryID );

            blogcategory.UrlName = _urlNameHelper.UpdateUrlName( blogcategory.BlogCategoryID.ToString(), blogcategory.Name );

            InsertBlogCategoryLocales( blogcategory );

            return blogcategory;
        }

        /// <summary>
        /// Gives the total used by the paged GetAll. It numbers the same filtered, inner-joined
        /// rows and counts them, so the total matches what paging can return.
        /// </summary>
        private int GetAllCount( Culture culture, string sortBy, BoolFilter isEnabled )
        {
            // ROW_NUMBER needs an ORDER BY, so when no usable sortBy is given it falls back to
            // ordering by BlogCategoryID.
            string countQuery = "SELECT ROW_NUMBER() over (" + ( CreateSortByText( sortBy ) == "" ? "ORDER BY BlogCategory.BlogCategoryID " : CreateSortByText( sortBy ) ) + ") as rownum, * FROM ( SELECT " +
                AllBlogCategoryFieldsWithLocale + 
                " FROM BlogCategory " +
                " INNER JOIN " +
                "     (SELECT * FROM BlogCategoryLocale WHERE CultureID = @CultureID) AS L ON BlogCategory.BlogCategoryID = L.BlogCategoryID " +
                FlagFilterHelper.CreateFlagFilterWithAnd( "BlogCategory.IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
                ") AS BlogCategory";

            string queryText = "with SearchResult as (" + countQuery + ") " +
            " select COUNT(rownum) from SearchResult;";

            String count = DataAccess.ExecuteScalar( queryText,
                DataAccess.CreateParameterString( culture.CultureID ) //@CultureID
                );

            return ConvertUtilities.ToInt32( count );
        }

        /// <summary>
        /// Turns a caller's sort text into an ORDER BY clause, or returns an empty string when it
        /// is null, blank or fails the pattern. For example, "Name ASC" becomes "ORDER BY Name ASC
        /// ", while "Name; x" gives "".
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            string blogCategoryID = "blogcategoryid";
            // The pattern accepts only comma-separated names made of letters, digits, underscore
            // and dot, each with an optional ASC or DESC, in any letter case.
            if (( sortBy == null ) || ( sortBy.Trim() == "" ) || !Regex.IsMatch( sortBy, @"^\s*[A-Za-z0-9_\.]+(\s+(ASC|DESC))?\s*(,\s*[A-Za-z0-9_\.]+(\s+(ASC|DESC))?\s*)*$", RegexOptions.IgnoreCase ))
                return "";
            else
                if ( sortBy.Trim().ToLower().StartsWith( blogCategoryID ) )
                    return "ORDER BY BlogCategory." + sortBy.Trim() + " ";
                else
                    return "ORDER BY " + sortBy + " ";
        }

        /// <summary>
        /// Search filters get the same treatment: any case of "blogcategoryid" becomes the
        /// qualified "BlogCategory.BlogCategoryID", and any other name is returned unchanged.
        /// </summary>
        private string ConvertFieldName( string fieldName )
        {
            string blogCategoryID = "blogcategoryid";
            if (fieldName.ToLower() == blogCategoryID)
            {
                return "BlogCategory.BlogCategoryID";
            }
            else
            {
                return fieldName;
            }
        }

        /// <summary>
        /// Keeps row order, so the ORDER BY chosen in SQL is the order of the list.
        /// </summary>
        private IList<BlogCategory> ConvertBlogCategoryTableToList( Culture defaultCulture, DataTable table )
        {
            IList<BlogCategory> blogcategories = new List<BlogCategory>();

            foreach ( DataRow row in table.Rows )
                blogcategories.Add( CreateOneBlogCategoryFromRow( defaultCulture, row ) );

            return blogcategories;
        }

        private List<ILocale> ConvertBlogCategoryLocaleTableToList(
            DataTable localeTable )
        {
            List<ILocale> templateLocales = new List<ILocale>();

            foreach ( DataRow row in localeTable.Rows )
                templateLocales.Add( CreateOneBlogCategoryLocaleFromRow( row ) );

            return templateLocales;
        }

        /// <summary>
        /// Every category built here belongs to defaultCulture, and the localized fields are read
        /// from the joined L columns.
        /// </summary>
        private BlogCategory CreateOneBlogCategoryFromRow(
            Culture defaultCulture,
            DataRow row )
        {
            BlogCategory blogcategory = new BlogCategory( defaultCulture );
            blogcategory.BlogCategoryID = row["BlogCategoryID"].ToString();
            blogcategory.UrlName = row["UrlName"].ToString();
            // These casts expect non-null values. The text fields use ToString, so a missing
            // locale from a LEFT JOIN turns into empty strings.
            blogcategory.IsEnabled = (bool) row["IsEnabled"];
            blogcategory.SortOrder = (int) row["SortOrder"];
            blogcategory.Name = row["Name"].ToString();
            blogcategory.Description = row["Description"].ToString();
            blogcategory.MetaKeyword = row["MetaKeyword"].ToString();
            blogcategory.MetaDescription = row["MetaDescription"].ToString();

            return blogcategory;
        }

        private BlogCategoryLocale CreateOneBlogCategoryLocaleFromRow(
            DataRow row )
        {
            BlogCategoryLocale locale = new BlogCategoryLocale();
            locale.CultureID = row["CultureID"].ToString();
            locale.Name = row["Name"].ToString();
            locale.Description = row["Description"].ToString();
            locale.MetaKeyword = row["MetaKeyword"].ToString();
            locale.MetaDescription = row["MetaDescription"].ToString();

            return locale;
        }

        /// <summary>
        /// Removes the locale rows for every culture of one category. Update and Delete both call
        /// it.
        /// </summary>
        public void DeleteLocales( String blogcategoryID )
        {
            string queryText = "DELETE FROM BlogCategoryLocale WHERE BlogCategoryID = @BlogCategoryID; ";

            DataAccess.ExecuteNonQuery( queryText,
            DataAccess.CreateParameterString( blogcategoryID ) );// @BlogCategoryID
        }


        #endregion

        #region Public

        /// <summary>
        /// A BlogCategoryID of "0" marks a new category. Any other id is treated as existing, and
        /// Update throws if that id is not found.
        /// </summary>
        public BlogCategory Save( BlogCategory blogcategory )
        {
            BlogCategory blogCategory;

            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                if ( blogcategory.BlogCategoryID == "0" )
                    blogCategory = Create( blogcategory );
                else
                    blogCategory = Update( blogcategory );

                // Complete is reached only when Create or Update returns without throwing.
                scope.Complete();
            }

            return blogCategory;
        }


        /// <summary>
        /// Deletes the base row and then its locale rows inside one scope, with the same Complete
        /// rule as Save.
        /// </summary>
        public void Delete( String blogcategoryID )
        {
            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                string queryText = "DELETE FROM BlogCategory WHERE BlogCategoryID = @BlogCategoryID; ";

                DataAccess.ExecuteNonQuery( queryText,
                        DataAccess.CreateParameterString( blogcategoryID ) );// @BlogCategoryID

                DeleteLocales( blogcategoryID );

                scope.Complete();
            }
        }

        /// <summary>
        /// Returns the stored locales for every culture of one category. No row gives an empty
        /// list.
        /// </summary>
        public IList<ILocale> GetLocales( String blogcategoryID )
        {
            string queryText = "SELECT " + AllBlogCategoryLocaleFields +
                " FROM BlogCategoryLocale WHERE BlogCategoryID = @BlogCategoryID; ";

            DataTable localeTable = DataAccess.ExecuteSelect( queryText,
                DataAccess.CreateParameterString( blogcategoryID )//@BlogCategoryID
            );

            return ConvertBlogCategoryLocaleTableToList( localeTable );
        }

        /// <summary>
        /// Empties both tables inside one scope.
        /// </summary>
        public void DeleteAll()
        {
            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                DataAccess.ExecuteNonQuery( "DELETE FROM BlogCategory;" );
                DataAccess.ExecuteNonQuery( "DELETE FROM BlogCategoryLocale;" );

                scope.Complete();
            }
        }

        /// <summary>
        /// The LEFT JOIN keeps a category that has no locale for the culture, with empty localized
        /// fields. An id with no row gives NullBlogCategory.Instance.
        /// </summary>
        public BlogCategory GetOne( Culture culture, string blogcategoryID )
        {
            string queryText = "SELECT " + AllBlogCategoryFieldsWithLocale +
                    " FROM BlogCategory " +
                    " LEFT JOIN (SELECT * FROM BlogCategoryLocale WHERE CultureID = @CultureID) AS L " +
                    "   ON BlogCategory.BlogCategoryID = L.BlogCategoryID" +
                    " WHERE BlogCategory.BlogCategoryID = @ID; ";

            DataTable table = DataAccess.ExecuteSelect( queryText,
                    DataAccess.CreateParameterString( culture.CultureID ),//@CultureID
                    DataAccess.CreateParameterString( blogcategoryID )//@ID
                );

            if ( table.Rows.Count > 0 )
                return CreateOneBlogCategoryFromRow( culture, table.Rows[0] );
            else
                return NullBlogCategory.Instance;
        }

        /// <summary>
        /// Matches Name across all cultures and takes the first row returned. When nothing matches
        /// it returns an empty string.
        /// </summary>
        public string GetBlogCategoryIDFromBlogCategoryName( string blogcategoryName )
        {
            String queryText =
                "SELECT BlogCategoryID FROM BlogCategoryLocale WHERE Name = @Name ;";

            DataTable table = DataAccess.ExecuteSelect( queryText,
                DataAccess.CreateParameterString( blogcategoryName )
                );

            if ( table.Rows.Count > 0 )
                return table.Rows[0]["BlogCategoryID"].ToString();
            else
                return String.Empty;
        }

        /// <summary>
        /// Looks UrlName up in BlogCategory. No match gives an empty string.
        /// </summary>
        public string GetBlogCategoryIDFromBlogCategoryURL( string blogCategoryURL )
        {
            String queryText =
                "SELECT BlogCategoryID FROM BlogCategory WHERE UrlName = @Name ;";

            DataTable table = DataAccess.ExecuteSelect( queryText,
                DataAccess.CreateParameterString( blogCategoryURL )
                );

            if ( table.Rows.Count > 0 )
                return table.Rows[0]["BlogCategoryID"].ToString();
            else
                return String.Empty;
        }

        /// <summary>
        /// When the category has locales in several cultures, the result is the Name from the first
        /// joined row the database returns.
        /// </summary>
        public string GetBlogCategoryNameFromBlogCategoryURL( string blogCategoryURL )
        {
            String queryText =
                "SELECT L.Name FROM BlogCategory B, BlogCategoryLocale L WHERE L.BlogCategoryID = B.BlogCategoryID AND UrlName = @UrlName ;";

            DataTable table = DataAccess.ExecuteSelect( queryText,
                DataAccess.CreateParameterString( blogCategoryURL )
                );

            if ( table.Rows.Count > 0 )
                return table.Rows[0]["Name"].ToString();
            else
                return String.Empty;
        }

        /// <summary>
        /// Unpaged list: a LEFT JOIN keeps categories with no locale in the culture. Rows come back
        /// unsorted when sortBy is rejected.
        /// </summary>
        public IList<BlogCategory> GetAll(
            Culture culture,
            BoolFilter isEnabled,
            String sortBy )
        {
            string queryText = "SELECT " + AllBlogCategoryFieldsWithLocale +
                " FROM BlogCategory " +
                " LEFT JOIN " +
                "     (SELECT * FROM BlogCategoryLocale WHERE CultureID = @CultureID) AS L ON BlogCategory.BlogCategoryID = L.BlogCategoryID " +
                FlagFilterHelper.CreateFlagFilterWithWhere( "BlogCategory.IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
                CreateSortByText( sortBy ) + "; ";

            DataTable table = DataAccess.ExecuteSelect( queryText,
                DataAccess.CreateParameterString( culture.CultureID ) //@CultureID
                );

            return ConvertBlogCategoryTableToList( culture, table );
        }

        /// <summary>
        /// Paged list: startIndex and endIndex are zero-based and inclusive. The INNER JOIN leaves
        /// out categories with no locale in the culture, unlike the unpaged GetAll.
        /// </summary>
        public IList<BlogCategory> GetAll(
            Culture culture,
            String sortBy,
            BoolFilter isEnabled,
            int startIndex,
            int endIndex,
            out int howManyItems )
        {

            string countQuery = "SELECT ROW_NUMBER() over (" + ( CreateSortByText( sortBy ) == "" ? "ORDER BY BlogCategory.BlogCategoryID " : CreateSortByText( sortBy ) ) + ") as rownum, * FROM ( SELECT " +
                AllBlogCategoryFieldsWithLocale + 
                " FROM BlogCategory " +
                " INNER JOIN " +
                "     (SELECT * FROM BlogCategoryLocale WHERE CultureID = @CultureID) AS L ON BlogCategory.BlogCategoryID = L.BlogCategoryID " +
                FlagFilterHelper.CreateFlagFilterWithAnd( "BlogCategory.IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
                ") AS BlogCategory";

            // Row numbers start at 1, so both bounds shift by one. For example, startIndex 0 and
            // endIndex 9 select rownum 1 through 10.
            string queryText = "with SearchResult as (" + countQuery + ") " +
            " select * from SearchResult where rownum between " +
                ( startIndex + 1 ).ToString() + " and " +
                (endIndex + 1).ToString() + ";";

            DataTable table = DataAccess.ExecuteSelect( queryText,
                DataAccess.CreateParameterString( culture.CultureID ) //@CultureID
                );

            // A second query counts every matching row, not just this page.
            howManyItems = GetAllCount( culture, sortBy, isEnabled );

            return ConvertBlogCategoryTableToList( culture, table );
        }

        /// <summary>
        /// WHERE 0 = 1 returns no rows but keeps the column definitions, and these become the
        /// schema items.
        /// </summary>
        public IList<Torvalio.Base.Domain.TableSchemaItem> GetTableSchema()
        {
            DataTable table = DataAccess.ExecuteSelect(
                "SELECT BlogCategory.BlogCategoryID, " + "Name,Description, UrlName, IsEnabled, " +
                " MetaKeyword, MetaDescription " +
                " FROM BlogCategory " +
                " LEFT JOIN BlogCategoryLocale L" +
                "     ON BlogCategory.BlogCategoryID = L.BlogCategoryID" +
                " WHERE 0 = 1; " );

            table.PrimaryKey = new DataColumn[] { table.Columns["BlogCategoryID"] };

            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }

        /// <summary>
        /// Runs one filtered, sorted, unpaged search. howManyItems is the number of rows returned.
        /// </summary>
        public IList<BlogCategory> SearchBlogCategory(
            Culture culture,
            String sortBy,
            SearchFilter searchFilter,
            BoolFilter isActive,
            out int howManyItems )
        {

            string convertedFieldName = ConvertFieldName( searchFilter.FieldName );

            ArrayList parameters = new ArrayList();
            SearchFilterHelperNew helper = new SearchFilterHelperNew();

            // The culture parameter goes first because the query text always uses @CultureID. The
            // helper adds its own parameters to this same list.
            parameters.Add( DataAccess.CreateParameterString( culture.CultureID ) );

            string filter = helper.CreateCommandWithWhere( searchFilter, convertedFieldName, parameters );

            string queryText = "SELECT " + AllBlogCategoryFieldsWithLocale +
                    " FROM BlogCategory " +
                    " LEFT JOIN " +
                    "     (SELECT * FROM BlogCategoryLocale WHERE CultureID = @CultureID) AS L " +
                    "     ON BlogCategory.BlogCategoryID = L.BlogCategoryID " + filter +
                    CreateSortByText( sortBy ) + "; ";

            DataTable table = DataAccess.ExecuteSelect( queryText,
                DataAccess.ConvertArrayListToDbParameters( parameters )
            );

            table.PrimaryKey = new DataColumn[] { table.Columns["BlogCategoryID"] };

            howManyItems = table.Rows.Count;

            return ConvertBlogCategoryTableToList( culture, table );
        }

        /// <summary>
        /// Gives SortOrder values 1, 2, 3 and so on in array order, one UPDATE per id and outside
        /// any transaction scope. An empty array changes nothing.
        /// </summary>
        public void UpdateSortOrder( string[] sortedBlogCategoryIDs )
        {
            int order = 0;
            foreach ( String blogcategoryID in sortedBlogCategoryIDs )
            {
                order++;

                String queryText = "UPDATE BlogCategory SET SortOrder = @SortOrder WHERE BlogCategoryID = @BlogCategoryID;";

                DataAccess.ExecuteNonQuery( queryText, 
                    DataAccess.CreateParameterString( order.ToString() ), // @SortOrder
                    DataAccess.CreateParameterString( blogcategoryID ) ); // @BlogCategoryID
            }
        }

        /// <summary>
        /// Same shape as GetOne but keyed on UrlName. No match gives NullBlogCategory.Instance.
        /// </summary>
        public BlogCategory GetOneByUrlName(
            Culture culture,
            String urlName )
        {
            string queryText =
               "SELECT BlogCategory.BlogCategoryID, Name, Description, UrlName, IsEnabled, SortOrder, MetaKeyword, MetaDescription " +
               " FROM BlogCategory " +
               " LEFT JOIN " +
               "       (SELECT * FROM BlogCategoryLocale WHERE CultureID = @CultureID) AS L " +
               "         ON BlogCategory.BlogCategoryID = L.BlogCategoryID" +
               " WHERE UrlName = @UrlName; ";

            DataTable table = DataAccess.ExecuteSelect( queryText,
                DataAccess.CreateParameterString( culture.CultureID ),//@CultureID
                DataAccess.CreateParameterString( urlName )
            );

            if ( table.Rows.Count > 0 )
                return CreateOneBlogCategoryFromRow( culture, table.Rows[0] );
            else
                return NullBlogCategory.Instance;
        }

        #endregion
    }
}
