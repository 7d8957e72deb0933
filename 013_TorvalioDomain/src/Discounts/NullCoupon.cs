/*
 * Null-object coupon: one shared instance that reports IsNull, fails validation as InvalidCode and
 * gives a zero discount.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

using Torvalio.Base.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Users;
using Torvalio.Domain.Products;

namespace Torvalio.Domain.Discounts
{
    public class NullCoupon : Coupon
    {
        private static Coupon _instance = new NullCoupon();

        public static Coupon Instance
        {
            get
            {
                return _instance;
            }
        }

        public override bool IsNull
        {
            get
            {
                return true;
            }
        }

        public override ValidationStatus Validate( CartItemGroup cartItemGroup, Customer customer )
        {
            return ValidationStatus.InvalidCode;
        }

        public override decimal GetDiscount( CartItemGroup cartItems, Customer customer, out IList<decimal> discountLines )
        {
            // Still emits one zero per cart item, so DiscountCalculator's index-wise addition with
            // the quantity-discount lines has a matching entry for every item.
            discountLines = new List<decimal>();
            for( int i = 0; i < cartItems.CartItems.Count; i++ )
                discountLines.Add( 0 );

            return 0;
        }
    }
}
