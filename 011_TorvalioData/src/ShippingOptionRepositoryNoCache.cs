/*
 * Reads and writes shipping options with hand-built SQL over the Shipping, ShippingLocale,
 * ShippingOptionType and ShippingZone tables through DataAccess, with no caching. Option rows are
 * read with ShippingLocale joined for one culture, so the display name comes from the locale row,
 * and CreateOneFromRow maps each row to a ShippingOption. Save picks Create or Update by the ID
 * "0". Either path writes the option row, then its locale rows, then its zones through
 * ShippingZoneAccess, all inside one DataTransactionScope. Locales are replaced rather than
 * merged: Update deletes all of an option's locale rows before inserting the current list.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.Shipping;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Base.Data;
using Torvalio.Data.Implementation;
using Torvalio.Shared.Utilities;
using Torvalio.Shared.DataAccess;

namespace Torvalio.Data
{
    public class ShippingOptionRepositoryNoCache : IShippingOptionRepository
    {
        /// <summary>
        /// ShippingID is qualified because the joined locale subquery L also has a ShippingID
        /// column; ShippingName exists only in ShippingLocale, so for an option with no locale in
        /// the requested culture the LEFT JOIN yields a null name.
        /// </summary>
        private const string AllShippingFields =
            " Shipping.ShippingID, Shipping.ShippingOptionTypeID, ShippingName, FreeShipping, FreeShippingValue, FixedShippingCost, ShippingCostFirstItem, ShippingCostNextItem, IsEnabled, HandlingFee, AllowedType  ";

        private const string AllShippingLocaleFields =
            " ShippingID, CultureID, ShippingName ";

        /// <summary>
        /// Accepts one or more comma-separated column names made of word characters, dots and
        /// brackets, each optionally followed by asc or desc, case-insensitive; for example
        /// "ShippingName desc, IsEnabled" matches, while text containing a semicolon, parenthesis
        /// or quote does not.
        /// </summary>
        private static readonly Regex SortByPattern = new Regex(
            @"^\s*[\w\.\[\]]+(\s+(asc|desc))?(\s*,\s*[\w\.\[\]]+(\s+(asc|desc))?)*\s*$",
            RegexOptions.IgnoreCase );

        /// <summary>
        /// Used by Create, Update, Delete and GetShippingZone for all ShippingZone table work.
        /// </summary>
        private ShippingZoneAccess _shippingZoneAccess = new ShippingZoneAccess();

        #region Private Functions

        /// <summary>
        /// ShippingID is not copied; the rows come from a query already filtered by one option's
        /// ID.
        /// </summary>
        private ShippingOptionLocale CreateOneLocaleFromRow( DataRow row )
        {
            ShippingOptionLocale shippingOptionLocale = new ShippingOptionLocale();
            shippingOptionLocale.CultureID = row["CultureID"].ToString();
            shippingOptionLocale.ShippingName = row["ShippingName"].ToString();

            return shippingOptionLocale;
        }

        private List<ILocale> ConvertLocaleTableToList( DataTable localeTable )
        {
            List<ILocale> items = new List<ILocale>();

            foreach (DataRow row in localeTable.Rows)
            {
                items.Add( (ILocale) CreateOneLocaleFromRow( row ) );
            }

            return items;
        }

        private string ConvertFieldName( string fieldName )
        {
            switch (fieldName.ToLower())
            {
                case "shippingid":
                    return "Shipping.ShippingID";
            }
            return fieldName;
        }

        /// <summary>
        /// Builds the ORDER BY clause spliced into SearchShipping's SQL. Null, blank or
        /// pattern-failing input yields an empty string, so the query runs unsorted instead of
        /// failing. A value starting with shippingid gets a Shipping. prefix so the column is not
        /// ambiguous with the joined locale's ShippingID: "shippingid desc" becomes "ORDER BY
        /// Shipping.shippingid desc ". Only the first term gets the prefix.
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            if ( sortBy == null || sortBy.Trim() == "" )
                return "";
            else if ( !SortByPattern.IsMatch( sortBy ) )
                return "";
            else if ( sortBy.Trim().ToLower().StartsWith( "shippingid" ) )
                return "ORDER BY Shipping." + sortBy.Trim() + " ";
            else
                return "ORDER BY " + sortBy + " ";
        }

        /// <summary>
        /// Removes every locale row of one option; Update calls it before InsertLocales so names
        /// dropped from the object do not remain stored.
        /// </summary>
        private void DeleteLocales( string shippingID )
        {
            string sql = "DELETE FROM ShippingLocale WHERE ShippingID = @ShippingID; ";

            DbParameter[] spParams =
            {
              DataAccess.CreateParameterString( shippingID )
            };

            DataAccess.ExecuteNonQuery( sql, spParams );
        }

        /// <summary>
        /// One INSERT per locale, each tied to shippingOption.ShippingID, which must already be
        /// set; for a new option Create assigns it before calling this.
        /// </summary>
        private void InsertLocales( ShippingOption shippingOption )
        {
            foreach (ShippingOptionLocale shippingOptionLocale in shippingOption.Locales)
            {
                string sql = @"INSERT INTO ShippingLocale ( ShippingID, CultureID, ShippingName )
                               VALUES ( @ShippingID, @CultureID, @ShippingName )";

                DbParameter[] spParams =
                {
                   DataAccess.CreateParameterString( shippingOption.ShippingID ),
                   DataAccess.CreateParameterString( shippingOptionLocale.CultureID ),
                   DataAccess.CreateParameterString( shippingOptionLocale.ShippingName )
                };

                DataAccess.ExecuteNonQuery( sql, spParams );
            }
        }

        private ShippingOption Create( ShippingOption shippingOption )
        {

            string sql = @"INSERT INTO Shipping (ShippingOptionTypeID, FreeShipping, FreeShippingValue,
                     FixedShippingCost, ShippingCostFirstItem, ShippingCostNextItem, IsEnabled,
                     HandlingFee, AllowedType) VALUES (@ShippingOptionTypeID, @FreeShipping, @FreeShippingValue,
                     @FixedShippingCost, @ShippingCostFirstItem, @ShippingCostNextItem, @IsEnabled,
                     @HandlingFee, @AllowedType); SELECT @@Identity; ";

            string id;
            DbParameter[] spParams =
            {
                DataAccess.CreateParameterString(shippingOption.ShippingOptionTypeID),
                DataAccess.CreateParameterBool(shippingOption.FreeShipping),
                DataAccess.CreateParameterDecimalMoney(shippingOption.FreeShippingValue),
                DataAccess.CreateParameterDecimalMoney(shippingOption.FixedShippingCost),
                DataAccess.CreateParameterDecimalMoney(shippingOption.ShippingCostFirstItem),
                DataAccess.CreateParameterDecimalMoney(shippingOption.ShippingCostNextItem),
                DataAccess.CreateParameterBool(shippingOption.IsEnabled),
                DataAccess.CreateParameterDecimalMoney(shippingOption.HandlingFee),
                DataAccess.CreateParameterString( shippingOption.AllowedType.ToString() )
            };
            
            id = DataAccess.ExecuteScalar(sql, spParams);

            // Assigned before locales and zones are written because both key their rows on this
            // ID; the returned object is the same instance passed in, now carrying the new ID.
            shippingOption.ShippingID = id;

            InsertLocales( shippingOption );
            _shippingZoneAccess.SaveAll( shippingOption.ShippingID, shippingOption.ShippingZone );

            return shippingOption;
        }

        private ShippingOption Update( ShippingOption shippingOption )
        {
            string sql = @"UPDATE Shipping SET ShippingOptionTypeID = @ShippingOptionTypeID, FreeShipping = @FreeShipping,
                FreeShippingValue = @FreeShippingValue, FixedShippingCost = @FixedShippingCost,
                ShippingCostFirstItem = @ShippingCostFirstItem, ShippingCostNextItem = @ShippingCostNextItem, IsEnabled = @IsEnabled,
                HandlingFee = @HandlingFee, AllowedType = @AllowedType WHERE ShippingID = @ShippingID;";

            // The parameter list follows the order the placeholders appear in the statement, with
            // ShippingID last for the WHERE clause; keep both in step when adding a column.
            DbParameter[] spParams =
            {
                DataAccess.CreateParameterString(shippingOption.ShippingOptionTypeID),
                DataAccess.CreateParameterBool(shippingOption.FreeShipping),
                DataAccess.CreateParameterDecimalMoney(shippingOption.FreeShippingValue),
                DataAccess.CreateParameterDecimalMoney(shippingOption.FixedShippingCost),
                DataAccess.CreateParameterDecimalMoney(shippingOption.ShippingCostFirstItem),
                DataAccess.CreateParameterDecimalMoney(shippingOption.ShippingCostNextItem),
                DataAccess.CreateParameterBool(shippingOption.IsEnabled),
                DataAccess.CreateParameterDecimalMoney(shippingOption.HandlingFee),
                DataAccess.CreateParameterString( shippingOption.AllowedType.ToString() ),
                DataAccess.CreateParameterString(shippingOption.ShippingID)
            };

            DataAccess.ExecuteNonQuery(sql, spParams);
            
            DeleteLocales( shippingOption.ShippingID );
            InsertLocales( shippingOption );
            // The full zone list is handed to ShippingZoneAccess.SaveAll on every update, as in
            // Create.
            _shippingZoneAccess.SaveAll( shippingOption.ShippingID, shippingOption.ShippingZone );

            return shippingOption;
        }

        /// <summary>
        /// A null or empty stored value maps to Worldwide; otherwise the text is parsed as an enum
        /// member name, the same form Create and Update write with ToString.
        /// </summary>
        private ShippingOption.ShippingZoneAllowedType GetAllowedType( string allowedType )
        {
            if ( string.IsNullOrEmpty( allowedType ) )
                return ShippingOption.ShippingZoneAllowedType.Worldwide;
            else
                return EnumUtilities<ShippingOption.ShippingZoneAllowedType>.Parse(allowedType.ToString() );
        }

        private ShippingOption CreateOneFromRow( Culture culture, DataRow row )
        {
            ShippingOption shippingOption = new ShippingOption( culture );

            shippingOption.ShippingID = row["ShippingID"].ToString();
            shippingOption.ShippingOptionTypeID = row["ShippingOptionTypeID"].ToString();
            // Comes from the locale join and is an empty string when the option has no name in
            // this culture, since DBNull.ToString returns empty.
            shippingOption.ShippingName = row["ShippingName"].ToString();
            shippingOption.FreeShipping = ConvertUtilities.ToBoolean( row["FreeShipping"] );
            shippingOption.FreeShippingValue = ConvertUtilities.ToDecimal( row["FreeShippingValue"] );
            shippingOption.FixedShippingCost = ConvertUtilities.ToDecimal( row["FixedShippingCost"] );
            shippingOption.ShippingCostFirstItem = ConvertUtilities.ToDecimal( row["ShippingCostFirstItem"] );
            shippingOption.ShippingCostNextItem = ConvertUtilities.ToDecimal( row["ShippingCostNextItem"] );
            shippingOption.IsEnabled = ConvertUtilities.ToBoolean( row["IsEnabled"] );
            shippingOption.HandlingFee = ConvertUtilities.ToDecimal( row["HandlingFee"] );
            shippingOption.AllowedType = GetAllowedType ( row["AllowedType"].ToString() );
            
            return shippingOption;
        }

        private IList<ShippingOption> ConvertTableToList( Culture culture, DataTable table )
        {
            return ConvertTableToList( culture, table, 0, table.Rows.Count );
        }

        /// <summary>
        /// endIndex is inclusive and capped by the row count: with 15 rows, startIndex 10 and
        /// endIndex 19 give rows 10 to 14, five options. The two-argument overload passes
        /// Rows.Count as endIndex, which the i &lt; Count test trims so every row is taken.
        /// </summary>
        private IList<ShippingOption> ConvertTableToList( Culture culture, DataTable table, int startIndex, int endIndex )
        {
            IList<ShippingOption> shippingOption = new List<ShippingOption>();
            for (int i = startIndex; i <= endIndex && i < table.Rows.Count; i++)
                shippingOption.Add( CreateOneFromRow( culture, table.Rows[i] ) );

            return shippingOption;
        }

        /// <summary>
        /// Appends rather than replaces, and casts each ILocale to ShippingOptionLocale, which
        /// holds for lists built by ConvertLocaleTableToList.
        /// </summary>
        private void CopyShippingOptionLocales( ShippingOption shippingOption, IList<ILocale> locales )
        {
            foreach (ILocale locale in locales)
            {
                shippingOption.Locales.Add( (ShippingOptionLocale) locale );
            }

        }
        
        #endregion

        #region Public Functions

        public ShippingOption Save( ShippingOption shippingOption )
        {
            ShippingOption returnItem;

            using (DataTransactionScope scope = new DataTransactionScope())
            {
                // "0" marks an option not yet stored; any other ID is treated as existing and goes
                // to Update.
                if ( shippingOption.ShippingID == "0" )
                    returnItem = Create( shippingOption );
                else
                    returnItem = Update( shippingOption );

                // Complete is reached only when every write in Create or Update returned without
                // throwing.
                scope.Complete();
            }

            return returnItem;

        }

        public void Delete( string shippingID )
        {
            using (DataTransactionScope scope = new DataTransactionScope())
            {
                // The option row, its locales and its zone rows are removed inside one scope so
                // they are completed together.
                string sql = "DELETE FROM Shipping WHERE shippingID = @shippingID; ";

                DbParameter[] spParams =
                {
	                DataAccess.CreateParameterString(shippingID)
                };
                DataAccess.ExecuteNonQuery( sql, spParams );

                DeleteLocales( shippingID );
                _shippingZoneAccess.DeleteByShippingID( shippingID );

                scope.Complete();
            }
        }

        public void DeleteLocalesByCultureID( string cultureID )
        {
            // Drops one culture's names for all options at once, outside any transaction scope;
            // options then have no name in that culture until new locale rows are saved.
            string sql = "DELETE FROM ShippingLocale WHERE CultureID = @CultureID ;";

            DbParameter[] spParams =
            {
	            DataAccess.CreateParameterString(cultureID)
            };
            DataAccess.ExecuteNonQuery( sql, spParams );
        }

        public ShippingOption GetOne( Culture culture, string shippingID )
        {
            // The culture filter sits inside the joined subquery, not in WHERE, so the option is
            // still found when it has no locale for this culture.
            string sql = @"SELECT " + AllShippingFields + @" FROM Shipping LEFT JOIN      
                        (SELECT * FROM ShippingLocale WHERE CultureID = @CultureID) AS L      
                        ON Shipping.ShippingID = L.ShippingID WHERE Shipping.ShippingID = @ShippingID; ";

            DataTable result;

            DbParameter[] spParams =
            {
	            DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) ),
                DataAccess.CreateParameterString(shippingID)
            };

            result = DataAccess.ExecuteSelect(
                sql, spParams );

            // When the ID matches no row, ShippingOption.Null is returned instead of null.
            if (result.Rows.Count > 0)
            {
                ShippingOption item = CreateOneFromRow( culture, result.Rows[0] );
                // After the single-culture row is mapped, every culture's locale is loaded with a
                // second query and appended to item.Locales.
                CopyShippingOptionLocales( item, GetLocales( shippingID ) );
                return item;
            }
            else
                return ShippingOption.Null;
        }

        public IList<ILocale> GetLocales( string shippingID )
        {
            string sql = "SELECT " + AllShippingLocaleFields + " FROM ShippingLocale " +
                "WHERE ShippingID = @ShippingID; ";

            DataTable result;

            DbParameter[] spParams =
            {
	            DataAccess.CreateParameterString(shippingID)
            };

            result = DataAccess.ExecuteSelect(
                sql, spParams );

            return ConvertLocaleTableToList( result );
        }

        public IList<ShippingOption> SearchShipping (
            Culture culture, string sortBy, int startIndex, int endIndex, out int howManyItems )
        {
            // The whole table is read and sorted by the database, then paged in memory by
            // ConvertTableToList.
            string sql = "SELECT " + AllShippingFields +
                @" FROM Shipping LEFT JOIN      
                        (SELECT * FROM ShippingLocale WHERE CultureID = @CultureID) AS L      
                        ON Shipping.ShippingID = L.ShippingID " + CreateSortByText( sortBy ) + "; ";

            DbParameter[] spParams =
            {
	            DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) )
            };

            DataTable table;

            table = DataAccess.ExecuteSelect(
                sql, spParams );

            // Counted before paging, so it is the total number of options, not the size of the
            // returned page.
            howManyItems = table.Rows.Count;
            table.PrimaryKey = new DataColumn[] { table.Columns["Shipping.ShippingID"] };

            return ConvertTableToList( culture, table, startIndex, endIndex );
        }

        public string GetIDFromName( string name )
        {
            // Matches the name in every culture; if several locale rows share it, the first row
            // returned decides the ID.
            string sql = @"SELECT * FROM ShippingLocale WHERE ShippingName = @ShippingName";

            DataTable result;

            // Leading and trailing spaces in the argument are removed; the stored name is compared
            // as it is.
            DbParameter[] spParams =
            {
               DataAccess.CreateParameterString( name.Trim() )
            };

            result = DataAccess.ExecuteSelect(
                sql, spParams );

            // When no locale has this name the result is "0", the same ID Save treats as a new
            // option.
            if (result.Rows.Count > 0)
                return result.Rows[0]["ShippingID"].ToString();
            else
                return "0";
        }

        public IList<ShippingOption> GetShipping( Culture culture, BoolFilter isRealTimeShipping )
        {
            // ShippingOptionType is joined only to reach its IsRealTime column for the flag filter
            // appended after the IsEnabled condition; @IsEnabled is always bound to true, so
            // disabled options are never returned.
            string sql = @"SELECT " + AllShippingFields +
                @" FROM (Shipping LEFT JOIN      
                        (SELECT * FROM ShippingLocale WHERE CultureID = @CultureID) AS L      
                        ON Shipping.ShippingID = L.ShippingID) LEFT JOIN ShippingOptionType
                      ON Shipping.ShippingOptionTypeID = ShippingOptionType.ShippingOptionTypeID WHERE IsEnabled = @IsEnabled " +
                FlagFilterHelper.CreateFlagFilterWithAnd( "IsRealTime",
                    RepositoryUtilities.ConvertToFlagFilter(isRealTimeShipping) );

            DataTable table;

            DbParameter[] spParams =
            {
                DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) ),
                DataAccess.CreateParameterBool( true )
            };

            table = DataAccess.ExecuteSelect(
                sql, spParams );

            table.PrimaryKey = new DataColumn[] { table.Columns["ShippingID"] };

            return ConvertTableToList( culture, table );
        }

        public IList<ShippingOption> GetAllByShippingZoneGroupID( Culture culture, string shippingZoneGroupID )
        {
            // The RIGHT JOIN against the group's ShippingZone rows limits results to options
            // linked to that zone group; SZ renames its ShippingID to SID so it does not clash
            // with the option's own column, and DISTINCT collapses an option linked to several
            // zones of the group into one row.
            string sql = @"SELECT DISTINCT " + AllShippingFields +
                @" FROM (Shipping LEFT JOIN      
                        (SELECT * FROM ShippingLocale WHERE CultureID = @CultureID) AS L      
                        ON Shipping.ShippingID = L.ShippingID) RIGHT JOIN (SELECT ZoneGroupID, ShippingID AS SID FROM ShippingZone WHERE ZoneGroupID = @ZoneGroupID) AS SZ
                    ON Shipping.ShippingID = SZ.SID ";

            DataTable table;

            DbParameter[] spParams =
            {
                DataAccess.CreateParameterString( RepositoryUtilities.GetCultureID( culture ) ),
                DataAccess.CreateParameterString( shippingZoneGroupID )
            };

            table = DataAccess.ExecuteSelect(
                sql, spParams );

            table.PrimaryKey = new DataColumn[] { table.Columns[ "Shipping.ShippingID" ] };

            return ConvertTableToList( culture, table );
        }

        public IList<ShippingZone> GetShippingZone( string shippingID )
        {
            // Delegated to ShippingZoneAccess; unlike the option reads it takes no culture.
            return _shippingZoneAccess.GetByShippingID( shippingID );
        }
        

        #endregion
    }
}
