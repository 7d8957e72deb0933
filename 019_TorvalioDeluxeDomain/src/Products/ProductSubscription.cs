using System;
using System.Collections.Generic;

namespace Torvalio.Deluxe.Domain.Products
{
    /// <summary>
    /// Links a product to the subscription level that buying it grants; Range is how long the
    /// subscription lasts.
    /// </summary>
    public class ProductSubscription
    {
        private string _subscriptionLevelID = "0";
        private int _range = 0;
        private IList<ProductSubscription> _productSubscriptions = new List<ProductSubscription>();

        public ProductSubscription()
        {
        }

        /// <summary>
        /// Loads the product's subscription entries into ProductSubscriptions.
        /// </summary>
        public ProductSubscription( string productID )
        {
            _productSubscriptions = DataAccessContextDeluxe.ProductSubscriptionRepository.GetProductSubscriptions( productID );
        }

        public string SubscriptionLevelID
        {
            get { return _subscriptionLevelID; }
            set { _subscriptionLevelID = value; }
        }

        public int Range
        {
            get { return _range; }
            set { _range = value; }
        }

        public IList<ProductSubscription> ProductSubscriptions
        {
            get { return _productSubscriptions; }
        }

        /// <summary>
        /// True when buying the product grants at least one subscription level.
        /// </summary>
        public bool IsSubscriptionProduct()
        {
            return _productSubscriptions.Count > 0;
        }
    }
}
