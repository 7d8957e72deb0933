using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Torvalio.Deluxe.Domain.DataInterfaces;
using Torvalio.Deluxe.Domain.Users;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Deluxe.Data
{
    public class CustomerSubscriptionRepositoryNoCache : ICustomerSubscriptionRepository
    {
        /// <summary>
        /// Only four columns are mapped. The row's CustomerID and CustomerSubscriptionID are not
        /// read back.
        /// </summary>
        private CustomerSubscription CreateOneFromRow( DataRow row )
        {
            CustomerSubscription customerSubscription = new CustomerSubscription();
            customerSubscription.SubscriptionLevelID = row["SubscriptionLevelID"].ToString();
            customerSubscription.StartDate = ConvertUtilities.ToDateTime( row["StartDate"] );
            customerSubscription.EndDate = ConvertUtilities.ToDateTime( row["EndDate"] );
            customerSubscription.IsActive = ConvertUtilities.ToBoolean( row["IsActive"] );

            return customerSubscription;
        }

        public CustomerSubscriptionRepositoryNoCache()
        {
        }

        public IList<CustomerSubscription> GetCustomerSubscriptionsByCustomerID( string customerID )
        {
            // Sorting by CustomerSubscriptionID keeps the list in the same order on every read.
            string textCommand =
                "SELECT SubscriptionLevelID, StartDate, EndDate, IsActive " +
                "FROM [CustomerSubscription] " +
                "WHERE CustomerID = @CustomerID " +
                "ORDER BY CustomerSubscriptionID;";

            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( customerID );

            DataTable table = DataAccess.ExecuteSelect( textCommand, parameters );

            IList<CustomerSubscription> list = new List<CustomerSubscription>();
            foreach ( DataRow row in table.Rows )
                list.Add( CreateOneFromRow( row ) );

            return list;
        }

        /// <summary>
        /// Replaces the customer's rows with the given list. Rows are deleted first, then one row
        /// is inserted per item in list order. An empty list leaves the customer with no
        /// subscriptions.
        /// </summary>
        public void Save( string customerID, IList<CustomerSubscription> customerSubscriptions )
        {
            DbParameter[] parameters = new DbParameter[1];
            parameters[0] = DataAccess.CreateParameterString( customerID );
            DataAccess.ExecuteNonQuery( "DELETE FROM [CustomerSubscription] WHERE CustomerID = @CustomerID;", parameters );

            string textCommand =
                "INSERT INTO [CustomerSubscription] ( CustomerID, SubscriptionLevelID, StartDate, EndDate, IsActive ) " +
                "VALUES ( @CustomerID, @SubscriptionLevelID, @StartDate, @EndDate, @IsActive );";

            foreach ( CustomerSubscription subscription in customerSubscriptions )
            {
                // Each insert gets a new array with the customer ID repeated, in the same order as
                // the placeholders.
                parameters = new DbParameter[5];
                parameters[0] = DataAccess.CreateParameterString( customerID );
                parameters[1] = DataAccess.CreateParameterString( subscription.SubscriptionLevelID );
                parameters[2] = DataAccess.CreateParameterDateTime( subscription.StartDate );
                parameters[3] = DataAccess.CreateParameterDateTime( subscription.EndDate );
                parameters[4] = DataAccess.CreateParameterBool( subscription.IsActive );
                DataAccess.ExecuteNonQuery( textCommand, parameters );
            }
        }
    }
}
