using System;
using System.Data;
using System.Data.Common;
using Torvalio.Base.Domain;
using Torvalio.Deluxe.Domain.DataInterfaces;
using Torvalio.Deluxe.Domain.GiftRegistry;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Deluxe.Data
{
    public class GiftRegistryRepositoryNoCache : IGiftRegistryRepository
    {
        /// <summary>
        /// Maps one row of the GetOne query, so the column names must match its SELECT list. A
        /// DBNull column becomes an empty string through ToString.
        /// </summary>
        private GiftRegistry CreateOneFromRow( DataRow row )
        {
            GiftRegistry giftRegistry = new GiftRegistry();
            giftRegistry.CustomerID = row["CustomerID"].ToString();
            giftRegistry.EventName = row["EventName"].ToString();
            giftRegistry.EventDate = ConvertUtilities.ToDateTime( row["EventDate"] );
            giftRegistry.NotifyNewOrder = ConvertUtilities.ToBoolean( row["NotifyNewOrder"] );
            giftRegistry.ShippingAddress = new Address(
                row["FirstName"].ToString(), row["LastName"].ToString(), row["Company"].ToString(),
                row["Address1"].ToString(), row["Address2"].ToString(), row["City"].ToString(),
                row["State"].ToString(), row["Zip"].ToString(), row["Country"].ToString(),
                row["Phone"].ToString(), row["Fax"].ToString() );

            return giftRegistry;
        }

        public GiftRegistryRepositoryNoCache()
        {
        }

        public GiftRegistry GetOne( string giftRegistryID )
        {
            string textCommand =
                "SELECT CustomerID, EventName, EventDate, NotifyNewOrder, FirstName, LastName, Company, " +
                "Address1, Address2, City, State, Zip, Country, Phone, Fax " +
                "FROM [GiftRegistry] " +
                "WHERE GiftRegistryID = @GiftRegistryID;";

            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( giftRegistryID );

            DataTable table = DataAccess.ExecuteSelect( textCommand, parameters );

            // Only the first row is used. An unknown ID gives GiftRegistry.Null, so callers check
            // against it as well as for null.
            if ( table.Rows.Count > 0 )
                return CreateOneFromRow( table.Rows[0] );
            else
                return GiftRegistry.Null;
        }
    }
}
