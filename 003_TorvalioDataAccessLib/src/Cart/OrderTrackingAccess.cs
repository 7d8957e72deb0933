/*
 * Records and lists messages sent about orders in the OrderTracking table. Create inserts a
 * sender's name, email and message and returns the generated TrackingID. GetAll reads every row
 * and GetByOrderID reads one order's rows. Both can append an ORDER BY from CreateSortByText, and
 * both key the result on TrackingID.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.DataAccessLib.Cart
{
    public static class OrderTrackingAccess
    {
        /// <summary>
        /// Accepts only a comma-separated list of names made of word characters, dots and brackets,
        /// each with an optional ASC or DESC. Null, blank or anything else returns "", and the rows
        /// come back unsorted. Example: "CreatedDate DESC, SenderName" becomes "ORDER BY
        /// CreatedDate DESC, SenderName".
        /// </summary>
        private static string CreateSortByText( string sortBy )
        {
            if ( null == sortBy || ( sortBy.Trim() == "" ) )
                return "";
            else if ( !Regex.IsMatch( sortBy, @"^\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*(,\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*)*$", RegexOptions.IgnoreCase ) )
                return "";
            else
                return "ORDER BY " + sortBy;
        }


        // public static string Create( string orderID, string senderName, string senderEmail, string message )
        // Create row, returns the new TrackingID
        //---------------------------------------------------------------------
        public static string Create( string orderID, string senderName, string senderEmail, string message )
        {
            // CreatedDate is left out of the insert. @@Identity in the same batch yields the new
            // TrackingID, returned as text.
            string sql =
                "INSERT INTO OrderTracking " +
                "(OrderID, SenderName, SenderEmail, Message) " +
                "VALUES " +
                "(@OrderID, @SenderName, @SenderEmail, @Message); " +
                "SELECT @@Identity; " +
                "";
            string result;

            result = DataAccess.ExecuteScalar( sql,
                DataAccess.CreateParameterString( orderID ),
                DataAccess.CreateParameterString( senderName ),
                DataAccess.CreateParameterString( senderEmail ),
                DataAccess.CreateParameterString( message ) );

            return result;
        }


        // public static DataTable GetAll( string sortBy )
        // Get all data from DataTable and sort by sortBy
        //---------------------------------------------------------------------
        public static DataTable GetAll( string sortBy )
        {
            // No WHERE clause, so tracking rows for every order come back; the sort text follows
            // the table name directly.
            string sql =
                "SELECT TrackingID, OrderID, CreatedDate, SenderName, SenderEmail, Message FROM " +
                "OrderTracking " + 
                CreateSortByText( sortBy ) + "; ";
            DataTable result;

            result = DataAccess.ExecuteSelect( sql );

            // TrackingID keys the table so rows can be found with Rows.Find; a duplicate ID would
            // make this assignment throw.
            result.PrimaryKey = new DataColumn[1] { result.Columns["TrackingID"] };

            return result;
        }

        // public static DataTable GetByOrderID( string orderID, string sortBy )
        // Get data from DataTable with specified order ID
        //---------------------------------------------------------------------
        public static DataTable GetByOrderID( string orderID, string sortBy )
        {
            // Same columns as GetAll, limited to one order; the sort clause comes after the WHERE
            // condition.
            string sql =
                "SELECT TrackingID, OrderID, CreatedDate, SenderName, SenderEmail, Message FROM " +
                "OrderTracking WHERE OrderID = @OrderID " +
                CreateSortByText( sortBy ) + "; ";
            DataTable result;

            result = DataAccess.ExecuteSelect( sql,
                DataAccess.CreateParameterString( orderID ) );

            result.PrimaryKey = new DataColumn[1] { result.Columns["TrackingID"] };

            return result;
        }
    }
}
