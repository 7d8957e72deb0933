/*
 * Reads and writes news items and their per-culture text straight against the database, with no
 * caching layer. Each item is one News row holding the shared fields such as image, date, store
 * and flags, plus one NewsLocale row per culture holding topic, description, meta text and URL
 * name. Reads join News to the NewsLocale rows of one culture and map each result row into a News
 * object. Writes go through Save, which inserts or updates the News row and then rewrites every
 * locale row for that item. Sort text coming from callers is checked against a fixed list of
 * columns before it is put into SQL.
 */
#region Using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using Torvalio.Data;
using Torvalio.Domain;

using Torvalio.Base.Domain;

using Torvalio.Base.Data;
using Torvalio.Domain.Base;
using Torvalio.Shared.DataAccess;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Contents;
using Torvalio.Shared.Utilities;
using Torvalio.DataAccessLib;


#endregion

namespace Torvalio.Data
{
    public class NewsRepositoryNoCache : INewsRepository
    {
        #region Private

        /// <summary>
        /// Builds the URL name stored with each locale; it is given the locale table and its key
        /// column, and is used only by InsertLocales.
        /// </summary>
        private UrlNameAccessHelper _urlNameHelper = new UrlNameAccessHelper( "NewsLocale", "NewsID" );

        /// <summary>
        /// Comma-separated select list shared by several queries. FindSortField also splits it to
        /// get the columns that callers may sort by. NewsID is written as News.NewsID because both
        /// joined tables have that column.
        /// </summary>
        private const string AllFields = " News.NewsID, Topic, Description," +
                                         " MetaTitle, MetaKeyword, MetaDescription, ImageFile, IsHotNews, NewsDate, StoreID, UrlName, IsEnabled ";

        private const string AllNewsLocaleFields = " NewsID, CultureID, Topic, Description," +
                                         " MetaTitle, MetaKeyword, MetaDescription, UrlName ";

        private string GetCultureID( Culture culture )
        {
            return culture.CultureID;
        }


        /// <summary>
        /// Qualifies a search field name so it can be used in the join. "newsid" in any letter case
        /// becomes News.NewsID, because a bare NewsID would name a column in both tables. Every
        /// other name is returned unchanged.
        /// </summary>
        private string ConvertFieldName( string fieldName )
        {
            switch ( fieldName.ToLower() )
            {
                case "newsid":
                    return "News.NewsID";
            }
            return fieldName;
        }

        /// <summary>
        /// Looks up a caller-supplied column name in AllFields and returns the qualified form, or
        /// null if there is no match. Each entry is compared case-insensitively both as written and
        /// without its table prefix. For example, "newsid" matches "News.NewsID" through its short
        /// name. For entries without a dot, LastIndexOf returns -1, so the substring starts at 0
        /// and the short name is the whole entry.
        /// </summary>
        private string FindSortField( string name )
        {
            foreach ( string field in AllFields.Split( ',' ) )
            {
                string fullName = field.Trim();
                string shortName = fullName.Substring( fullName.LastIndexOf( '.' ) + 1 );
                if ( String.Equals( fullName, name, StringComparison.OrdinalIgnoreCase ) ||
                    String.Equals( shortName, name, StringComparison.OrdinalIgnoreCase ) )
                    return fullName;
            }
            return null;
        }

        /// <summary>
        /// Turns a caller's sort string into a safe ORDER BY clause built only from known column
        /// names and ASC/DESC. If any part is unknown or malformed, the whole result is empty and
        /// the query is left unsorted. For example, "NewsDate desc, topic" becomes "ORDER BY
        /// NewsDate DESC, Topic ", while "NewsDate sideways" gives "".
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            if ( sortBy == null || sortBy.Trim() == "" )
                return "";

