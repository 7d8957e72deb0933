/*
 * Lists entries from AdminMenuAdvancedPermission joined to its per-culture locale table on
 * MenuPageName. Results are filtered by culture, an optional enabled flag and a validated sort.
 * GetAllByAdminID also joins AdminMenuPermission and keeps only pages the given admin may view.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using Torvalio.Shared.DataAccess;

namespace Torvalio.DataAccessLib.Cart
{
    public static class AdminMenuAdvancedPermissionAccess
    {
        /// <summary>
        /// Only MenuPageName is qualified, since it appears in every joined table.
        /// </summary>
        private const string AllMenuFields = "AdminMenuAdvancedPermission.MenuPageName, SortOrder, IsEnabled, " +
            "MenuName ";

        /// <summary>
        /// Uses the same pattern check as the other access classes. A sort starting with
        /// MenuPageName gets the base table prefix, e.g. "menupagename asc" becomes "ORDER BY
        /// AdminMenuAdvancedPermission.menupagename asc ".
        /// </summary>
        private static string CreateSortByText( string sortBy )
        {
            if ( sortBy == null || sortBy.Trim() == "" || !Regex.IsMatch( sortBy, @"^\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*(,\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*)*$", RegexOptions.IgnoreCase ) )
                return "";
            else
            {
                if ( sortBy.Trim().ToLower().StartsWith( "menupagename" ) )
                    return "ORDER BY " + "AdminMenuAdvancedPermission." + sortBy.Trim() + " ";
                else
                    return "ORDER BY " + sortBy + " ";
            }
        }

        public static DataTable GetAll( string cultureID, string sortBy, FlagFilter isEnabled )
        {
            // The flag filter follows the culture test and comes before the ORDER BY text.
            string sql =
                "SELECT " + AllMenuFields + " " +
                "FROM AdminMenuAdvancedPermission LEFT JOIN AdminMenuAdvancedPermissionLocale " +
                "ON AdminMenuAdvancedPermission.MenuPageName = AdminMenuAdvancedPermissionLocale.MenuPageName " +
                "WHERE CultureID = @CultureID " +
                FlagFilterHelper.CreateFlagFilterWithAnd( "IsEnabled", isEnabled ) +
                CreateSortByText( sortBy );

            DataTable adminMenuAdvancedPermission = DataAccess.ExecuteSelect( sql, DataAccess.CreateParameterString( cultureID ) );

            return adminMenuAdvancedPermission;
        }

        public static DataTable GetAllByAdminID( string cultureID, string adminID, string sortBy,
            FlagFilter isEnabled )
        {
            // ViewMode = @ViewMode is bound to true below, so only pages the admin can view are
            // returned, along with both mode columns.
            string sql =
                "SELECT " + AllMenuFields + ", ViewMode, ModifyMode " +
                "FROM ( AdminMenuAdvancedPermission LEFT JOIN AdminMenuAdvancedPermissionLocale " +
                "ON AdminMenuAdvancedPermission.MenuPageName = AdminMenuAdvancedPermissionLocale.MenuPageName ) " +
                "LEFT JOIN AdminMenuPermission " +
                "ON AdminMenuAdvancedPermission.MenuPageName = AdminMenuPermission.MenuPageName " +
                "WHERE CultureID = @CultureID AND AdminID = @AdminID AND ViewMode = @ViewMode " +
                FlagFilterHelper.CreateFlagFilterWithAnd( "IsEnabled", isEnabled ) +
                CreateSortByText( sortBy );

            // Values follow the placeholder order: culture, admin, then the constant true for
            // ViewMode.
            DataTable adminMenuAdvancedPermission = DataAccess.ExecuteSelect(
                sql,
                DataAccess.CreateParameterString( cultureID ),
                DataAccess.CreateParameterString( adminID ),
                DataAccess.CreateParameterBool( true ) );

            return adminMenuAdvancedPermission;
        }
    }
}
