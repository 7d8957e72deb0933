/*
 * Runs the newsletter SQL directly through DataAccess and maps result rows into NewsLetter
 * objects. Writes use parameterised INSERT, UPDATE and DELETE statements. Reads run a SELECT into
 * a DataTable and turn each row into a NewsLetter with CreateOneFromRow; for search, a page is
 * then cut out of the full result in memory. Sort text reaches the SQL only after it passes
 * SortByPattern, and Email is qualified with the NewsLetter table name because the search join
 * also brings in Customer.Email.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Web.UI;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Marketing;

namespace Torvalio.Data
{
    public class NewsLetterRepositoryNoCache : INewsLetterRepository
    {
        /// <summary>
        /// Starts and ends with a space so it can be concatenated between SELECT and FROM. GetOne
        /// relies on the trailing space, since its "FROM" has none before it.
        /// </summary>
        const string allFields = " NewsLetter.Email, EmailHash, JoinDate, NewsLetter.StoreID ";

        /// <summary>
        /// Accepts one or more comma-separated column names, each starting with a letter or
        /// underscore and followed by word characters or dots, with an optional ASC or DESC. For
        /// example, "JoinDate DESC, NewsLetter.Email" matches, while any text with a semicolon,
        /// quote or parenthesis does not.
        /// </summary>
        private static readonly Regex SortByPattern = new Regex(
            @"^\s*[A-Za-z_][\w\.]*(\s+(ASC|DESC))?(\s*,\s*[A-Za-z_][\w\.]*(\s+(ASC|DESC))?)*\s*$",
            RegexOptions.IgnoreCase );

           /// <summary>
           /// Only an exact, case-insensitive "email" is prefixed: "EMAIL" becomes
           /// "NewsLetter.EMAIL", while "EmailHash" is returned unchanged.
           /// </summary>
           private string ConvertSpecialFields( string columnName )
        {
            if (columnName.ToLower() == "email")
                return String.Format( "NewsLetter.{0}", columnName );
            else
                return columnName;
        }

        /// <summary>
        /// Null, blank or pattern-failing input returns an empty string, so a bad sort value means
        /// no ORDER BY at all. Any value starting with "email" gets the table prefix, and that
        /// includes "EmailHash": "Email DESC" becomes "ORDER BY NewsLetter.Email DESC".
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            if (sortBy == null || sortBy.Trim() == "" || !SortByPattern.IsMatch( sortBy ))
                return "";
            else if (sortBy.ToLower().StartsWith( "email" ))
                return "ORDER BY NewsLetter." + sortBy;
            else
                return "ORDER BY " + sortBy;
        }

        /// <summary>
        /// The parameters are filled in the same order as their placeholders appear. The passed
        /// object is returned as it is, with nothing read back from the database.
        /// </summary>
        private NewsLetter CreateNewsLetter( NewsLetter newsLetter )
        {
            DbParameter[] commandParams = new DbParameter[4];
            string commandText = 
                "INSERT INTO Newsletter(Email, EmailHash, JoinDate, StoreID) VALUES (@Email, @EmailHash, @JoinDate, @StoreID);";
            commandParams[0] = DataAccess.CreateParameterString( newsLetter.Email );
            commandParams[1] = DataAccess.CreateParameterString( newsLetter.EmailHash );
            commandParams[2] = DataAccess.CreateParameterDateTime( newsLetter.JoinDate );
            commandParams[3] = DataAccess.CreateParameterString( newsLetter.StoreID );
            DataAccess.ExecuteNonQuery( commandText, commandParams );

            return newsLetter;
        }

        private NewsLetter UpdateNewsLetter( NewsLetter newsLetter, string newEmail, string newStoreID )
        {
            string commandText =
                "UPDATE Newsletter " +
                "SET Email = @EmailNew, EmailHash = @EmailHash, JoinDate = @JoinDate, StoreID = @StoreID " +
                "WHERE Email = @EmailOld AND StoreID = @NewStoreID;";
            // The first four values fill the SET placeholders from the new email, the object's
            // current hash and join date, and the new store ID. The last two, the object's
            // existing Email and StoreID, fill the WHERE placeholders, so the row is found by its
            // old values. The object itself is changed only after the statement runs.
            DbParameter[] commandParams = new DbParameter[6];
            commandParams[0] = DataAccess.CreateParameterString( newEmail );
            commandParams[1] = DataAccess.CreateParameterString( newsLetter.EmailHash );
            commandParams[2] = DataAccess.CreateParameterDateTime( newsLetter.JoinDate );
            commandParams[3] = DataAccess.CreateParameterString( newStoreID );
            commandParams[4] = DataAccess.CreateParameterString( newsLetter.Email );
            commandParams[5] = DataAccess.CreateParameterString( newsLetter.StoreID );
            DataAccess.ExecuteNonQuery( commandText, commandParams );

            newsLetter.Email = newEmail;
            newsLetter.StoreID = newStoreID;

            return newsLetter;
        }

        private NewsLetter CreateOneFromRow( DataRow row )
        {
            NewsLetter newsLetter = new NewsLetter();
            newsLetter.Email = row["Email"].ToString();
            newsLetter.EmailHash = row["EmailHash"].ToString();
            newsLetter.JoinDate = ConvertUtilities.ToDateTime( row["JoinDate"] );
            newsLetter.StoreID = row["StoreID"].ToString();
            // UserName appears only in the search query's result, where it comes from the LEFT
            // OUTER JOIN on Customer. A row with no matching customer gives DBNull, which ToString
            // turns into an empty string.
            if (row.Table.Columns.Contains( "UserName" ))
                newsLetter.UserName = row["UserName"].ToString();

            return newsLetter;
        }

        private IList<NewsLetter> ConvertTableToList( DataTable table )
        {
            return ConvertTableToList( table, 0, table.Rows.Count );
        }

        /// <summary>
        /// endIndex is inclusive and clamped to the row count. With 25 rows, startIndex 20 and
        /// endIndex 29 yield rows 20 to 24, which is five items. A startIndex past the last row
        /// yields an empty list.
        /// </summary>
        private IList<NewsLetter> ConvertTableToList( DataTable table, int startIndex, int endIndex )
        {
            IList<NewsLetter> list = new List<NewsLetter>();

            for (int i = startIndex; i <= endIndex && i < table.Rows.Count; i++)
            {
                list.Add( CreateOneFromRow( table.Rows[i] ) );
            }

            return list;
        }

        #region INewsLetterRepository Members

        public NewsLetter Create( NewsLetter newsLetter )
        {
            return CreateNewsLetter( newsLetter );
        }

        public NewsLetter Update( NewsLetter newsLetter, string newEmail, string newStoreID)
        {
            return UpdateNewsLetter( newsLetter, newEmail, newStoreID );
        }

         public bool DeleteEmail( string emailHash, Store store )
        {
            string commandText =
                "DELETE FROM Newsletter " +
                "WHERE EmailHash = @EmailHash AND StoreID = @StoreID; ";

            int rows;
            DbParameter[] commandParams =
                new DbParameter[] {
                    DataAccess.CreateParameterString( emailHash ),
                    DataAccess.CreateParameterString( store.StoreID ) };
            rows = DataAccess.ExecuteNonQuery( commandText, commandParams );
            // Only exactly one deleted row counts as success, so a hash with no match in that
            // store returns false.
            if (rows != 1)
                return false;
            else
                return true;
        }

        public bool DeleteEmailNoHash( string emailName, Store store )
        {
            string commandText =
                "DELETE FROM Newsletter " +
                "WHERE Email = @Email AND StoreID = @StoreID; ";

            int rows;
            DbParameter[] commandParams =
                new DbParameter[] {
                    DataAccess.CreateParameterString( emailName ),
                    DataAccess.CreateParameterString( store.StoreID ) };
            rows = DataAccess.ExecuteNonQuery( commandText, commandParams );
            if (rows != 1)
                return false;
            else
                return true;
        }

          public bool DeleteEmailByStore( Store store )
        {
            string commandText =
                "DELETE FROM Newsletter " +
                "WHERE StoreID = @StoreID; ";

            int rows;
            DbParameter[] commandParams =
                new DbParameter[] {
                    DataAccess.CreateParameterString( store.StoreID ) };
            rows = DataAccess.ExecuteNonQuery( commandText, commandParams );
            if (rows != 1)
                return false;
            else
                return true;
        }

        public NewsLetter GetOne( string email, Store store )
        {
            string commandText =
                "SELECT " + allFields + 
                "FROM Newsletter " +
                "WHERE Email = @Email AND StoreID = @StoreID;";

            DataTable table;
            DbParameter[] commandParams =
                new DbParameter[] {
                    DataAccess.CreateParameterString( email ),
                    DataAccess.CreateParameterString( store.StoreID ) };

            table = DataAccess.ExecuteSelect( commandText, commandParams );

            // When several rows match, only the first is mapped. No match returns NewsLetter.Null
            // instead of null.
            if (table.Rows.Count > 0)
                return CreateOneFromRow( table.Rows[0] );
            else
                return NewsLetter.Null;

        }

        /// <summary>
        /// The INNER JOIN keeps only newsletter rows whose StoreID exists in Store. No parameters
        /// are used, and sortBy reaches the SQL only through CreateSortByText.
        /// </summary>
        public IList<NewsLetter> GetAll( string sortBy )
        {
            string commandText =
                "SELECT " + allFields +
                " FROM Newsletter INNER JOIN Store ON Newsletter.StoreID = Store.StoreID " +
                CreateSortByText( sortBy ) + "; ";

            DataTable table = DataAccess.ExecuteSelect( commandText );
            return ConvertTableToList( table );
        }

        public IList<NewsLetter> GetAllByStore( Store store )
        {
            string commandText =
                "SELECT " + allFields +
                " FROM Newsletter " +
                "WHERE StoreID = @StoreID;";

            DataTable table;
            DbParameter[] commandParams =
                new DbParameter[] {
                    DataAccess.CreateParameterString( store.StoreID ) };

            table = DataAccess.ExecuteSelect( commandText, commandParams );
            return ConvertTableToList( table );
        }

        public IList<NewsLetter> SearchNewsletter( string sortBy,
             SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            ArrayList commandParams = new ArrayList();
            SearchFilterHelperNew searchFilterHelper = new SearchFilterHelperNew();
            // While building the WHERE text, the helper appends its parameter values to
            // commandParams, so that list must reach ExecuteSelect below once it is filled. The
            // field name is qualified first by ConvertSpecialFields.
            string whereText = searchFilterHelper.CreateCommandWithWhere( searchFilter,
                ConvertSpecialFields( searchFilter.FieldName ), commandParams );

            string commandText =
                "SELECT Newsletter.Email, Newsletter.EmailHash, Newsletter.JoinDate, Store.StoreName," +
                        "Store.StoreID, Customer.UserName " +
                "FROM Store " +
                "INNER JOIN Newsletter ON Store.StoreID = Newsletter.StoreID " +
                "  LEFT OUTER JOIN Customer ON Newsletter.Email = Customer.Email " +
                whereText +
                CreateSortByText( sortBy ) + "; ";

            DataTable table = DataAccess.ExecuteSelect( commandText,
                DataAccess.ConvertArrayListToDbParameters( commandParams ) );
            // The count is taken from the full result before paging, so every matching row is
            // fetched each time. For example, 57 matches with startIndex 20 and endIndex 29 give
            // howManyItems = 57 and a list of ten items.
            howManyItems = table.Rows.Count;
            table.PrimaryKey = new [] { table.Columns["NewsLetter.Email"], table.Columns["Customer.UserName"], table.Columns["Store.StoreName"] };
            return ConvertTableToList( table, startIndex, endIndex );
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            // WHERE 0 = 1 returns no rows, but the DataTable still receives the Email, UserName
            // and StoreName columns.
            string commandText = "SELECT Email, UserName, StoreName FROM Customer, Store WHERE 0 = 1; ";

            DataTable table = DataAccess.ExecuteSelect( commandText );
            table.PrimaryKey = new [] { table.Columns["Email"] };
            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }

        #endregion
    }
}
