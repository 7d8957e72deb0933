using System;
using Torvalio.Base.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Shared.Utilities;

namespace Torvalio.Deluxe.Domain.GiftRegistry
{
    /// <summary>
    /// A customer's gift list for an event; orders placed for it ship to ShippingAddress, and the
    /// owner is mailed about each new order when NotifyNewOrder is set.
    /// </summary>
    public class GiftRegistry
    {
        private string _customerID = "0";
        private string _eventName = string.Empty;
        private DateTime _eventDate = DateTime.Today;
        private Address _shippingAddress = new Address();
        private bool _notifyNewOrder = false;

        public static GiftRegistry Null
        {
            get { return NullGiftRegistry.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        public string CustomerID
        {
            get { return _customerID; }
            set { _customerID = value; }
        }

        public string EventName
        {
            get { return _eventName; }
            set { _eventName = value; }
        }

        public DateTime EventDate
        {
            get { return _eventDate; }
            set { _eventDate = value; }
        }

        public Address ShippingAddress
        {
            get { return _shippingAddress; }
            set { _shippingAddress = value; }
        }

        public bool NotifyNewOrder
        {
            get { return _notifyNewOrder; }
            set { _notifyNewOrder = value; }
        }

        /// <summary>
        /// After an order for a gift registry: each cart item bought for a registry item adds its
        /// quantity to the quantity the item already has.
        /// </summary>
        public static void UpdateGiftRegistryQuantity( Cart cart, CheckoutDetails checkout )
        {
            if ( !checkout.ContainsGiftRegistry() )
                return;

            foreach ( ICartItem item in cart.CartItems )
            {
                string giftRegistryItemID = checkout.CartItemIDToGiftRegistryIDMap[item.CartItemID];
                if ( ConvertUtilities.ToInt32( giftRegistryItemID ) != 0 )
                    DataAccessContextDeluxe.GiftRegistryItemRepository.AddHasQuantity( giftRegistryItemID, item.Quantity );
            }
        }
    }

    /// <summary>
    /// Stands for "no gift registry", e.g. an order whose GiftRegistryID is "0".
    /// </summary>
    public class NullGiftRegistry : GiftRegistry
    {
        private static GiftRegistry _instance = new NullGiftRegistry();

        public static GiftRegistry Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
    }
}
