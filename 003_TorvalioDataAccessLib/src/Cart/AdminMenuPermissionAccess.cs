/*
 * Manages rows of AdminMenuPermission, each granting one admin view and modify flags on one menu
 * page. These queries key each row by AdminID plus MenuPageName. The class reads a single
 * permission into AdminMenuPermissionDetails, lists an admin's rows, checks existence, and
 * creates, updates or deletes rows. Create issues a plain insert with no existence check, so
 * callers can use IsExistingPermission to choose between Create and Update.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.DataAccessLib.Cart
{
    public class AdminMenuPermissionAccess
    {
        /// <summary>
        /// The leading and trailing spaces let the list sit between SELECT and FROM without extra
        /// spacing.
        /// </summary>
        private const string AllPermissionFields = " AdminID, MenuPageName, ViewMode, ModifyMode ";

        /// <summary>
        /// Uses the same sort pattern check as the other access classes. A leading MenuPageName is
        /// prefixed with "M.", so that form works only in a query whose source is aliased M.
        /// </summary>
        private static string CreateSortByText( string sortBy )
        {
            if ( sortBy == null || sortBy.Trim() == "" || !Regex.IsMatch( sortBy, @"^\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*(,\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*)*$", RegexOptions.IgnoreCase ) )
                return "";
            else
            {
                if ( sortBy.Trim().ToLower().StartsWith( "menupagename" ) )
                    return "ORDER BY " + "M." + sortBy.Trim() + " ";
                else
                    return "ORDER BY " + sortBy + " ";
            }
        }

        /// <summary>
        /// Reads only the first row; with none, the object keeps null strings and false flags.
        /// ViewMode and ModifyMode go through ToString and bool.Parse, which accepts "True" or
        /// "False" in any case. A database null becomes "" and makes bool.Parse throw
        /// FormatException.
        /// </summary>
        private static AdminMenuPermissionDetails ConvertDataTableToDetails( DataTable table )
        {
            AdminMenuPermissionDetails details = new AdminMenuPermissionDetails();

            if( table.Rows.Count > 0 )
            {
                details.AdminID = table.Rows[0]["AdminID"].ToString();
                details.MenuPageName = table.Rows[0]["MenuPageName"].ToString();
                details.ViewMode = bool.Parse( table.Rows[0]["ViewMode"].ToString() );
                details.ModifyMode = bool.Parse( table.Rows[0]["ModifyMode"].ToString() );
            }

            return details;
        }

        public static AdminMenuPermissionDetails GetDetails( string adminID, string menuPageName )
        {
            const string sql = 
                "SELECT " + AllPermissionFields +
                " FROM AdminMenuPermission WHERE AdminID = @AdminID AND MenuPageName = @MenuPageName; ";

            DataTable adminMenuPermission =
                 DataAccess.ExecuteSelect( sql,
                    DataAccess.CreateParameterString( adminID ),
                    DataAccess.CreateParameterString( menuPageName ) );

            return ConvertDataTableToDetails( adminMenuPermission );
        }

        public static DataTable GetAllByAdminID( string adminID )
        {
            const string sql =
                "SELECT " + AllPermissionFields +
                " FROM AdminMenuPermission WHERE AdminID = @AdminID; ";

            // Returns every page permission row for the admin; an unknown ID gives an empty table.
            DataTable adminMenuPermission =
                 DataAccess.ExecuteSelect( sql,
                    DataAccess.CreateParameterString( adminID ) );

            return adminMenuPermission;
        }

        public static bool IsExistingPermission( string adminID, string menuPageName )
        {
            const string sql = 
                " SELECT " + AllPermissionFields + 
                "  FROM AdminMenuPermission " +
                " WHERE AdminID = @AdminID AND MenuPageName = @MenuPageName; ";
 
            DataTable privilagePermission = DataAccess.ExecuteSelect( sql,
                DataAccess.CreateParameterString( adminID ),
                DataAccess.CreateParameterString( menuPageName ) );

            // Exactly one row counts as existing. Zero rows, or two or more rows for the same
            // pair, return false.
            if ( privilagePermission.Rows.Count == 1 )
                return true;
            else
                return false;
        }

        public static string Create( string adminID, string menuPageName, bool isViewMode, bool isModifyMode )
        {
            // The insert does not check for an existing pair. The value of SELECT @@Identity comes
            // back as a string through ExecuteScalar.
            const string sql = "INSERT INTO AdminMenuPermission " +
                "( AdminID , MenuPageName, ViewMode, ModifyMode ) VALUES " +
                "( @AdminID, @MenuPageName, @ViewMode, @ModifyMode ); SELECT @@Identity; ";

            string permissionName =
                DataAccess.ExecuteScalar(
                    sql,
                DataAccess.CreateParameterString( adminID ),
                DataAccess.CreateParameterString( menuPageName ),
                DataAccess.CreateParameterBool( isViewMode ),
                DataAccess.CreateParameterBool( isModifyMode ) );

            return permissionName;
        }

        public static void Update( string adminID, string menuPageName, bool isViewMode, bool isModifyMode )
        {
            // Matches on both key parts. If no row exists, nothing changes and this method raises
            // no error.
            const string sql =
               "UPDATE AdminMenuPermission SET ViewMode = @ViewMode, ModifyMode = @ModifyMode WHERE " +
                "AdminID = @AdminID " +
                "AND MenuPageName = @MenuPageName; ";
 
            // The mode values come first because their placeholders come first in the SQL; the
            // values follow the placeholder order.
            DataAccess.ExecuteNonQuery(
                sql,
                DataAccess.CreateParameterBool( isViewMode ),
                DataAccess.CreateParameterBool( isModifyMode ),
                DataAccess.CreateParameterString( adminID ),
                DataAccess.CreateParameterString( menuPageName ) );
        }

        /// <summary>
        /// Removes the single permission for this admin and page.
        /// </summary>
        public static void Delete( string adminID, string menuPageName )
        {
            const string sql =
                "DELETE FROM AdminMenuPermission WHERE AdminID = @AdminID AND MenuPageName = @MenuPageName ";

            DataAccess.ExecuteNonQuery( sql,
                DataAccess.CreateParameterString( adminID ),
                DataAccess.CreateParameterString( menuPageName ) );
        }
        
        /// <summary>
        /// This overload clears the admin's whole set of page permissions.
        /// </summary>
        public static void Delete( string adminID )
        {
            const string sql =
                "DELETE FROM AdminMenuPermission WHERE AdminID = @AdminID  ";

            DataAccess.ExecuteNonQuery( sql,
                DataAccess.CreateParameterString( adminID ) );
        }
    }    
}
