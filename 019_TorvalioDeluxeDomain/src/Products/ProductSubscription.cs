using System;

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
    }
}
