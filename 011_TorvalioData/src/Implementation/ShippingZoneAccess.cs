/*
 * Stores which zone groups belong to a shipping entry as ShippingZone rows, each pairing a
 * ZoneGroupID with a ShippingID. SaveAll replaces the whole set for one ShippingID: it first
 * deletes the existing rows through DeleteByShippingID and then inserts one row per item.
 * GetByShippingID reads the set back ordered by ZoneGroupID.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Base.Data;
using Torvalio.Domain.Shipping;
using Torvalio.Shared.DataAccess;

namespace Torvalio.Data.Implementation
{
    internal class ShippingZoneAccess
    {
        // Constants ---------------------
        private const string AllShippingZoneField =
               "ZoneGroupID, ShippingID ";

        // Private -----------------------
        private IList<ShippingZone> ConvertTableToList(DataTable table)
        {
            // One ShippingZone is built per row in table order, and only the two ID columns are
            // copied.
            IList<ShippingZone> shippingZones = new List<ShippingZone>();
            ShippingZone temp;
            foreach (DataRow row in table.Rows)
            {
                temp = new ShippingZone();
                temp.ShippingID = row["ShippingID"].ToString();
                temp.ZoneGroupID = row["ZoneGroupID"].ToString();
                shippingZones.Add(temp);
            }
            return shippingZones;
        }

        private void InsertShippingZones(string shippingID, IList<ShippingZone> shippingZones)
        {
            // Each item's own ShippingID is ignored; every row is written under the shippingID
            // argument, one INSERT per item.
            foreach (ShippingZone iter in shippingZones)
            {
                const string query = @"INSERT INTO ShippingZone (ZoneGroupID, ShippingID) VALUES ( @ZoneGroupID, @ShippingID );";

                DbParameter[] parameters =
					{
						DataAccess.CreateParameterString(iter.ZoneGroupID),
						DataAccess.CreateParameterString(shippingID)
					};
                int exec = DataAccess.ExecuteNonQuery(query, parameters);
            }
        }

        // Public ------------------------

        public void SaveAll(string shippingID, IList<ShippingZone> shippingZones)
        {
            // The delete runs first, so an empty list leaves the ShippingID with no zones at all,
            // and rows from earlier saves do not pile up beside the new ones.
            DeleteByShippingID(shippingID);
            InsertShippingZones(shippingID, shippingZones);
        }

        public int DeleteByShippingID(string shippingID)
        {
            const string query = "DELETE FROM ShippingZone WHERE ShippingID = @ShippingID;";

            DbParameter[] parameters = 
				{
					DataAccess.CreateParameterString(shippingID)
				};
            // Passes on whatever ExecuteNonQuery returns for the delete.
            return DataAccess.ExecuteNonQuery(query, parameters);
        }

        public IList<ShippingZone> GetByShippingID(string shippingID)
        {
            const string query =
                @"SELECT  ZoneGroupID, ShippingID FROM ShippingZone WHERE ShippingID = @ShippingID ORDER BY ZoneGroupID; ";

            DataTable table;
            DbParameter[] par = {
				DataAccess.CreateParameterString(shippingID)
			};
            table = DataAccess.ExecuteSelect( query, par );

            return ConvertTableToList( table );
        }
    }
}
