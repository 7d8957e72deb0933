/*
 * Reads and writes content items stored as one Content row plus one ContentLocale row per culture,
 * going straight to the database through DataAccess with no caching. Reads join Content to the
 * locale rows of a single culture under the alias L, so Title, Body, the meta fields and UrlName
 * come from that culture, while GetOne also attaches the locales of every culture. Save and Delete
 * run inside a DataTransactionScope, and an update replaces the locale rows by deleting them and
 * inserting them again. The search methods build WHERE text and an ArrayList of parameters side by
 * side, and each helper appends its parameters in the order its placeholders appear in the text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Torvalio.Domain;
using Torvalio.Domain.Contents;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using Torvalio.Base.Domain;
using Torvalio.Base.Data;
using Torvalio.Domain.Base;
using Torvalio.DataAccessLib;

namespace Torvalio.Data
{  
    public class ContentRepositoryNoCache : IContentRepository
    {
        /// <summary>
        /// Columns selected by every Content query. ContentID is qualified because both Content and
        /// the locale rows carry it, while Title, Body, the meta fields, UrlName and CultureID come
        /// from the joined locale alias L. The leading and trailing spaces let callers concatenate
        /// it straight between SELECT and FROM, and IsContentField reuses this list to decide which
        /// search field names may enter the SQL text.
        /// </summary>
        private const string AllFields = " Content.ContentID, ContentName, Title, IsEnabled, IsShowInSiteMap, UrlName, " +
            " Other1, Other2, Other3, CultureID, Body, MetaTitle, MetaKeyword, MetaDescription, SubscriptionLevelID ";

        /// <summary>
        /// Locale columns read by GetLocales; CreateOneLocaleFromRow expects every one of these
        /// names except ContentID.
        /// </summary>
        private const string AllContentLocaleFields = " ContentID, CultureID, Title, Body, MetaTitle, MetaKeyword, MetaDescription, UrlName ";

        /// <summary>
        /// Built for the ContentLocale table keyed by ContentID; InsertLocales runs each locale's
        /// UrlName through it and stores what it returns.
        /// </summary>
        private UrlNameAccessHelper _urlNameHelper = new UrlNameAccessHelper( "ContentLocale", "ContentID" );

        /// <summary>
        /// Turns a caller's sort expression into an ORDER BY clause with a trailing space, or into
        /// an empty string so the query runs unsorted.
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            if (sortBy == null || sortBy.Trim() == "")
                return "";
            else if (!Regex.IsMatch( sortBy, @"^\s*[\w\.]+(\s+(ASC|DESC))?\s*(,\s*[\w\.]+(\s+(ASC|DESC))?\s*)*$", RegexOptions.IgnoreCase ))
                return "";
            else if (sortBy.Trim().ToLower().StartsWith( "contentid" ))
                return "ORDER BY Content." + sortBy.Trim() + " ";
            else if (sortBy.Trim().ToLower().StartsWith( "title" ))
                return "ORDER BY L." + sortBy.Trim() + " ";
            else
                return "ORDER BY " + sortBy + " ";
        }

        /// <summary>
        /// Maps a search filter's field name to a column reference. Any casing of "contentid"
        /// becomes "Content.ContentID" so it is not ambiguous with the locale ContentID, and every
        /// other name passes through unchanged.
        /// </summary>
        private string ConvertFieldName( string fieldName )
        {
            switch (fieldName.ToLower())
            {
                case "contentid":
                    return "Content.ContentID";
                default:
                    return fieldName;
            }
        }    

        #region Support Functions

        /// <summary>
        /// Builds a locale from a row holding the AllContentLocaleFields columns. DBNull values
        /// become empty strings through ToString, and ContentID is not copied.
        /// </summary>
        private ContentLocale CreateOneLocaleFromRow( DataRow row )
        {
            ContentLocale locale = new ContentLocale();

            locale.CultureID = row["CultureID"].ToString();
            locale.Title = row["Title"].ToString();
            locale.Body = row["Body"].ToString();
            locale.MetaTitle = row["MetaTitle"].ToString();
            locale.MetaKeyword = row["MetaKeyword"].ToString();
            locale.MetaDescription = row["MetaDescription"].ToString();
            locale.UrlName = row["UrlName"].ToString();

            return locale;
        }

        private IList<ILocale> ConvertLocaleTableToList( DataTable localeTable )
        {
            List<ILocale> list = new List<ILocale>();
            foreach (DataRow row in localeTable.Rows)
                list.Add( CreateOneLocaleFromRow( row ) );
            return list;
        }

        /// <summary>
        /// Removes the locale rows of every culture for one content item; Update calls it before
        /// inserting the rows again, and Delete calls it after removing the Content row.
        /// </summary>
        private void DeleteLocales( string contentID )
        {
            string commandText =
                "DELETE FROM ContentLocale WHERE ContentID = @ContentID; ";

            // The parameters are created without names. In every array in this class they are
            // listed in the order their placeholders appear in the command text, so keep the two
            // in step when editing either.
            DbParameter[] parameters = new DbParameter[]
            {
                DataAccess.CreateParameterString( contentID ),
            };
            DataAccess.ExecuteNonQuery( commandText, parameters );
        }

        /// <summary>
        /// Inserts one ContentLocale row per entry in content.Locales and links each to
        /// content.ContentID, which must therefore already hold the real key. Every entry must be a
        /// ContentLocale, or the foreach cast throws.
        /// </summary>
        private void InsertLocales( Content content )
        {
            foreach (ContentLocale locale in content.Locales)
            {
                // Writes the helper's result back onto the locale object itself, so after Save the
                // caller's Content carries the UrlName that was stored.
                locale.UrlName = _urlNameHelper.CreateLocaleUrlName( locale.UrlName );
                string commandText =
                "INSERT INTO ContentLocale " +
                "( ContentID, CultureID, Title, Body, MetaTitle, MetaKeyword, MetaDescription, UrlName ) " +
                "VALUES " +
                "( @ContentID, @CultureID, @Title, @Body, @MetaTitle, @MetaKeyword, @MetaDescription, @UrlName ); " +
                "SELECT @@Identity; ";

                DbParameter[] parameters = new DbParameter[] 
                {
                    DataAccess.CreateParameterString( content.ContentID ),
                    DataAccess.CreateParameterString( locale.CultureID ),
                    DataAccess.CreateParameterString( locale.Title ),
                    DataAccess.CreateParameterString( locale.Body ),
                    DataAccess.CreateParameterString( locale.MetaTitle ),
                    DataAccess.CreateParameterString( locale.MetaKeyword ),
                    DataAccess.CreateParameterString( locale.MetaDescription ),
                    DataAccess.CreateParameterString( locale.UrlName )
                };                
                DataAccess.ExecuteNonQuery( commandText, parameters );
            }
        }

        /// <summary>
        /// Inserts the Content row, reads back the identity value as the new ContentID, then
        /// inserts the locales under that ID. The order matters because InsertLocales reads
        /// content.ContentID.
        /// </summary>
        private Content Create( Content content )
        {
            string commandText =
                "INSERT INTO Content " +
                "( ContentName, IsShowInSiteMap, IsEnabled, Other1, Other2, Other3, SubscriptionLevelID ) " +
                "VALUES " +
                "( @contentName, @IsShowInSiteMap, @IsEnabled, @Other1, @Other2, @Other3, @SubscriptionLevelID ); " +
                "SELECT @@Identity; ";

            string identity;

            DbParameter[] parameters = new DbParameter[] 
            {
                DataAccess.CreateParameterString( content.ContentName ),
                DataAccess.CreateParameterBool( content.IsShowInSiteMap ),
                DataAccess.CreateParameterBool( content.IsEnabled ),
                DataAccess.CreateParameterString( content.Other1 ),
                DataAccess.CreateParameterString( content.Other2 ),
                DataAccess.CreateParameterString( content.Other3 ),
                DataAccess.CreateParameterString( content.SubscriptionLevelID )
            };
            // The identity selected after the insert comes back as a string and replaces the "0"
            // ID that Save used to choose this path.
            identity = DataAccess.ExecuteScalar( commandText, parameters );
            content.ContentID = identity;
            InsertLocales( content );

            return content;
        }

        /// <summary>
        /// Updates the Content row by ContentID, then replaces all of its locale rows. The existing
        /// rows are deleted and content.Locales is inserted afresh, so a culture left out of
        /// Locales loses its row and an empty list leaves none.
        /// </summary>
        private Content Update( Content content )
        {
            string commandText =
                "UPDATE Content SET " +
                "ContentName = @ContentName, IsShowInSiteMap=@IsShowInSiteMap, IsEnabled=@IsEnabled, " +
                "Other1=@Other1, Other2=@Other2, Other3=@Other3, SubscriptionLevelID = @SubscriptionLevelID WHERE ContentID = @ContentID; ";

            // ContentID is last here because @ContentID comes last in the text, in the WHERE
            // clause.
            DbParameter[] parameters = new DbParameter[] 
            {
                DataAccess.CreateParameterString( content.ContentName ),
                DataAccess.CreateParameterBool( content.IsShowInSiteMap ),
                DataAccess.CreateParameterBool( content.IsEnabled ),
                DataAccess.CreateParameterString( content.Other1 ),
                DataAccess.CreateParameterString( content.Other2 ),
                DataAccess.CreateParameterString( content.Other3 ),
                DataAccess.CreateParameterString( content.SubscriptionLevelID ),
                DataAccess.CreateParameterString( content.ContentID )
            };
            DataAccess.ExecuteNonQuery( commandText, parameters );
            DeleteLocales( content.ContentID );
            InsertLocales( content );

            return content;
        }

        /// <summary>
        /// Maps one joined row to a Content for the given culture. Title, Body, the meta fields and
        /// UrlName come from that culture's locale row; when the LEFT JOIN finds no such row they
        /// are DBNull and become empty strings. Locales is not filled here.
        /// </summary>
        private Content CreateOneFromRow( Culture culture, DataRow row )
        {
            Content content = new Content( culture );

            content.ContentID = row["ContentID"].ToString();
            content.ContentName = row["ContentName"].ToString();
            content.Title = row["Title"].ToString();
            content.Body = row["Body"].ToString();
            content.IsEnabled = ConvertUtilities.ToBoolean( row["IsEnabled"] );
            content.IsShowInSiteMap = ConvertUtilities.ToBoolean( row["IsShowInSiteMap"] );
            content.Other1 = row["Other1"].ToString();
            content.Other2 = row["Other2"].ToString();
            content.Other3 = row["Other3"].ToString();
            content.MetaTitle = row["MetaTitle"].ToString();
            content.MetaKeyword = row["MetaKeyword"].ToString();
            content.MetaDescription = row["MetaDescription"].ToString();
            content.SubscriptionLevelID = row["SubscriptionLevelID"].ToString();
            content.UrlName = row["UrlName"].ToString();

            return content;
        }

        private IList<Content> ConvertTableToList( Culture culture, DataTable table )
        {
            // Passes Rows.Count as the inclusive end. The row-count bound in the loop caps it, so
            // every row is converted.
            return ConvertTableToList( culture, table, 0, table.Rows.Count );
        }

        /// <summary>
        /// Converts rows startIndex through endIndex, both inclusive, and stops early at the end of
        /// the table. For example, startIndex 10 and endIndex 19 give ten items from a 30-row table
        /// but only five (rows 10 to 14) from a 15-row table. startIndex must not be negative.
        /// </summary>
        private IList<Content> ConvertTableToList( Culture culture, DataTable table, int startIndex, int endIndex )
        {
            IList<Content> list = new List<Content>();

            for (int i = startIndex; i <= endIndex && i < table.Rows.Count; ++i)
            {
                list.Add( CreateOneFromRow( culture, table.Rows[i] ) );
            }

            return list;
        }

        private string GetCultureID( Culture culture )
        {
            return culture.CultureID;
        }

        private static string ConditionContentMenuItemID( string contentMenuItemIDList, ArrayList parameters )
        {
            if (!String.IsNullOrEmpty( contentMenuItemIDList ))
            {
                string result = " AND C.ContentMenuItemID IN (";

                string[] contentMenuItemIDs = contentMenuItemIDList.Trim().Split( ' ' );
                for (int i = 0; i < contentMenuItemIDs.Length; ++i)
                {
                    if (!String.IsNullOrEmpty( contentMenuItemIDs[i].Trim() ))
                    {
                        result += "@ContentMenuItemID" + i + ",";
                        parameters.Add( DataAccess.CreateParameterString( contentMenuItemIDs[i] ) );
                    }
                }
                // Drops the comma left after the last placeholder before closing the list.
                result = result.TrimEnd( ',' ) + ") ";
                return result;
            }
            else
                return "";
        }

        /// <summary>
        /// Chooses the search clause by searchType. "all" needs every word in one field, "exact"
        /// matches the whole term, and any other value, null included, matches any word in any
        /// field. A null or empty term adds nothing.
        /// </summary>
        private string ConditionSearchField( string searchTerm, string[] searchFieldList, ArrayList parameters, string searchType )
        {
            string result = "";

            if (!string.IsNullOrEmpty( searchTerm ))
            {
                // Field names are pasted into the SQL text, so only names that match an AllFields
                // column are kept. If none remain, no condition is added.
                searchFieldList = Array.FindAll( searchFieldList, IsContentField );
                if (searchFieldList.Length == 0)
                    return "";

                switch (searchType)
                {
                    case "all":
                        result = GetAllWordsSearch( searchTerm, searchFieldList, parameters );
                        break;
                    case "exact":
                        result = GetExactPhaseSearch( searchTerm, searchFieldList, parameters );
                        break;
                    default:
                        result = GetAnyWordSearch( searchTerm, searchFieldList, parameters );
                        break;
                }
                return result;
            }
            else
                return "";

        }

        private string GetAllWordsSearch( string searchTerm, string[] searchFieldList, ArrayList parameters )
        {
            string[] keywords = StringUtilities.SplitString( searchTerm, new char[] { ' ', '@', ';', '\'' } );
            // Returning early with no words prevents an empty parenthesised group.
            if (keywords.Length == 0)
                return "";

            string result = " AND (";
            for (int field = 0; field < searchFieldList.Length; field++)
            {
                for (int j = 0; j < keywords.Length; j++)
                {
                    if (j == 0)
                    {
                        result += " ( ";
                    }
                    else
                    {
                        result += " AND ";
                    }

                    string tmp = searchFieldList[field];
                    result += CreateColumnName( tmp );
                    // Wrapping the word in % lets LIKE match it anywhere in the column. The
                    // placeholder name is the bare field name plus the word index.
                    parameters.Add( DataAccess.CreateParameterString( "%" + keywords[j] + "%" ) );
                    result += " LIKE @" + tmp + j;

                    if (j == keywords.Length - 1)
                    {
                        result += " ) ";
                    }
                }
                if (field != searchFieldList.Length - 1)
                {
                    result += " OR ";
                }

            }
            result += " ) ";
            return result;

        }
        private string GetExactPhaseSearch( string searchTerm, string[] searchFieldList, ArrayList parameters )
        {
            string result = " AND (";

            for (int j = 0; j < searchFieldList.Length; j++)
            {
                string tmp = searchFieldList[j];
                if (j == 0)
                    result += " ";
                else
                    result += " OR ";

                result += CreateColumnName( tmp );
                parameters.Add( DataAccess.CreateParameterString( "%" + searchTerm + "%" ) );
                result += " LIKE @" + tmp;
            }

            result += " ) ";
            return result;
        }
        private string GetAnyWordSearch( string searchTerm, string[] searchFieldList, ArrayList parameters )
        {
            string[] keywords = StringUtilities.SplitString( searchTerm, new char[] { ' ', '@', ';', '\'' } );

            string result = "";
            for (int i = 0; i < keywords.Length; i++)
            {
                if (i == 0)
                {
                    result = " AND (";
                }

                for (int j = 0; j < searchFieldList.Length; j++)
                {
                    string tmp = searchFieldList[j];
                    if (j == 0 && i == 0)
                        result += " ";
                    else
                        result += " OR ";

                    result += CreateColumnName( tmp );
                    parameters.Add( DataAccess.CreateParameterString( "%" + keywords[i] + "%" ) );
                    result += " LIKE @" + tmp + i;
                }

                if (i == keywords.Length - 1)
                    result += " ) ";

            }
            return result;
        }

        /// <summary>
        /// Compares a name with each AllFields column, ignoring case and comparing only the part
        /// after the last dot, so "contentid" matches "Content.ContentID". Null or empty names are
        /// rejected.
        /// </summary>
        private static bool IsContentField( string fieldName )
        {
            if (String.IsNullOrEmpty( fieldName ))
                return false;

            foreach (string field in AllFields.Split( ',' ))
            {
                string name = field.Trim();
                int dot = name.LastIndexOf( '.' );
                if (dot >= 0)
                    name = name.Substring( dot + 1 );
                if (String.Compare( name, fieldName, true ) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Other1-3, IsEnabled and ContentID get the Content prefix. All other names are left bare.
        /// </summary>
        private string CreateColumnName( string columnName )
        {
            // ContentID exists in both Content and ContentLocale, so a bare name would be
            // ambiguous in the join.
            if (String.Compare( columnName, "Other1", true ) == 0 || String.Compare( columnName, "Other2", true ) == 0 ||
                String.Compare( columnName, "Other3", true ) == 0 || String.Compare( columnName, "IsEnabled", true ) == 0 ||
                String.Compare( columnName, "ContentID", true ) == 0)
            {
                return "Content." + columnName;
            }
            else
            {
                return columnName;
            }
        }

        /// <summary>
        /// Appends to whatever content.Locales already holds. Each item must be a ContentLocale, or
        /// the foreach cast throws.
        /// </summary>
        private void CopyContentLocales( Content content, IList<ILocale> locales )
        {
            foreach (ContentLocale locale in locales)
            {
                content.Locales.Add( locale );
            }
        }
        #endregion

        /// <summary>
        /// A ContentID of "0" marks new content, which is inserted; any other value updates the
        /// existing row. Both paths write Content and ContentLocale, so they run inside one
        /// DataTransactionScope, and an exception skips Complete.
        /// </summary>
        public Content Save( Content content )
        {
            using (DataTransactionScope scope = new DataTransactionScope())
            {
                Content result;
                if (content.ContentID == "0")
                    result = Create( content );
                else
                    result = Update( content );

                scope.Complete();

                return result;
            }
        }

        /// <summary>
        /// Loads one content item with its fields for the given culture, then attaches the locales
        /// of every culture from a second query. An ID with no row returns Content.Null rather than
        /// null.
        /// </summary>
        public Content GetOne( Culture culture, string contentID )
        {
            string commandText =
                "SELECT " + AllFields +
                "FROM Content " +
                "LEFT JOIN (SELECT * FROM ContentLocale WHERE CultureID = @CultureID) L ON Content.ContentID = L.ContentID " +
                "WHERE Content.ContentID = @ContentID; ";

            // @CultureID appears first in the text, inside the join, so its parameter comes before
            // @ContentID.
            DbParameter[] parameters = new DbParameter[] 
            {
                DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) ),
                DataAccess.CreateParameterString( contentID ),
            };

            DataTable table = DataAccess.ExecuteSelect( commandText, parameters );
            if (table.Rows.Count > 0)
            {
                Content result = CreateOneFromRow( culture, table.Rows[0] );
                CopyContentLocales( result, GetLocales( contentID ) );
                return result;
            }
            else
                return Content.Null;
        }

        /// <summary>
        /// Looks the URL name up across the locale rows of all cultures and returns ContentID as
        /// the DataAccess scalar result.
        /// </summary>
        public string GetContentIDFromUrlName( string urlName )
        {
            string commandText = "SELECT ContentID FROM ContentLocale WHERE UrlName = @UrlName; ";

            DbParameter[] parameters = new DbParameter[] 
            {
                DataAccess.CreateParameterString( urlName ),
            };

            string result = DataAccess.ExecuteScalar( commandText, parameters );

            return result;
        }

        /// <summary>
        /// Returns the ID of the content with this name, or "0", the same value Save treats as new
        /// content. The full field list and culture join are queried, but only ContentID is read,
        /// and only from the first row.
        /// </summary>
        public string GetIDByName( Culture culture, string contentName )
        {
            string commandText =
                "SELECT " + AllFields +
                "FROM Content " +
                "LEFT JOIN (SELECT * FROM ContentLocale WHERE CultureID = @CultureID) L ON Content.ContentID = L.ContentID " +
                "WHERE Content.ContentName = @ContentName; ";

            DbParameter[] parameters = new DbParameter[] 
            {
                DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) ),
                DataAccess.CreateParameterString( contentName ),
            };

            DataTable table = DataAccess.ExecuteSelect( commandText, parameters );
            if (table.Rows.Count > 0)
                return table.Rows[0]["ContentID"].ToString();
            else
                return "0";
        }

        /// <summary>
        /// Deletes the Content row and then its locale rows for all cultures within one transaction
        /// scope.
        /// </summary>
        public void Delete( string contentID )
        {
            using (DataTransactionScope scope = new DataTransactionScope())
            {
                string commandText =
                "DELETE FROM Content WHERE ContentID = @ContentID; ";
                DbParameter[] parameters = new DbParameter[] 
                {
                    DataAccess.CreateParameterString( contentID ),
                };
                DataAccess.ExecuteNonQuery( commandText, parameters );
                DeleteLocales( contentID );

                scope.Complete();
            }
        }

        /// <summary>
        /// Removes one culture's locale rows across every content item without opening a
        /// transaction scope. The Content rows stay, so reads for that culture then return empty
        /// Title, Body and meta fields.
        /// </summary>
        public void DeleteLocalesByCultureID( string cultureID )
        {
            string commandText =
                "DELETE FROM ContentLocale WHERE CultureID = @CultureID ;";

            DbParameter[] parameters = new DbParameter[] 
            {
                DataAccess.CreateParameterString( cultureID ),
            };
            DataAccess.ExecuteNonQuery( commandText, parameters );
        }

        /// <summary>
        /// Returns the locale rows of every culture for one content item.
        /// </summary>
        public IList<ILocale> GetLocales( string contentID )
        {
            string commandText =
                "SELECT " + AllContentLocaleFields +
                "FROM ContentLocale " +
                "WHERE ContentID = @ContentID; ";

            DbParameter[] parameters = new DbParameter[] 
            {
                DataAccess.CreateParameterString( contentID ),
            };

            DataTable localeTable = DataAccess.ExecuteSelect( commandText, parameters );

            return ConvertLocaleTableToList( localeTable );
        }

        /// <summary>
        /// Lists all content with the culture's fields, filtered on IsShowInSiteMap through
        /// FlagFilterHelper and sorted by CreateSortByText. A blank or rejected sortBy drops the
        /// ORDER BY.
        /// </summary>
        public IList<Content> GetAll( Culture culture, BoolFilter showInSiteMap, string sortBy )
        {
            string commandText =
                "SELECT " + AllFields +
                "FROM Content " +
                "LEFT JOIN (SELECT * FROM ContentLocale WHERE CultureID = @CultureID) AS L ON Content.ContentID = L.ContentID " +
                FlagFilterHelper.CreateFlagFilterWithWhere( "IsShowInSiteMap", RepositoryUtilities.ConvertToFlagFilter( showInSiteMap ) ) +
                CreateSortByText( sortBy ) + "; ";

            DbParameter[] parameters = new DbParameter[]
            {
                DataAccess.CreateParameterString(RepositoryUtilities.GetCultureID(culture))
            };

            DataTable result = DataAccess.ExecuteSelect( commandText, parameters );

            return ConvertTableToList( culture, result );
        }

        /// <summary>
        /// Runs a single-filter search and pages the rows in memory. howManyItems receives the
        /// total number of matches, and only rows startIndex through endIndex, inclusive, are
        /// converted.
        /// </summary>
        public IList<Content> SearchContent( Culture culture, string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            ArrayList parameters = new ArrayList();

            // CultureID goes first because @CultureID appears in the join before any placeholder
            // the filter helper adds to the WHERE clause.
            parameters.Add( DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) ) );

            SearchFilterHelperNew helper = new SearchFilterHelperNew();
            // The field name passes through ConvertFieldName so that a ContentID filter names
            // Content.ContentID.
            string whereCondition = helper.CreateCommandWithWhere( searchFilter, ConvertFieldName( searchFilter.FieldName ), parameters );

            string commandText =
                "SELECT " + AllFields +

                "FROM Content " +
                "LEFT JOIN      (SELECT * FROM ContentLocale WHERE CultureID = @CultureID) AS L " +
                "     ON Content.ContentID = L.ContentID " +
                 whereCondition +
                 CreateSortByText( sortBy ) + "; ";

            DataTable result = DataAccess.ExecuteSelect( commandText, DataAccess.ConvertArrayListToDbParameters( parameters ) );
            howManyItems = result.Rows.Count;
            // Setting this key requires the ContentID values in the result to be unique; DataTable
            // throws when it finds duplicates.
            result.PrimaryKey = new DataColumn[] { result.Columns["ContentID"] };

            return ConvertTableToList( culture, result, startIndex, endIndex );
        }

        /// <summary>
        /// Returns column descriptions for AllFields. WHERE 1 = 0 fetches no rows, only the column
        /// metadata of the result.
        /// </summary>
        public IList<TableSchemaItem> GetTableSchema()
        {
            DataTable table = DataAccess.ExecuteSelect(
                "SELECT " +
                AllFields +
                "FROM Content INNER JOIN ContentLocale L ON Content.ContentID = L.ContentID " +
                "WHERE  1 = 0; " );

            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }

        /// <summary>
        /// Searches enabled content attached to the menu items of one store, for one culture, with
        /// optional text and menu-item filters, and pages in memory like SearchContent. The RIGHT
        /// JOIN to the store's ContentMenuItem rows gives one row per menu item, and DISTINCT over
        /// AllFields, which omits ContentMenuItemID, merges content linked to several menu items
        /// into one row.
        /// </summary>
        public IList<Content> AdvancedSearch( Culture culture, string storeID, string contentMenuItemIDs, string sortBy, string searchTerm, string[] searchFieldList, int startIndex, int endIndex, string searchType, out int howManyItems )
        {
            ArrayList parameters = new ArrayList();

            // StoreID and CultureID are added first to match their order in the text.
            // ConditionSearchField and then ConditionContentMenuItemID append their parameters in
            // the same order their clauses are concatenated.
            parameters.Add( DataAccess.CreateParameterString( storeID ) );
            parameters.Add( DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) ) );

            // The WHERE test on CultureID keeps only rows with a locale in the requested culture,
            // so content lacking that locale is left out, unlike the LEFT JOIN reads elsewhere in
            // this class.
            string commandText =
                "SELECT DISTINCT" + AllFields +
                "FROM ((Content LEFT JOIN ContentLocale L ON Content.ContentID = L.ContentID)" +
                "RIGHT JOIN (SELECT ContentMenuItemID, ContentID AS CCID, StoreID FROM ContentMenuItem WHERE StoreID = @StoreID)" +
                "AS C ON C.CCID = Content.ContentID )" +
                "WHERE CultureID = @CultureID " +
                FlagFilterHelper.CreateFlagFilterWithAnd( "IsEnabled", RepositoryUtilities.ConvertToFlagFilter( BoolFilter.ShowTrue ) ) +
                ConditionSearchField( searchTerm, searchFieldList, parameters, searchType ) +
                ConditionContentMenuItemID( contentMenuItemIDs, parameters ) +
                CreateSortByText( sortBy ) + ";";

            DataTable result = DataAccess.ExecuteSelect( commandText, DataAccess.ConvertArrayListToDbParameters( parameters ) );
            // Counted before paging, so the total covers every matching row.
            howManyItems = result.Rows.Count;

            return ConvertTableToList( culture, result, startIndex, endIndex );
        }
    }
}
