using System;
using System.Collections.Generic;
using Torvalio.Deluxe.Domain.BundlePromotion;
using Torvalio.Domain.Discounts;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Products;
using Torvalio.Domain.Shipping;
using Torvalio.Domain.Tax;
using Torvalio.Domain.Users;

namespace Torvalio.Deluxe.Domain.Orders
{
    /// <summary>
    /// A promotion (bundle) line of the cart: the bundles chosen in PromotionSelected, Quantity
    /// times. OrderCalculator leaves promotion items out of shipping, handling and tax; their
    /// shipping and tax are added here.
    /// </summary>
    public class CartItemPromotion : CartItem, ICartItem
    {
        private PromotionSelected _promotionSelected;

        public CartItemPromotion( string cartID, Product product, int quantity, PromotionSelected promotionSelected )
            : base( cartID, product, quantity )
        {
            _promotionSelected = promotionSelected;
        }

        public new bool IsPromotion
        {
            get { return true; }
        }

        public PromotionSelected PromotionSelected
        {
            get { return _promotionSelected; }
        }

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

        public static OrderAmount CalculatePromotionShippingAndTax(
            CheckoutDetails checkoutDetails,
            CartItemGroup cartItemGroup,
            Customer customer )
        {
            return CalculatePromotionShippingAndTax( checkoutDetails, new List<CartItemGroup> { cartItemGroup }, customer );
        }

        /// <summary>
        /// The shipping of the promotion items alone, group by group, by the given shipping method
        /// (OrderCalculator.GetShippingCost leaves them out); a cart without promotion items gives 0.
        /// </summary>
        public static decimal GetShippingCostFromPromotion(
            ShippingMethod shippingMethod,
            IList<CartItemGroup> cartItemGroups,
            WholesaleStatus wholesaleStatus,
            decimal discount )
        {
            decimal shippingCost = 0;
            foreach ( CartItemGroup cartItemGroup in cartItemGroups )
            {
                IList<ICartItem> promotionItems = new List<ICartItem>();
                foreach ( ICartItem cartItem in cartItemGroup.CartItems )
                {
                    if ( cartItem.IsPromotion )
                        promotionItems.Add( cartItem );
                }

                if ( promotionItems.Count > 0 )
                    shippingCost += shippingMethod.GetShippingCost( new CartItemGroup( promotionItems ), wholesaleStatus, discount );
            }

            return shippingCost;
        }

        public static decimal GetShippingCostFromPromotion(
            ShippingMethod shippingMethod,
            CartItemGroup cartItemGroup,
            WholesaleStatus wholesaleStatus,
            decimal discount )
        {
            return GetShippingCostFromPromotion( shippingMethod, new List<CartItemGroup> { cartItemGroup }, wholesaleStatus, discount );
        }
    }
}
