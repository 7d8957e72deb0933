/*
 * Records a coupon ID, a customer user name and a current quantity for that pair, and compares the
 * quantity with the coupon's expiration quantity.
 */
using System;
using System.Xml.Serialization;

using Torvalio.Base.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Users;
using Torvalio.Domain.Products;

namespace Torvalio.Domain.Discounts
{
    public class CouponCustomer : ICloneable
    {

        private string _couponID = string.Empty;
        private string _customerUserName = string.Empty;
        private int _currentQuantity = 0;

        public string CouponID
        {
            get { return _couponID; }
            set { _couponID = value; }
        }

        public string CustomerUserName
        {
            get { return _customerUserName; }
            set { _customerUserName = value; }
        }

        public int CurrentQuantity
        {
            get { return _currentQuantity; }
            set { _currentQuantity = value; }
        }

        public Boolean isExpired()
        {
            // Fetches the coupon again on every call, by _couponID.
            Coupon coupon = DataAccessContext.CouponRepository.GetOne( _couponID );

            // Expired once the count reaches the limit: a current quantity of 3 against an
            // ExpirationQuantity of 3 gives true, and 2 gives false.
            if ( _currentQuantity >= coupon.ExpirationQuantity )
                return true;
            else
                return false;
        }

        public object Clone()
        {
            // The fields are strings and an int, so the memberwise copy stands alone.
            CouponCustomer newCouponCustomer = ( CouponCustomer )MemberwiseClone();
            return newCouponCustomer;
        }
    }
}
