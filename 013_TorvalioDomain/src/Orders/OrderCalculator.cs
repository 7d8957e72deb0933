/*
 * Computes the money amounts of an order for cart item groups: subtotal, coupon discount, redeemed
 * points, shipping, handling, tax and gift certificate reduction, built into OrderAmount values
 * through a fluent factory. CalculateNoGiftCertificate is the core step for one group, and
 * Calculate adds the gift certificate reduction on top of it. The list overload of Calculate
 * chains groups so each group's reduction respects what earlier groups already took from the
 * certificate. CalculatePackage splits one group into first and recurring amounts, and
 * CalculateForOrderEditing sums groups with coupon expiry ignored and then adds a fixed gift
 * amount. The class keeps no fields; calculators are created fresh inside each call.
 */
using System;
using System.Collections.Generic;
using Torvalio.Domain;
using Torvalio.Domain.Discounts;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Payments;
using Torvalio.Domain.Products;
using Torvalio.Domain.Shipping;
using Torvalio.Domain.Tax;
using Torvalio.Domain.Users;
using Torvalio.Shared.Utilities;

namespace Torvalio.Domain.Orders
{
    public class OrderCalculator
    {
        /// <summary>
        /// Gets the discount total of the cart item group, optionally ignoring coupon expiration.
        /// </summary>
        private decimal GetDiscount( 
            bool couponNeverExpired,
            CartItemGroup cartItemGroup, Coupon coupon, Customer customer,
            out IList<decimal> discountLine )
        {
            // The flag selects the discount rule: true skips the coupon expiry check. Within this
            // class only CalculateForOrderEditing passes true; every other path passes false.
            DiscountCalculator discountCalculator = new DiscountCalculator();

            if ( !couponNeverExpired)
            {
                return discountCalculator.GetDiscount( cartItemGroup, coupon, customer, out discountLine );
            }
            else
            {
                return discountCalculator.GetDiscountNoCouponExpiration( cartItemGroup, coupon, customer, out discountLine );        
            }

        }

        // without gift certificate usage
        private OrderAmount CalculateNoGiftCertificate(
            CheckoutDetails checkoutDetails,
            CartItemGroup cartItemGroup,
            Customer customer,
            bool couponNeverExpired )
        {
            // Read once so the subtotal, shipping and handling of this group all use the same
            // wholesale price tier.
            WholesaleStatus wholesaleStatus = customer.GetWholesaleStatus();

            decimal subtotal = cartItemGroup.GetSubtotal( wholesaleStatus );

            // Filled with the discount breakdown by the discount calculator and handed to the tax
            // calculator, so tax is worked out from discounted lines.
            IList<decimal> discountLine;
            decimal discount = GetDiscount( couponNeverExpired, cartItemGroup, checkoutDetails.Coupon, customer,
                out discountLine );

            decimal shippingCost;

            // exclude the promotion item
            IList<ICartItem> cartItems = new List<ICartItem>();
            foreach ( ICartItem cartItem in cartItemGroup.CartItems )
            {
                if ( !cartItem.IsPromotion )
                    cartItems.Add( cartItem );
            }
            // Subtotal and discount above use the full group, promotion items included, while
            // shipping, handling and tax below use this filtered copy. A group with one regular
            // item and one promotion item has both in its subtotal, but only the regular item is
            // shipped and taxed.
            CartItemGroup cleanCartItemGroup = new CartItemGroup( cartItems );

            // Zero shipping Cost for free shipping coupon
            if ( checkoutDetails.Coupon.DiscountType == Coupon.DiscountTypeEnum.FreeShipping )
                shippingCost = 0;
            else
                shippingCost = checkoutDetails.ShippingMethod.GetShippingCost( cleanCartItemGroup, wholesaleStatus, discount );

            // Handling is still charged when a free shipping coupon has zeroed the shipping cost,
            // because only the shipping branch checks the coupon type.
            decimal handlingFee = checkoutDetails.ShippingMethod.GetHandlingFee( cleanCartItemGroup, wholesaleStatus);

            TaxCalculator taxCalculator = new TaxCalculator();
            // Shipping and handling are passed in, so a zero shipping cost from a free shipping
            // coupon also reaches the tax calculation.
            decimal tax = taxCalculator.GetTax( cleanCartItemGroup,
                checkoutDetails, customer, discountLine, shippingCost, handlingFee );

            decimal pointDiscount = checkoutDetails.RedeemPrice;

            // No gift certificate value is set here; Calculate adds it in a second pass.
            return OrderAmount.GetFactory()
                .WithSubtotal( subtotal )
                .WithDiscount( discount )
                .WithPointDiscount( pointDiscount )
                .WithShippingCost( shippingCost )
                .WithHandlingFee( handlingFee )
                .WithTax( tax )
                .Create();
        }

