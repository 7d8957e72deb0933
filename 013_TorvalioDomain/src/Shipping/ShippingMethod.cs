/*
 * Base for shipping methods. Each method wraps a ShippingOption, and subclasses supply
 * GetShippingCost. The shared helpers split a cart group into items whose product overrides
 * shipping, through a fixed or free cost, and items that do not. They also total the overridden
 * charges, decide free shipping from the non-overridden subtotal, and add a handling fee.
 * Configuration is captured once when the method is constructed.
 */
using System;
using System.Collections.Generic;
using Torvalio.Domain.Configurations;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Users;

namespace Torvalio.Domain.Shipping
{
    public abstract class ShippingMethod
    {
        /// <summary>
        /// Tracking name returned by GetOnlineTrackingName unless a subclass overrides it.
        /// </summary>
        public const string NonRealTimeTrackingName = "Other";

        public ShippingMethod( ShippingOption shippingOption )
        {
            // The configuration collection is captured at construction, and GetHandlingFee reads
            // the HandlingFeeEnabled value from it later.
            _configurations = DataAccessContext.Configurations;
            _shippingOption = shippingOption;
        }

        private ConfigurationCollection _configurations;
        private string _name;
        private ShippingOption _shippingOption;

        public static ShippingMethod Null
        {
            get
            {
                return NullShippingMethod.Instance;
            }
        }

        public virtual bool IsNull
        {
            get
            {
                return false;
            }
        }

        public ShippingOption ShippingOption
        {
            get
            {
                return _shippingOption;
            }
        }

        public virtual string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // Drops the text from the last "(" onward and trims what remains. For example,
                // "Ground (3-5 days)" becomes "Ground". A "(" at index 0 leaves the value
                // unchanged, and a null value throws.
                if ( value.LastIndexOf( "(" ) > 0 )
                    _name = value.Substring( 0, value.LastIndexOf( "(" ) ).Trim();
                else
                    _name = value;
            }
        }

        public virtual string ShippingID
        {
            get
            {
                return ShippingOption.ShippingID;
            }
        }

        /// <summary>
        /// Each subclass computes the cost for one cart item group, given the buyer's wholesale
        /// status and a discount amount.
        /// </summary>
        public abstract decimal GetShippingCost( CartItemGroup cartItemGroup, WholesaleStatus wholesaleStatus, decimal discount );

        public virtual string GetOnlineTrackingName()
        {
            return NonRealTimeTrackingName;
        }

        public virtual decimal GetHandlingFee( CartItemGroup cartItemGroup, WholesaleStatus wholesaleStatus )
        {
            // The fee is charged only when handling fees are enabled and the non-overridden items
            // do not qualify for free shipping. A group made entirely of overridden items
            // therefore pays no handling fee.
            if ( _configurations.GetBoolValue( "HandlingFeeEnabled") 
                && !IsFreeShippingForNonOverriddenItems( cartItemGroup, wholesaleStatus ) )
                return ShippingOption.HandlingFee;
            else
                return 0;
        }

        protected IList<ICartItem> GetOverriddenShippingCartItems( CartItemGroup cartItemGroup )
        {
            IList<ICartItem> overriddenShippingItems = new List<ICartItem>();

            foreach ( ICartItem item in cartItemGroup.CartItems )
            {
                // An item counts as overridden when its product has either a fixed or a free
                // shipping cost. GetNonOverriddenShippingCartItems takes exactly the remaining
                // items.
                if ( item.Product.FixedShippingCost || item.Product.FreeShippingCost )
                    overriddenShippingItems.Add( item );
            }

            return overriddenShippingItems;
        }

        protected IList<ICartItem> GetNonOverriddenShippingCartItems( CartItemGroup cartItemGroup )
        {
            IList<ICartItem> nonOverriddenShippingItems = new List<ICartItem>();

            foreach ( ICartItem item in cartItemGroup.CartItems )
            {
                if ( !item.Product.FixedShippingCost && !item.Product.FreeShippingCost )
                    nonOverriddenShippingItems.Add( item );
            }

            return nonOverriddenShippingItems;
        }

        protected decimal GetOverriddenShippingAmount( CartItemGroup cartItemGroup )
        {
            IList<ICartItem> overriddenShippingItems = GetOverriddenShippingCartItems( cartItemGroup );
            decimal totalCost = new decimal( 0 );

            foreach ( ICartItem item in overriddenShippingItems )
            {
                // Promotion items and free-shipping products add nothing. Example: quantity 3 at
                // an overridden cost of 2.50 adds 7.50.
                if ( !item.IsPromotion && !item.Product.FreeShippingCost )
                    totalCost +=
                        (decimal)item.Quantity * 
                        item.Product.GetOverriddenShippingCost( ShippingOption.ShippingID ); 
            }

            return totalCost;
        }

        public bool IsFreeShippingForNonOverriddenItems( CartItemGroup cartItemGroup, WholesaleStatus wholesaleStatus )
        {
            IList<ICartItem> nonOverriddenShippingItems = GetNonOverriddenShippingCartItems( cartItemGroup );

            // With no non-overridden items there is nothing to charge, so shipping counts as free.
            if ( nonOverriddenShippingItems.Count == 0 )
            {
                return true;
            }

            // When the option offers free shipping, the test is inclusive. A subtotal of 50
            // against a FreeShippingValue of 50 qualifies.
            if ( !ShippingOption.FreeShipping )
                return false;
            else
                return GetSumSubtotal( nonOverriddenShippingItems, wholesaleStatus ) >= ShippingOption.FreeShippingValue;
        }

        /// <summary>
        /// Adds each item's subtotal for the given wholesale status. An empty list gives 0.
        /// </summary>
        public decimal GetSumSubtotal( IList<ICartItem> cartItems, WholesaleStatus wholesaleStatus )
        {
            decimal total = new decimal( 0 );

            foreach ( ICartItem item in cartItems )
            {
                total += item.GetSubtotal( wholesaleStatus );
            }

            return total;
        }
    }
}
