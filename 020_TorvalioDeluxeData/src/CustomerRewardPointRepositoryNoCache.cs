using System;
using System.Data.Common;
using Torvalio.Deluxe.Domain.DataInterfaces;
using Torvalio.Shared.DataAccess;

namespace Torvalio.Deluxe.Data
{
    public class CustomerRewardPointRepositoryNoCache : ICustomerRewardPointRepository
    {
        public CustomerRewardPointRepositoryNoCache()
        {
        }

        /// <summary>
        /// The point entries stay (the customer's balance is not changed); only their details
        /// text is replaced so the history shows the order was deleted.
        /// </summary>
        public void UpdateDeletedCustomerRewardPointDetails( string orderID )
        {
            // Every entry for the order gets the same text, and its point value stays as stored.
            string textCommand =
                "UPDATE [CustomerRewardPoint] " +
                "SET Details = @Details " +
                "WHERE OrderID = @OrderID;";

            // The parameters follow placeholder order: Details first, then OrderID.
            DbParameter[] parameters = new DbParameter[2];
            // For example, order 1042 gives "Order ID 1042 has been deleted.".
            parameters[0] = DataAccess.CreateParameterString( "Order ID " + orderID + " has been deleted." );
            parameters[1] = DataAccess.CreateParameterString( orderID );

            DataAccess.ExecuteNonQuery( textCommand, parameters );
        }

        /// <summary>
        /// Adds one entry per call. Point is stored as given, so a negative value is recorded
        /// unchanged.
        /// </summary>
        public void AddPoint( string customerID, string orderID, int point, string details )
        {
            string textCommand =
                "INSERT INTO [CustomerRewardPoint] ( CustomerID, OrderID, Point, Details ) " +
                "VALUES ( @CustomerID, @OrderID, @Point, @Details );";

            // The parameters follow the column order of the INSERT.
            DbParameter[] parameters = new DbParameter[4];
            parameters[0] = DataAccess.CreateParameterString( customerID );
            parameters[1] = DataAccess.CreateParameterString( orderID );
            parameters[2] = DataAccess.CreateParameterInt32( point );
            parameters[3] = DataAccess.CreateParameterString( details );

            DataAccess.ExecuteNonQuery( textCommand, parameters );
        }
    }
}
