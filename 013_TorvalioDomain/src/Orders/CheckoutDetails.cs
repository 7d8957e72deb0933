/*
 * Collects a buyer's checkout choices and turns them into an Order. These choices are addresses,
 * email and comment text, coupon, gift certificate, shipping and payment selections, card data,
 * tax exemption and point redemption. CreateOrder and CreateOrderAnonymous set the customer,
 * billing and store fields on a new Order, then pass it to PopulateOrder. PopulateOrder copies the
 * remaining checkout state and reads configuration for the initial status, base currency and point
 * rules, then applies the supplied OrderAmount last. The Set methods only assign the matching
 * properties. Clear resets most of the state, and the constructor relies on it for the starting
 * values.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using Torvalio;
using Torvalio.Base.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Payments;
using Torvalio.Domain;
using Torvalio.Domain.Shipping;
using Torvalio.Domain.Discounts;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Users;
using Torvalio.Shared.Utilities;

namespace Torvalio.Domain.Orders
{
    public class CheckoutDetails
    {
        /// <summary>
        /// Store all the Parameters from PayPalProExpress in Else where.
        /// To call it , request CustomParameters[CheckoutDetails.PayPalProExpress_TokenID]
        /// </summary>
        public const string PayPalProExpress_TokenID = "PayPalProExpressTokenID";
        /// <summary>
        /// Key for the PayPal payer ID inside CustomParameters, used alongside
        /// PayPalProExpress_TokenID.
        /// </summary>
        public const string PayPalProExpress_PayerID = "PayPalProExpressPayerID";

        public const string CardIssue = "CardIssue";
        public const string CardStart = "CardStart";
        
        private Address _billingAddress;
        private ShippingAddress _shippingAddress;
        private string _email;
        private string _customerComments;
        private bool _showShippingAddress;
        private string _creditCardType;
        private string _crediCardNumber;
        private string _cvv2;
        private int _expirationMonth;
        private int _expirationYear;
        private string _giftRegistryID;
        /// <summary>
        /// Created once in the constructor and afterwards only emptied by Clear, never replaced, so
        /// a reference taken from CustomParameters keeps pointing at the live dictionary.
        /// </summary>
        private Dictionary<string, object> _customParameters;
        private string _paymentToken;
        private bool _isTaxExempt;
        private string _taxExemptID;
        private string _taxExemptCountry;
        private string _taxExemptState;
        private string _storeID;
        private decimal _redeemPrice;
        private int _redeemPoint;
        private string _estimatedShippingSelect;

        /// <summary>
        /// These fields start as the types' Null instances rather than null. PopulateOrder reads
        /// members such as Coupon.CouponID, ShippingMethod.Name and
        /// GiftCertificate.GiftCertificateCode without null checks, so callers must assign Null
        /// instances rather than null through the setters.
        /// </summary>
        private Coupon _coupon = Coupon.Null;
        private ShippingMethod _shippingMethod = ShippingMethod.Null;
        private GiftCertificate _giftCertificate = GiftCertificate.Null;
        private PaymentMethod _paymentMethod = PaymentMethod.Null;
        private PaymentOption _paymentOption = PaymentOption.Null;
        /// <summary>
        /// Only a getter exposes this map, and Clear does not empty it, so its entries survive a
        /// reset.
        /// </summary>
        private NameValueCollection _cartItemIDToGiftRegistryIDMap = new NameValueCollection();
        private bool _isCreatedByAdmin = false;

        public CheckoutDetails()
        {
            // The dictionary must exist before Clear runs, because Clear empties it instead of
            // creating it. Clear then replaces both addresses and sets the remaining defaults,
            // including ShowShippingAddress = true.
            _customParameters = new Dictionary<string, object>();
            _billingAddress = new Address();
            _shippingAddress = new ShippingAddress();

            Clear();
        }

        public string Email
        {
            get { return _email; }
            set { _email = value; }
        }

        public string CustomerComments
        {
            get { return _customerComments; }
            set { _customerComments = value; }
        }

        public Coupon Coupon
        {
            get { return _coupon; }
            set { _coupon = value; }
        }

        public decimal RedeemPrice
        {
            get { return _redeemPrice; }
            set { _redeemPrice = value; }
        }

        public int RedeemPoint
        {
            get { return _redeemPoint; }
            set { _redeemPoint = value; }
        }
        public ShippingMethod ShippingMethod
        {
            get { return _shippingMethod; }
            set { _shippingMethod = value; }
        }

        public bool ShowShippingAddress
        {
            get { return _showShippingAddress; }
            set { _showShippingAddress = value; }
        }

        public GiftCertificate GiftCertificate
        {
            get { return _giftCertificate; }
            set { _giftCertificate = value; }
        }

        public string CreditCardType
        {
            get { return _creditCardType; }
            set { _creditCardType = value; }
        }

        public string CreditCardNumber
        {
            get { return _crediCardNumber; }
            set { _crediCardNumber = value; }
        }

        public string Cvv2
        {
            get { return _cvv2; }
            set { _cvv2 = value; }
        }

        public int ExpirationMonth
        {
            get { return _expirationMonth; }
            set { _expirationMonth = value; }
        }

        public int ExpirationYear
        {
            get { return _expirationYear; }
            set { _expirationYear = value; }
        }

        public string GiftRegistryID
        {
            get { return _giftRegistryID; }
            set { _giftRegistryID = value; }
        }

        public NameValueCollection CartItemIDToGiftRegistryIDMap
        {
            get { return _cartItemIDToGiftRegistryIDMap; }
        }

        public PaymentOption PaymentOption
        {
            get { return _paymentOption; }
            set { _paymentOption = value; }
        }

        public PaymentMethod PaymentMethod
        {
            get { return _paymentMethod; }
            set { _paymentMethod = value; }
        }

        /// <summary>
        /// Store PaypPalParam here to get Token ID and Payer ID Here
        /// For the Parameters name Please refer to CheckoutDetails.PayPalProExpress_TokenID & CheckoutDetails.PayPalProExpress_PayerID
        /// </summary>
        public Dictionary<string, object> CustomParameters
        {
            get { return _customParameters; }
        }

        public Address BillingAddress
        {
            get { return _billingAddress; }
            set { _billingAddress = value; }
        }

        public ShippingAddress ShippingAddress
        {
            get { return _shippingAddress; }
            set { _shippingAddress = value; }
        }

        public string PaymentToken
        {
            get { return _paymentToken; }
            set { _paymentToken = value; }
        }

        public bool IsTaxExempt
        {
            get { return _isTaxExempt; }
            set { _isTaxExempt = value; }
        }

        public string TaxExemptID
        {
            get { return _taxExemptID; }
            set { _taxExemptID = value; }
        }

        public string TaxExemptCountry
        {
            get { return _taxExemptCountry; }
            set { _taxExemptCountry = value; }
        }

        public string TaxExemptState
        {
            get { return _taxExemptState; }
            set { _taxExemptState = value; }
        }

        public bool IsCreatedByAdmin
        {
            get { return _isCreatedByAdmin; }
            set { _isCreatedByAdmin = value; }
        }

        public string StoreID
        {
            get { return _storeID; }
            set { _storeID = value; }
        }

        public string EstimatedShippingSelect
        {
            get { return _estimatedShippingSelect; }
            set { _estimatedShippingSelect = value; }
        }

        /// <summary>
        /// Also sets ShowShippingAddress back to true and the expiry month and year to 0. Email,
        /// Coupon, GiftCertificate, PaymentOption, RedeemPrice, RedeemPoint, StoreID,
        /// EstimatedShippingSelect and the cart-item-to-registry map keep their current values.
        /// </summary>
        public void Clear()
        {
            // resets properties to default values
            _billingAddress = new Address();
            _shippingAddress = new ShippingAddress();
            _showShippingAddress = true;
            _shippingMethod = ShippingMethod.Null;
            _customerComments = String.Empty;
            _creditCardType = String.Empty;
            _crediCardNumber = String.Empty;
            _cvv2 = String.Empty;
            _expirationMonth = 0;
            _expirationYear = 0;
            _giftRegistryID = String.Empty;
            _paymentMethod = PaymentMethod.Null;
            _customParameters.Clear();
            _paymentToken = String.Empty;
            _isTaxExempt = false;
            _taxExemptID = String.Empty;
            _taxExemptCountry = String.Empty;
            _taxExemptState = String.Empty;
            _isCreatedByAdmin = false;
        }

        /// <summary>
        /// Requires order.StoreID and order.CustomerID to be set already: the store lookup for
        /// point settings uses StoreID, and the point check reads CustomerID. Both CreateOrder
        /// methods assign these before calling here.
        /// </summary>
        private void PopulateOrder( Order order, Currency currency, OrderAmount orderAmount, string visitorIP )
        {
            order.Shipping = ShippingAddress;
            order.CustomerComments = CustomerComments;
            order.PaymentMethod = PaymentMethod.FullName;
            order.PONumber = PaymentMethod.PONumber;
            order.ShippingMethod = ShippingMethod.Name;
            // A new order takes the first entry of the configured OrderStatusList as its status,
            // replacing Order's "New" default.
            order.Status = DataAccessContext.Configurations.GetValueList( "OrderStatusList" )[ 0 ];
            order.IPAddress = visitorIP;
            order.CouponID = Coupon.CouponID;
            // The base currency comes from site configuration, while the user currency and
            // conversion rate come from the caller's Currency, so the order keeps both sides of
            // the conversion.
            order.BaseCurrencyCode = DataAccessContext.Configurations.GetValue( "BaseWebsiteCurrency" );
            order.UserCurrencyCode = currency.CurrencyCode;
            order.UserConversionRate = currency.ConversionRate;
            order.ShippingID = ShippingMethod.ShippingID;
            order.GiftCertificateCode = GiftCertificate.GiftCertificateCode;
            order.TrackingMethod = ShippingMethod.GetOnlineTrackingName();
            // A null or empty registry ID is stored as "0", the same value Order uses by default.
            order.GiftRegistryID = String.IsNullOrEmpty( GiftRegistryID ) ?
                "0" : GiftRegistryID;
            order.ShowShippingAddress = ShowShippingAddress;
            order.IsTaxExempt = IsTaxExempt;
            order.TaxExemptID = TaxExemptID;
            order.TaxExemptCountry = TaxExemptCountry;
            order.TaxExemptState = TaxExemptState;
            order.RedeemPoint = RedeemPoint;
            order.RedeemPrice = RedeemPrice;
            // Starts as true; the point block below sets it to false only when it computes
            // PointEarned for this order.
            order.IsPointApplied = true;
            order.IsSubscriptionApplied = false;

            //----------------- Point Generation For Order
            Store currentStore = DataAccessContext.StoreRepository.GetOne( order.StoreID );

            // Points are earned only when all three hold: the point system is enabled for the
            // order's store, nothing was redeemed (RedeemPrice and RedeemPoint are both zero), and
            // the customer ID converts to a non-zero number.
            if (DataAccessContext.Configurations.GetBoolValue( "PointSystemEnabled", currentStore ) == true )
            {
                if (RedeemPrice == 0 && RedeemPoint == 0
                    && ConvertUtilities.ToInt32(order.CustomerID) != 0)
                {
                    order.IsPointApplied = false;
                    OrderCalculator orderCalculator = new OrderCalculator();
                    // The earning base is the subtotal after the coupon discount, without
                    // shipping, handling or tax, and it is passed together with the store's
                    // RewardPoints setting. For example, Subtotal 100 and Discount 15 pass 85.
                    order.PointEarned = orderCalculator.GetPointFromPrice( orderAmount.Subtotal - orderAmount.Discount,
                        ConvertUtilities.ToDecimal( DataAccessContext.Configurations.GetValue( "RewardPoints", currentStore ) ) );
                }
            }

            //--------------- PaymentOption
            if (!PaymentMethod.IsNull)
            {
                // The saved payment token is copied only when the payment method is not Null and
                // its option keeps card numbers. Otherwise the order keeps its empty default
                // token.
                if (PaymentMethod.PaymentOption.IsCreditCardNumberSaved)
                {
                    order.PaymentToken = PaymentToken;
                }
            }
            // Runs last, so all amount fields come from orderAmount. In particular, the
            // RedeemPrice assigned above is overwritten with orderAmount.PointDiscount.
            order.SetOrderAmount( orderAmount );
        }

        /// <summary>
        /// Builds an order for a registered customer. Identity and email come from the customer,
        /// not from this object's Email, while billing comes from BillingAddress. StoreID is set
        /// before PopulateOrder because that method looks up the store by it.
        /// </summary>
        public Order CreateOrder( Customer customer, Currency currency, OrderAmount orderAmount, string visitorIP, IStoreRetriever storeRetriever )
        {
            Order newOrder = new Order();

            // Customer
            newOrder.CustomerID = customer.CustomerID;
            newOrder.UserName = customer.UserName;

            // Address Info
            newOrder.Billing = BillingAddress;
            newOrder.Email = customer.Email;

            // Store
            newOrder.StoreID = storeRetriever.GetCurrentStoreID();

            PopulateOrder( newOrder, currency, orderAmount, visitorIP );

            return newOrder;
        }

        /// <summary>
        /// Follows the same sequence as CreateOrder, but user name, billing address and email come
        /// from the arguments, and the customer ID is the one held by Customer.Null. This object's
        /// BillingAddress and Email are not read here.
        /// </summary>
        public Order CreateOrderAnonymous( string userName, Address billingAddress, string email, Currency currency, OrderAmount orderAmount, string visitorIP, IStoreRetriever storeRetriever )
        {
            Order newOrder = new Order();

            // Customer
            newOrder.CustomerID = Customer.Null.CustomerID;
            newOrder.UserName = userName;

            // Address Info
            newOrder.Billing = billingAddress;
            newOrder.Email = email;

            // Store
            newOrder.StoreID = storeRetriever.GetCurrentStoreID();

            PopulateOrder( newOrder, currency, orderAmount, visitorIP );

            return newOrder;
        }

        /// <summary>
        /// True when GiftRegistryID converts to a non-zero integer; for example, "12" gives true
        /// and "0" gives false.
        /// </summary>
        public bool ContainsGiftRegistry()
        {
            return ConvertUtilities.ToInt32( GiftRegistryID ) != 0;
        }

        /// <summary>
        /// Stores whatever the repository returns for the ID; the result is not checked here.
        /// </summary>
        public void SetCouponID(string couponID)
        {
            Coupon = DataAccessContext.CouponRepository.GetOne(couponID);
        }

        public void SetGiftCertificate(string giftCertificateCode)
        {
            GiftCertificate = DataAccessContext.GiftCertificateRepository.GetOne(giftCertificateCode);
        }

        public void SetCustomerComments(string customerComments)
        {
            CustomerComments = customerComments;
        }

        public void SetShippingDetails(ShippingAddress shippingAddress)
        {
            ShippingAddress = shippingAddress;
        }

        public void SetPaymentMethod(PaymentMethod paymentMethod)
        {
            PaymentMethod = paymentMethod;
        }

        public void SetGiftRegistryID( string giftRegistryID )
        {
            GiftRegistryID = giftRegistryID;
        }

        public void SetShipping( ShippingMethod shipping )
        {
            ShippingMethod = shipping;
        }

        public void SetShowShippingAddress( bool showShippingAddress )
        {
            ShowShippingAddress = showShippingAddress;
        }

        /// <summary>
        /// The Email set here is not copied onto orders by either CreateOrder method; those take
        /// the email from the customer or from their own argument.
        /// </summary>
        public void SetBillingDetails( Address billingAddress, string email )
        {
            BillingAddress = billingAddress;
            Email = email;
        }

        /// <summary>
        /// Card data is only held on this object; PopulateOrder copies none of these five values
        /// onto the order.
        /// </summary>
        public void SetCreditCardDetails( string creditCardType, string number, string cvv2, int expMonth, int expYear )
        {
            CreditCardType = creditCardType;
            CreditCardNumber = number;
            Cvv2 = cvv2;
            ExpirationMonth = expMonth;
            ExpirationYear = expYear;
        }

        /// <summary>
        /// These four values are copied unchanged onto the order by PopulateOrder and read back by
        /// Order.CreateCheckoutDetails.
        /// </summary>
        public void SetTaxExempt( bool isTaxExempt, string taxExemptID, string taxExemptCountry, string taxExemptState )
        {
            IsTaxExempt = isTaxExempt;
            TaxExemptID = taxExemptID;
            TaxExemptCountry = taxExemptCountry;
            TaxExemptState = taxExemptState;
        }
    }
}
