/*
 * Charges shipping by unit count, counted over the items that have no shipping override. The first
 * shippable unit costs one rate and each further unit costs another. The overridden items' own
 * amount is added on top unless the base class reports free shipping for the rest.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Torvalio.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Users;

namespace Torvalio.Domain.Shipping.Custom
{
    public class PerItemShippingMethod : CustomShippingMethod
    {
        public const string ShippingOptionTypeName = "PerItem";

        int GetItemCount( IList<ICartItem> cartItems )
        {
            int itemCount = 0;
            foreach ( ICartItem cartItem in cartItems )
            {
                // Counts units, not lines, so a line with quantity 3 adds 3. Items that are not
                // shippable add nothing.
                if ( cartItem.IsShippable() )
                    itemCount += cartItem.Quantity;
            }

            return itemCount;
        }

        decimal GetPerItemShippingCost( CartItemGroup cartItemGroup )
        {
            int itemCount = GetItemCount( GetNonOverriddenShippingCartItems( cartItemGroup ) );
            if ( itemCount > 0 )
                return ShippingOption.ShippingCostFirstItem + (itemCount - 1) * ShippingOption.ShippingCostNextItem;
            return 0;
        }

        public PerItemShippingMethod( ShippingOption shippingOption, ShippingChoice selectedShippingChoice )
            : base( shippingOption )
        {

        }

        public override decimal GetShippingCost( CartItemGroup cartItemGroup, WholesaleStatus wholesaleStatus, decimal discount )
        {
            if ( IsFreeShippingForNonOverriddenItems( cartItemGroup, wholesaleStatus ) )
                return GetOverriddenShippingAmount( cartItemGroup );

            return GetOverriddenShippingAmount( cartItemGroup ) + GetPerItemShippingCost( cartItemGroup ); ;
        }
    }
}
