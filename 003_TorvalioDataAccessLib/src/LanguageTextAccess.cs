/*
 * Reads and writes rows of the LanguageText table, which holds one text per page, culture and key
 * name, through the shared DataAccess helpers, with parameters supplied in the order their
 * placeholders appear in the SQL. Rows stored under page ID "0" (GlobalID) are global, and the
 * per-page readers fetch them together with the requested page's rows. Creation and key-changing
 * updates first call IsExistingKeyword and throw DuplicatedPrimaryKeyException on a clash.
 * CreateOrUpdate falls through from the update path into Create when no row matched. Readers that
 * return DataTables set a PageID, CultureID and KeyName primary key on the result, and the sorted
 * queries pass caller sort text through CreateSortByText.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Torvalio.Shared.DataAccess;

namespace Torvalio.DataAccessLib
{
    public static class LanguageTextAccess
    {
        /// <summary>
        /// Page ID under which global texts are stored; PageAccess.GetIDByPath returns the same "0"
        /// for unknown paths, and PageAccess.GetPathByID maps it to a fixed label.
        /// </summary>
        public const string GlobalID = "0";

        /// <summary>
        /// Accepts only a comma-separated list of identifiers (letters, digits, underscores and
        /// dots, not starting with a digit or dot), each optionally followed by ASC or DESC in any
        /// case; for example "KeyName, PageID desc" matches while "KeyName(1)" does not.
        /// </summary>
        private static readonly Regex SortExpressionPattern = new Regex(
            @"^\s*[A-Za-z_][A-Za-z0-9_.]*(\s+(ASC|DESC))?\s*(,\s*[A-Za-z_][A-Za-z0-9_.]*(\s+(ASC|DESC))?\s*)*$",
            RegexOptions.IgnoreCase );

        private static string CreateSortByText( string sortBy )
        {
            string newSortBy;

            // Null, empty or blank input yields an empty string, so no ORDER BY is added and the
            // rewrites below have nothing to change.
            if (sortBy == null || sortBy.Trim() == "")
                newSortBy = "";
            else if (!SortExpressionPattern.IsMatch( sortBy ))
                throw new ArgumentException( "Invalid sort expression.", "sortBy" );
            else
                newSortBy = "ORDER BY " + sortBy + " ";

            // The whole clause is lowercased so the column names match the lowercase search
            // strings; "PageID DESC, CultureID" becomes "order by pageid desc, cultureid " and
            // then "order by LanguageText.PageID desc, LanguageText.CultureID ".
            newSortBy = newSortBy.ToLower();
            // PageID and CultureID are qualified because the joins in GetTextByPageAll and Search
            // also bring in Culture.CultureID and Page.PageID; only names preceded by a space are
            // rewritten.
            newSortBy = newSortBy.Replace( " pageid", " LanguageText.PageID" );
            newSortBy = newSortBy.Replace( " cultureid", " LanguageText.CultureID" );
            // LanguageName is the alias the queries give DisplayName, so sorting by the alias is
            // turned into the underlying column.
            newSortBy = newSortBy.Replace( "languagename", "DisplayName" );

            return newSortBy;
        }

        /// <summary>
        /// Compares the culture and key name pairs case-insensitively; true means the update keeps
        /// the row's key, so UpdateImplementation skips the duplicate check that would otherwise
        /// find the row itself.
        /// </summary>
        private static bool IsSameKey( string key1, string key2, string newKey1, string newKey2 )
        {
            if (string.Compare( key1, newKey1, true ) == 0 && string.Compare( key2, newKey2, true ) == 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// PageID stays fixed and only culture, key and text change; the returned affected-row
        /// count is what CreateOrUpdate tests for zero.
        /// </summary>
        private static int UpdateImplementation( string pageID, string cultureID, string keyName,
            string newCultureID, string newKeyName, string newTextData )
        {
            // Only a key change needs the existence check; for example, renaming key "Title" to
            // "Heading" on page "5" throws when page "5" already has "Heading" in the new culture.
            if (!IsSameKey( cultureID, keyName, newCultureID, newKeyName ) &&
                IsExistingKeyword( pageID, newCultureID, newKeyName ))
                throw new DuplicatedPrimaryKeyException( "Table: LanguageText, PageID: " +
                    pageID + ", CultureID: " + newCultureID + ", KeyName: " + newKeyName );

            string commandText =
                "UPDATE LanguageText " +
                "SET CultureID = @NewCultureID, KeyName = @NewKeyName, TextData = @NewTextData " +
                "WHERE PageID = @PageID AND CultureID = @CultureID AND KeyName = @KeyName; ";

            // Arguments follow the placeholder order: the three new values for SET, then the three
            // old key parts for WHERE.
            return DataAccess.ExecuteNonQuery(
                commandText,
                DataAccess.CreateParameterString( newCultureID ),
                DataAccess.CreateParameterString( newKeyName ),
                DataAccess.CreateParameterString( newTextData ),
                DataAccess.CreateParameterString( pageID ),
                DataAccess.CreateParameterString( cultureID ),
                DataAccess.CreateParameterString( keyName ) );
        }

        public static void Create( string pageID, string cultureID, string keyName, string textData )
        {
            // Checked before the insert so a clash surfaces as DuplicatedPrimaryKeyException
            // carrying the full three-part key.
            if (IsExistingKeyword( pageID, cultureID, keyName ))
                throw new DuplicatedPrimaryKeyException( "Table: LanguageText, PageID: " +
                    pageID + ", CultureID: " + cultureID + ", KeyName: " + keyName );

            string commandText =
                "INSERT INTO LanguageText " +
                    "(PageID, CultureID, KeyName, TextData) " +
                "VALUES " +
                    "(@PageID, @CultureID, @KeyName, @TextData); ";

            DataAccess.ExecuteNonQuery(
                    commandText,
                    DataAccess.CreateParameterString( pageID ),
                    DataAccess.CreateParameterString( cultureID ),
                    DataAccess.CreateParameterString( keyName ),
                    DataAccess.CreateParameterString( textData ) );
        }

        /// <summary>
        /// Stores the text under GlobalID, which GetTextByPage and GetTextByKeyname return
        /// alongside any page's own rows.
        /// </summary>
        public static void CreateGlobal( string cultureID, string keyName, string textData ) 
        {
            Create( GlobalID, cultureID, keyName, textData );
        }
                    

        public static void Update( string pageID, string cultureID, string keyName,
            string newCultureID, string newKeyName, string newTextData )
        {
            UpdateImplementation( pageID, cultureID, keyName, newCultureID,
                newKeyName, newTextData );
        }

        public static void CreateOrUpdate( string pageID, string cultureID,
            string keyName, string newCultureID, string newKeyName, string newTextData )
        {
            // A zero count means no row had the old key, so a new row is inserted with the new
            // culture, key and text; a key clash still throws from UpdateImplementation before
            // anything is written.
            if (UpdateImplementation( pageID, cultureID, keyName, newCultureID,
                newKeyName, newTextData ) == 0)
            {
                // Create repeats the existence check, so this insert also throws if the new key
                // already exists.
                Create( pageID, newCultureID, newKeyName, newTextData );
            }
        }

        public static void Delete( string pageID, string cultureID, string keyName )
        {
            string commandText =
                "DELETE FROM LanguageText WHERE PageID = @PageID AND CultureID = @CultureID AND KeyName = @KeyName; ";

            DataAccess.ExecuteNonQuery(
                commandText,
                DataAccess.CreateParameterString( pageID ),
                DataAccess.CreateParameterString( cultureID ),
                DataAccess.CreateParameterString( keyName ) );
        }

        /// <summary>
        /// Removes every text of one culture across all pages, global ones included.
        /// </summary>
        public static void DeleteByCultureID( string cultureID )
        {
            string commandText =
                "DELETE FROM LanguageText WHERE CultureID = @CultureID;";

            DataAccess.ExecuteNonQuery(
                commandText,
                DataAccess.CreateParameterString( cultureID ) );
        }

        public static void DeleteByPageID( string pageID )
        {
            string commandText =
                "DELETE FROM LanguageText WHERE PageID = @PageID; ";

            DataAccess.ExecuteNonQuery(
                commandText,
                DataAccess.CreateParameterString( pageID ) );
        }

        /// <summary>
        /// Returns the result of DataAccess.ExecuteScalar as is for the exact three-part key.
        /// </summary>
        public static string GetTextData( string pageID, string cultureID, string keyName )
        {
            string commandText =
                "SELECT TextData FROM LanguageText WHERE PageID = @PageID AND CultureID = @CultureID AND KeyName = @KeyName; ";

            string result = DataAccess.ExecuteScalar(
                commandText,
                DataAccess.CreateParameterString( pageID ),
                DataAccess.CreateParameterString( cultureID ),
                DataAccess.CreateParameterString( keyName ) );

            return result;
        }

        public static DataTable GetTextByPage( string pageID, string cultureID )
        {
            // Both the page's rows and the global rows are read; with pageID "7" and culture "en",
            // rows of pages "7" and "0" in "en" come back.
            string commandText =
                "SELECT PageID, CultureID, KeyName, TextData FROM LanguageText WHERE (PageID = @PageID OR PageID = @GlobalID) " +
                    "AND CultureID = @CultureID; ";

            DataTable table = DataAccess.ExecuteSelect(
                commandText,
                DataAccess.CreateParameterString( pageID ),
                DataAccess.CreateParameterString( GlobalID ),
                DataAccess.CreateParameterString( cultureID ) );

            // A primary key lets callers look rows up by (PageID, CultureID, KeyName) with
            // Rows.Find; DataTable rejects the key if the result holds duplicate triples.
            DataColumn[] pkColumn =
            {
                table.Columns["PageID"],
                table.Columns["CultureID"],
                table.Columns["KeyName"]
            };

            table.PrimaryKey = pkColumn;

            return table;
        }

        public static DataTable GetTextByKeyname( string pageID, string KeyName )
        {
            // Returns one key in every culture, for the given page and for the global ID.
            string commandText =
                "SELECT PageID, CultureID, KeyName, TextData FROM LanguageText WHERE (PageID = @PageID OR PageID = @GlobalID) " +
                    "AND KeyName = @KeyName; ";

            DataTable table = DataAccess.ExecuteSelect(
                commandText,
                DataAccess.CreateParameterString( pageID ),
                DataAccess.CreateParameterString( GlobalID ),
                DataAccess.CreateParameterString( KeyName ) );

            DataColumn[] pkColumn =
            {
                table.Columns["PageID"],
                table.Columns["CultureID"],
                table.Columns["KeyName"]
            };

            table.PrimaryKey = pkColumn;

            return table;
        }

        public static DataTable GetTextByPageAll( string pageID, string sortBy )
        {
            // The join to Culture adds the culture's DisplayName as LanguageName; unlike
            // GetTextByPage, no global rows are included.
            string commandText =
                "SELECT PageID, Culture.CultureID, DisplayName AS LanguageName, KeyName, TextData " +
                "FROM Culture INNER JOIN LanguageText ON Culture.CultureID = LanguageText.CultureID " +
                "WHERE PageID = @PageID " + CreateSortByText( sortBy ) + "; ";

            DataTable table = DataAccess.ExecuteSelect(
                commandText,
                DataAccess.CreateParameterString( pageID ) );

            DataColumn[] pkColumn =
            {
                table.Columns["PageID"],
                table.Columns["CultureID"],
                table.Columns["KeyName"]
            };

            table.PrimaryKey = pkColumn;

            return table;
        }

        public static DataTable GetByCultureID( string cultureID )
        {
            string commandText =
                "SELECT PageID, CultureID, KeyName, TextData FROM LanguageText " +
                "WHERE CultureID = @CultureID; ";

            DataTable table = DataAccess.ExecuteSelect(
                commandText,
                DataAccess.CreateParameterString( cultureID ) );

            DataColumn[] pkColumn =
            {
                table.Columns["PageID"],
                table.Columns["CultureID"],
                table.Columns["KeyName"]
            };

            table.PrimaryKey = pkColumn;

            return table;
        }

        public static void CreateByCultureID( string cultureID, string cultureIDBaseOn )
        {
            string commandText =
                "INSERT INTO LanguageText (PageID, CultureID, KeyName, TextData) " +
                "SELECT PageID, @NewCultureID, KeyName, TextData FROM LanguageText " +
                "WHERE CultureID = @cultureID; ";

            DataAccess.ExecuteNonQuery(
                commandText,
                DataAccess.CreateParameterString( cultureID ),
                DataAccess.CreateParameterString( cultureIDBaseOn ) );
        }

        public static bool IsExistingKeyword( string pageID, string cultureID, string keyName )
        {
            string commandText =
                "SELECT COUNT(*) FROM LanguageText WHERE PageID = @PageID AND CultureID = @CultureID AND KeyName = @KeyName; ";

            string result = DataAccess.ExecuteScalar(
                commandText,
                DataAccess.CreateParameterString( pageID ),
                DataAccess.CreateParameterString( cultureID ),
                DataAccess.CreateParameterString( keyName ) );

            // COUNT(*) comes back as text and is parsed; any count above zero means the key
            // exists.
            return Int32.Parse( result ) > 0;
        }

        public static DataTable Search( string cultureID, string sortBy,
            string fieldName, string val, int startIndex, int endIndex, out int howManyItems )
        {
            // Collects parameters in placeholder order: those added by SearchFilterHelper for the
            // filter come first, then the optional culture.
            ArrayList paramList = new ArrayList();

            string whereClause = SearchFilterHelper.CreateCommandWithWhere(
                SearchFilterType.Like,
                fieldName, val, string.Empty, paramList );

            string resultCultureID = string.Empty;
            // A null or empty cultureID leaves out the culture condition, so all cultures match.
            if (!String.IsNullOrEmpty( cultureID ))
            {
                resultCultureID = " AND Culture.CultureID = @CultureID ";
                paramList.Add( DataAccess.CreateParameterString( cultureID ) );
            }

            DataTable table = DataAccess.ExecuteSelect(
            "SELECT LanguageText.PageID, Path, Culture.CultureID, DisplayName AS LanguageName, KeyName, TextData " +
            "FROM (Culture INNER JOIN LanguageText ON Culture.CultureID = LanguageText.CultureID) " +
            "INNER JOIN Page ON LanguageText.PageID = Page.PageID " +
            whereClause + resultCultureID + CreateSortByText( sortBy ) + ";",
            DataAccess.ConvertArrayListToDbParameters( paramList ) );

            // howManyItems is the full match count before paging, while only the rows selected by
            // startIndex and endIndex are copied into the returned table.
            howManyItems = table.Rows.Count;

            return DataAccess.CopyTableRows( table, startIndex, endIndex );
        }
    }
}
