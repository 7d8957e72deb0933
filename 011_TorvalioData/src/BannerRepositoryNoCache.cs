/*
 * Reads and writes store banners and their per-culture locale rows through DataAccess with
 * parameterised SQL. Banner columns and BannerLocale columns are joined on BannerID, and the
 * locale side is usually filtered to one culture. Save and Delete each run inside a
 * DataTransactionScope, so the Banner row and its locale rows change together. Create and Update
 * both end by replacing every locale row for the banner. Search results are counted and then paged
 * in memory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Marketing;
using Torvalio.Shared.DataAccess;

namespace Torvalio.Data
{
    public class BannerRepositoryNoCache : IBannerRepository
    {
        private const string bannerFields = " BannerID, StoreID, Name, CreateDate, EndDate, IsEnabled, SortOrder ";
        private const string bannerLocaleFields = " BannerID, CultureID, ImageURL, LinkURL, Description ";
        /// <summary>
        /// Banner.BannerID is qualified because the joined BannerLocale rows also carry a BannerID
        /// column, which would make a bare name ambiguous.
        /// </summary>
        private const string allFields = " Banner.BannerID, StoreID, Name, CreateDate, EndDate, IsEnabled, SortOrder, " +
            " CultureID, ImageURL, LinkURL, Description ";

        /// <summary>
        /// Builds an ORDER BY clause from a caller-supplied list, or an empty string when sortBy is
        /// null, blank or fails the pattern.
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            // The pattern allows one or more comma-separated identifiers made of word characters,
            // dots or brackets, each with an optional ASC or DESC, so "Name, SortOrder DESC"
            // passes but "Name; x" yields no ordering at all.
            if (sortBy == null || sortBy.Trim() == "" || !Regex.IsMatch( sortBy, @"^\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*(,\s*[\w\.\[\]]+(\s+(ASC|DESC))?\s*)*$", RegexOptions.IgnoreCase ))
                return "";
            else if (sortBy.ToLower().StartsWith( "bannerid" ))
                return "ORDER BY Banner." + sortBy;
            else
                return "ORDER BY " + sortBy;
        }

        /// <summary>
        /// Qualifies a search field name for the joined search query; every name except bannerid
        /// (case-insensitive) is returned unchanged.
        /// </summary>
        private string ConvertFieldName( string fieldName )
        {
            switch (fieldName.ToLower())
            {
                case "bannerid":
                    return "Banner.BannerID";
                default:
                    return fieldName;
            }
        }

        /// <summary>
        /// Maps only the Banner columns of a row; string columns that are NULL become empty
        /// strings, because DBNull.ToString returns "". A NULL date, flag or sort order makes the
        /// Convert calls throw.
        /// </summary>
        private Banner CreateOneFromRow( Culture culture, DataRow row )
        {
            Banner banner = new Banner( culture );
            banner.BannerID = row["BannerID"].ToString();
            banner.StoreID = row["StoreID"].ToString();
            banner.Name = row["Name"].ToString();
            banner.CreateDate = Convert.ToDateTime( row["CreateDate"] );
            banner.EndDate = Convert.ToDateTime( row["EndDate"] );
            banner.IsEnabled = Convert.ToBoolean( row["IsEnabled"] );
            banner.SortOrder = Convert.ToInt32(row["SortOrder"]);
            return banner;
        }

        /// <summary>
        /// Maps the locale columns of a row; a NULL column, as produced by a LEFT JOIN that found
        /// no locale, becomes an empty string.
        /// </summary>
        private BannerLocale CreateOneLocaleFromRow( DataRow row )
        {
            BannerLocale bannerLocale = new BannerLocale();
            bannerLocale.CultureID = row["CultureID"].ToString();
            bannerLocale.ImageURL = row["ImageURL"].ToString();
            bannerLocale.LinkURL = row["LinkURL"].ToString();
            bannerLocale.Description = row["Description"].ToString();
            return bannerLocale;
        }

        private IList<Banner> ConvertTableToList(Culture culture, DataTable table)
        {
            return ConvertTableToList( culture, table, 0, table.Rows.Count );
        }

        /// <summary>
        /// endIndex is inclusive and is clamped to the row count: on 25 rows, startIndex 10 and
        /// endIndex 19 give 10 banners, and startIndex 20 with endIndex 29 gives 5.
        /// </summary>
        private IList<Banner> ConvertTableToList( Culture culture, DataTable table, int startIndex, int endIndex )
        {
            IList<Banner> list = new List<Banner>();

            for (int i = startIndex; i <= endIndex && i < table.Rows.Count; i++)
                list.Add( CreateOneFromRow( culture, table.Rows[i] ) );

            return list;
        }

        private List<ILocale> ConvertLocaleTableToList( DataTable localeTable )
        {
            List<ILocale> list = new List<ILocale>();

            foreach (DataRow row in localeTable.Rows)
                list.Add( (ILocale)CreateOneLocaleFromRow( row ) );

            return list;
        }

        /// <summary>
        /// Makes the stored locale rows mirror the collection: it is loaded first, then every
        /// BannerLocale row for the ID is deleted and one row is inserted per entry, so entries
        /// removed from the collection disappear from the table.
        /// </summary>
        private void LocalesSaveAll( string bannerID, LocaleCollection<BannerLocale> bannerLocales )
        {
            bannerLocales.Load();
            DeleteLocales( bannerID );
            InsertLocales( bannerID, bannerLocales );
        }

        private void InsertLocales( string bannerID, LocaleCollection<BannerLocale> bannerLocales )
        {
            // Runs one INSERT per locale; an empty collection leaves the banner with no locale
            // rows.
            foreach (BannerLocale bannerLocale in bannerLocales)
            {
                string sql =
                "INSERT INTO BannerLocale (" +
                " BannerID, CultureID, ImageURL, LinkURL, Description" +
                " ) VALUES ( " +
                " @BannerID, @CultureID, @ImageURL, @LinkURL, @Description" +
                " ); ";
                // Values are listed in the same order as the placeholders in the SQL; keep the two
                // aligned when adding a column.
                DbParameter[] parameters = {
                    DataAccess.CreateParameterString( bannerID ),
                    DataAccess.CreateParameterString( bannerLocale.CultureID ),
                    DataAccess.CreateParameterString( bannerLocale.ImageURL ),
                    DataAccess.CreateParameterString( bannerLocale.LinkURL ),
                    DataAccess.CreateParameterString( bannerLocale.Description ),
            };

                DataAccess.ExecuteNonQuery( sql, parameters );

            }
        }


        private Banner Create( Banner banner )
        {
            // The batch ends with SELECT @@Identity, so ExecuteScalar returns the identity of the
            // new Banner row and not an affected-row count.
            string sql =
                "INSERT INTO Banner (" +
                " StoreID, Name, CreateDate, EndDate, IsEnabled, SortOrder " +
                " ) VALUES ( " +
                " @StoreID, @Name, @CreateDate, @EndDate, @IsEnabled, @SortOrder " +
                " ) SELECT @@Identity; "; // Return Last Insert ID
            DbParameter[] parameters = {
                DataAccess.CreateParameterString( banner.StoreID ),
                DataAccess.CreateParameterString( banner.Name ),
                DataAccess.CreateParameterDateTime( banner.CreateDate ),
                DataAccess.CreateParameterDateTime( banner.EndDate ),
                DataAccess.CreateParameterBool( banner.IsEnabled ),
                DataAccess.CreateParameterInt32( banner.SortOrder )
            };

            banner.BannerID = DataAccess.ExecuteScalar( sql, parameters );

            // The locales can be written only after the new ID is known, because each BannerLocale
            // row is keyed by it.
            LocalesSaveAll( banner.BannerID, banner.Locales );

            return banner;
        }

        private Banner Update( Banner banner )
        {
            string sql =
                "UPDATE Banner SET " +
                " StoreID = @StoreID, Name = @Name, CreateDate = @CreateDate, " +
                " EndDate = @EndDate, IsEnabled = @IsEnabled, SortOrder = @SortOrder " +
                " WHERE BannerID = @BannerID; ";
            // BannerID comes last here, matching its placeholder in the WHERE clause.
            DbParameter[] parameters = {
                DataAccess.CreateParameterString( banner.StoreID ),
                DataAccess.CreateParameterString( banner.Name ),
                DataAccess.CreateParameterDateTime( banner.CreateDate ),
                DataAccess.CreateParameterDateTime( banner.EndDate ),
                DataAccess.CreateParameterBool( banner.IsEnabled ),
                DataAccess.CreateParameterInt32( banner.SortOrder ),
                DataAccess.CreateParameterString( banner.BannerID )
            };

            DataAccess.ExecuteNonQuery( sql, parameters );

            LocalesSaveAll( banner.BannerID, banner.Locales );

            return banner;
        }

        private void DeleteBanner( string bannerID )
        {
            string sql =
                "DELETE FROM Banner WHERE BannerID = @BannerID; ";
            DbParameter[] parameters = {
                DataAccess.CreateParameterString( bannerID )
            };

            DataAccess.ExecuteNonQuery( sql, parameters );
        }

        private void DeleteLocales( string bannerID )
        {
            string sql =
                "DELETE FROM BannerLocale WHERE BannerID = @BannerID; ";
            DbParameter[] parameters = {
                DataAccess.CreateParameterString( bannerID )
            };

            DataAccess.ExecuteNonQuery( sql, parameters );
        }

        public Banner Save( Banner banner )
        {
            Banner result;

            using (DataTransactionScope data = new DataTransactionScope())
            {
                // A BannerID of "0" marks a banner that has never been stored; any other value is
                // taken as an existing row to update.
                if (banner.BannerID == "0")
                    result = Create( banner );
                else
                    result = Update( banner );

                // Complete is reached only when Create or Update returns without throwing, so the
                // banner write and the locale rewrite are settled as one unit.
                data.Complete();
            }

            return result;
        }

        public void Delete( string bannerID )
        {
            using (DataTransactionScope data = new DataTransactionScope())
            {
                DeleteBanner( bannerID );
                DeleteLocales( bannerID );

                data.Complete();
            }
        }

        public Banner GetOneByID( Culture culture, string bannerID )
        {
            // The culture filter sits inside the joined subquery, so a banner with no locale in
            // that culture is still returned, with empty locale columns.
            string sql =
                "SELECT " + allFields +
                "FROM Banner " +
                "LEFT JOIN (" +
                "    SELECT *" +
                "    FROM BannerLocale" +
                "    WHERE CultureID = @CultureID" +
                ") AS BannerLocale ON Banner.BannerID = BannerLocale.BannerID " +
                "WHERE Banner.BannerID = @BannerID; ";

            DbParameter[] parameters = {
                DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) ),
                DataAccess.CreateParameterString( bannerID )
            };

            DataTable table = DataAccess.ExecuteSelect( sql, parameters );

            if (table.Rows.Count > 0)
            {
                Banner banner = CreateOneFromRow( culture, table.Rows[0] );
                return banner;
            }
            else
            {
                // No matching row gives Banner.Null rather than null, so callers test against that
                // object.
                return Banner.Null;
            }
        }

        public IList<Banner> GetAllByStoreID( Culture culture, string storeID, BoolFilter isEnabled, string sortBy )
        {
            // Only banners whose window contains the current time are returned: CreateDate must be
            // at or before now and EndDate at or after now. The CultureID test is in the WHERE
            // clause.
            string sql =
                "SELECT " + allFields +
                "FROM Banner " +
                "LEFT JOIN BannerLocale ON Banner.BannerID = BannerLocale.BannerID " +
                "WHERE StoreID = @StoreID AND CultureID = @CultureID " +
                "AND CreateDate <= @CreateDate AND EndDate >= @EndDate " +
                FlagFilterHelper.CreateFlagFilterWithAnd( "IsEnabled", RepositoryUtilities.ConvertToFlagFilter( isEnabled ) ) +
                CreateSortByText( sortBy ) + "; ";

            // Both date parameters take DateTime.Now, read twice, for the CreateDate and EndDate
            // placeholders in that order.
            DbParameter[] parameters = {
                DataAccess.CreateParameterString( storeID ),
                DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) ),
                DataAccess.CreateParameterDateTime( DateTime.Now ),
                DataAccess.CreateParameterDateTime( DateTime.Now )
            };

            DataTable table = DataAccess.ExecuteSelect( sql, parameters );
            IList<Banner> list = new List<Banner>();

            foreach (DataRow row in table.Rows)
            {
                list.Add( CreateOneFromRow( culture, row ) );
            }

            return list;
        }

        public IList<Banner> SearchBanner(
            Culture culture, string sortBy,
            string storeID, SearchFilter searchFilter,
            int startIndex, int endIndex, out int howManyItems )
        {
            // The list starts with the culture and store parameters; the search helper appends the
            // parameters for its own clause to the same list.
            ArrayList parameters = new ArrayList();

            parameters.Add( DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) ) );
            parameters.Add( DataAccess.CreateParameterString( storeID ) );

            SearchFilterHelperNew searchFilterHelper = new SearchFilterHelperNew();
            // The field name passes through ConvertFieldName so that a search on BannerID targets
            // Banner.BannerID.
            string whereClause = searchFilterHelper.CreateCommandWithAnd( searchFilter, ConvertFieldName( searchFilter.FieldName ), parameters );

            string sql = "SELECT " + allFields +
                "FROM Banner " +
                "LEFT JOIN (" +
                "    SELECT *" +
                "    FROM BannerLocale" +
                "    WHERE CultureID = @CultureID" +
                ") AS BannerLocale ON Banner.BannerID = BannerLocale.BannerID " +
                "WHERE StoreID = @StoreID " + whereClause +
                CreateSortByText( sortBy ) + "; ";

            DataTable table = DataAccess.ExecuteSelect( sql, DataAccess.ConvertArrayListToDbParameters( parameters ) );
            // howManyItems is the full match count before paging, so a caller can compute page
            // totals even though only one slice is returned.
            howManyItems = table.Rows.Count;

            // A DataTable rejects a primary key over duplicate values, so this line expects at
            // most one row per banner in the result.
            table.PrimaryKey = new DataColumn[] { table.Columns["BannerID"] };
            return ConvertTableToList( culture, table, startIndex, endIndex );
        }

        /// <summary>
        /// Assigns SortOrder positions from 1 upward in array order: ["7", "3"] sets banner 7 to 1
        /// and banner 3 to 2.
        /// </summary>
        public void UpdateBannerSortOrder( string storeID, string[] sortedBanner )
        {
            int i = 0;
            foreach (string bannerID in sortedBanner)
            {
                i = i + 1;

                // StoreID in the WHERE clause limits each update to banners of the given store;
                // IDs from other stores change nothing.
                string sql = "UPDATE Banner SET SortOrder = @SortOrder WHERE StoreID = @StoreID AND BannerID = @BannerID;";

                // The position is passed as a string parameter for the SortOrder column.
                DbParameter[] parameters = {
					DataAccess.CreateParameterString( i.ToString() ),
					DataAccess.CreateParameterString( storeID ),
                    DataAccess.CreateParameterString( bannerID )
                };
                // Each update runs as its own statement; no DataTransactionScope wraps the loop.
                DataAccess.ExecuteNonQuery( sql, parameters );
            }
        }

        /// <summary>
        /// Returns every locale row of the banner across all cultures.
        /// </summary>
        public IList<ILocale> GetLocales( string bannerID )
        {
            string sql =
                "SELECT " + bannerLocaleFields +
                "FROM BannerLocale WHERE BannerID = @BannerID; ";

            DbParameter[] parameters = {
                DataAccess.CreateParameterString( bannerID )
            };

            DataTable localeTable = DataAccess.ExecuteSelect( sql, parameters );

            return ConvertLocaleTableToList( localeTable );
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            // WHERE 1 = 0 returns no rows, so the table carries only column metadata, which is
            // turned into schema items.
            string sql =
                "SELECT Banner.BannerID, Name, CreateDate, EndDate, IsEnabled, ImageURL, LinkURL, Description " +
                "FROM Banner LEFT JOIN (" +
                "    SELECT *" +
                "    FROM BannerLocale" +
                "    WHERE CultureID = 1" +
                ") AS BannerLocale ON Banner.BannerID = BannerLocale.BannerID WHERE 1 = 0;";

            DataTable table = DataAccess.ExecuteSelect( sql );

            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }
    }
}