        /// <summary>
        /// Calculates the tax of the CartItemGroups for Google Check Out.
        /// Checkout is a one item at a time scenario, and multiple group of items 
        /// cannot be checkout at the same time for google.  This is a special aggregate that 
        /// just calculates tax for Google Check Out.
        /// </summary>
        public decimal CalculateGoogleCheckoutTax(
            CheckoutDetails checkoutDetails,
            IList<CartItemGroup> cartItemGroups, 
            Customer customer,
            decimal shippingRate )
        {
            // Unlike CalculateNoGiftCertificate, promotion items are kept in each group, coupon
            // expiry is always enforced, and the caller's shippingRate is used for every group
            // instead of asking the shipping method. Only the tax of each group is summed.
            decimal tax = 0;
            foreach (CartItemGroup cartItemGroup in cartItemGroups)
            {
                WholesaleStatus wholesaleStatus = customer.GetWholesaleStatus();

                decimal subtotal = cartItemGroup.GetSubtotal( wholesaleStatus );

                IList<decimal> discountLine;
                decimal discount = GetDiscount( false, cartItemGroup, checkoutDetails.Coupon, customer,
                out discountLine );
                decimal handlingFee = checkoutDetails.ShippingMethod.GetHandlingFee( cartItemGroup, wholesaleStatus );

                TaxCalculator taxCalculator = new TaxCalculator();
                tax += taxCalculator.GetTax( cartItemGroup,
                    checkoutDetails, customer, discountLine, shippingRate, handlingFee );
            }
            return tax;
        }

        /// <summary>
        /// The grand algorithm that calculates order total in this calculator.
        /// </summary>
        public OrderAmount Calculate(
            CheckoutDetails checkoutDetails,
            CartItemGroup cartItemGroup,
            Customer customer,
            decimal reservedGiftAmount )
        {
            // Base amounts come first, because the gift certificate reduction is capped by the
            // total they add up to.
            OrderAmount orderAmount = CalculateNoGiftCertificate( checkoutDetails, cartItemGroup, customer, false );

            GiftCertificate giftCertificate = checkoutDetails.GiftCertificate;
            decimal reduction = giftCertificate.GetApplicableAmount(
                DataAccessContext.Configurations,
                cartItemGroup,
                orderAmount.Subtotal,
                orderAmount.Discount,
                orderAmount.PointDiscount,
                orderAmount.ShippingCost,
                orderAmount.HandlingFee,
                orderAmount.Tax,
                reservedGiftAmount );
            // Copies every base field into a new amount and adds the reduction as the gift
            // certificate value.
            return OrderAmount.GetFactory()
                .WithSubtotal( orderAmount.Subtotal )
                .WithDiscount( orderAmount.Discount )
                .WithPointDiscount( orderAmount.PointDiscount )
                .WithShippingCost( orderAmount.ShippingCost )
                .WithHandlingFee( orderAmount.HandlingFee )
                .WithTax( orderAmount.Tax )
                .WithGiftCertificate( reduction )
                .Create();
        }
   
        public OrderAmount Calculate(
            CheckoutDetails checkoutDetails,
            IList<CartItemGroup> cartItemGroups,
            Customer customer
             )
        {
            // The accumulated GiftCertificate value is passed as reservedGiftAmount, so each later
            // group can only use what the earlier groups left on the certificate. If RemainValue
            // is 50 and 30 is already reserved, a group whose total is 40 gets a reduction of 20.
            OrderAmount orderAmount = new OrderAmount();
            foreach ( CartItemGroup group in cartItemGroups )
            {
                orderAmount = orderAmount.Add( Calculate(
                    checkoutDetails, group, customer, orderAmount.GiftCertificate) );
            }
            return orderAmount;
        }

        /// <summary>
        /// Calculates the total amount of checkout details.
        /// </summary>
        public OrderAmountPackage CalculatePackage(
            CheckoutDetails checkoutDetails,
            CartItemGroup cartItemGroup,
            Customer customer )
        {
            // Passing 0 as the reserved amount means this single group may use the whole remaining
            // certificate value. For recurring groups GiftCertificate.GetApplicableAmount returns
            // 0, so no recurring amount here carries a reduction.
            OrderAmount orderAmount = Calculate( checkoutDetails, cartItemGroup, customer, 0 );
            OrderAmount firstOrderAmount;
            OrderAmount recurringOrderAmount;
            if ( cartItemGroup.IsRecurring )
            {
                // With a trial period, the amount just computed is treated as the first payment,
                // and the recurring amount is recomputed from the group priced at its regular
                // recurring price.
                if ( cartItemGroup.HasTrialPeriod )
                {
                    firstOrderAmount = orderAmount;
                    recurringOrderAmount =
                        Calculate( checkoutDetails, cartItemGroup.CreateRegularRecurringGroup(), customer, 0 );
                }
                else
                {
                    // Without a trial, the first payment is empty and the computed amount is the
                    // recurring one.
                    firstOrderAmount = new OrderAmount();
                    recurringOrderAmount = orderAmount;
                }
            }
            else
            {
                // A group that is not recurring has empty first and recurring amounts; only the
                // total is meaningful.
                firstOrderAmount = new OrderAmount();
                recurringOrderAmount = new OrderAmount();
            }

            // The constructor takes the recurring amount before the first amount, the reverse of
            // the local declarations above.
            return new OrderAmountPackage( orderAmount, recurringOrderAmount, firstOrderAmount );
        }

