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
    }
}
