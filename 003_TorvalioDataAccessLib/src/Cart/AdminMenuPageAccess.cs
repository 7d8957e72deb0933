/*
 * Reads and creates admin menu pages kept in AdminMenuPage, with per-culture breadcrumb names and
 * descriptions in AdminMenuPageLocale. GetAll lists every page for one culture. GetTableSchema
 * gives an empty table with the same columns and a key, for building rows in memory. Create
 * inserts the base row and then its locale row.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.DataAccessLib.Cart
{
    public static class AdminMenuPageAccess
    {
        private const string AllMenuPageFields = "AdminMenuPage.MenuPageName, ParentMenuPageName, IsEnabled, ReliantOn, " + 
            "BreadcrumbName, MenuDescription ";

        /// <summary>
        /// The culture filter sits inside the derived table rather than the outer WHERE. A page
        /// with no locale row for that culture therefore still appears, with null BreadcrumbName
        /// and MenuDescription. Results are always ordered by page name.
        /// </summary>
        public static DataTable GetAll( string cultureID )
        {
            string sql =
                "SELECT " + AllMenuPageFields + " " +
                "FROM AdminMenuPage LEFT JOIN (SELECT * FROM AdminMenuPageLocale " +
                "WHERE CultureID = @CultureID) AS L ON AdminMenuPage.MenuPageName = L.MenuPageName " +
                "ORDER BY AdminMenuPage.MenuPageName; ";
            
            DataTable adminMenuPage = DataAccess.ExecuteSelect(sql,
                DataAccess.CreateParameterString( cultureID ) );
            return adminMenuPage;
        }

        public static DataTable GetTableSchema()
        {
            // WHERE 1 = 0 matches no rows, so the result carries only the column structure.
            string sql = "SELECT " + AllMenuPageFields + " FROM AdminMenuPage LEFT JOIN AdminMenuPageLocale AS L " +
                "ON AdminMenuPage.MenuPageName = L.MenuPageName WHERE  1 = 0 ";

            DataTable table =  DataAccess.ExecuteSelect( sql );
            // The result column is named MenuPageName without the table prefix, so this lookup
            // finds it. The key enables Rows.Find and rejects duplicate page names added to the
            // table.
            table.PrimaryKey = new DataColumn[] { table.Columns["MenuPageName"] };
            return table;
        }

        /// <summary>
        /// Uses the same pattern check as the other access classes, but adds no table prefix and no
        /// trailing space. Any text concatenated after the result must bring its own leading space.
        /// </summary>
        private static string CreateSortByText( string sortBy )
        {
            if ( sortBy == null || sortBy.Trim() == "" || !Regex.IsMatch( sortBy, @"^\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*(,\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*)*$", RegexOptions.IgnoreCase ) )
                return "";
            else
                return "ORDER BY " + sortBy;
        }
        
        public static void Create( string cultureID, string menuPageName, string menuParentPageName,
            string breadcrumbName, string menuDescription, bool isEnabled, string reliantOn )
        {
            // Writes the base row first; the locale insert below reuses menuPageName as its key.
            const string sql =
                "INSERT INTO AdminMenuPage ( MenuPageName, ParentMenuPageName, " +
                "IsEnabled, ReliantOn ) VALUES (@MenuPageName, @MenuParentPageName, @IsEnabled, @ReliantOn ); ";

            DataAccess.ExecuteNonQuery(
                sql,
                DataAccess.CreateParameterString( menuPageName ),
                DataAccess.CreateParameterString( menuParentPageName ),
                DataAccess.CreateParameterBool( isEnabled ),
                DataAccess.CreateParameterString( reliantOn ) );
            
            const string sql1 =
                "INSERT INTO AdminMenuPageLocale ( CultureID, MenuPageName, " +
                "BreadcrumbName, MenuDescription ) VALUES ( @CultureID, @MenuPageName, @BreadcrumbName, " +
                "@MenuDescription );";

            DataAccess.ExecuteNonQuery(
                sql1,
                DataAccess.CreateParameterString( cultureID ),
                DataAccess.CreateParameterString( menuPageName ),
                DataAccess.CreateParameterString( breadcrumbName ),
                DataAccess.CreateParameterString( menuDescription ) );
        }
    }
}
