using System.Collections.Generic;
using Torvalio.Deluxe.Domain.Products;

namespace Torvalio.Deluxe.Domain.DataInterfaces
{
    public interface IProductSubscriptionRepository
    {
        /// <summary>
        /// Subscriptions are found by product ID, the same key that DeleteByProductID removes by.
        /// </summary>
        IList<ProductSubscription> GetProductSubscriptions( string productID );
        void DeleteByProductID( string productID );
    }
}