            List<string> parts = new List<string>();
            foreach ( string item in sortBy.Split( ',' ) )
            {
                // Splits on spaces and tabs, so each comma-separated item must be a column name
                // optionally followed by exactly one direction word.
                string[] tokens = item.Trim().Split( new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries );
                if ( tokens.Length < 1 || tokens.Length > 2 )
                    return "";

                string field = FindSortField( tokens[0] );
                if ( field == null )
                    return "";

                string direction = "";
                if ( tokens.Length == 2 )
                {
                    string upper = tokens[1].ToUpperInvariant();
                    if ( upper != "ASC" && upper != "DESC" )
                        return "";
                    direction = " " + upper;
                }
                parts.Add( field + direction );
            }
            // The trailing space lets the next SQL fragment be appended directly.
            return "ORDER BY " + String.Join( ", ", parts.ToArray() ) + " ";
        }

        /// <summary>
        /// Maps one NewsLocale row to a locale object; it expects every column in
        /// AllNewsLocaleFields except NewsID.
        /// </summary>
        private NewsLocale CreateOneLocaleFromRow( DataRow row )
        {
            NewsLocale newNewsLocale = new NewsLocale();

            newNewsLocale.CultureID = row["CultureID"].ToString();
            newNewsLocale.Topic = row["Topic"].ToString();
            newNewsLocale.Description = row["Description"].ToString();
            newNewsLocale.MetaTitle = row["MetaTitle"].ToString();
            newNewsLocale.MetaKeyword = row["MetaKeyword"].ToString();
            newNewsLocale.MetaDescription = row["MetaDescription"].ToString();
            newNewsLocale.URLName = row["UrlName"].ToString();
            return newNewsLocale;
        }

        private List<ILocale> ConvertLocaleTableToList( DataTable localeTable )
        {
            List<ILocale> list = new List<ILocale>();

            foreach ( DataRow row in localeTable.Rows )
                list.Add( CreateOneLocaleFromRow( row ) );
            return list;
        }

        void DeleteLocales( string newsID )
        {
            string commandText ="DELETE FROM NewsLocale WHERE NewsID = @NewsID;";

            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( newsID );

            DataAccess.ExecuteNonQuery( commandText, parameters );
        }

        /// <summary>
        /// Inserts one NewsLocale row per entry in news.Locales, keyed by news.NewsID, so NewsID
        /// must already be set. Each locale's URLName is regenerated from its Topic and written
        /// back onto the caller's locale object before the insert.
        /// </summary>
        void InsertLocales( News news )
        {
            foreach ( NewsLocale newsLocale in news.Locales )
            {
                newsLocale.URLName = _urlNameHelper.CreateLocaleUrlName( newsLocale.Topic );

                string commandText =
                    "INSERT INTO NewsLocale ( " +
                    "NewsID, " +
                    "CultureID, " +
                    "Topic, " +
                    "Description, " +
                    "MetaTitle, " +
                    "MetaKeyword, " +
                    "MetaDescription, " +
                    "UrlName) " +
                    "VALUES ( " +
                    "@NewsID, " +
                    "@CultureID, " +
                    "@Topic, " +
                    "@Description, " +
                    "@MetaTitle, " +
                    "@MetaKeyword, " +
                    "@MetaDescription, " +
                    "@UrlName) ;";

                DbParameter[] parameters = new DbParameter[8];
                parameters[0] = DataAccess.CreateParameterString( news.NewsID );
                parameters[1] = DataAccess.CreateParameterString( newsLocale.CultureID );
                parameters[2] = DataAccess.CreateParameterString( newsLocale.Topic );
                parameters[3] = DataAccess.CreateParameterString( newsLocale.Description );
                parameters[4] = DataAccess.CreateParameterString( newsLocale.MetaTitle );
                parameters[5] = DataAccess.CreateParameterString( newsLocale.MetaKeyword );
                parameters[6] = DataAccess.CreateParameterString( newsLocale.MetaDescription );
                parameters[7] = DataAccess.CreateParameterString( newsLocale.URLName );

                DataAccess.ExecuteNonQuery( commandText, parameters );
            }
        }

