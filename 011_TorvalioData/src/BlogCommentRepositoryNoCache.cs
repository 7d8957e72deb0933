/*
 * Reads and writes blog comments in the BlogComment table through DataAccess, with no caching.
 * Save creates a new row or updates an existing one. Which path it takes depends on the comment's
 * ID. Queries select the columns in AllBlogCommentFields and turn each DataRow into a BlogComment
 * through CreateOneFromRow. Searches fetch every matching row, report the full count, and then cut
 * the requested index range out of the table in memory. A caller-supplied sort order is appended
 * to the SQL only after IsKnownSortBy has checked it against the same column list.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Torvalio.Domain;
using Torvalio.Domain.Blogs;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

#endregion

namespace Torvalio.Data
{
    public class BlogCommentRepositoryNoCache : IBlogCommentRepository
    {
        #region Private

        /// <summary>
        /// Has a space at each end so it can be dropped between "SELECT " and "FROM" without extra
        /// spacing. Also serves as the list of column names IsKnownSortBy accepts.
        /// </summary>
        private const string AllBlogCommentFields =
        " BlogCommentID, BlogID, UserName, Comment, CreatedDate, IsEnabled ";

        /// <summary>
        /// Returns "" for a null, blank or unrecognized sortBy, so the query runs unsorted instead
        /// of failing. For example, "CreatedDate DESC" yields "ORDER BY CreatedDate DESC ".
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            StringBuilder sortByText = new StringBuilder();
            if (sortBy == null || sortBy.Trim() == "")
                return "";
            else if (!IsKnownSortBy( sortBy ))
                return "";
            else
                sortByText.Append( "ORDER BY " + sortBy + " " );

            return sortByText.ToString();
        }

        /// <summary>
        /// Each comma-separated part must be a known column name, optionally followed by ASC or
        /// DESC, with both matched case-insensitively. "UserName asc, CreatedDate" passes.
        /// "UserName," fails because its empty second part has no tokens, and "Comment DESC x"
        /// fails on having three tokens.
        /// </summary>
        private static bool IsKnownSortBy( string sortBy )
        {
            string[] fields = AllBlogCommentFields.Split( ',' );
            foreach (string part in sortBy.Split( ',' ))
            {
                string[] tokens = part.Trim().Split( new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries );
                if (tokens.Length < 1 || tokens.Length > 2)
                    return false;
                if (tokens.Length == 2 &&
                    !tokens[1].Equals( "ASC", StringComparison.OrdinalIgnoreCase ) &&
                    !tokens[1].Equals( "DESC", StringComparison.OrdinalIgnoreCase ))
                    return false;

                bool found = false;
                foreach (string field in fields)
                {
                    if (field.Trim().Equals( tokens[0], StringComparison.OrdinalIgnoreCase ))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                    return false;
            }
            return true;
        }

        private BlogComment Create( BlogComment blogComment )
        {
            // The trailing SELECT @@Identity makes the batch return the identity generated by the
            // insert, and ExecuteScalar reads that back.
            string CommandText =
            "INSERT INTO BlogComment( " +
            "    BlogID, " +
            "    UserName, " +
            "    Comment, " +
            "    CreatedDate, " +
            "    IsEnabled) " +
            "VALUES ( " +
            "    @BlogID, " +
            "    @UserName, " +
            "    @Comment, " +
            "    @CreatedDate, " +
            "    @IsEnabled); " +
            "SELECT @@Identity; ";


            string ObjectID;
            // Values follow the placeholder order in the statement. BlogCommentID is not inserted,
            // since the database assigns it.
            DbParameter[] Parameters = {
                DataAccess.CreateParameterString( blogComment.BlogID ),
                DataAccess.CreateParameterString( blogComment.UserName ),
                DataAccess.CreateParameterString( blogComment.Comment ),
                DataAccess.CreateParameterDateTime( blogComment.CreatedDate ),
                DataAccess.CreateParameterBool( blogComment.Enabled )
            };

            ObjectID = DataAccess.ExecuteScalar( CommandText, Parameters );
            // The caller's object is updated in place with the new ID and returned, so it no
            // longer carries the "0" that routed it here.
            blogComment.BlogCommentID = ObjectID;

            return blogComment;
        }

        private BlogComment Update( BlogComment blogComment )
        {
            string CommandText =
            "UPDATE BlogComment SET " +
            "    BlogID = @BlogID, " +
            "    UserName = @UserName, " +
            "    Comment = @Comment, " +
            "    CreatedDate = @CreatedDate, " +
            "    IsEnabled = @IsEnabled " +
            "WHERE BlogCommentID = @BlogCommentID; ";

            // Same order as the SET placeholders, with BlogCommentID last to match the WHERE
            // clause.
            DbParameter[] Parameters = {
                DataAccess.CreateParameterString( blogComment.BlogID ),
                DataAccess.CreateParameterString( blogComment.UserName ),
                DataAccess.CreateParameterString( blogComment.Comment ),
                DataAccess.CreateParameterDateTime( blogComment.CreatedDate ),
                DataAccess.CreateParameterBool( blogComment.Enabled ),
                DataAccess.CreateParameterString( blogComment.BlogCommentID )
            };

            DataAccess.ExecuteNonQuery( CommandText, Parameters );

            return blogComment;
        }

        private BlogComment CreateOneFromRow( DataRow row )
        {
            BlogComment blogComment = new BlogComment();

            blogComment.BlogCommentID = row["BlogCommentID"].ToString();
            blogComment.BlogID = row["BlogID"].ToString();
            blogComment.UserName = row["UserName"].ToString();
            blogComment.Comment = row["Comment"].ToString();
            // The date and flag columns go through ConvertUtilities; the other columns are taken
            // as their string form.
            blogComment.CreatedDate = ConvertUtilities.ToDateTime( row["CreatedDate"] );
            blogComment.Enabled = ConvertUtilities.ToBoolean( row["IsEnabled"] );

            return blogComment;
        }

        private IList<BlogComment> ConvertTableToList( DataTable table )
        {

            // Passing Rows.Count as the end index is clamped to the last row below, so this
            // returns every row; with 5 rows, loopTo becomes 4.
            return ConvertTableToList( table, 0, table.Rows.Count );
        }

        /// <summary>
        /// Both indexes are inclusive. With 10 rows, start 5 and end 9 return rows 5 to 9, five
        /// items in all. An end index past the table is clamped to the last row. A start index
        /// equal to Rows.Count leaves loopTo below it, so the result is empty, as it is for an
        /// empty table.
        /// </summary>
        private IList<BlogComment> ConvertTableToList( DataTable table, int startIndex, int endIndex )
        {
            IList<BlogComment> blogCommentList = new List<BlogComment>();
            int loopTo;
            // The StartIndex must less than available rows
            if (startIndex > table.Rows.Count)
                return blogCommentList;
            // The EndIndex must less than available rows
            if (endIndex >= table.Rows.Count)
                loopTo = table.Rows.Count - 1;
            else
                loopTo = endIndex;
            for (int i = startIndex; i <= loopTo; i++)
                blogCommentList.Add( CreateOneFromRow( table.Rows[i] ) );

            return blogCommentList;
        }
        #endregion

        #region Public Methods
        public BlogComment Save( BlogComment blogComment )
        {
            BlogComment newBlogComment;
            // The string "0" marks a comment that has not been stored yet; any other ID is treated
            // as an existing row to update.
            if (blogComment.BlogCommentID == "0")
                newBlogComment = Create( blogComment );
            else
                newBlogComment = Update( blogComment );

            return newBlogComment;
        }

        public BlogComment GetOne( string blogCommentID )
        {
            string CommandText =
            "SELECT " +
            AllBlogCommentFields +
            "FROM BlogComment " +
            "WHERE BlogCommentID = @BlogCommentID; ";

            DataTable table;
            DbParameter[] Parameters = { DataAccess.CreateParameterString( blogCommentID ) };
            table = DataAccess.ExecuteSelect( CommandText, Parameters );

            // When no row matches, this returns BlogComment.Null rather than null.
            if (table.Rows.Count > 0)
                return CreateOneFromRow( table.Rows[0] );
            else
                return BlogComment.Null;
        }

        public void Delete( string blogCommentID )
        {
            string CommandText =
            "DELETE FROM BlogComment " +
            "WHERE BlogCommentID = @BlogCommentID; ";

            DbParameter[] Parameters = { DataAccess.CreateParameterString( blogCommentID ) };

            DataAccess.ExecuteNonQuery( CommandText, Parameters );
        }

        #endregion

        #region Search Methods

        public IList<BlogComment> GetAllByBlogID( string blogID, string sortBy )
        {
            string CommandText =
            "SELECT " +
            AllBlogCommentFields +
            "FROM BlogComment " +
            "WHERE BlogID = @BlogID " +
            CreateSortByText( sortBy ) + "; ";

            DataTable table;
            DbParameter[] Parameters = {
                DataAccess.CreateParameterString( blogID )
            };
            table = DataAccess.ExecuteSelect( CommandText, Parameters );

            return ConvertTableToList( table );
        }

        public IList<BlogComment> SearchBlogComment( string blogID,
            string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems, BoolFilter isEnabled )
        {
            ArrayList parameterList = new ArrayList();
            SearchFilterHelperNew SearchRepository = new SearchFilterHelperNew();

            // The filter helper appends its own parameters to parameterList. BlogID is added after
            // them, so its value follows the filter's values in the final parameter array.
            string conditionStatementPrefix = SearchRepository.CreateCommandWithWhere( searchFilter,
                                                                                                searchFilter.FieldName,
                                                                                                parameterList );
            parameterList.Add( DataAccess.CreateParameterString( blogID ) );
            string joinTable1 = "BlogID = @BlogID ";

            // With no filter condition the blog restriction has to open the WHERE clause;
            // otherwise it is joined to the filter's clause with AND.
            if (string.IsNullOrEmpty( conditionStatementPrefix.Trim() ))
            {
                joinTable1 = " WHERE " + joinTable1;
            }
            else
            {
                joinTable1 = " AND " + joinTable1;
            }

            string CommandText =
            "SELECT " +
            AllBlogCommentFields +
            "FROM BlogComment " +
            conditionStatementPrefix +
            joinTable1 +
            FlagFilterHelper.CreateFlagFilterWithAnd( "IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
            CreateSortByText( sortBy ) + "; ";

            DataTable table = DataAccess.ExecuteSelect( CommandText, DataAccess.ConvertArrayListToDbParameters( parameterList ) );
            // The count covers every matching row before paging, so callers get the total while
            // the returned list holds only the requested slice.
            howManyItems = table.Rows.Count;

            DataColumn[] keyColumns = { table.Columns["BlogCommentID"] };
            // Setting the primary key gives the table a unique key on BlogCommentID; ADO.NET
            // raises an error here if two rows share an ID.
            table.PrimaryKey = keyColumns;

            return ConvertTableToList( table, startIndex, endIndex );
        }

        public IList<BlogComment> SearchBlogComment( string blogID,
            string sortBy, int startIndex, int endIndex, out int howManyItems, BoolFilter isEnabled )
        {
            ArrayList parameterList = new ArrayList();
            SearchFilterHelperNew SearchRepository = new SearchFilterHelperNew();

            parameterList.Add( DataAccess.CreateParameterString( blogID ) );
            string joinTable1 = "BlogID = @BlogID ";

            // This overload has no search filter, so the blog restriction always starts the WHERE
            // clause.
            joinTable1 = " WHERE " + joinTable1;

            string CommandText =
            "SELECT " +
            AllBlogCommentFields +
            "FROM BlogComment " +
            joinTable1 +
            FlagFilterHelper.CreateFlagFilterWithAnd( "IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
            CreateSortByText( sortBy ) + "; ";

            DataTable table = DataAccess.ExecuteSelect( CommandText, DataAccess.ConvertArrayListToDbParameters( parameterList ) );
            howManyItems = table.Rows.Count;

            DataColumn[] keyColumns = { table.Columns["BlogCommentID"] };
            table.PrimaryKey = keyColumns;

            return ConvertTableToList( table, startIndex, endIndex );
        }
        #endregion

        #region Getting schema

        public IList<TableSchemaItem> GetTableSchema()
        {
            // The condition 0 = 1 matches no rows, so the result carries only the column
            // definitions, which ConvertTableToSchemaItemList turns into schema items.
            string CommandText =
            "SELECT " +
            AllBlogCommentFields +
            "FROM BlogComment " +
            "WHERE 0 = 1; ";

            DataTable table = DataAccess.ExecuteSelect( CommandText );

            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }
        #endregion
    }

}
