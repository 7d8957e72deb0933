using System.Collections.Generic;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Deluxe.Domain.DataInterfaces;
using Torvalio.Deluxe.Domain.Users;

namespace Torvalio.Deluxe.Data
{
    /// <summary>
    /// Caches each customer's subscription list by customer ID. Save clears the whole cache.
    /// </summary>
    public class CustomerSubscriptionRepository : ICustomerSubscriptionRepository
    {
        private const string RepositoryName = "CustomerSubscriptionRepository";
        private const string GetCustomerSubscriptionsByCustomerIDSignature = "GetCustomerSubscriptionsByCustomerID";
        private const string TableName = "CustomerSubscription";

        private DataCache _dataCache = new DataCache( RepositoryName );
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( TableName );
        private CustomerSubscriptionRepositoryNoCache _repository = new CustomerSubscriptionRepositoryNoCache();

        public CustomerSubscriptionRepository()
        {
        }

        public CustomerSubscriptionRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        /// <summary>
        /// An empty list is not null, so a customer with no subscriptions is cached too.
        /// </summary>
        public IList<CustomerSubscription> GetCustomerSubscriptionsByCustomerID( string customerID )
        {
            IList<CustomerSubscription> result = (IList<CustomerSubscription>) _dataCache.GetValue(
                GetCustomerSubscriptionsByCustomerIDSignature, _cacheDependency, customerID );
            if ( result == null )
            {
                result = _repository.GetCustomerSubscriptionsByCustomerID( customerID );
                _dataCache.SetValue( GetCustomerSubscriptionsByCustomerIDSignature, result, customerID );
            }

            return result;
        }

        /// <summary>
        /// The clear follows the write, so the next read for any customer queries again.
        /// </summary>
        public void Save( string customerID, IList<CustomerSubscription> customerSubscriptions )
        {
            _repository.Save( customerID, customerSubscriptions );
            _dataCache.ClearRepositoryCache();
        }
    }
}
