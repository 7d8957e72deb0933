/*
 * Prices shipping from a table of order-total brackets. GetShippingCost always charges the
 * per-item overridden amounts, and adds a bracket rate unless the remaining items qualify for free
 * shipping. GetByOrderTotalShippingCost builds a subtotal from the non-overridden items only,
 * optionally reduced by the discount. It then passes that subtotal to
 * SelectApplicableOrderTotalRate to find the matching rate row.
 */
using System.Collections.Generic;
using Torvalio.Base.Domain;
using Torvalio.Domain.Exceptions;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Shipping;
using Torvalio.Domain.Users;

namespace Torvalio.Domain.Shipping.Custom
{
    public class ByOrderTotalShippingMethod : CustomShippingMethod
    {
        public const string ShippingOptionTypeName = "ByOrderTotal";

        private decimal GetByOrderTotalShippingCost( CartItemGroup cartItemGroup, WholesaleStatus wholesaleStatus,
            decimal discount )
        {
            // Overridden items are charged separately in GetShippingCost, so they are dropped here
            // to keep them out of the bracket lookup.
            CartItemGroup orderTotalCartItemGroup = new CartItemGroup( GetNonOverriddenShippingCartItems( cartItemGroup ) );
            bool shippingIncludeDiscount = DataAccessContext.Configurations.GetBoolValue( "ShippingIncludeDiscount" );

            decimal subtotal = 0.00M;
            // With the setting on, a 120.00 subtotal and a 30.00 discount select the bracket for
            // 90.00; with it off, they select the bracket for 120.00.
            if ( shippingIncludeDiscount )
            {
                subtotal = orderTotalCartItemGroup.GetSubtotal( wholesaleStatus ) - discount;
            }
            else
            {
                subtotal = orderTotalCartItemGroup.GetSubtotal( wholesaleStatus );
            }

            ShippingOrderTotalRate shippingOrderTotalRate = SelectApplicableOrderTotalRate( subtotal );
            return shippingOrderTotalRate.OrderTotalRate;
        }

        public ByOrderTotalShippingMethod( ShippingOption shippingOption, ShippingChoice selectedShippingChoice )
            : base( shippingOption )
        {
        }

        public ShippingOrderTotalRate SelectApplicableOrderTotalRate( decimal orderTotal )
        {
            IList<ShippingOrderTotalRate> rates = DataAccessContext.ShippingOrderTotalRateRepository.GetAllByShippingID( ShippingOption.ShippingID, "ToOrderTotal" );

            // The first rate whose upper bound reaches the total wins, so the rows must come back
            // ascending by ToOrderTotal. With bounds 50 and 100, a total of exactly 50 picks the
            // first row because the bound is inclusive, and 72 picks the second.
            for ( int i = 0; i < rates.Count; i++ )
            {
                if ( rates[i].ToOrderTotal >= orderTotal )
                    return rates[i];
            }

            // A total above every bound ends here, and the message reports the last row's bound as
            // the maximum.
            throw new ShippingException( "Order Total is out of range. Order Total: " + orderTotal + ", Maximum Order Total: " + rates[rates.Count - 1].ToOrderTotal + ", ShippingID: " + ShippingOption.ShippingID ); ;
        }

        public override decimal GetShippingCost( CartItemGroup cartItemGroup, WholesaleStatus wholesaleStatus,
            decimal discount )
        {
            if ( IsFreeShippingForNonOverriddenItems( cartItemGroup, wholesaleStatus ) )
                return GetOverriddenShippingAmount( cartItemGroup );
            else
                return GetOverriddenShippingAmount( cartItemGroup ) + GetByOrderTotalShippingCost( cartItemGroup, wholesaleStatus, discount );
        }
    }
}
