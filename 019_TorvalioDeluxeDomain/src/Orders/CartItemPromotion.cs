using System;
using System.Collections.Generic;
using Torvalio.Domain.Discounts;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Tax;
using Torvalio.Domain.Users;

namespace Torvalio.Deluxe.Domain.Orders
{
    /// <summary>
    /// Promotion (bundle) lines of the cart. OrderCalculator leaves promotion items out of
    /// shipping, handling and tax; their shipping and tax are added here.
    /// </summary>
    public class CartItemPromotion
    {
        /// <summary>
        /// For each group, the promotion items alone are priced for shipping by the checkout's
        /// shipping method (nothing under a free-shipping coupon) and then taxed, shipping
        /// included. The result holds only ShippingCost and Tax; a cart without promotion items
        /// gives a zero amount.
        /// </summary>
        public static OrderAmount CalculatePromotionShippingAndTax(
            CheckoutDetails checkoutDetails,
            IList<CartItemGroup> cartItemGroups,
            Customer customer )
        {
            OrderAmount result = new OrderAmount();
            WholesaleStatus wholesaleStatus = customer.GetWholesaleStatus();
            TaxCalculator taxCalculator = new TaxCalculator();

            foreach ( CartItemGroup cartItemGroup in cartItemGroups )
            {
                IList<ICartItem> promotionItems = new List<ICartItem>();
                foreach ( ICartItem cartItem in cartItemGroup.CartItems )
                {
                    if ( cartItem.IsPromotion )
                        promotionItems.Add( cartItem );
                }

                if ( promotionItems.Count == 0 )
                    continue;

                CartItemGroup promotionGroup = new CartItemGroup( promotionItems );

                decimal shippingCost;
                if ( checkoutDetails.Coupon.DiscountType == Coupon.DiscountTypeEnum.FreeShipping )
                    shippingCost = 0;
                else
                    shippingCost = checkoutDetails.ShippingMethod.GetShippingCost( promotionGroup, wholesaleStatus, 0 );

                // No line discounts are passed: coupons were already counted on the whole group.
                decimal tax = taxCalculator.GetTax( promotionGroup, checkoutDetails, customer, null, shippingCost, 0 );

                result = result.Add( OrderAmount.GetFactory()
                    .WithShippingCost( shippingCost )
                    .WithTax( tax )
                    .Create() );
            }

            return result;
        }
    }
}
