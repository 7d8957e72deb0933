/*
 * Runs the SQL for the ShippingOrderTotalRate table, with no caching, on behalf of
 * ShippingOrderTotalRateRepository. Save chooses an insert or an update from the entity's ID, and
 * reads map each row to an entity through CreateOneFromRow. List methods go through
 * ConvertTableToList, which can cut an inclusive index range out of the result. Sort text from
 * callers is screened by CreateSortByText before it is joined into a query, and searches fetch
 * every matching row and page in memory while reporting the full match count separately.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using Torvalio.Base.Data;
using Torvalio.Shared.DataAccess;
using Torvalio.Base.Domain;
using Torvalio.Domain.Shipping;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class ShippingOrderTotalRateRepositoryNoCache : IShippingOrderTotalRateRepository
    {
        /// <summary>
        /// Builds an ORDER BY clause from caller text, which is concatenated into the SQL rather
        /// than passed as a parameter. Null or blank input, or any character outside letters,
        /// digits, underscore, comma, dot, square brackets and space, yields an empty string and so
        /// no sorting. For example "ToOrderTotal DESC" becomes "ORDER BY ToOrderTotal DESC ", while
        /// "ToOrderTotal-1" becomes "".
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            if (( sortBy == null ) || ( sortBy.Trim() == "" ))
                return "";

            if ( !Regex.IsMatch( sortBy, @"^[A-Za-z0-9_,\.\[\] ]+$" ) )
                return "";

            return "ORDER BY " + sortBy + " ";
        }

        #region DataTable And List

        /// <summary>
        /// Matches the column list that the select statements below write out inline.
        /// </summary>
        private const string AllFields =
            "ShippingOrderTotalRateID, ShippingID, ToOrderTotal, ShippingOrderTotalRate ";

        #endregion

        #region Private

        private ShippingOrderTotalRate Create( ShippingOrderTotalRate shippingOrderTotalRate )
        {
            // The insert and SELECT @@Identity run as one batch so ExecuteScalar returns the
            // identity value generated for the new row.
            string commandText = "INSERT INTO ShippingOrderTotalRate " +
                "(ShippingID, ToOrderTotal, ShippingOrderTotalRate) " +
                "VALUES (@ShippingID, @ToOrderTotal, @ShippingOrderTotalRate);" +
               "SELECT @@Identity; ";

            string newID = DataAccess.ExecuteScalar( commandText,
                            DataAccess.CreateParameterString( shippingOrderTotalRate.ShippingID ),
                            DataAccess.CreateParameterDecimalMoney( shippingOrderTotalRate.ToOrderTotal ),
                            DataAccess.CreateParameterDecimalMoney( shippingOrderTotalRate.OrderTotalRate ) );
            
            // The passed object is changed in place and returned, so the caller's own reference
            // also carries the new ID.
            shippingOrderTotalRate.ShippingOrderTotalRateID = newID;
            return shippingOrderTotalRate;
        }

        private ShippingOrderTotalRate Update( ShippingOrderTotalRate shippingOrderTotalRate )
        {
            // Only the two amounts are updated; ShippingID stays as stored even if the entity's
            // value differs. Arguments follow the order of the placeholders in the text.
            string commandText =
            "UPDATE ShippingOrderTotalRate SET " +
                "ToOrderTotal = @ToOrderTotal, ShippingOrderTotalRate = @ShippingOrderTotalRate " +
                "WHERE ShippingOrderTotalRateID = @ShippingOrderTotalRateID;";
                
            DataAccess.ExecuteNonQuery( commandText, 
                DataAccess.CreateParameterDecimalMoney( shippingOrderTotalRate.ToOrderTotal ),
                DataAccess.CreateParameterDecimalMoney( shippingOrderTotalRate.OrderTotalRate ),
                DataAccess.CreateParameterString( shippingOrderTotalRate.ShippingOrderTotalRateID ) );

            return shippingOrderTotalRate;
        }

        private ShippingOrderTotalRate CreateOneFromRow( DataRow row )
        {
            ShippingOrderTotalRate shippingOrderTotalRate = new ShippingOrderTotalRate();

            shippingOrderTotalRate.ShippingOrderTotalRateID = row["ShippingOrderTotalRateID"].ToString();
            shippingOrderTotalRate.ShippingID = row["ShippingID"].ToString();
            shippingOrderTotalRate.ToOrderTotal = ConvertUtilities.ToDecimal( row["ToOrderTotal"] );
            // The ShippingOrderTotalRate column maps to the OrderTotalRate property, not to a
            // property of the column's own name.
            shippingOrderTotalRate.OrderTotalRate = ConvertUtilities.ToDecimal( row["ShippingOrderTotalRate"] );

            return shippingOrderTotalRate;
        }

        private IList<ShippingOrderTotalRate> ConvertTableToList( DataTable table )
        {
            // Passing Rows.Count as the inclusive end still converts every row once, because the
            // loop also stops at the row count.
            return ConvertTableToList( table, 0, table.Rows.Count );
        }

        private IList<ShippingOrderTotalRate> ConvertTableToList( DataTable table, int startIndex, int endIndex )
        {
            IList<ShippingOrderTotalRate> shippingOrderTotalRates = new List<ShippingOrderTotalRate>();

            // endIndex is inclusive and capped by the row count: with 25 rows, a range of 0 to 9
            // gives 10 items, 20 to 29 gives the last 5, and an empty table gives an empty list.
            for ( int i = startIndex; i <= endIndex && i < table.Rows.Count; i++ )
            {
                shippingOrderTotalRates.Add( CreateOneFromRow( table.Rows[i] ) );
            }

            return shippingOrderTotalRates;
        }
        #endregion

        #region Public

        public ShippingOrderTotalRate Save( ShippingOrderTotalRate shippingOrderTotalRate )
        {
            ShippingOrderTotalRate shippingOrderTotalRateReturn;

            // Only the exact text "0" marks a new row; any other ID, including null or an empty
            // string, is treated as an update.
            if ( shippingOrderTotalRate.ShippingOrderTotalRateID == "0" )
                shippingOrderTotalRateReturn = Create( shippingOrderTotalRate );
            else
                shippingOrderTotalRateReturn = Update( shippingOrderTotalRate );

            return shippingOrderTotalRateReturn;
        }

        public ShippingOrderTotalRate GetOne( string shippingOrderTotalRateID )
        {
            string commandText =
                "SELECT ShippingOrderTotalRateID, ShippingID, ToOrderTotal, ShippingOrderTotalRate " +
                " FROM ShippingOrderTotalRate " +
                "WHERE ShippingOrderTotalRateID = @ShippingOrderTotalRateID;";

            DataTable table =
                DataAccess.ExecuteSelect( commandText, DataAccess.CreateParameterString( shippingOrderTotalRateID ) );

            // Returns null when no row matches, which callers must check before use.
            if ( table.Rows.Count > 0 )
                return CreateOneFromRow( table.Rows[0] );
            else
                return null;
        }

        public void Delete( string shippingOrderTotalRateID )
        {
            string commandText =
                "DELETE FROM ShippingOrderTotalRate " +
                "WHERE ShippingOrderTotalRateID = @ShippingOrderTotalRateID;";

            DataAccess.ExecuteNonQuery( commandText, DataAccess.CreateParameterString( shippingOrderTotalRateID ) );
        }

        public void DeleteByShippingID( string shippingID )
        {
            string commandText =
                "DELETE FROM ShippingOrderTotalRate " +
                "WHERE ShippingID = @ShippingID;";

            // Removes every rate belonging to the shipping ID; when no rows match, nothing is
            // deleted and no error results.
            DataAccess.ExecuteNonQuery( commandText, DataAccess.CreateParameterString( shippingID ) );
        }

        public IList<ShippingOrderTotalRate> GetAllByShippingID( string shippingID, string sortBy )
        {
            string commandText =
                "SELECT ShippingOrderTotalRateID, ShippingID, ToOrderTotal, ShippingOrderTotalRate " +
                "FROM ShippingOrderTotalRate " +
                "WHERE ShippingID = @ShippingID " + CreateSortByText( sortBy ) + "; ";

            DataTable table = DataAccess.ExecuteSelect( commandText,
                DataAccess.CreateParameterString( shippingID ) );

            // Setting the key makes ADO.NET check that the ShippingOrderTotalRateID values in the
            // result are unique and non-null, throwing otherwise.
            table.PrimaryKey = new DataColumn[] { table.Columns["ShippingOrderTotalRateID"] };

            return ConvertTableToList( table );
        }

        public IList<ShippingOrderTotalRate> SearchShippingOrderTotalRateItem( 
            string shippingID, string sortBy, SearchFilter searchFilter, int startIndex,
                int endIndex, out int howManyItems )
        {
            ArrayList paramList = new ArrayList();
            SearchFilterHelperNew filterHelper = new SearchFilterHelperNew();
            // The helper builds the filter's WHERE clause and appends its parameters to paramList;
            // the shipping ID parameter is added after them to match @ShippingID, which follows
            // the filter in the statement.
            string whereClause = filterHelper.CreateCommandWithWhere( searchFilter,
                searchFilter.FieldName, paramList );

            paramList.Add( DataAccess.CreateParameterString( shippingID ) );

            DataTable table = DataAccess.ExecuteSelect(
                "SELECT ShippingOrderTotalRateID, ShippingID, ToOrderTotal, ShippingOrderTotalRate " +
                " FROM ShippingOrderTotalRate " +
                whereClause +
                "AND ShippingID = @ShippingID " +
                CreateSortByText( sortBy ) + "; ",
                DataAccess.ConvertArrayListToDbParameters( paramList ) );

            // Counted before paging, so it is the total number of matches: with 25 matches and a
            // range of 10 to 19 it is 25 while 10 entities come back.
            howManyItems = table.Rows.Count;
            table.PrimaryKey = new DataColumn[] { table.Columns["ShippingOrderTotalRateID"] };

            return ConvertTableToList( table, startIndex, endIndex );
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            // Selects every row only so that the result's columns can be turned into schema items.
            DataTable table = DataAccess.ExecuteSelect(
                "SELECT ShippingOrderTotalRateID, ShippingID, ToOrderTotal, ShippingOrderTotalRate " +
                "FROM  ShippingOrderTotalRate; ");

            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }
        
        #endregion
    }
}
