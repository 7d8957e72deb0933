/*
 * Loads, saves, deletes and searches option items and their per-culture names with direct SQL,
 * with no caching layer. Each item is a row in OptionItem, and each of its names is a separate row
 * in OptionItemLocale keyed by item and culture. Reads LEFT JOIN the locale rows for one culture,
 * and CreateOneFromRow turns each result row into an OptionItem. Save and Delete run inside a
 * DataTransactionScope, so the item row and its locale rows are written or removed together. Paged
 * search builds a ROW_NUMBER query for the requested page and runs a separate COUNT query for the
 * total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using Torvalio;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.Products;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Base.Domain;
using Torvalio.Base.Data;
using Torvalio.Shared.Utilities;
using Torvalio.Shared.DataAccess;

namespace Torvalio.Data
{
    public class OptionItemRepositoryNoCache : IOptionItemRepository
    {
        // constants don't have to be translated 
        private const string FixedPriceTypeString = "Price";
        private const string PercentagePriceTypeString = "Percentage";
        /// <summary>
        /// OptionItemID is qualified with the table name because both joined tables have that
        /// column, while Name comes from the joined locale row.
        /// </summary>
        private const string AllOptionItemFields = " OptionItem.OptionItemID, OptionItem.OptionGroupID, OptionItemType, PriceToAdd, PercentageChange, WeightToAdd, ImageFile, Name ";
        private const string AllOptionItemLocaleFields = " OptionItemID, CultureID, Name ";

        // Private Functions

        private OptionItem.PriceType ConvertToPriceType( string optionItemType )
        {
            // Only the exact text "Price" maps to a fixed price; any other stored value, including
            // an empty string, becomes Percentage.
            if( optionItemType == FixedPriceTypeString )
                return OptionItem.PriceType.Price;
            else
                return OptionItem.PriceType.Percentage;
        }

        private string ConvertFromPriceTypeToString( OptionItem.PriceType priceType )
        {
            if( priceType == OptionItem.PriceType.Price )
                return FixedPriceTypeString;
            else
                return PercentagePriceTypeString;
        }

        /// <summary>
        /// Columns that come from the LEFT JOIN, such as Name when the item has no locale for this
        /// culture, arrive as DBNull, and DBNull.ToString() returns an empty string.
        /// </summary>
        private OptionItem CreateOneFromRow( Culture culture, DataRow row )
        {
            OptionItem optionItem = new OptionItem( culture );
            optionItem.OptionItemID = row[ "OptionItemID" ].ToString();
            optionItem.Name = row[ "Name" ].ToString();
            optionItem.OptionGroupID = row[ "OptionGroupID" ].ToString();
            optionItem.OptionItemType = ConvertToPriceType( row[ "OptionItemType" ].ToString() );
            // The numeric columns are parsed from their string form, so a NULL value here becomes
            // "" and Parse throws a FormatException.
            optionItem.PriceToAdd = decimal.Parse( row[ "PriceToAdd" ].ToString() );
            optionItem.PercentageChange = double.Parse( row[ "PercentageChange" ].ToString() );
            optionItem.WeightToAdd = double.Parse( row[ "WeightToAdd" ].ToString() );
            optionItem.ImageFile = row[ "ImageFile" ].ToString();
            return optionItem;
        }

        private void DeleteLocales( string optionItemID )
        {
            string sql =
                "DELETE FROM OptionItemLocale WHERE OptionItemID = @OptionItemID; ";
            DbParameter[] p = { 
                                DataAccess.CreateParameterString( optionItemID ) 
                              };

            DataAccess.ExecuteNonQuery( sql, p );
        }

        /// <summary>
        /// Runs one INSERT per locale, so an item with an empty Locales list gets no locale rows;
        /// the caller must set OptionItemID first.
        /// </summary>
        private void InsertLocales( OptionItem optionItem )
        {
            foreach( OptionItemLocale locale in optionItem.Locales )
            {
                string sql =
                "INSERT INTO OptionItemLocale ( OptionItemID, CultureID, Name ) VALUES ( @OptionItemID, @CultureID, @Name )";
                DbParameter[] p ={ DataAccess.CreateParameterString( optionItem.OptionItemID ),
                                  DataAccess.CreateParameterString( locale.CultureID ),
                                  DataAccess.CreateParameterString( locale.Name )  };

                DataAccess.ExecuteNonQuery( sql, p );
            }
        }

        private OptionItem Create( OptionItem optionItem )
        {
            string sql = "INSERT INTO OptionItem ( OptionGroupID, OptionItemType, PriceToAdd, PercentageChange, WeightToAdd, ImageFile ) VALUES ( @OptionGroupID, @OptionItemType, @PriceToAdd, @PercentageChange, @WeightToAdd, @ImageFile);" +
                "SELECT @@Identity;";
            string newID;

            // The values are listed in the same order as the placeholders appear in the SQL text;
            // a new column must be added in the same place in both.
            DbParameter[] p = 
                {
                    DataAccess.CreateParameterString( optionItem.OptionGroupID ),
                    DataAccess.CreateParameterString( ConvertFromPriceTypeToString( optionItem.OptionItemType ) ),
                    DataAccess.CreateParameterDecimalMoney( Convert.ToDecimal( optionItem.PriceToAdd ) ),
                    DataAccess.CreateParameterDouble( optionItem.PercentageChange ),
                    DataAccess.CreateParameterDouble( optionItem.WeightToAdd ),
                    DataAccess.CreateParameterString( optionItem.ImageFile )
                };

            newID = DataAccess.ExecuteScalar( sql, p );
            // The new ID must be set before InsertLocales runs, because every locale row is
            // written under optionItem.OptionItemID.
            optionItem.OptionItemID = newID;
            InsertLocales( optionItem );

            return optionItem;
        }

        /// <summary>
        /// Rewrites every column of the item row, then replaces the whole locale set, so locales
        /// removed from optionItem.Locales also disappear from the database.
        /// </summary>
        private OptionItem Update( OptionItem optionItem )
        {
            string sql =
                "UPDATE OptionItem SET OptionGroupID = @OptionGroupID, " +
                "OptionItemType = @OptionItemType, " +
                "PriceToAdd = @PriceToAdd, " +
                "PercentageChange = @PercentageChange, " +
                "WeightToAdd = @weightToAdd, " +
                "ImageFile = @ImageFile " +
                "WHERE OptionItemID = @OptionItemID ;";

            // OptionItemID comes last because its placeholder appears last, in the WHERE clause.
            DbParameter[] p ={  DataAccess.CreateParameterString( optionItem.OptionGroupID ),
                                DataAccess.CreateParameterString( ConvertFromPriceTypeToString( optionItem.OptionItemType ) ),
                                DataAccess.CreateParameterDecimalMoney( Convert.ToDecimal( optionItem.PriceToAdd ) ),
                                DataAccess.CreateParameterDouble( Convert.ToDouble( optionItem.PercentageChange ) ),
                                DataAccess.CreateParameterDouble( Convert.ToDouble( optionItem.WeightToAdd ) ),
                                DataAccess.CreateParameterString( optionItem.ImageFile ),
                                DataAccess.CreateParameterString( optionItem.OptionItemID ) };

            DataAccess.ExecuteNonQuery( sql, p );

            // Deleting before inserting avoids duplicate (OptionItemID, CultureID) rows when a
            // culture's name is saved again.
            DeleteLocales( optionItem.OptionItemID );
            InsertLocales( optionItem );

            return optionItem;

        }

        private OptionItemLocale CreateOneLocaleFromRow( DataRow row )
        {
            OptionItemLocale locale = new OptionItemLocale();

            locale.CultureID = row[ "CultureID" ].ToString();
            locale.Name = row[ "Name" ].ToString();

            return locale;
        }

        private List<ILocale> ConvertLocaleTableToList( DataTable localeTable )
        {
            List<ILocale> LocaleList = new List<ILocale>();
            foreach( DataRow row in localeTable.Rows )
                LocaleList.Add( CreateOneLocaleFromRow( row ) );
            return LocaleList;
        }

        private IList<OptionItem> ConvertOptionItemTableToList( Culture culture, DataTable table )
        {
            IList<OptionItem> ItemList = new List<OptionItem>();
            foreach( DataRow row in table.Rows )
                ItemList.Add( CreateOneFromRow( culture, row ) );
            return ItemList;
        }

        /// <summary>
        /// Only "optionitemid", in any case, is qualified as OptionItem.OptionItemID; every other
        /// field name is returned unchanged.
        /// </summary>
        private string ConvertFieldName( string fieldName )
        {
            switch( fieldName.ToLower() )
            {
                case "optionitemid":
                    return "OptionItem.OptionItemID";
                default:
                    return fieldName;
            }
        }

        /// <summary>
        /// Returns either an empty string or an ORDER BY clause with a trailing space, so it can be
        /// placed directly before the next SQL fragment.
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            if( sortBy == null || sortBy.Trim() == "" )
            {
                return "";
            }
            else
            {
                // The sort text must be one or more comma-separated column names (letters, digits,
                // underscores, dots or brackets), each optionally followed by ASC or DESC; for
                // example "Name ASC, PriceToAdd DESC" passes, but anything else returns "" and the
                // caller's default order applies.
                if( !Regex.IsMatch( sortBy.Trim(),
                    @"^[\w\.\[\]]+(\s+(ASC|DESC))?(\s*,\s*[\w\.\[\]]+(\s+(ASC|DESC))?)*$",
                    RegexOptions.IgnoreCase ) )
                    return "";

                // For example "optionitemid desc" becomes "ORDER BY OptionItem.optionitemid desc
                // ", which refers to the derived table aliased OptionItem in the search query.
                if( sortBy.Trim().ToLower().StartsWith( "optionitemid" ) )
                    return "ORDER BY OptionItem." + sortBy.Trim() + " ";
                else
                    return "ORDER BY " + sortBy + " ";
            }
        }

        private IList<OptionItem> ConvertTableToList( Culture culture, DataTable table,
            int startIndex, int endIndex )
        {
            IList<OptionItem> itemList = new List<OptionItem>();

            // endIndex is inclusive, but the row count also bounds the loop, so passing Rows.Count
            // as endIndex is safe: with 3 rows, i runs 0, 1, 2.
            for( int i = startIndex; i <= endIndex && i < table.Rows.Count; ++i )
            {
                itemList.Add( CreateOneFromRow( culture, table.Rows[i] ) );
            }

            return itemList;
        }

        // Public Functions

        private void CopyOptionItemLocales( OptionItem optionItem, IList<ILocale> locales )
        {
            // Each ILocale is cast to OptionItemLocale by the foreach, so a list holding any other
            // ILocale type throws InvalidCastException.
            foreach( OptionItemLocale locale in locales )
            {
                optionItem.Locales.Add( locale );
            }
        }

        /// <summary>
        /// An OptionItemID of "0" marks an item that is not yet stored; any other ID is treated as
        /// an existing row to update.
        /// </summary>
        public OptionItem Save( OptionItem optionItem )
        {
            OptionItem result;
            using( DataTransactionScope tran = new DataTransactionScope() )
            {
                if( optionItem.OptionItemID == "0" )
                    result = Create( optionItem );
                else
                    result = Update( optionItem );
                // Complete is reached only after Create or Update has returned without throwing.
                tran.Complete();
            }
            return result;
        }

        public void Delete( string optionItemID )
        {
            using( DataTransactionScope tran = new DataTransactionScope() )
            {
                string sql =
                    "DELETE FROM OptionItem WHERE OptionItemID = @OptionItemID; ";
                DbParameter[] p ={ 
                                DataAccess.CreateParameterString( optionItemID ) 
                            };

                DataAccess.ExecuteNonQuery( sql, p );
                // The locale rows are removed inside the same scope as the item row, so neither is
                // completed without the other.
                DeleteLocales( optionItemID );
                tran.Complete();
            }
        }

        /// <summary>
        /// Deleting through Delete, one item at a time, also removes each item's locale rows, which
        /// a single DELETE by OptionGroupID would not.
        /// </summary>
        public void DeleteByOptionGroupID( string optionGroupID )
        {
            string sql =
                "SELECT * FROM OptionItem WHERE OptionGroupID = @OptionGroupID;";

            DbParameter[] p ={ 
                                DataAccess.CreateParameterString( optionGroupID ) 
                            };
            DataTable dt = DataAccess.ExecuteSelect( sql, p );

            foreach( DataRow row in dt.Rows )
            {
                Delete( row[ "OptionItemID" ].ToString() );
            }
        }

        /// <summary>
        /// Removes one culture's names from every option item at once; the item rows themselves are
        /// untouched.
        /// </summary>
        public void DeleteLocalesByCultureID( string cultureID )
        {
            string sql =
                "DELETE FROM OptionItemLocale WHERE CultureID = @CultureID ;";

            DbParameter[] p ={ 
                                DataAccess.CreateParameterString( cultureID ) 
                            };
            DataAccess.ExecuteNonQuery( sql, p );
        }

        /// <summary>
        /// Returns the names for every culture of the item, not just one culture.
        /// </summary>
        public IList<ILocale> GetLocales( string optionItemID )
        {

            string sql = "SELECT " + AllOptionItemLocaleFields +
                        "FROM OptionItemLocale " +
                        "WHERE OptionItemID = @OptionItemID; ";

            DbParameter[] p ={
                            DataAccess.CreateParameterString( optionItemID )
                        };
            DataTable table = DataAccess.ExecuteSelect( sql, p );

            return ConvertLocaleTableToList( table );
        }

        /// <summary>
        /// The item's fields and its name for the given culture come from the joined query, and
        /// then the full locale list is loaded with a second query.
        /// </summary>
        public OptionItem GetOne( Culture culture, string optionItemID )
        {
            string sql =
            "SELECT " + AllOptionItemFields +
            "FROM OptionItem " +
            "LEFT JOIN " +
            "    (SELECT * FROM OptionItemLocale WHERE CultureID = @CultureID) AS L ON OptionItem.OptionItemID = L.OptionItemID " +
            "WHERE OptionItem.OptionItemID = @OptionItemID; ";

            DbParameter[] p ={
                            DataAccess.CreateParameterString( culture.CultureID ),
                            DataAccess.CreateParameterString( optionItemID )
                        };

            DataTable table = DataAccess.ExecuteSelect( sql, p );

            // When no row matches, the OptionItem.Null object is returned instead of null.
            if( table.Rows.Count > 0 )
            {
                OptionItem optionItem = CreateOneFromRow( culture, table.Rows[0] );
                CopyOptionItemLocales( optionItem, GetLocales( optionItemID ) );
                return optionItem;
            }
            else
                return OptionItem.Null;

        }

        /// <summary>
        /// Unlike GetOne, the items returned here have only the current culture's name and their
        /// Locales list is not filled.
        /// </summary>
        public IList<OptionItem> GetByOptionGroupID( Culture culture, string optionGroupID )
        {
            string sql =
                "SELECT " + AllOptionItemFields +
                "FROM OptionItem " +
                "LEFT JOIN " +
                "    (SELECT * FROM OptionItemLocale WHERE CultureID = @CultureID) AS L ON OptionItem.OptionItemID = L.OptionItemID " +
                "WHERE OptionGroupID = @optionGroupID; ";

            DbParameter[] p ={
                            DataAccess.CreateParameterString( culture.CultureID ),
                            DataAccess.CreateParameterString( optionGroupID )
                        };

            DataTable table = DataAccess.ExecuteSelect( sql, p );

            return ConvertOptionItemTableToList( culture, table );
        }

        public IList<OptionItem> GetAllByOptionGroupID( Culture culture, string optionGroupID )
        {
            string sql = "SELECT OptionItem.OptionItemID, OptionGroupID, OptionItemType, Name, PriceToAdd, PercentageChange, WeightToAdd, ImageFile " +
                " FROM OptionItem LEFT JOIN " +
                " (SELECT * FROM OptionItemLocale WHERE CultureID = @CultureID) AS L" +
                " ON OptionItem.OptionItemID = L.OptionItemID " +
                " WHERE OptionGroupID = @optionGroupID ;";

            // The culture ID is taken through RepositoryUtilities.GetCultureID rather than
            // culture.CultureID as in GetByOptionGroupID.
            DbParameter[] p = { 
                                DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) ),
                                DataAccess.CreateParameterString( optionGroupID )
                              };

            DataTable table = DataAccess.ExecuteSelect( sql, p );

            // Passing Rows.Count as the inclusive end index converts every row; the row-count
            // bound inside ConvertTableToList stops it at the last row.
            return ConvertTableToList( culture, table, 0, table.Rows.Count );
        }

        /// <summary>
        /// startIndex and endIndex are zero-based and inclusive; howManyItems receives the full
        /// match count.
        /// </summary>
        public IList<OptionItem> SearchOptionItem( Culture culture, string optionGroupID, string sortBy, SearchFilter searchfilter,
            int startIndex, int endIndex, out int howManyItems )
        {
            // Remove the identifier of the table to get rownum
            string fieldName = ConvertFieldName( searchfilter.FieldName );

            ArrayList parameterList = new ArrayList();

            // The parameters are added in the order their placeholders appear: @CultureID in the
            // join, then whatever the filter helper adds, then @optionGroupID.
            parameterList.Add( DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) ) );

            SearchFilterHelperNew helper = new SearchFilterHelperNew();
            // The returned text is placed right before "AND OptionGroupID", so it has to start a
            // WHERE clause; the helper also adds its own parameters to parameterList.
            string cmdString = helper.CreateCommandWithWhere( searchfilter, fieldName, parameterList );

            parameterList.Add( DataAccess.CreateParameterString( optionGroupID ) );

            string sortText = CreateSortByText( sortBy );
            // Without a valid sort, rows are numbered by OptionItemID so paging still has a stable
            // order.
            if( sortText == "" )
                sortText = "ORDER BY OptionItemID ";

            // The filtered join is wrapped in a derived table aliased OptionItem, so the ORDER BY
            // inside OVER works on its columns and numbers the rows from 1.
            string sql =
                "SELECT ROW_NUMBER() over ( " + sortText +
                ") as rownum,  * FROM (SELECT OptionItem.OptionItemID, OptionGroupID, OptionItemType, Name, PriceToAdd, PercentageChange, WeightToAdd, ImageFile " +
                "FROM OptionItem LEFT JOIN (SELECT * FROM OptionItemLocale WHERE CultureID = @CultureID) AS L ON OptionItem.OptionItemID = L.OptionItemID " +
                cmdString +
                "AND OptionGroupID = @optionGroupID ) AS OptionItem ";

            // ROW_NUMBER starts at 1, so zero-based indexes are shifted: startIndex 0 and endIndex
            // 9 select rownum 1 to 10.
            string withSql =
                "with SearchResult as (" + sql + ")" +
                " select * from SearchResult where rownum between " + ( startIndex + 1 ) + " and " + ( endIndex + 1 ) + ";";

            DataTable table = DataAccess.ExecuteSelect( withSql, DataAccess.ConvertArrayListToDbParameters( parameterList ) );
            // This is the total number of matches, not only the rows on the returned page.
            howManyItems = GetCountSearchOptionItem( culture, optionGroupID, null, searchfilter );

            // The page is already cut in SQL, so every returned row is converted.
            return ConvertTableToList( culture, table, 0, table.Rows.Count );
        }

        /// <summary>
        /// Builds the same filtered join as SearchOptionItem with the same parameter order, but
        /// counts the rows instead of numbering them.
        /// </summary>
        private int GetCountSearchOptionItem( Culture culture, string optionGroupID, string sortBy, SearchFilter searchfilter )
        {
            // Remove the identifier of the table to get rownum
            string fieldName = ConvertFieldName( searchfilter.FieldName );

            ArrayList parameterList = new ArrayList();

            parameterList.Add( DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) ) );

            SearchFilterHelperNew helper = new SearchFilterHelperNew();
            string cmdString = helper.CreateCommandWithWhere( searchfilter, fieldName, parameterList );

            parameterList.Add( DataAccess.CreateParameterString( optionGroupID ) );

            // SearchOptionItem passes a null sortBy, so CreateSortByText adds nothing and the
            // derived table has no ORDER BY.
            string sql =
                "SELECT COUNT(*) AS Row FROM (SELECT OptionItem.OptionItemID, OptionGroupID, OptionItemType, Name, PriceToAdd, PercentageChange, WeightToAdd, ImageFile " +
                "FROM OptionItem LEFT JOIN (SELECT * FROM OptionItemLocale WHERE CultureID = @CultureID) AS L ON OptionItem.OptionItemID = L.OptionItemID " +
                cmdString +
                "AND OptionGroupID = @optionGroupID " +
                CreateSortByText( sortBy ) +
                ") AS Row";

            // ExecuteScalar returns the count as a string, which is converted to an int here.
            string count = DataAccess.ExecuteScalar( sql, DataAccess.ConvertArrayListToDbParameters( parameterList ) );
            return Convert.ToInt32( count );
        }


        public IList<TableSchemaItem> GetTableSchema()
        {
            // WHERE 1 = 0 returns no rows but still gives the result columns, which
            // RepositoryUtilities turns into schema items.
            DataTable table = DataAccess.ExecuteSelect( "SELECT OptionItem.OptionItemID, OptionItemType, Name, PriceToAdd, PercentageChange, WeightToAdd, ImageFile" +
                " FROM OptionItem LEFT JOIN" +
                " (SELECT * FROM OptionItemLocale) AS L " +
                " ON OptionItem.OptionItemID = L.OptionItemID WHERE 1 = 0 ;" );

            IList<TableSchemaItem> itemList = RepositoryUtilities.ConvertTableToSchemaItemList( table );
            return itemList;
        }
    }
}
