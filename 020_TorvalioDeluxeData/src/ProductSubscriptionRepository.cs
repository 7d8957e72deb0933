using System.Collections.Generic;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Deluxe.Domain.DataInterfaces;
using Torvalio.Deluxe.Domain.Products;

namespace Torvalio.Deluxe.Data
{
    public class ProductSubscriptionRepository : IProductSubscriptionRepository
    {
        private const string RepositoryName = "ProductSubscriptionRepository";
        private const string GetProductSubscriptionsSignature = "GetProductSubscriptions";
        private const string TableName = "ProductSubscription";

        private DataCache _dataCache = new DataCache( RepositoryName );
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( TableName );
        private ProductSubscriptionRepositoryNoCache _repository = new ProductSubscriptionRepositoryNoCache();

        public ProductSubscriptionRepository()
        {
        }

        /// <summary>
        /// Lets a caller supply the dependency that decides when cached subscriptions go stale, in
        /// place of the one bound to the ProductSubscription table.
        /// </summary>
        public ProductSubscriptionRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        public IList<ProductSubscription> GetProductSubscriptions( string productID )
        {
            IList<ProductSubscription> result = (IList<ProductSubscription>) _dataCache.GetValue(
                GetProductSubscriptionsSignature, _cacheDependency, productID );
            // A null means a cache miss. An empty list from the database is cached like any other
            // result.
            if ( result == null )
            {
                result = _repository.GetProductSubscriptions( productID );
                _dataCache.SetValue( GetProductSubscriptionsSignature, result, productID );
            }

            return result;
        }

        public void DeleteByProductID( string productID )
        {
            _repository.DeleteByProductID( productID );
            // Drops every cached entry of this repository, not just this product's, after the rows
            // are deleted.
            _dataCache.ClearRepositoryCache();
        }
    }
}
