/*
 * Reads and writes shipping zone groups in the ShippingZoneGroup table with direct SQL through
 * DataAccess, with no caching layer. Rows become ShippingZoneGroup objects through
 * CreateOneFromRow and ConvertTableToList. Any caller-supplied sort text passes through
 * CreateSortByText before it is appended to a query. Save and Delete each write the group row and
 * then call SaveAll on the ShippingZoneItemAccess field, both inside one DataTransactionScope.
 * Zone item reads and searches are passed straight to that same field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Shipping;
using Torvalio.Data.Implementation;
using Torvalio.Shared.DataAccess;
using Torvalio.Base.Domain;
using Torvalio.Base.Data;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class ShippingZoneGroupRepositoryNoCache : IShippingZoneGroupRepository
    {
        /// <summary>
        /// Column list shared by every SELECT here; the trailing space lets "FROM" be appended
        /// directly, giving "SELECT ZoneGroupID, ZoneName FROM ShippingZoneGroup".
        /// </summary>
        const string AllShippingZoneGroupFields = "ZoneGroupID, ZoneName ";

        /// <summary>
        /// Accepts one or more comma-separated names made of word characters and dots, each
        /// optionally followed by ASC or DESC in any letter case. "ZoneName desc, ZoneGroupID"
        /// matches; "ZoneName; x" and "LEN(ZoneName)" do not, because semicolons and parentheses
        /// are outside the allowed characters.
        /// </summary>
        private static readonly Regex SafeSortByPattern = new Regex(
            @"^[\w\.]+(\s+(ASC|DESC))?(\s*,\s*[\w\.]+(\s+(ASC|DESC))?)*$", RegexOptions.IgnoreCase );

        /// <summary>
        /// Handles all ShippingZoneItem rows; Save and Delete call its SaveAll inside the same
        /// transaction scope as their group write.
        /// </summary>
        private ShippingZoneItemAccess _shippingZoneItemAccess = new ShippingZoneItemAccess();

        #region Private

        /// <summary>
        /// Reads only the two columns in AllShippingZoneGroupFields; ZoneItem is not filled from
        /// the row.
        /// </summary>
        private ShippingZoneGroup CreateOneFromRow( DataRow row )
        {
            ShippingZoneGroup group = new ShippingZoneGroup();
            group.ZoneGroupID = row["ZoneGroupID"].ToString();
            group.ZoneName = row["ZoneName"].ToString();

            return group;
        }

        private IList<ShippingZoneGroup> ConvertTableToList( DataTable table )
        {
            // Passes Rows.Count as the inclusive end index; the loop's i < Rows.Count bound stops
            // it at the last row, so every row is converted.
            return ConvertTableToList( table, 0, table.Rows.Count );
        }

        /// <summary>
        /// Both indexes are zero-based and inclusive: startIndex 10 and endIndex 19 on a 25-row
        /// table yield rows 10 to 19, ten groups, and endIndex 30 would stop at row 24. A
        /// startIndex past the last row gives an empty list.
        /// </summary>
        private IList<ShippingZoneGroup> ConvertTableToList( DataTable table, int startIndex, int endIndex )
        {
            IList<ShippingZoneGroup> list = new List<ShippingZoneGroup>();

            for ( int i = startIndex; i <= endIndex && i < table.Rows.Count; i++ )
                list.Add( CreateOneFromRow( table.Rows[i] ) );

            return list;
        }

        /// <summary>
        /// Null, blank or pattern-failing input returns an empty string, meaning no ordering. The
        /// pattern is tested on the trimmed text, but the untrimmed text is what follows "ORDER BY
        /// ".
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            if ( sortBy == null || sortBy.Trim() == "" )
                return "";
            else if ( !SafeSortByPattern.IsMatch( sortBy.Trim() ) )
                return "";
            else
                return "ORDER BY " + sortBy ;
        }

        #endregion

        #region Public Create, Update, Save, and Delete

        private ShippingZoneGroup Create( ShippingZoneGroup zoneGroup )
        {
            string sqlCommand = "INSERT INTO ShippingZoneGroup ( ZoneName ) VALUES ( @ZoneName );SELECT @@Identity;";

            zoneGroup.ZoneGroupID = DataAccess.ExecuteScalar( sqlCommand,
                DataAccess.CreateParameterString( zoneGroup.ZoneName ) );

            return zoneGroup;
        }

        private ShippingZoneGroup Update( ShippingZoneGroup zoneGroup )
        {
            string sqlCommand = @"UPDATE ShippingZoneGroup SET ZoneName = @ZoneName WHERE ZoneGroupID  = @ZoneGroupID;";

            // Arguments follow the order of the placeholders in the SQL: ZoneName, then
            // ZoneGroupID.
            DataAccess.ExecuteNonQuery( sqlCommand,
                DataAccess.CreateParameterString( zoneGroup.ZoneName ),
                DataAccess.CreateParameterString( zoneGroup.ZoneGroupID ) );

            return zoneGroup;
        }

        public IList<ShippingZoneItem> GetShippingZoneItemByZoneGroupID( string zoneGroupID )
        {
            return _shippingZoneItemAccess.GetShippingZoneItemByZoneGroupID( zoneGroupID );
        }

        public IList<ShippingZoneItem> SearchShippingZoneItems( string zoneGroupID, string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            return _shippingZoneItemAccess.SearchShippingZoneItems( zoneGroupID, sortBy, searchFilter, startIndex, endIndex, out howManyItems );
        }

        public IList<TableSchemaItem> GetShippingZoneItemTableSchemas()
        {
            return _shippingZoneItemAccess.GetShippingZoneItemTableSchemas();
        }

        public ShippingZoneGroup Save( ShippingZoneGroup zoneGroup )
        {
            ShippingZoneGroup result;

            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                // A ZoneGroupID that ConvertUtilities.ToInt32 turns into 0 is treated as new and
                // inserted; any other value updates the existing row.
                if ( ConvertUtilities.ToInt32( zoneGroup.ZoneGroupID ) == 0 )
                    result = Create( zoneGroup );
                else
                    result = Update( zoneGroup );

                // Runs after Create or Update so that, for a new group, zoneGroup.ZoneGroupID
                // already holds the identity from the insert; the whole ZoneItem list is handed to
                // SaveAll with that ID.
                _shippingZoneItemAccess.SaveAll( zoneGroup.ZoneGroupID, zoneGroup.ZoneItem );
                // Reached only when both the group write and the item save finished without
                // throwing.
                scope.Complete();
            }

            return result;
        }

        public ShippingZoneGroup GetOne( string zoneGroupID )
        {
            string sqlCommand = "SELECT " + AllShippingZoneGroupFields +
                                 "FROM ShippingZoneGroup " +
                                 "WHERE ZoneGroupID  = @ZoneGroupID; ";

            DataTable table = DataAccess.ExecuteSelect( sqlCommand,
                DataAccess.CreateParameterString( zoneGroupID ) );

            // No matching row gives ShippingZoneGroup.Null rather than a null reference.
            if ( table.Rows.Count > 0 )
                return CreateOneFromRow( table.Rows[0] );
            else
                return ShippingZoneGroup.Null;
        }

        public void Delete( string zoneGroupID )
        {
            // Loads the group and empties its ZoneItem list before the transaction; passing that
            // empty list to SaveAll below saves the group's zone items as none.
            ShippingZoneGroup group = GetOne( zoneGroupID );
            group.ZoneItem.Clear();

            using ( DataTransactionScope scope = new DataTransactionScope() )
            {
                string sqlCommand = "DELETE FROM ShippingZoneGroup " +
                                 "WHERE ZoneGroupID  = @ZoneGroupID; ";

                DataAccess.ExecuteNonQuery( sqlCommand,
                    DataAccess.CreateParameterString( zoneGroupID ) );

                // Uses the loaded group's ZoneGroupID, not the zoneGroupID argument, together with
                // the list cleared above.
                _shippingZoneItemAccess.SaveAll( group.ZoneGroupID, group.ZoneItem );
                scope.Complete();
            }
        }

        /// <summary>
        /// Sort text that CreateSortByText rejects leaves the rows unordered instead of causing an
        /// error.
        /// </summary>
        public IList<ShippingZoneGroup> GetAll( string sortBy )
        {
            DataTable table = DataAccess.ExecuteSelect( "SELECT " + AllShippingZoneGroupFields +
                                                        "FROM ShippingZoneGroup " +
                                                         CreateSortByText( sortBy ) );
            return ConvertTableToList( table );
        }
        #endregion

        public IList<ShippingZoneGroup> SearchShippingZoneGroups( string sortBy, SearchFilter searchFilter, int startIndex, int endIndex,
            out int howManyItems )
        {
            // Receives the parameter values the filter helper adds while it builds the WHERE text;
            // they are converted into database parameters for the same query.
            ArrayList parameterValues = new ArrayList();
            SearchFilterHelperNew filterHelper = new SearchFilterHelperNew();

            string filterText = filterHelper.CreateCommandWithWhere( searchFilter, searchFilter.FieldName, parameterValues );

            DataTable table = DataAccess.ExecuteSelect( "SELECT " + AllShippingZoneGroupFields +
                                                        "FROM ShippingZoneGroup " +
                                                        filterText +
                                                        CreateSortByText( sortBy ) + "; ",
                                                        DataAccess.ConvertArrayListToDbParameters( parameterValues ) );
            // The whole filtered result is fetched, so howManyItems is the total match count,
            // while only the inclusive startIndex..endIndex slice is converted below.
            howManyItems = table.Rows.Count;
            table.PrimaryKey = new DataColumn[] { table.Columns["ZoneGroupID"] };

            return ConvertTableToList( table, startIndex, endIndex );
        }

        public IList<TableSchemaItem> GetTableSchemas()
        {
            // WHERE 0 = 1 returns no rows but keeps the column metadata, which is turned into
            // schema items.
            DataTable table = DataAccess.ExecuteSelect( "SELECT " + AllShippingZoneGroupFields +
                                                        "FROM ShippingZoneGroup " +
                                                        "WHERE 0 = 1; " );

            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }
    }
}