       public OrderAmount CalculateForOrderEditing(
            CheckoutDetails checkoutDetails,
            IList<CartItemGroup> cartItemGroups,
            Customer customer,
            decimal orderGiftCertificateAmount )
        {
            // Coupons are applied even if expired, and no reduction is worked out per group; the
            // given gift certificate amount is added once as an amount that carries only that
            // field.
            OrderAmount totalOrderAmount = new OrderAmount();
            foreach ( CartItemGroup group in cartItemGroups )
            {
                totalOrderAmount = totalOrderAmount.Add(
                    CalculateNoGiftCertificate( checkoutDetails, group, customer, true ) );
            }

            OrderAmount giftCertificateAmount = OrderAmount.GetFactory()
                .WithGiftCertificate( orderGiftCertificateAmount )
                .Create();
            
            return totalOrderAmount.Add(giftCertificateAmount);
        }

        /// <summary>
        /// Gets the total shopping cart amount before checkout, less the pre-checkout discount.
        /// </summary>
        public decimal GetShoppingCartTotal(
            Customer customer,
            IList<CartItemGroup> cartItemGroups,
            Coupon coupon )
        {
            // Uses the overload that takes configurations, and unit shopping cart prices times
            // quantity rather than GetSubtotal. Items at 10 with quantity 3 and at 5 with quantity
            // 2 give 40 before the discount is subtracted.
            WholesaleStatus wholesaleStatus = customer.GetWholesaleStatus( DataAccessContext.Configurations );

            decimal subTotal = 0;
            foreach ( CartItemGroup cartItemGroup in cartItemGroups )
            {
                foreach ( ICartItem item in cartItemGroup.CartItems )
                {
                    subTotal += item.GetShoppingCartUnitPrice( wholesaleStatus ) * item.Quantity;
                }
            }
            return subTotal - GetPreCheckoutDiscount( customer, cartItemGroups, coupon );

        }

        /// <summary>
        /// Gets the total discount amount before checkout.
        /// </summary>
        public decimal GetPreCheckoutDiscount(
            Customer customer, 
            IList<CartItemGroup> cartItemGroups,
            Coupon coupon)
        {
        	// Coupon expiry is enforced here, and the discount breakdown of each group is
        	// discarded; only the summed discount is returned.
        	DiscountCalculator discountCalculator = new DiscountCalculator();
        	IList<decimal> discountLine;
        	decimal discount = 0;
            foreach ( CartItemGroup cartItemGroup in cartItemGroups )
            {
                discount += discountCalculator.GetDiscount( cartItemGroup, coupon, customer, out discountLine);
            }
            return discount;
        }

        public decimal GetShippingCost(ShippingMethod shippingMethod, IList<CartItemGroup> cartItemGroups, WholesaleStatus wholesaleStatus, decimal discount )
        {
            // The same discount value is passed to the shipping method for every group, and no
            // free shipping coupon is checked here.
            decimal shippingCost = 0;
            foreach ( CartItemGroup cartItemGroup in cartItemGroups )
            {
                //Add Shipping PRice for each cartItemGroup but ignore PromotionItem
                IList<ICartItem> cartItems = new List<ICartItem>();
                foreach ( ICartItem cartItem in cartItemGroup.CartItems )
                {
                    if ( !cartItem.IsPromotion )
                        cartItems.Add( cartItem );
                }
                CartItemGroup cleanCartItemGroup = new CartItemGroup( cartItems );

                // Promotion items are removed before pricing, as in CalculateNoGiftCertificate.
                shippingCost += shippingMethod.GetShippingCost( cleanCartItemGroup, wholesaleStatus, discount );
            }
            return shippingCost;
        }

        public decimal GetHandlingFee( ShippingMethod shippingMethod, IList<CartItemGroup> cartItemGroups, WholesaleStatus wholesaleStatus )
        {
            // Handling is computed on each full group, promotion items included.
            decimal handlingFee = 0;
            foreach ( CartItemGroup cartItemGroup in cartItemGroups )
            {
                //Add Handling Fee for each cartItemGroup
                handlingFee += shippingMethod.GetHandlingFee( cartItemGroup, wholesaleStatus );
            }
            return handlingFee;
        }

        public int ConvertPriceToRewardPoint(decimal price, decimal pointValue)
        {
            // Rounds up, so a partial point costs a whole point: price 10.5 with pointValue 2
            // gives 5.25 and returns 6. A pointValue of zero makes the decimal division throw
            // DivideByZeroException.
            decimal pointAmount = price / pointValue;
            return ConvertUtilities.ToInt32( Math.Ceiling( pointAmount ) );
        }

        public int GetPointFromPrice(decimal price, decimal rewardPoints)
        {
            // Rounds down, so only whole earned points count: price 25 with rewardPoints 0.1 gives
            // 2.5 and returns 2.
            decimal pointAmount = price * rewardPoints;
            return ConvertUtilities.ToInt32( Math.Floor( pointAmount ) );
        }
    }
}
