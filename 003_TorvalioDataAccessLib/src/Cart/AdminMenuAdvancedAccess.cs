/*
 * Reads and writes admin menu entries. Each entry has a row in the base AdminMenuAdvanced table
 * and per-culture names and descriptions in AdminMenuAdvancedLocale. Every query joins the two
 * tables on MenuKey and filters on a culture ID. The list queries then add an enabled-flag filter
 * from FlagFilterHelper and an ORDER BY from CreateSortByText, which drops any sort text that
 * fails its pattern check. Lookups return a raw DataTable, or for a single key a details object
 * filled by ConvertDataRowToDetails. Create writes the base row first and then one locale row for
 * the given culture.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.DataAccessLib.Cart
{
    public static class AdminMenuAdvancedAccess
    {
        /// <summary>
        /// Only MenuKey is qualified because it is the column both joined tables share, as the join
        /// condition shows. The trailing spaces keep the list apart from the FROM text joined on
        /// after it.
        /// </summary>
        private const string AllMenuFields = "AdminMenuAdvanced.MenuKey, ParentMenuKey, PageName, SortOrder, IsEnabled, " +
            "MenuName, MenuDescription, MenuClass  ";

        /// <summary>
        /// Copies one result row into a details object. SortOrder and IsEnabled go through
        /// ConvertUtilities, while the text columns use ToString, so a database null becomes an
        /// empty string.
        /// </summary>
        private static AdminMenuAdvancedDetails ConvertDataRowToDetails( DataRow row )
        {
            AdminMenuAdvancedDetails details = new AdminMenuAdvancedDetails();
            
            details.MenuKey = row["MenuKey"].ToString();
            details.ParentMenuKey = row["ParentMenuKey"].ToString();
            details.PageName = row["PageName"].ToString();
            details.SortOrder = ConvertUtilities.ToInt32( row["SortOrder"] );
            details.IsEnabled = ConvertUtilities.ToBoolean( row["IsEnabled"] );
            details.MenuName = row["MenuName"].ToString();
            details.MenuDescription = row["MenuDescription"].ToString();

            return details;
        }

        public static DataTable GetAll()
        {
            // Convenience overload: culture ID "1", sorted by SortOrder, with the enabled flag
            // ignored.
            return GetAll( "1", "SortOrder", FlagFilter.Ignore );
        }

        public static DataTable GetAll( string cultureID, string sortBy, FlagFilter isEnabled )
        {
            // The culture test sits in the outer WHERE, so a menu row comes back only when it has
            // a locale row in that culture. The flag filter text is appended before the sort text.
            string sql =
                "SELECT " + AllMenuFields + " " +
                "FROM AdminMenuAdvanced LEFT JOIN AdminMenuAdvancedLocale " +
                "ON AdminMenuAdvanced.MenuKey = AdminMenuAdvancedLocale.MenuKey " +
                "WHERE CultureID = @CultureID " +
                FlagFilterHelper.CreateFlagFilterWithAnd( "IsEnabled", isEnabled ) +
                CreateSortByText( sortBy );

            DataTable adminPrivilage = DataAccess.ExecuteSelect(
                sql, DataAccess.CreateParameterString( cultureID ) );

            return adminPrivilage;
        }

        public static DataTable GetAllByAdminID( string cultureID, string adminID, string sortBy,
            FlagFilter isEnabled )
        {
            // A second join to AdminMenuPermission, matching PageName against MenuPageName, adds
            // that admin's ViewMode and ModifyMode to each row. The AdminID test in WHERE keeps
            // only pages that have a permission row for that admin.
            string sql =
                "SELECT " + AllMenuFields + ", ViewMode, ModifyMode " +
                "FROM ( AdminMenuAdvanced LEFT JOIN AdminMenuAdvancedLocale " +
                "ON AdminMenuAdvanced.MenuKey = AdminMenuAdvancedLocale.MenuKey ) " +
                "LEFT JOIN AdminMenuPermission " +
                "ON AdminMenuAdvanced.PageName = AdminMenuPermission.MenuPageName " +
                "WHERE CultureID = @CultureID AND AdminID = @AdminID " +
                FlagFilterHelper.CreateFlagFilterWithAnd( "IsEnabled", isEnabled ) +
                CreateSortByText( sortBy );

            // The parameter factories take only values, so they follow the order of the
            // placeholders in the SQL: culture first, then admin.
            DataTable adminMenuAdvanced = DataAccess.ExecuteSelect(
                sql,
                DataAccess.CreateParameterString( cultureID ),
                DataAccess.CreateParameterString( adminID ) );

            return adminMenuAdvanced;
        }

        public static AdminMenuAdvancedDetails GetDetails( string cultureID, string menuKey )
        {
            // The SQL can be a const here because no filter or sort text is added at run time.
            const string sql = "SELECT " + AllMenuFields +
                " FROM AdminMenuAdvanced LEFT JOIN AdminMenuAdvancedLocale " +
                "ON AdminMenuAdvanced.MenuKey = AdminMenuAdvancedLocale.MenuKey " +
                "WHERE CultureID = @CultureID AND AdminMenuAdvanced.MenuKey = @MenuKey";

            DataTable adminMenuAdvanced =  DataAccess.ExecuteSelect( sql, 
                DataAccess.CreateParameterString( cultureID ),
                DataAccess.CreateParameterString( menuKey ) );

            // If several rows match, the first is used. With no match the caller gets a fresh
            // details object with null strings, SortOrder 0 and IsEnabled false.
            if ( adminMenuAdvanced.Rows.Count > 0 )
                return ConvertDataRowToDetails( adminMenuAdvanced.Rows[0] );
            else
                return new AdminMenuAdvancedDetails();
        }

        /// <summary>
        /// Accepts one or more comma-separated names made of word characters, dots and brackets,
        /// each optionally followed by ASC or DESC in any case. Null, blank or non-matching text
        /// yields "", so no ORDER BY is added. Any text that passes is spliced into the SQL as
        /// written.
        /// </summary>
        private static string CreateSortByText( string sortBy )
        {
            if ( sortBy == null || sortBy.Trim() == "" || !Regex.IsMatch( sortBy, @"^\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*(,\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*)*$", RegexOptions.IgnoreCase ) )
                return "";
            else
            {
                // A leading MenuKey gets the base table prefix so it is not ambiguous with the
                // locale table's MenuKey. For example, " MenuKey DESC " becomes "ORDER BY
                // AdminMenuAdvanced.MenuKey DESC ". Any other text is used untrimmed.
                if ( sortBy.Trim().ToLower().StartsWith( "menukey" ) )
                    return "ORDER BY " + "AdminMenuAdvanced." + sortBy.Trim() + " ";
                else
                    return "ORDER BY " + sortBy + " ";
            }
        }

        public static string Create( string cultureID, string menuKey, string parentMenuKey, string pageName, 
            string menuName, string menuDescription, int sortOrder, bool isEnabled )
        {
            // The batch ends with SELECT @@Identity, and ExecuteScalar hands that value back as
            // the method's string result.
            const string sql = "INSERT INTO AdminMenuAdvanced " +
               "( MenuKey, ParentMenuKey, PageName, SortOrder, IsEnabled ) VALUES " +
               "( @MenuKey, @ParentMenuKey, @PageName, @SortOrder, @IsEnabled ); SELECT @@Identity; ";

            string adminMenuName =
                DataAccess.ExecuteScalar(
                    sql,
                    DataAccess.CreateParameterString( menuKey ),
                    DataAccess.CreateParameterString( parentMenuKey ),
                    DataAccess.CreateParameterString( pageName ),
                    DataAccess.CreateParameterInt32( sortOrder ),
                    DataAccess.CreateParameterBool( isEnabled ) );

            // The locale row reuses menuKey as its key. It is written only after the base insert
            // call returns, so if that call throws, no locale row is written.
            const string sql1 = "INSERT INTO AdminMenuAdvancedLocale " +
                "( CultureID, MenuKey, MenuName, MenuDescription ) VALUES " +
                "( @CultureID, @MenuPageName, @MenuName, @MenuDescription );";

            DataAccess.ExecuteNonQuery(
                sql1,
                DataAccess.CreateParameterString( cultureID ),
                DataAccess.CreateParameterString( menuKey ),
                DataAccess.CreateParameterString( menuName ),
                DataAccess.CreateParameterString( menuDescription ) );

            return adminMenuName;
        }
    }
}
