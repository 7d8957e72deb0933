/*
 * Manages the Page table, which maps page IDs to paths, and keeps LanguageText rows aligned with
 * it: renaming a page ID moves its texts, and deleting a page deletes them. Create and Update
 * first query for a clashing ID or path and throw DuplicatedPrimaryKeyException. The lookups
 * translate between path and ID, with page "0" standing for the global texts of
 * LanguageTextAccess.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using Torvalio.Shared.DataAccess;

namespace Torvalio.DataAccessLib
{
    public static class PageAccess
    {
        /// <summary>
        /// Label returned by GetPathByID for page "0" when no Page row has that ID.
        /// </summary>
        private const string GlobalPathText = "Global (Can be used in any page)";

        /// <summary>
        /// Same pattern as in LanguageTextAccess: identifiers with optional ASC or DESC, separated
        /// by commas.
        /// </summary>
        private static readonly Regex SortExpressionPattern = new Regex(
            @"^\s*[A-Za-z_][A-Za-z0-9_.]*(\s+(ASC|DESC))?\s*(,\s*[A-Za-z_][A-Za-z0-9_.]*(\s+(ASC|DESC))?\s*)*$",
            RegexOptions.IgnoreCase );

        /// <summary>
        /// Unlike the LanguageTextAccess version, the text is kept as given, with no lowercasing or
        /// column rewriting, since only the Page table is queried.
        /// </summary>
        private static string CreateSortByText( string sortBy )
        {
            if (sortBy == null || sortBy.Trim() == "")
                return "";
            else if (!SortExpressionPattern.IsMatch( sortBy ))
                throw new ArgumentException( "Invalid sort expression.", "sortBy" );
            else
                return "ORDER BY " + sortBy + " ";
        }

        /// <summary>
        /// A clash on either the ID or the path counts, so a new page can't reuse an existing path
        /// under a fresh ID.
        /// </summary>
        private static bool IsExistingData( string pageID, string path )
        {
            string commandText =
                "SELECT COUNT(*) FROM Page WHERE PageID = @PageID OR Path = @Path";

            string result = DataAccess.ExecuteScalar(
                commandText,
                DataAccess.CreateParameterString( pageID ),
                DataAccess.CreateParameterString( path ) );

            return Int32.Parse( result ) > 0;
        }

        /// <summary>
        /// True when another page than pageID already uses the new ID or the new path.
        /// </summary>
        private static bool IsExistingOtherData( string pageID, string newPageID, string newPath )
        {
            // The PageID <> @PageID condition drops the page's own row, so keeping the same ID or
            // path is allowed.
            string commandText =
                "SELECT COUNT(*) FROM Page WHERE (PageID = @NewPageID OR Path = @NewPath) AND PageID <> @PageID";

            string result = DataAccess.ExecuteScalar(
                commandText,
                DataAccess.CreateParameterString( newPageID ),
                DataAccess.CreateParameterString( newPath ),
                DataAccess.CreateParameterString( pageID ) );

            return Int32.Parse( result ) > 0;
        }

        public static void Create( string pageID, string path )
        {
            // The message names the PageID even when the clash came from the path.
            if (IsExistingData( pageID, path ))
                throw new DuplicatedPrimaryKeyException( "Table: Page, PageID: " + pageID );

            string commandText =
                "INSERT INTO Page " +
                "(PageID, Path) VALUES (@PageID, @Path); ";

            DataAccess.ExecuteNonQuery(
                    commandText,
                    DataAccess.CreateParameterString( pageID ),
                    DataAccess.CreateParameterString( path ) );
        }

        public static void Update( string pageID, string newPageID, string newPath )
        {
            // The check ignores the page's own row; a clash with another page on the new ID or the
            // new path blocks the update.
            if (IsExistingOtherData( pageID, newPageID, newPath ))
                throw new DuplicatedPrimaryKeyException( "Table: Page, PageID: " + pageID );

            string commandText =
                "UPDATE Page SET PageID = @NewPageID, Path = @NewPath WHERE PageID = @PageID; ";

            DataAccess.ExecuteNonQuery(
                commandText,
                DataAccess.CreateParameterString( newPageID ),
                DataAccess.CreateParameterString( newPath ),
                DataAccess.CreateParameterString( pageID ) );

            // LanguageText rows are moved to the new ID after the Page row so the page's texts
            // stay attached; with an unchanged ID this second update changes nothing.
            commandText =
                "UPDATE LanguageText SET PageID = @NewPageID WHERE PageID = @OldPageID; ";

            DataAccess.ExecuteNonQuery(
                commandText,
                DataAccess.CreateParameterString( newPageID ),
                DataAccess.CreateParameterString( pageID ) );
        }

        public static void Delete( string pageID )
        {
            string commandText =
                "DELETE FROM Page WHERE PageID = @PageID; ";

            DataAccess.ExecuteNonQuery(
                commandText,
                DataAccess.CreateParameterString( pageID ) );

            // The page's texts are removed after the Page row; deleting page "0" this way also
            // removes all global texts.
            commandText =
                "DELETE FROM LanguageText WHERE PageID = @PageID; ";

            DataAccess.ExecuteNonQuery(
                commandText,
                DataAccess.CreateParameterString( pageID ) );
        }

        public static DataTable GetAll( string sortBy )
        {
            // sortBy goes through CreateSortByText, which throws ArgumentException for text
            // outside the allowed pattern.
            DataTable table = DataAccess.ExecuteSelect(
                "SELECT PageID, Path FROM Page " + CreateSortByText( sortBy ) + "; " );

            return table;
        }

        public static string GetIDByPath( string absolutePath )
        {
            string commandText =
                "SELECT PageID FROM Page WHERE Path = @Path; ";

            DataTable table = DataAccess.ExecuteSelect(
                commandText,
                DataAccess.CreateParameterString( absolutePath ) );

            // An unknown path gives "0", the global page ID, instead of null.
            if (table.Rows.Count > 0)
                return table.Rows[0]["PageID"].ToString();
            else
                return "0";
        }

        public static string GetPathByID( string pageID )
        {
            string commandText =
                "SELECT Path FROM Page WHERE PageID = @PageID; ";

            DataTable table = DataAccess.ExecuteSelect(
                commandText,
                DataAccess.CreateParameterString( pageID ) );

            // Unknown IDs give null, except "0", which gives GlobalPathText; a Page row that does
            // have ID "0" is returned first.
            if (table.Rows.Count > 0)
                return table.Rows[0]["Path"].ToString();
            else
                if ( pageID == "0" )
                    return GlobalPathText;
                else 
                    return null;
        }
    }
}