        private News Create( News news )
        {
            string commandText =
                "INSERT INTO News ( " +
                "ImageFile, " +
                "IsHotNews , " +
                "NewsDate, " +
                "StoreID, " +
                "IsEnabled) " +
                "VALUES ( " +
                "@ImageFile, " +
                "@IsHotNews , " +
                "@NewsDate, " +
                "@StoreID, " +
                "@IsEnabled ); SELECT @@Identity; ";

            DbParameter[] parameters = new DbParameter[5];
            parameters[0] = DataAccess.CreateParameterString( news.ImageFile );
            parameters[1] = DataAccess.CreateParameterBool( news.IsHotNews );
            parameters[2] = DataAccess.CreateParameterDateTime( news.NewsDate );
            parameters[3] = DataAccess.CreateParameterString( news.StoreID );
            parameters[4] = DataAccess.CreateParameterBool( news.IsEnabled );

            string newsID = DataAccess.ExecuteScalar( commandText, parameters );
            news.NewsID = newsID;

            InsertLocales( news );

            return news;
        }

        /// <summary>
        /// Updates the shared columns, then replaces the locale set by deleting every existing
        /// locale row and inserting the current ones. Locales removed from news.Locales therefore
        /// disappear from the database.
        /// </summary>
        private News Update( News news )
        {
            string commandText =
                "UPDATE News SET " +
                "ImageFile = @ImageFile, " +
                "IsHotNews = @IsHotNews, " +
                "NewsDate = @NewsDate, " +
                "StoreID = @StoreID, " +
                "IsEnabled = @IsEnabled " +
                "WHERE NewsID = @NewsID;";

            DbParameter[] parameters = new DbParameter[6];
            parameters[0] = DataAccess.CreateParameterString( news.ImageFile );
            parameters[1] = DataAccess.CreateParameterBool( news.IsHotNews );
            parameters[2] = DataAccess.CreateParameterDateTime( news.NewsDate );
            parameters[3] = DataAccess.CreateParameterString( news.StoreID );
            parameters[4] = DataAccess.CreateParameterBool( news.IsEnabled );
            parameters[5] = DataAccess.CreateParameterString( news.NewsID );

            DataAccess.ExecuteNonQuery( commandText, parameters );

            DeleteLocales( news.NewsID );
            InsertLocales( news );

            return news;
        }

        /// <summary>
        /// Maps one joined row into a News object for the given culture. Locale columns that come
        /// back as DBNull after a LEFT JOIN become empty strings through ToString.
        /// </summary>
        private News CreateOneFromRow( Culture culture, DataRow row )
        {
            News newNews = new News( culture );

            newNews.NewsID = row["NewsID"].ToString();
            newNews.Topic = row["Topic"].ToString();
            newNews.Description = row["Description"].ToString();
            newNews.MetaTitle = row["MetaTitle"].ToString();
            newNews.MetaKeyword = row[ "MetaKeyword"].ToString();
            newNews.MetaDescription = row[ "MetaDescription" ].ToString();
            newNews.URLName = row[ "UrlName" ].ToString();
            newNews.ImageFile = row[ "ImageFile" ].ToString();
            newNews.IsHotNews = ConvertUtilities.ToBoolean( row[ "IsHotNews" ] );
            newNews.NewsDate = ConvertUtilities.ToDateTime( row[ "NewsDate" ] );
            newNews.StoreID = row[ "StoreID" ].ToString();
            newNews.IsEnabled = ConvertUtilities.ToBoolean( row[ "IsEnabled" ] );
            return newNews;
        }

        /// <summary>
        /// Passing Rows.Count as the end index converts every row, because the loop below also
        /// stops at the last row.
        /// </summary>
        private IList<News> ConvertTableToList( Culture culture, DataTable table )
        {
            return ConvertTableToList( culture, table, 0, table.Rows.Count );
        }

        /// <summary>
        /// Both bounds are inclusive, and endIndex is clamped to the table size. For example,
        /// startIndex 10 and endIndex 19 on a 15-row table yields rows 10 to 14. A startIndex past
        /// the end yields an empty list.
        /// </summary>
        private IList<News> ConvertTableToList( Culture culture, DataTable table, int startIndex, int endIndex )
        {
            IList<News> list = new List<News>();

            for ( int i = startIndex; i <= endIndex && i < table.Rows.Count; i++ )
                list.Add( CreateOneFromRow( culture, table.Rows[i] ) );

            return list;
        }

