/*
 * Gift certificate data plus the rule for how much of it may be applied to one cart item group.
 * GetApplicableAmount works out the group's payable total, optionally without tax, shipping and
 * handling per the GiftRedeemProductOnly setting. It floors that total at zero, rounds it, and
 * caps it at RemainValue less the amount already reserved by earlier groups. Null returns a shared
 * NullGiftCertificate with IsNull true that applies nothing. Verify turns ExpireStatus into an
 * error message.
 */
using System;
using Torvalio;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Products;
using Torvalio.Shared.Utilities;

namespace Torvalio.Domain.Payments
{
    public class GiftCertificate
    {
        public enum ExpirationStatus
        {
            NotExpired,
            Expired,
            NoValue,
            NotActive,
            UnknownType
        }

        /// <summary>
        /// Returns the same shared null-object instance on every read.
        /// </summary>
        public static GiftCertificate Null
        {
            get { return NullGiftCertificate.Instance; }
        }
        public virtual bool IsNull
        {
            get { return false; }
        }

        private decimal GetTotalWithoutGiftCertificate(
            Torvalio.Domain.Configurations.ConfigurationCollection configurations,
            decimal subtotal, decimal discount, decimal pointDiscount, decimal shippingCost, decimal handlingFee, decimal tax )
        {
            // With subtotal 100, discount 10, point discount 5, tax 8, shipping 12 and handling 2,
            // product-only redemption gives 85 and full redemption gives 107. A negative result is
            // raised to 0 before rounding by Currency.RoundAmount.
            decimal amount = subtotal - discount - pointDiscount;
            if ( !configurations.GetBoolValue( "GiftRedeemProductOnly" ) )
            {
                amount += tax + shippingCost + handlingFee;
            }
            if ( amount < 0 )
                amount = 0;
            return Currency.RoundAmount( amount );
        }

        private string _giftCertificateCode        = string.Empty;
        private string _productID                  = "0";
        private string _orderItemID                = "0";                
        private decimal _giftValue                 = 0;
        private decimal _remainValue               = 0;
        private string _urlParameter               = string.Empty;       
        private string _recipient                  = string.Empty;
        private string _personalNote               = string.Empty;
        private bool _isExpirable                  = false;
        private DateTime _expireDate               = DateTime.Today;
        private bool _needPhysical                 = false;
        private bool _isActive                     = true;

        /// <summary>
        /// Starts as UnknownType, so a new certificate fails Verify until its status is set to
        /// NotExpired.
        /// </summary>
        private ExpirationStatus _expireStatus     = ExpirationStatus.UnknownType;

        public GiftCertificate() {}

        public string GiftCertificateCode
        {
            get { return _giftCertificateCode; }
            set { _giftCertificateCode = value; }
        }

        public string ProductID
        {
            get { return _productID; }
            set { _productID = value; } 
        }
        
        public string OrderItemID
        {
            get { return _orderItemID; }
            set { _orderItemID = value; } 
        }
                
        public decimal GiftValue
        {
            get { return _giftValue; }
            set { _giftValue = value; }
        }

        public decimal RemainValue
        {
            get { return _remainValue; }
            set { _remainValue = value; }
        }

        public string UrlParameter
        {
            get { return _urlParameter; }
            set { _urlParameter = value; }
        }

        public string Recipient
        {
            get { return _recipient; }
            set { _recipient = value; }
        }

        public string PersonalNote
        {
            get { return _personalNote; }
            set { _personalNote = value; }
        }

        public bool IsExpirable
        {
            get { return _isExpirable; }
            set { _isExpirable = value; }
        }

        public DateTime ExpireDate
        {
            get { return _expireDate; }
            set { _expireDate = value; }
        }

        public bool NeedPhysical
        {
            get { return _needPhysical; }
            set { _needPhysical = value; }
        }

        public bool IsActive
        {
            get { return _isActive; }
            set { _isActive = value; }
        }

        public ExpirationStatus ExpireStatus
        {
            get { return _expireStatus; }
            set { _expireStatus = value; }
        }

        public virtual decimal GetApplicableAmount(
            Torvalio.Domain.Configurations.ConfigurationCollection configurations,
            CartItemGroup cartItemGroup, 
            decimal subtotal, decimal discount, decimal pointDiscount, 
            decimal shippingCost, decimal handlingFee, decimal tax,
            decimal reservedGiftAmount)
        {
            // Recurring groups never receive a reduction, whatever value is left on the
            // certificate.
            if ( cartItemGroup.IsRecurring )
                return 0;

            decimal amount = GetTotalWithoutGiftCertificate( 
                 configurations,
                subtotal, discount, pointDiscount, shippingCost, handlingFee, tax );
            // The value left after earlier groups is the cap. With RemainValue 50 and 20 reserved,
            // a total of 45 gets 30 and a total of 25 gets 25.
            decimal remain = RemainValue - reservedGiftAmount;

            if ( amount > remain )
            {
                return remain;
            }
            else
            {
                return amount;
            }
        }

        public bool Verify( out string errorMessage )
        {
            errorMessage = string.Empty;
            // Every status except NotExpired fails, and UnknownType falls to the default message.
            if ( ExpireStatus != ExpirationStatus.NotExpired )
            {
                switch ( ExpireStatus )
                {
                    case ExpirationStatus.Expired:
                        errorMessage = "Gift Certificate has been expired";
                        break;
                    case ExpirationStatus.NoValue:
                        errorMessage = "Gift Certificate does not have value";
                        break;
                    case ExpirationStatus.NotActive:
                        errorMessage = "Gift Certificate is not active";
                        break;
                    default:
                        errorMessage = "Invalid Gift Certificate Code";
                        break;
                }
                return false;
            }

            return true;
        }

        public Object Clone()
        {
            // A shallow copy; every field is a value type, an enum or a string, so the copy can be
            // changed without affecting the original.
            GiftCertificate clonedItem = ( GiftCertificate )this.MemberwiseClone();
            return clonedItem;
        }

        public CartItemGiftDetails CreateCartItemGiftDetails()
        {
            // Only the recipient, note, physical flag and gift value are carried into the cart
            // item gift details.
            CartItemGiftDetails giftDetails = new CartItemGiftDetails(
                Recipient, PersonalNote, NeedPhysical, GiftValue );

            return giftDetails;
        }
    }
}
