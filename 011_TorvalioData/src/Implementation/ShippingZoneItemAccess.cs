/*
 * Reads and writes ShippingZoneItem rows for the listed-data base class; each row holds a country,
 * state and zip code entry that belongs to one zone group. The base class calls the Create, Update
 * and Delete overrides with a zone group ID. The public methods list a group's items, search them
 * with a filter and optional sort, and return the table's column layout.
 * CreateOneShippingZoneItemFromRow turns rows into objects through
 * ConvertShippingZoneItemTableToList, whose inclusive start and end indexes let
 * SearchShippingZoneItems page in memory after loading every match. Sort text is used only after
 * IsKnownSortBy has matched it against AllShippingZoneItemField.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Base.Data;
using Torvalio.Base.Data.Implementation;
using Torvalio.Base.Domain;
using Torvalio.Domain.Shipping;
using Torvalio.Shared.DataAccess;

namespace Torvalio.Data.Implementation
{
    internal class ShippingZoneItemAccess : BaseListedDataAccess<string, ShippingZoneItem>
    {
        // Constants ---------------------
        private const string AllShippingZoneItemField =
               "ZoneItemID, ZoneGroupID, CountryCode, StateCode, ZipCode ";

        // Private -----------------------
        private ShippingZoneItem CreateOneShippingZoneItemFromRow(DataRow row)
        {
            // Every column is read with ToString, so a NULL state or zip code becomes an empty
            // string rather than null.
            ShippingZoneItem shippingZoneItem = new ShippingZoneItem();
            shippingZoneItem.ZoneItemID = row["ZoneItemID"].ToString();
            shippingZoneItem.ZoneGroupID = row["ZoneGroupID"].ToString();
            shippingZoneItem.CountryCode = row["CountryCode"].ToString();
            shippingZoneItem.StateCode = row["StateCode"].ToString();
            shippingZoneItem.ZipCode = row["ZipCode"].ToString();
            return shippingZoneItem;
        }

        private IList<ShippingZoneItem> ConvertShippingZoneItemTableToList(DataTable table)
        {
            // The row count serves as an inclusive end that the Rows.Count check trims, so the
            // whole table is converted.
            return ConvertShippingZoneItemTableToList(table, 0, table.Rows.Count);
        }

        private IList<ShippingZoneItem> ConvertShippingZoneItemTableToList(
            DataTable table,
            int startIndex,
            int endIndex)
        {
            IList<ShippingZoneItem> shippingZoneItems = new List<ShippingZoneItem>();
            // Negative starts are raised to 0 and ends past the table are cut off. For example, on
            // a five-row table startIndex -3 and endIndex 1 give rows 0 and 1, and startIndex 10
            // gives an empty list.
            for (int i = Math.Max(startIndex, 0); i <= endIndex && i < table.Rows.Count; i++)
            {
                shippingZoneItems.Add(CreateOneShippingZoneItemFromRow(table.Rows[i]));
            }
            return shippingZoneItems;
        }

        private string CreateSortByText(string sortBy)
        {
            // Null or blank sort text adds no ORDER BY. Any other text must pass IsKnownSortBy or
            // ArgumentException is thrown, and accepted text is appended as given.
            if (sortBy == null || sortBy.Trim() == "")
                return "";
            else if (!IsKnownSortBy(sortBy, AllShippingZoneItemField))
                throw new ArgumentException("Invalid sort expression.", "sortBy");
            else
                return "ORDER BY " + sortBy;
        }

        /// <summary>
        /// Every comma-separated item must be a column from fields, brackets allowed, with at most
        /// an ASC or DESC after it. "ZipCode desc, [CountryCode]" passes, while "ZipCode DESC
        /// NULLS" and a trailing comma both fail.
        /// </summary>
        private static bool IsKnownSortBy(string sortBy, string fields)
        {
            string[] columns = fields.Split(',');
            foreach (string part in sortBy.Split(','))
            {
                string[] tokens = part.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length < 1 || tokens.Length > 2)
                    return false;
                if (tokens.Length == 2
                    && !tokens[1].Equals("ASC", StringComparison.OrdinalIgnoreCase)
                    && !tokens[1].Equals("DESC", StringComparison.OrdinalIgnoreCase))
                    return false;
                string name = tokens[0].Trim('[', ']');
                bool found = false;
                foreach (string column in columns)
                {
                    if (column.Trim().Equals(name, StringComparison.OrdinalIgnoreCase))
                        found = true;
                }
                if (!found)
                    return false;
            }
            return true;
        }

        // Inherited Members -------------
        protected override void Create(string zoneGroupID, ShippingZoneItem zoneItem)
        {
            // actualZoneItem is the caller's object, so the ZoneItemID that ExecuteScalar returns
            // from SELECT @@Identity is stored on that instance.
            ShippingZoneItem actualZoneItem = zoneItem;
            const string query =
                @"INSERT INTO ShippingZoneItem (
                     ZoneGroupID,
                     CountryCode,
                     StateCode,
                     ZipCode ) VALUES (
                    @ZoneGroupID,
                    @CountryCode,
                    @StateCode,
                    @ZipCode ); SELECT @@Identity";
            DbParameter[] parameters = 
				{
					DataAccess.CreateParameterString(zoneGroupID),
					DataAccess.CreateParameterString(zoneItem.CountryCode),
					DataAccess.CreateParameterString(zoneItem.StateCode),
					DataAccess.CreateParameterString(zoneItem.ZipCode)
                };
            actualZoneItem.ZoneItemID = DataAccess.ExecuteScalar(query, parameters);
            // The item is stamped with the group it was saved under, so after Create its
            // ZoneGroupID matches the zoneGroupID argument whatever it held before.
            zoneItem.ZoneGroupID = zoneGroupID;
        }
        /// <summary>
        /// The group written is the item's own ZoneGroupID, not the zoneGroupID argument. The row
        /// is chosen by ZoneItemID, whose parameter comes last to match its place in the WHERE
        /// clause.
        /// </summary>
        protected override void Update(string zoneGroupID, ShippingZoneItem zoneItem)
        {
            const string query = "UPDATE ShippingZoneItem SET " +
			@"   ZoneGroupID = @ZoneGroupID,
                 CountryCode = @CountryCode,
                 StateCode = @StateCode,
                 ZipCode = @ZipCode
             WHERE ZoneItemID  = @ZoneItemID; ";

            DbParameter[] parameters = 
				{
					DataAccess.CreateParameterString(zoneItem.ZoneGroupID),
					DataAccess.CreateParameterString(zoneItem.CountryCode),
					DataAccess.CreateParameterString(zoneItem.StateCode),
					DataAccess.CreateParameterString(zoneItem.ZipCode),
                    DataAccess.CreateParameterString(zoneItem.ZoneItemID)
				};
            DataAccess.ExecuteSelect(query, parameters);
        }
        /// <summary>
        /// Removes the single row chosen by the item's ZoneItemID; zoneGroupID is not used.
        /// </summary>
        protected override void Delete(string zoneGroupID, ShippingZoneItem zoneItem)
        {
            const string query = "DELETE FROM ShippingZoneItem WHERE ZoneItemID = @DZoneItemID;";
            DbParameter[] parameters = 
				{
					DataAccess.CreateParameterString(zoneItem.ZoneItemID)
				};
            DataAccess.ExecuteNonQuery(query, parameters);
        }

        // Public ------------------------
        public IList<ShippingZoneItem> GetShippingZoneItemByZoneGroupID(string zoneGroupID)
        {
            // Returns a group's items in ZoneItemID order; an unknown group gives an empty list.
            const string query =
               @"SELECT ZoneItemID, ZoneGroupID, CountryCode, StateCode, ZipCode 
                FROM
			    ShippingZoneItem
                 WHERE ShippingZoneItem.ZoneGroupID = @ZoneGroupID ORDER BY ZoneItemID; ";
            DataTable table;
            DbParameter[] par = 
				{
					DataAccess.CreateParameterString(zoneGroupID)
				};
			
            table = DataAccess.ExecuteSelect( query, par );

            return ConvertShippingZoneItemTableToList( table );
        }

        /// <summary>
        /// All matching rows are fetched in one select, and paging then happens in memory with
        /// zero-based inclusive startIndex and endIndex.
        /// </summary>
        public IList<ShippingZoneItem> SearchShippingZoneItems(
            string zoneGroupID,
            string sortBy,
            SearchFilter searchFilter,
            int startIndex,
            int endIndex,
            out int howManyItems )
            
        {
            ArrayList parList = new ArrayList();

            SearchFilterHelperNew helper = new SearchFilterHelperNew();
            string where = helper.CreateCommandWithWhere( searchFilter, searchFilter.FieldName, parList );

            // The group parameter is added after the filter's parameters because @ZoneGroupID
            // follows the filter text in the query.
            parList.Add( DataAccess.CreateParameterString( zoneGroupID ) );

            string query =
                "SELECT ZoneItemID, ZoneGroupID, CountryCode, StateCode, ZipCode FROM ShippingZoneItem " +
                where +
                " AND ZoneGroupID = @ZoneGroupID " +
                CreateSortByText( sortBy ) +
                "; ";

            DataTable dataTable = DataAccess.ExecuteSelect( query, DataAccess.ConvertArrayListToDbParameters( parList ) );
            // howManyItems is the count before paging, so with 25 matches, startIndex 10 and
            // endIndex 19 it reports 25 while ten items are returned.
            howManyItems = dataTable.Rows.Count;
            DataColumn[] keyCol = { dataTable.Columns["ZoneItemID"] };
            dataTable.PrimaryKey = keyCol;
            return ConvertShippingZoneItemTableToList( dataTable, startIndex, endIndex );
        }

        public IList<TableSchemaItem> GetShippingZoneItemTableSchemas()
        {
            // WHERE 0 = 1 returns no rows, only the columns, from which
            // ConvertTableToSchemaItemList builds the schema list.
            string query =
                @"SELECT ZoneItemID, ZoneGroupID, CountryCode, StateCode, ZipCode FROM ShippingZoneItem WHERE 0 = 1; ";
            DataTable schemaTable = DataAccess.ExecuteSelect( query );
            return RepositoryUtilities.ConvertTableToSchemaItemList( schemaTable );

        }
    }
}
