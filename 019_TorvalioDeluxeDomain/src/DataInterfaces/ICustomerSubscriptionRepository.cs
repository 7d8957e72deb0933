using System.Collections.Generic;
using Torvalio.Deluxe.Domain.Users;

namespace Torvalio.Deluxe.Domain.DataInterfaces
{
    public interface ICustomerSubscriptionRepository
    {
        IList<CustomerSubscription> GetCustomerSubscriptionsByCustomerID( string customerID );
    }
}
