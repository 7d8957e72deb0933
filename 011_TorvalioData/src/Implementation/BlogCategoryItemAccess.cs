/*
 * Keeps the links between a blog and its categories, and reads a store's blogs by category.
 * SaveAll drives the write path. It first reads the SortOrder of the blog's current category rows,
 * then deletes every row for the blog, then reinserts one row per requested category, reusing the
 * saved SortOrder where the category was already linked. The read methods use SQL with a fixed
 * shape and bind values as parameters. Only the ORDER BY text is appended, and CreateSortByText
 * admits it only when it matches a narrow column-list pattern.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Torvalio.Base.Data;
using Torvalio.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Products;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data.Implementation
{
    internal class BlogCategoryItemAccess
    {
        /// <summary>
        /// Turns each row's BlogCategoryID into a string, in row order. An empty table gives an
        /// empty list, and a DBNull value becomes an empty string through ToString.
        /// </summary>
        private IList<string> ConvertToBlogCategoryIDs( DataTable table )
        {
            IList<string> blogCategoryIDs = new List<string>();
            foreach( DataRow row in table.Rows )
            {
                blogCategoryIDs.Add( row["BlogCategoryID"].ToString() );
            }

            return blogCategoryIDs;
        }

        /// <summary>
        /// Inserts one BlogCategoryItem row per ID in blogCategoryIDs, in list order, after SaveAll
        /// has removed the blog's rows. blogCategoryList maps each category ID to its previous
        /// SortOrder as text, as built by GetBlogCategoryItemSortOrder.
        /// </summary>
        private void Create( string blogID, IList<string> blogCategoryIDs,
            Dictionary<string, string> blogCategoryList )
        {
            string insertBlog = String.Empty;
            int result;

            foreach( string blogCategoryID in blogCategoryIDs )
            {
                // A category the blog already had keeps its earlier SortOrder. Otherwise SortOrder
                // comes from the total row count of the whole table, queried again for
                // each category, so each new row gets the count as it stood just before its
                // insert. Example: 5 rows in the table gives sort orders 5, 6, 7 for three
                // categories.
                int categorySortOrder = blogCategoryList.ContainsKey( blogCategoryID ) ?
                    int.Parse( blogCategoryList[blogCategoryID] ) :
                    int.Parse( DataAccess.ExecuteScalar(
                    "SELECT COUNT(*) FROM BlogCategoryItem;" ) );

                insertBlog =
                    "INSERT INTO BlogCategoryItem " +
                    "(BlogID, BlogCategoryID, SortOrder) " +
                    "VALUES (@BlogID, @BlogCategoryID, @SortOrder); ";

                // The parameter factories receive values only, and each array in this file lists
                // them in the order their placeholders appear in the SQL, so that order is what
                // pairs value and placeholder.
                DbParameter[] insertBlogParameters = new DbParameter[3];
                insertBlogParameters[0] = DataAccess.CreateParameterString( blogID );
                insertBlogParameters[1] = DataAccess.CreateParameterString( blogCategoryID );
                insertBlogParameters[2] = DataAccess.CreateParameterInt32( categorySortOrder++ );

                result = DataAccess.ExecuteNonQuery( insertBlog, insertBlogParameters );

                // Any affected-row count other than one is logged through
                // DataAccessHelper.LogError and thrown, which stops the loop. Rows inserted
                // earlier in the same call are not removed by this method.
                if( result != 1 )
                {
                    ApplicationException ex =
                        new ApplicationException(
                            "Failed creating product. Inserting into ProductCategory returns " +
                            result.ToString() );

                    DataAccessHelper.LogError.Invoke( ex );

                    throw ex;
                }
            }
        }

        /// <summary>
        /// Returns category ID to SortOrder, both as text, for the blog's existing rows whose
        /// category also appears in blogCategoryIDs, so categories being dropped are not carried
        /// over. Example: stored rows A→2 and B→4 with a request for B and C give {B: 4}, and C
        /// later gets a fresh sort order. A second row for the same blog and category would make
        /// Dictionary.Add throw.
        /// </summary>
        private Dictionary<string, string> GetBlogCategoryItemSortOrder( string blogID,
            IList<string> blogCategoryIDs )
        {
            Dictionary<string, string> blogCategoryItems =
                new Dictionary<string, string>();

            string sql =
                "SELECT * FROM BlogCategoryItem " +
                "WHERE BlogID = @BlogID; ";

            DataTable table;

            DbParameter[] blogCategoryItemParameters = new DbParameter[1];
            blogCategoryItemParameters[0] = DataAccess.CreateParameterString( blogID );
            table = DataAccess.ExecuteSelect( sql, blogCategoryItemParameters );

            foreach( DataRow row in table.Rows )
            {
                if( blogCategoryIDs.Contains( row["BlogCategoryID"].ToString() ) )
                {
                    // Reached only when the requested list itself contains an empty ID that
                    // matched a blank or NULL stored value. The key is rewritten to "0" in the
                    // in-memory row before it is added.
                    if( string.IsNullOrEmpty( row["BlogCategoryID"].ToString() ) )
                    {
                        row["BlogCategoryID"] = "0";
                    }

                    blogCategoryItems.Add( row["BlogCategoryID"].ToString(),
                        row["SortOrder"].ToString() );
                }
            }

            return blogCategoryItems;
        }

        private string CreateSortByText( string sortBy )
        {
            // A null or blank sortBy gives a single space, so the query keeps its default order.
            if( string.IsNullOrEmpty( sortBy ) || string.IsNullOrEmpty( sortBy.Trim() ) ) return " "; // Just In Case

            // Accepts only a comma-separated list of names made of word characters, dots and
            // square brackets, each optionally followed by ASC or DESC in any case; anything else
            // falls back to the default order. Example: "CreateDate desc, [BlogTitle]" passes and
            // gives " ORDER BY CreateDate desc, [BlogTitle]", while "CreateDate)" fails and gives
            // " ".
            if( !Regex.IsMatch( sortBy, @"^\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*(,\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*)*$", RegexOptions.IgnoreCase ) ) return " ";

            return " ORDER BY " + sortBy;
        }

        /// <summary>
        /// The sort orders must be read before DeleteByBlogID runs, because the delete removes the
        /// rows they come from. Swapping the first two calls would give every category a fresh
        /// count-based sort order.
        /// </summary>
        public void SaveAll( string blogID, IList<string> blogCategoryIDs )
        {
            Dictionary<string, string> sortOrders = GetBlogCategoryItemSortOrder( blogID, blogCategoryIDs );
            DeleteByBlogID( blogID );
            Create( blogID, blogCategoryIDs, sortOrders );
        }

        /// <summary>
        /// Removes every category link of the blog. The affected-row count is ignored, so a blog
        /// with no links is not an error.
        /// </summary>
        public void DeleteByBlogID( string blogID )
        {
            string deleteFromBlogCategoryItem =
                 "DELETE FROM BlogCategoryItem WHERE BlogID = @BlogID; ";

            DbParameter[] deleteBlogParameters = new DbParameter[1];
            deleteBlogParameters[0] = DataAccess.CreateParameterString( blogID );

            DataAccess.ExecuteNonQuery( deleteFromBlogCategoryItem, deleteBlogParameters );
        }

        public IList<string> GetBlogCategoryIDByBlogID( string blogID )
        {
            string sql =
                "SELECT BlogCategoryID FROM BlogCategoryItem " +
                "WHERE BlogID = @BlogID; ";

            DataTable table;

            DbParameter[] categoryParameters = new DbParameter[1];
            categoryParameters[0] = DataAccess.CreateParameterString( blogID );
            table = DataAccess.ExecuteSelect( sql, categoryParameters );

            return ConvertToBlogCategoryIDs( table );
        }

        /// <summary>
        /// Returns the blogs linked to the category and store whose CreateDate is earlier than the
        /// database server's current time, with the IsEnabled filter and the optional ORDER BY
        /// appended. Because the WHERE tests BlogCategoryID and StoreID, only blogs with a matching
        /// row in both joined tables come back, and DISTINCT collapses repeated rows.
        /// </summary>
        public DataTable GetBlogsByCategoryID( string sortBy, string categoryID, string storeID,
            BoolFilter isEnabled )
        {
            string sql =
                "SELECT DISTINCT Blog.BlogID, BlogTitle, UrlName, IsEnabled, ShortContent, BlogContent, Tags, MetaTitle, MetaKeyword, MetaDescription, Publisher, CreateDate, ImageFile " +
                "FROM BlogCategoryItem " +
                "    RIGHT JOIN Blog ON BlogCategoryItem.BlogID = Blog.BlogID " +
                "    LEFT JOIN BlogStore ON Blog.BlogID = BlogStore.BlogID " +
                "WHERE BlogCategoryID = @BlogCategoryID AND StoreID = @StoreID AND CreateDate < GETDATE()" +
                FlagFilterHelper.CreateFlagFilterWithAnd( "IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
                CreateSortByText( sortBy );

            DbParameter[] categoryParameters = new DbParameter[3];
            categoryParameters[0] = DataAccess.CreateParameterString( categoryID );
            categoryParameters[1] = DataAccess.CreateParameterString( storeID );
            categoryParameters[2] = DataAccess.CreateParameterString( isEnabled.ToString() );

            return DataAccess.ExecuteSelect( sql, categoryParameters );
        }

        /// <summary>
        /// Uses the same joins and filters as GetBlogsByCategoryID but without the sort text, and
        /// converts the scalar result with ConvertUtilities.ToInt32.
        /// </summary>
        public int GetBlogCountByCategoryID( string categoryID, string storeID,
            BoolFilter isEnabled )
        {
            string sql =
                "SELECT DISTINCT COUNT (Blog.BlogID) AS [RowCount] " +
                "FROM BlogCategoryItem " +
                "    RIGHT JOIN Blog ON BlogCategoryItem.BlogID = Blog.BlogID " +
                "    LEFT JOIN BlogStore ON Blog.BlogID = BlogStore.BlogID " +
                "WHERE BlogCategoryID = @BlogCategoryID AND StoreID = @StoreID AND CreateDate < GETDATE() " +
                FlagFilterHelper.CreateFlagFilterWithAnd( "IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) );

            string countString;

            DbParameter[] categoryParameters = new DbParameter[3];
            categoryParameters[0] = DataAccess.CreateParameterString( categoryID );
            categoryParameters[1] = DataAccess.CreateParameterString( storeID );
            categoryParameters[2] = DataAccess.CreateParameterString( isEnabled.ToString() );

            countString = DataAccess.ExecuteScalar( sql, categoryParameters );

            return ConvertUtilities.ToInt32( countString );
        }
    }
}
