/*
 * Stores and lists notes attached to orders in the OrderNote table through the shared DataAccess
 * helpers. Create inserts a note and returns its generated ID. GetByOrderID reads one order's
 * notes, optionally sorted by caller text that CreateSortByText checks before adding it to the
 * SQL.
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
    public static class OrderNoteAccess
    {
        /// <summary>
        /// Returns "" for null, blank, or text that is not a comma-separated list of names (word
        /// characters, dots, brackets), each with an optional ASC or DESC; the query then runs
        /// unsorted. Otherwise it returns "ORDER BY " plus the text unchanged, e.g. "ORDER BY
        /// CreatedDate DESC".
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


        // public static string Create( string orderID, string author, string note )
        // Create row, returns the new NoteID
        //---------------------------------------------------------------------
        public static string Create( string orderID, string author, string note )
        {
            // CreatedDate is not inserted. @@Identity in the same batch returns the new NoteID,
            // handed back as text.
            string sql =
                "INSERT INTO OrderNote " +
                "(OrderID, Author, OrderNote) " +
                "VALUES " +
                "(@OrderID, @Author, @OrderNote); " +
                "SELECT @@Identity; " +
                "";
            string result;

            result = DataAccess.ExecuteScalar( sql,
                DataAccess.CreateParameterString( orderID ),
                DataAccess.CreateParameterString( author ),
                DataAccess.CreateParameterString( note ) );

            return result;
        }

        // public static DataTable GetByOrderID( string orderID, string sortBy )
        // Get data from DataTable with specified order ID
        //---------------------------------------------------------------------
        public static DataTable GetByOrderID( string orderID, string sortBy )
        {
            string sql =
                "SELECT NoteID, OrderID, CreatedDate, Author, OrderNote FROM OrderNote " +
                "WHERE OrderID = @OrderID " +
                CreateSortByText( sortBy ) + "; ";
            DataTable result;

            result = DataAccess.ExecuteSelect( sql,
                DataAccess.CreateParameterString( orderID ) );

            // Keying on NoteID lets callers find a note with Rows.Find; a duplicate NoteID would
            // make this assignment throw.
            result.PrimaryKey = new DataColumn[1] { result.Columns["NoteID"] };

            return result;
        }
    }
}
