/*
 * Answers Google Checkout merchant-calculation callbacks for coupon and gift certificate codes,
 * shipping rates and tax. Every handler reads the session ticket from the order's private data and
 * loads the checkout details and cart stored by GoogleCheckoutRequestHelper. It then prices them
 * with OrderCalculator and the promotion shipping code, using null customer and wholesale values.
 * Accepted codes and the shipping address are written into the stored checkout details, so later
 * callbacks on the same session see them. The instance also remembers the last shipping name
 * passed to GetShippingResult, which the free-shipping coupon discount reuses.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Web;
using System.Xml;
using System.Web.SessionState;

using GCheckout.MerchantCalculation;
using GCheckout.Util;

using Torvalio;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Shipping;
using Torvalio.Domain.Discounts;
using Torvalio.Domain.Users;
using Torvalio.Domain.Payments.SessionState;
using Torvalio.Base.Domain;
using Torvalio.Deluxe.Domain.Orders;
using Order = GCheckout.MerchantCalculation.Order;

namespace Torvalio.Domain.Payments.Google
{
    public class TorvalioCallBackRules : CallbackRules
    {
        /// <summary>
        /// Set only by GetShippingResult; GetCouponDiscount prices this name for free-shipping
        /// coupons, so it depends on a shipping callback having run on this instance first.
        /// </summary>
        string _shippingName;

        private string ShippingName
        {
            get
            {
                return _shippingName;
            }
            set
            {
                _shippingName = value;
            }
        }

        /// <summary>
        /// The ticket is read case-insensitively from the private data node named by
        /// PaymentOption.GoogleCheckoutSessionTicketName, which AddShoppingCartSession wrote.
        /// </summary>
        private SessionState.Session GetSession( Order thisOrder )
        {
            // Find merchant private data node
            string sessionTicket = FindElement( thisOrder.MerchantPrivateDataNodes, PaymentOption.GoogleCheckoutSessionTicketName );
            return SessionState.SessionPool.GetSession( sessionTicket );
        }

        /// <summary>
        /// Find the checkout details in session pool based on the session id name. 
        /// This is added because GCheckout does not save the customParameters to session.
        /// </summary>
        private CheckoutDetails GetCheckoutDetails( Order thisOrder )
        {
            Session session = GetSession( thisOrder );

            return (CheckoutDetails)session[GoogleCheckoutPaymentMethod.CheckoutDetailsSessionName];
        }

        private Cart GetCart( Order thisOrder )
        {
            Session session = GetSession( thisOrder );

            return (Cart)session[GoogleCheckoutPaymentMethod.CartSessionName];
        }

        /// <summary>
        /// The first node whose name matches, ignoring case, wins; when none matches the result is
        /// String.Empty rather than null.
        /// </summary>
        public string FindElement( XmlNode[] nodes, string elementName )
        {
            foreach( XmlNode node in nodes )
            {
                if( String.Compare( node.Name, elementName, true ) == 0 )
                {
                    return node.InnerText;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// True only when the details already hold a coupon with a different ID, so sending the
        /// same code again is not treated as a second coupon.
        /// </summary>
        private bool CouponExisted( Order thisOrder, string merchantCode )
        {
            return !String.IsNullOrEmpty( GetCheckoutDetails( thisOrder ).Coupon.CouponID ) &&
                GetCheckoutDetails( thisOrder ).Coupon.CouponID != merchantCode;
        }
        
        private bool GiftCertificateExisted( Order thisOrder, string merchantCode )
        {
            // Same rule as CouponExisted: only a different, already applied certificate code
            // blocks this one.
            string code = GetCheckoutDetails( thisOrder ).GiftCertificate.GiftCertificateCode;
            return !String.IsNullOrEmpty( code ) &&
                code != merchantCode;
        }

        private MerchantCodeResult CreateValidResult( MerchantCodeType type, decimal amount )
        {
            MerchantCodeResult result = new MerchantCodeResult();
            result.Type = type;
            result.Valid = true;
            result.Amount = amount;

            return result;
        }

        /// <summary>
        /// Invalid results always carry a zero amount, with the reason in Message.
        /// </summary>
        private MerchantCodeResult CreateInvalidResult( MerchantCodeType type, string errorMessage )
        {
            MerchantCodeResult result = new MerchantCodeResult();
            result.Type = type;
            result.Valid = false;
            result.Amount = 0;
            result.Message = errorMessage;

            return result;
        }
        
        private MerchantCodeResult CreateInvalidCouponResult( string errorMessage )
        {
            return this.CreateInvalidResult( MerchantCodeType.Coupon, errorMessage );
        }

        private MerchantCodeResult CreateInvalidGiftCertificateResult( string errorMessage )
        {
            return this.CreateInvalidResult( MerchantCodeType.GiftCertificate, errorMessage );
        }

        /// <summary>
        /// Checked before IsGiftCertificate in GetMerchantCodeResult, so a code found in both
        /// repositories is handled as a coupon.
        /// </summary>
        private bool IsCouponCode( string merchantCode )
        {
            Coupon coupon = DataAccessContext.CouponRepository.GetOne( merchantCode );

            return !coupon.IsNull;
        }

        private bool IsGiftCertificate( string merchantCode )
        {
            GiftCertificate giftCertificate = DataAccessContext.GiftCertificateRepository.GetOne( merchantCode );
            return !giftCertificate.IsNull;
        }

        private bool IsCouponExpired( string merchantCode )
        {
            Coupon coupon = DataAccessContext.CouponRepository.GetOne( merchantCode );

            // Any status other than NotExpired counts as expired.
            return !( coupon.ExpirationStatus == Coupon.ExpirationStatusEnum.NotExpired );
        }

        /// <summary>
        /// Google's anonymous address only supplies city, region, postal code and country, so only
        /// these fields are set, with the region used as the state.
        /// </summary>
        private ShippingAddress ConvertToAddress( AnonymousAddress address )
        {
            return Address.GetFactory()
                .WithCity( address.City )
                .WithState( address.Region )
                .WithZip( address.PostalCode )
                .WithCountry( address.CountryCode )
                .CreateShippingAddress( false );
        }

        /// <summary>
        /// Full order amount from the calculator plus promotion shipping and tax;
        /// CreateGiftCertificateResult uses its GiftCertificate part as the certificate's amount.
        /// </summary>
        private OrderAmount GetOrderAmount( Order thisOrder )
        {
            CheckoutDetails checkoutDetails = GetCheckoutDetails( thisOrder );
            Cart cart = GetCart( thisOrder );

            OrderCalculator orderCalculator = new OrderCalculator();
            return orderCalculator.Calculate( checkoutDetails, cart.SeparateCartItemGroups(), Customer.Null ).Add(
                CartItemPromotion.CalculatePromotionShippingAndTax( checkoutDetails, cart.SeparateCartItemGroups(), Customer.Null ) );
        }

        private decimal GetCouponDiscount( Order thisOrder )
        {
            CheckoutDetails checkoutDetails = GetCheckoutDetails( thisOrder );
            Cart cart = GetCart( thisOrder );
            IList<decimal> cartProductDiscount;

            decimal couponDiscount = 0.00M;

            // A free-shipping coupon is worth the shipping rate of the remembered method name,
            // priced by GetShippingResult with a null address.
            if ( checkoutDetails.Coupon.DiscountType == Coupon.DiscountTypeEnum.FreeShipping )
            {
                couponDiscount = this.GetShippingResult( this.ShippingName, thisOrder, null ).ShippingRate;
            }
            else
            {
                // Other coupon types use the coupon's own discount over all cart items; the
                // per-product breakdown returned in cartProductDiscount is not used.
                couponDiscount = checkoutDetails.Coupon.GetDiscount( cart.GetAllCartItems(), Customer.Null, out cartProductDiscount );
            }

            return couponDiscount;
        }

        /// <summary>
        /// Checks run in order: duplicate coupon, then expiry. Only then is the coupon stored on
        /// the checkout details, which must happen before GetCouponDiscount because that method
        /// reads the coupon from those details.
        /// </summary>
        private MerchantCodeResult CreateCouponResult( Order thisOrder, string merchantCode )
        {
            if ( CouponExisted( thisOrder, merchantCode ) )
            {
                return CreateInvalidCouponResult( "Only one coupon can be applied for this order." );
            }
            else if ( IsCouponExpired( merchantCode ) )
            {
                return CreateInvalidCouponResult( "This coupon has expired." );
            }
            else
            {
                GetCheckoutDetails( thisOrder ).Coupon = DataAccessContext.CouponRepository.GetOne( merchantCode );
                return this.CreateValidResult( MerchantCodeType.Coupon, GetCouponDiscount( thisOrder ) );
            }
        }

        /// <summary>
        /// The duplicate check comes before Verify, and Verify's message is passed through as is.
        /// The certificate is stored before GetOrderAmount so that the amount includes it.
        /// </summary>
        private MerchantCodeResult CreateGiftCertificateResult( Order thisOrder, string merchantCode )
        {
            string errorMessage;
            GiftCertificate giftCertificate = DataAccessContext.GiftCertificateRepository.GetOne( merchantCode );

            if ( GiftCertificateExisted( thisOrder, merchantCode ) )
            {
                return CreateInvalidGiftCertificateResult( "Only one gift certificate can be applied for this order." );
            }
            else if ( !giftCertificate.Verify( out errorMessage ) )
            {
                return CreateInvalidGiftCertificateResult( errorMessage );
            }
            else
            {
                GetCheckoutDetails( thisOrder ).GiftCertificate = DataAccessContext.GiftCertificateRepository.GetOne( merchantCode );
                return this.CreateValidResult( MerchantCodeType.GiftCertificate, GetOrderAmount( thisOrder ).GiftCertificate );
            }
        }

        /// <summary>
        /// Dispatches on what the code is found to be: coupon first, then gift certificate,
        /// otherwise an Undefined invalid result.
        /// </summary>
        public override MerchantCodeResult GetMerchantCodeResult( Order thisOrder, AnonymousAddress address, string merchantCode )
        {
            Log.Debug( "use GetMerchantCodeResult" );
            MerchantCodeResult result;

            if ( IsCouponCode( merchantCode ) )
            {
                result = CreateCouponResult( thisOrder, merchantCode );
            }
            else if ( IsGiftCertificate( merchantCode ) )
            {
                result = CreateGiftCertificateResult( thisOrder, merchantCode );
            }
            else
            {
                result = this.CreateInvalidResult( MerchantCodeType.Undefined, "This code is not a valid coupon or gift certificate code" );
            }

            return result;
        }

        /// <summary>
        /// Always reports the method as shippable. The option is looked up by name with
        /// Culture.Null, and its rate is the non-real-time cost over all cart items plus promotion
        /// shipping, both with null wholesale status and zero.
        /// </summary>
        public override ShippingResult GetShippingResult( string ShipMethodName, Order thisOrder, AnonymousAddress address )
        {
            Log.Debug( "use GetShippingResult" );
            ShippingResult result = new ShippingResult();
            result.Shippable = true;

            // Remembered so that a later free-shipping coupon discount can price the same method.
            ShippingName = ShipMethodName;

            ShippingOption shippingOption = DataAccessContext.ShippingOptionRepository.GetOne( 
                Culture.Null,
                DataAccessContext.ShippingOptionRepository.GetIDFromName( ShipMethodName ) );

            CartItemGroup cartItemGroup = GetCart( thisOrder ).GetAllCartItems();

            ShippingMethod shippingMethod = shippingOption.CreateNonRealTimeShippingMethod();

            result.ShippingRate = shippingMethod.GetShippingCost( cartItemGroup, WholesaleStatus.Null, 0 )
                + CartItemPromotion.GetShippingCostFromPromotion(
                shippingMethod,
                cartItemGroup,
                WholesaleStatus.Null, decimal.Zero );

            return result;
        }

        /// <summary>
        /// Returns CalculateGoogleCheckoutTax for the stored details and cart, using the shipping
        /// rate supplied by Google.
        /// </summary>
        public override decimal GetTaxResult( Order thisOrder, AnonymousAddress address, decimal shippingRate )
        {
            Log.Debug( "use GetTaxResult" );
            string subtotal = FindElement( thisOrder.MerchantPrivateDataNodes, "subtotal" );
            string totalLineItemTaxes = FindElement( thisOrder.MerchantPrivateDataNodes, "totalLineItemTaxes" );

            CheckoutDetails checkoutDetails = GetCheckoutDetails( thisOrder );
            // This changes the details held in the pooled session, so later callbacks for this
            // order also see Google's address.
            checkoutDetails.ShippingAddress = ConvertToAddress( address );

            Cart cart = GetCart( thisOrder );

            OrderCalculator orderCalculator = new OrderCalculator();
            OrderAmount orderAmount = orderCalculator.Calculate( checkoutDetails, cart.SeparateCartItemGroups(), Customer.Null ).Add( 
                CartItemPromotion.CalculatePromotionShippingAndTax( checkoutDetails, cart.SeparateCartItemGroups(), Customer.Null ) );

            decimal amount = orderCalculator.CalculateGoogleCheckoutTax(
                checkoutDetails, cart.SeparateCartItemGroups(), Customer.Null, shippingRate );

            Log.Debug( "GetTaxResult - Tax amount = " + amount );

            return amount;
        }
    }
}
