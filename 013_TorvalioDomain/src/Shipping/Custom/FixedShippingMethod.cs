/*
 * Charges one flat cost per shipping option plus whatever the overridden items add. When the base
 * class reports free shipping for the non-overridden items, only the overridden amount remains.
 */
using Torvalio.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Users;

namespace Torvalio.Domain.Shipping.Custom
{
    public class FixedShippingMethod : CustomShippingMethod
    {
        public const string ShippingOptionTypeName = "Fixed";

        public FixedShippingMethod( ShippingOption shippingOption, ShippingChoice selectedShippingChoice )
            : base( shippingOption )
        {

        }

        public override decimal GetShippingCost( CartItemGroup cartItemGroup, WholesaleStatus wholesaleStatus, decimal discount )
        {
            if ( IsFreeShippingForNonOverriddenItems( cartItemGroup, wholesaleStatus ) )
            {
                return GetOverriddenShippingAmount( cartItemGroup );
            }
            // The flat cost is added once, whatever the item count or weight. For example, a fixed
            // cost of 5.00 plus 2.00 from overridden items gives 7.00.
            return ShippingOption.FixedShippingCost + GetOverriddenShippingAmount( cartItemGroup );
        }
    }
}