        /// <summary>
        /// Loads the news of one store, joined to the locale rows of the given culture. Because
        /// this is an inner JOIN, items without a locale in that culture are left out.
        /// </summary>
        private DataTable GetNews( Culture culture, string sortBy, string storeID, BoolFilter isEnabled )
        {
            string commandText =
                "SELECT " +
                "News.NewsID, " +
                "Topic, " +
                "Description, " +
                "MetaTitle, " +
                "MetaKeyword, " +
                "MetaDescription, " +
                "ImageFile, " +
                "IsHotNews, " +
                "NewsDate, " +
                "StoreID, " +
                "UrlName, IsEnabled " +
                "FROM  News JOIN     (SELECT * FROM NewsLocale WHERE CultureID = @CultureID) AS L     ON  News.NewsID = L.NewsID " +
                "WHERE StoreID = @StoreID " +
                FlagFilterHelper.CreateFlagFilterWithAnd( "IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
                CreateSortByText( sortBy ) +
                "; ";

            DbParameter[] parameters = new DbParameter[2];
            parameters[0] = DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) );
            parameters[1] = DataAccess.CreateParameterString( storeID );

            DataTable table = DataAccess.ExecuteSelect( commandText, parameters );
            // Marks NewsID as the table's primary key; setting it requires the NewsID values in
            // the result to be unique.
            DataColumn[] primaryKeys = new DataColumn[1];
            primaryKeys[0] = table.Columns["NewsID"];
            table.PrimaryKey = primaryKeys;

