/*
 * Combines the quantity discount and the coupon discount for a cart group into one rounded total
 * plus a per-item breakdown. Both methods read the customer's wholesale status and ask
 * QuantityDiscountCalculator and the coupon for their totals and line lists. They round only the
 * summed total and add the two line lists item by item.
 */
using System.Collections.Generic;

using Torvalio.Domain.Orders;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Users;

namespace Torvalio.Domain.Discounts
{
    public class DiscountCalculator
    {
        QuantityDiscountCalculator _quantityDiscountCalculator;

        public DiscountCalculator()
        {
            _quantityDiscountCalculator = new QuantityDiscountCalculator();
        }

        /// <summary>
        /// Adds by index over list1's length, so list2 needs at least as many entries; the shown
        /// calculators give one entry per cart item. Example: [2, 0] and [1, 3] give [3, 3].
        /// </summary>
        private IList<decimal> ListAdd( IList<decimal> list1, IList<decimal> list2 )
        {
            IList<decimal> list = new List<decimal>();
            for( int i = 0; i < list1.Count; i++ )
            {
                list.Add( list1[i] + list2[i] );
            }
            return list;
        }

        public decimal GetDiscount( CartItemGroup cartItemGroup, Coupon coupon, Customer customer, out IList<decimal> discountLines )
        {
            WholesaleStatus wholesaleStatus = customer.GetWholesaleStatus( DataAccessContext.Configurations );
            IList<decimal> lineQDiscount;
            IList<decimal> lineCDiscount;
            // Rounding is applied after the two totals are summed, while the line values stay
            // unrounded, so the lines need not add up exactly to the returned total.
            decimal amount = Currency.RoundAmount( _quantityDiscountCalculator.GetDiscount( cartItemGroup, wholesaleStatus, out lineQDiscount ) +
                coupon.GetDiscount( cartItemGroup, customer, out lineCDiscount ) );
            discountLines = ListAdd( lineQDiscount, lineCDiscount );

            return amount;
        }

        /// <summary>
        /// Same steps as GetDiscount, except the coupon side calls GetDiscountNoExpiration.
        /// </summary>
        public decimal GetDiscountNoCouponExpiration( CartItemGroup cartItemGroup, Coupon coupon, Customer customer, out IList<decimal> discountLines )
        {
            WholesaleStatus wholesaleStatus = customer.GetWholesaleStatus( DataAccessContext.Configurations );

            IList<decimal> lineQDiscount;
            IList<decimal> lineCDiscount;

            decimal amount = Currency.RoundAmount( _quantityDiscountCalculator.GetDiscount( cartItemGroup, wholesaleStatus, out lineQDiscount ) +
                coupon.GetDiscountNoExpiration( cartItemGroup, customer, out lineCDiscount ) );

            discountLines = ListAdd( lineQDiscount, lineCDiscount );

            return amount;
        }
    }
}
