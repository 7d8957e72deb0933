using System.Collections.Generic;
using Torvalio.Deluxe.Domain.Users;

namespace Torvalio.Deluxe.Domain.DataInterfaces
{
    public interface ICustomerSubscriptionRepository
    {
        IList<CustomerSubscription> GetCustomerSubscriptionsByCustomerID( string customerID );

        /// <summary>
        /// Replaces every stored subscription of the customer with the given ones.
        /// </summary>
        void Save( string customerID, IList<CustomerSubscription> customerSubscriptions );
    }
}