            return table;
        }

        void CopyNewsLocales( News news, IList<ILocale> locales )
        {
            foreach ( NewsLocale newsLocale in locales )
            {
                news.Locales.Add( newsLocale );
            }
        }
        #endregion

        #region Public

        /// <summary>
        /// Inserts when NewsID is "0" and updates otherwise. The News row and its locale rows are
        /// written inside one transaction scope, which is completed only after both have succeeded.
        /// </summary>
        public News Save( News news )
        {
            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                News result;
                if ( news.NewsID == "0" )
                    result = Create( news );
                else
                    result = Update( news );
                scope.Complete();
                return result;
            }
        }

        /// <summary>
        /// Uses a LEFT JOIN, so an item with no locale in the requested culture is still found,
        /// with empty locale fields. It then loads the locales of every culture into news.Locales.
        /// When no row matches, the News.Null object is returned instead of null.
        /// </summary>
        public News GetOne( Culture culture, string newsID )
        {
            string commandText =
                "SELECT " +
                "News.NewsID, " +
                "Topic, " +
                "Description, " +
                "MetaTitle, " +
                "MetaKeyword, " +
                "MetaDescription, " +
                "ImageFile, " +
                "IsHotNews, " +
                "NewsDate, " +
                "StoreID, " +
                "UrlName, IsEnabled " +
                "FROM News LEFT JOIN     (SELECT * FROM NewsLocale WHERE CultureID = @CultureID) AS L ON News.NewsID = L.NewsID " +
                "WHERE News.NewsID = @NewsID " +
                "; ";

            DbParameter[] parameters = new DbParameter[2];
            parameters[0] = DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) );
            parameters[1] = DataAccess.CreateParameterString( newsID );

            DataTable table = DataAccess.ExecuteSelect( commandText, parameters );
            if ( table.Rows.Count > 0 )
            {
                News news = CreateOneFromRow( culture, table.Rows[0] );
                CopyNewsLocales( news, GetLocales( newsID ) );
                return news;
            }

            return News.Null;
        }

        /// <summary>
        /// Removes the News row and all of its locale rows within one transaction scope.
        /// </summary>
        public void Delete( string newsID )
        {
            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                string commandText =
                    "DELETE FROM News WHERE NewsID = @NewsID;";

                DbParameter[] parameters = new DbParameter[1];
                parameters[0] = DataAccess.CreateParameterString( newsID );

                DataAccess.ExecuteNonQuery( commandText, parameters );

                DeleteLocales( newsID );
                scope.Complete();
            }
        }

        /// <summary>
        /// Deletes each news item of a store by listing the store's news once per culture. Because
        /// GetAll uses an inner join, an item is reached only through a culture in which it has a
        /// locale. "NewsID" as the sort resolves to "ORDER BY News.NewsID".
        /// </summary>
        public void DeleteByStoreID( string storeID )
        {
            IList<Culture> listCulture = DataAccessContext.CultureRepository.GetAll();
            for ( int j = 0; j < listCulture.Count; j++ )
            {
                IList<News> list = GetAll( listCulture[j], "NewsID", storeID );

                for ( int i = 0; i < list.Count; i++ )
                {
                    using ( DataTransactionScope scope = new DataTransactionScope() )
                    {
                        Delete( list[i].NewsID );
                        DeleteLocales( list[i].NewsID );
                        scope.Complete();
                    }
                }
            }
        }

        /// <summary>
        /// Removes the locale rows of one culture across all news items; the News rows themselves
        /// are kept.
        /// </summary>
        public void DeleteLocalesByCultureID( string cultureID )
        {
            string commandText =
                "DELETE FROM NewsLocale WHERE CultureID = @CultureID; ";

            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( cultureID );

            DataAccess.ExecuteNonQuery( commandText, parameters );
        }

        /// <summary>
        /// Returns the locale rows of every culture for one news item; the result is empty when the
        /// item has none.
        /// </summary>
        public IList<ILocale> GetLocales( string newsID )
        {
            string commandText =
                "SELECT " + AllNewsLocaleFields +
                "FROM NewsLocale " +
                "WHERE NewsID = @NewsID; ";

            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( newsID );

            DataTable table = DataAccess.ExecuteSelect( commandText, parameters );
            return ConvertLocaleTableToList( table );
        }

        /// <summary>
        /// Applies no enabled filter (ShowAll), so both enabled and disabled items are returned.
        /// </summary>
        public IList<News> GetAll( Culture culture, string sortBy, string storeID )
        {
            DataTable table = GetNews( culture, sortBy, storeID, BoolFilter.ShowAll );
            
            return ConvertTableToList( culture, table );
        }

        public IList<News> GetAll( Culture culture, string sortBy, string storeID, BoolFilter isEnabled )
        {
            DataTable table = GetNews( culture, sortBy, storeID, isEnabled );

            return ConvertTableToList( culture, table );
        }

        /// <summary>
        /// Returns enabled items of one store, newest first, with the chosen hot-news filter
        /// applied. The text after the helper's output begins with AND, so that output has to open
        /// the WHERE clause.
        /// </summary>
        public IList<News> GetHotNews( Culture culture, BoolFilter isHotNews, string storeID )
        {
            string commandText =
                "SELECT " +
                AllFields +
                "FROM News LEFT JOIN     (SELECT * FROM NewsLocale WHERE CultureID = @CultureID) AS C ON News.NewsID = C.NewsID " +
                FlagFilterHelper.CreateFlagFilterWithWhere( "IsHotNews", RepositoryUtilities.ConvertToFlagFilter( isHotNews ) ) +
                " AND StoreID = @StoreID AND IsEnabled = @IsEnabled ORDER BY NewsDate DESC;";

            DbParameter[] parameters = new DbParameter[3];
            parameters[0] = DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) );
            parameters[1] = DataAccess.CreateParameterString( storeID );
            parameters[2] = DataAccess.CreateParameterBool(true);

            DataTable table = DataAccess.ExecuteSelect( commandText, parameters );

            return ConvertTableToList( culture, table );
        }

        /// <summary>
        /// Returns up to latestNews enabled items of one store, newest first. If the text does not
        /// parse as an integer, TryParse leaves latestCount at 0 and the query uses TOP(0).
        /// </summary>
        public IList<News> GetLatestNews( string latestNews, Culture culture, string storeID )
        {
            int latestCount;
            int.TryParse( latestNews, out latestCount );

            string commandText =
                "SELECT TOP(" + latestCount + ") " +
                AllFields +
                "FROM News LEFT JOIN (SELECT * FROM NewsLocale WHERE CultureID = @CultureID) AS C ON News.NewsID = C.NewsID" +
                    " WHERE StoreID = @StoreID AND IsEnabled = @IsEnabled ORDER BY NewsDate DESC;";

            DbParameter[] parameters = new DbParameter[3];
            parameters[0] = DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) );
            parameters[1] = DataAccess.CreateParameterString( storeID );
            parameters[2] = DataAccess.CreateParameterBool( true );

            DataTable table = DataAccess.ExecuteSelect( commandText, parameters );

            return ConvertTableToList( culture, table );
        }

        /// <summary>
        /// The condition 0 = 1 matches no rows, so only the column structure of the result is read
        /// and converted into schema items.
        /// </summary>
        public IList<TableSchemaItem> GetTableSchema()
        {
            DataTable table = DataAccess.ExecuteSelect(
            "SELECT N.NewsID " +
            " , N.NewsDate" +
            " , L.Topic" +
            " , N.IsHotNews" +
            " FROM " +
            " News N " +
            "LEFT JOIN     (SELECT * FROM NewsLocale) AS L     ON  N.NewsID = L.NewsID " +
            " WHERE 0 = 1; ");

            return RepositoryUtilities.ConvertTableToSchemaItemList( table );

        }

        /// <summary>
        /// Searches one store's news, then pages the results in memory. howManyItems is the total
        /// number of matching rows before paging, and the returned list holds only rows startIndex
        /// to endIndex inclusive. The parameter list must follow the order of the placeholders: the
        /// culture ID first, then any parameters the filter helper adds, then the store ID.
        /// </summary>
        public IList<News> SearchNews( Culture culture, string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems, string storeID, BoolFilter isEnabled )
        {
            ArrayList dbParameterList = new ArrayList();
            dbParameterList.Add( DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) ) );

            SearchFilterHelperNew filterHelper = new SearchFilterHelperNew();
            // The field name is qualified first so that a filter on NewsID is not ambiguous across
            // the joined tables.
            string filterText = filterHelper.CreateCommandWithWhere( searchFilter, ConvertFieldName( searchFilter.FieldName ), dbParameterList );

            filterText = filterText + " AND StoreID = @StoreID ";
            dbParameterList.Add( DataAccess.CreateParameterString( storeID ) );

            string commandText =
                "SELECT " +
                AllFields +
                "FROM  News LEFT JOIN     (SELECT * FROM NewsLocale WHERE CultureID = @CultureID) AS L     ON  News.NewsID = L.NewsID " +
                filterText +
                FlagFilterHelper.CreateFlagFilterWithAnd( "IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
                CreateSortByText( sortBy ) +
                "; ";

            DataTable table = DataAccess.ExecuteSelect( commandText, DataAccess.ConvertArrayListToDbParameters( dbParameterList ) );
            howManyItems = table.Rows.Count;

            DataColumn[] primaryKeys = new DataColumn[1];
            primaryKeys[0] = table.Columns["NewsID"];

            table.PrimaryKey = primaryKeys;

            return ConvertTableToList( culture, table, startIndex, endIndex );
        }


        /// <summary>
        /// Finds the enabled news item whose locale has the given URL name, in any culture.
        /// ExecuteScalar returns the first column of the first matching row.
        /// </summary>
        public string GetNewsIDFromUrlName( string urlName )
        {
            string commandText = "SELECT News.NewsID FROM News, NewsLocale " +
                "WHERE News.NewsID = NewsLocale.NewsID AND URLName = @URLName AND IsEnabled = @IsEnabled; ";

            DbParameter[] parameters = new DbParameter[2];
            parameters[0] = DataAccess.CreateParameterString( urlName );
            parameters[1] = DataAccess.CreateParameterBool(true);

            string newsID = DataAccess.ExecuteScalar( commandText, parameters );
            return newsID;
        }

        #endregion


    }
}
