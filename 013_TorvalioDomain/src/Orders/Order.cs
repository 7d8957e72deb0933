/*
 * Holds a placed order as flat values: identifiers and names as strings, money as decimals, plus
 * status, gateway, tracking, accounting export, tax exemption and point fields. Total recomputes
 * the payable amount from the stored parts, and SetOrderAmount fills those parts from an
 * OrderAmount. Order items are not kept in the object: OrderItems loads them from the repository
 * on every read, and ContainsProductOnly and CreateShoppingCart both go through it.
 * CreateCheckoutDetails and CreateShoppingCart work in the other direction, rebuilding checkout
 * state and a cart from the stored strings through repositories.
 */
using System;
using System.Collections.Generic;
using Torvalio;
using Torvalio.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Payments;
using Torvalio.Domain.Shipping;
using Torvalio.Base.Domain;

namespace Torvalio.Domain.Orders
{
    public class Order : ICloneable
    {
        /// <summary>
        /// Identifier fields are strings that default to "0" rather than empty: OrderID,
        /// CustomerID, GatewayOrderID, GiftRegistryID, ShippingID, ParentID and StoreID.
        /// </summary>
        private string _orderID = "0";
        private string _customerID = "0";
        /// <summary>
        /// Evaluated when the instance is created, so the order keeps that day at midnight, with no
        /// time of day, unless OrderDate is set.
        /// </summary>
        private DateTime _orderDate = DateTime.Today;
        private string _userName = String.Empty;
        private Address _billing = new Address();
        private string _email = String.Empty;
        private ShippingAddress _shipping = new ShippingAddress();
        private string _customerComments = String.Empty;
        /// <summary>
        /// Has no initializer, so it holds DateTime.MinValue until it is assigned.
        /// </summary>
        private DateTime _shippedDate;
        private string _shippingMethod = String.Empty;
        private string _paymentMethod = String.Empty;
        private string _gatewayPaymentStatus = String.Empty;
        private string _gatewayOrderID = "0";
        private bool _paymentComplete = false;
        private bool _processed = false;
        /// <summary>
        /// "New" is only the starting value; CheckoutDetails.PopulateOrder replaces it with the
        /// first configured order status.
        /// </summary>
        private string _status = "New";
        private bool _cancelled = false;
        private string _IPAddress = String.Empty;
        private string _couponID = String.Empty;

        private decimal _subtotal = 0;
        private decimal _tax = 0;
        private decimal _shippingCost = 0;
        private decimal _couponDiscount = 0;
        private string _baseCurrecncyCode = String.Empty;
        private string _userCurrencyCode = String.Empty;
        /// <summary>
        /// Defaults to 1 rather than 0. It is a double, while the money fields are decimal.
        /// </summary>
        private double _userConversionRate = 1;
        private string _invoiceNotes = String.Empty;
        private string _giftCertificateCode = String.Empty;
        /// <summary>
        /// The amount a gift certificate takes off the total, kept separate from
        /// GiftCertificateCode, which identifies the certificate.
        /// </summary>
        private decimal _giftCertificate = 0;
        private string _trackingNumber = String.Empty;
        private string _trackingMethod = String.Empty;
        private string _giftRegistryID = "0";
        private bool _showShippingAddress = true;
        private string _shippingID = "0";
        private decimal _handlingFee = 0;
        private DateTime _qbPostDate = DateTime.Today;
        private string _qbReferenceCode = String.Empty;
        private bool _containsRecurring = false;
        private string _parentID = "0";
        private string _paymentToken = String.Empty;
        private string _avsAddrStatue = String.Empty;
        private string _avsZipStatue = String.Empty;
        private string _cvvStatue = String.Empty;
        private string _storeID = "0";
        private string _qBTxnID = String.Empty;
        private bool _isQBExported = false;
        private string _poNumber = String.Empty;
        private bool _istaxExempt = false;
        private string _taxExemptID = String.Empty;
        private string _taxExemptCountry = String.Empty;
        private string _taxExemptState = String.Empty;
        private int _redeemPoint = 0;
        private decimal _redeemPrice = 0;
        private int _pointEarned = 0;
        /// <summary>
        /// Defaults to true; CheckoutDetails.PopulateOrder sets it to false only in the case where
        /// it computes PointEarned.
        /// </summary>
        private bool _isPointApplied = true;
        private bool _isSubscriptionApplied = false;

        public Order()
        { }

        public string OrderID
        {
            get { return _orderID; }
            set { _orderID = value; }
        }

        public string CustomerID
        {
            get { return _customerID; }
            set { _customerID = value; }
        }

        public DateTime OrderDate
        {
            get { return _orderDate; }
            set { _orderDate = value; }
        }

        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        public Address Billing
        {
            get { return _billing; }
            set { _billing = value; }
        }

        public string Email
        {
            get { return _email; }
            set { _email = value; }
        }

        public ShippingAddress Shipping
        {
            get { return _shipping; }
            set { _shipping = value; }
        }

        public string CustomerComments
        {
            get { return _customerComments; }
            set { _customerComments = value; }
        }

        public DateTime ShippedDate
        {
            get { return _shippedDate; }
            set { _shippedDate = value; }
        }

        public string ShippingMethod
        {
            get { return _shippingMethod; }
            set { _shippingMethod = value; }
        }

        public string PaymentMethod
        {
            get { return _paymentMethod; }
            set { _paymentMethod = value; }
        }

        public string GatewayPaymentStatus
        {
            get { return _gatewayPaymentStatus; }
            set { _gatewayPaymentStatus = value; }
        }

        public string GatewayOrderID
        {
            get { return _gatewayOrderID; }
            set { _gatewayOrderID = value; }
        }

        public bool PaymentComplete
        {
            get { return _paymentComplete; }
            set { _paymentComplete = value; }
        }

        public bool Processed
        {
            get { return _processed; }
            set { _processed = value; }
        }

        public string Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public bool Cancelled
        {
            get { return _cancelled; }
            set { _cancelled = value; }
        }

        public string IPAddress
        {
            get { return _IPAddress; }
            set { _IPAddress = value; }
        }

        public string CouponID
        {
            get { return _couponID; }
            set { _couponID = value; }
        }

        public decimal Subtotal
        {
            get { return _subtotal; }
            set { _subtotal = value; }
        }

        public decimal Tax
        {
            get { return _tax; }
            set { _tax = value; }
        }

        public decimal ShippingCost
        {
            get { return _shippingCost; }
            set { _shippingCost = value; }
        }

        public decimal CouponDiscount
        {
            get { return _couponDiscount; }
            set { _couponDiscount = value; }
        }

        public string BaseCurrencyCode
        {
            get { return _baseCurrecncyCode; }
            set { _baseCurrecncyCode = value; }
        }

        public string UserCurrencyCode
        {
            get { return _userCurrencyCode; }
            set { _userCurrencyCode = value; }
        }

        public double UserConversionRate
        {
            get { return _userConversionRate; }
            set { _userConversionRate = value; }
        }

        public string InvoiceNotes
        {
            get { return _invoiceNotes; }
            set { _invoiceNotes = value; }
        }

        public string GiftCertificateCode
        {
            get { return _giftCertificateCode; }
            set { _giftCertificateCode = value; }
        }

        public decimal GiftCertificate
        {
            get { return _giftCertificate; }
            set { _giftCertificate = value; }
        }

        public string TrackingNumber
        {
            get { return _trackingNumber; }
            set { _trackingNumber = value; }
        }

        public string TrackingMethod
        {
            get { return _trackingMethod; }
            set { _trackingMethod = value; }
        }

        public string GiftRegistryID
        {
            get { return _giftRegistryID; }
            set { _giftRegistryID = value; }
        }

        public bool ShowShippingAddress
        {
            get { return _showShippingAddress; }
            set { _showShippingAddress = value; }
        }

        public string ShippingID
        {
            get { return _shippingID; }
            set { _shippingID = value; }
        }

        public decimal HandlingFee
        {
            get { return _handlingFee; }
            set { _handlingFee = value; }
        }

        public DateTime QbPostDate
        {
            get { return _qbPostDate; }
            set { _qbPostDate = value; }
        }

        public string QbReferenceCode
        {
            get { return _qbReferenceCode; }
            set { _qbReferenceCode = value; }
        }

        public bool ContainsRecurring
        {
            get { return _containsRecurring; }
            set { _containsRecurring = value; }
        }
        
        public string ParentID
        {
            get { return _parentID; }
            set { _parentID = value; }
        }

        public string PaymentToken
        {
            get { return _paymentToken; }
            set { _paymentToken = value; }
        }

        public string AvsAddrStatus
        {
            get { return _avsAddrStatue; }
            set { _avsAddrStatue = value; }
        }

        public string AvsZipStatus
        {
            get { return _avsZipStatue; }
            set { _avsZipStatue = value; }
        }

        public string CvvStatus
        {
            get { return _cvvStatue; }
            set { _cvvStatue = value; }
        }

        public string StoreID
        {
            get { return _storeID; }
            set { _storeID = value; }
        }

        public string QBTxnID
        {
            get { return _qBTxnID; }
            set { _qBTxnID = value; }
        }

        public bool IsQBExported
        {
            get { return _isQBExported; }
            set { _isQBExported = value; }
        }

        public string PONumber
        {
            get { return _poNumber; }
            set { _poNumber = value; }
        }

        public bool IsTaxExempt
        {
            get { return _istaxExempt; }
            set { _istaxExempt = value; }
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

        public int RedeemPoint
        {
            get { return _redeemPoint; }
            set { _redeemPoint = value; }
        }

        public decimal RedeemPrice
        {
            get { return _redeemPrice; }
            set { _redeemPrice = value; }
        }

        public int PointEarned
        {
            get { return _pointEarned; }
            set { _pointEarned = value; }
        }

        public Boolean IsPointApplied
        {
            get { return _isPointApplied; }
            set { _isPointApplied = value; }
        }

        public bool IsSubscriptionApplied
        {
            get { return _isSubscriptionApplied; }
            set { _isSubscriptionApplied = value; }
        }

        /// <summary>
        /// Not cached: each read queries the repository by OrderID. Code that reads it several
        /// times queries each time, and an order still at the default OrderID "0" gets whatever the
        /// repository returns for "0".
        /// </summary>
        public IList<OrderItem> OrderItems
        {
            get 
            {
                return DataAccessContext.OrderItemRepository.GetByOrderID( OrderID );
            }
        }

        public decimal Total
        {
            get
            {
                // Adds the charges, subtracts every reduction, then clamps at zero; this is the
                // same formula as OrderAmount.Total, so after SetOrderAmount the two agree. For
                // example, Subtotal 50 + Tax 5 + ShippingCost 10 + HandlingFee 0 − CouponDiscount
                // 20 − RedeemPrice 30 − GiftCertificate 40 = −25, which is returned as 0.
                decimal total = Subtotal + Tax + ShippingCost + HandlingFee - CouponDiscount - RedeemPrice - GiftCertificate;
                if (total < 0)
                    total = 0;
                return total;
            }
        }

        /// <summary>
        /// Returns false as soon as any item has an empty or "0" ProductID. An order with no items
        /// returns true.
        /// </summary>
        public bool ContainsProductOnly
        {
            get
            {
                foreach( OrderItem item in OrderItems )
                {
                    if( item.ProductID == "0" ||
                        String.IsNullOrEmpty( item.ProductID ) )
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy: fields of reference type are shared with the
        /// original rather than copied, so changing such an object through one order shows in the
        /// other.
        /// </summary>
        public object Clone()
        {
            Order newOrder = (Order) MemberwiseClone();
            return newOrder;
        }

        /// <summary>
        /// Rebuilds a shipping method from the option stored under ShippingID and a choice built
        /// from this order's stored method name, shipping cost and handling fee.
        /// </summary>
        private ShippingMethod CreateShippingMethod(Culture culture)
        {
            ShippingOption option = DataAccessContext.ShippingOptionRepository.GetOne(culture, ShippingID);
            ShippingChoice choice = new ShippingChoice(ShippingMethod, ShippingCost, HandlingFee);
            return option.CreateShippingMethod(choice);
        }

        /// <summary>
        /// The stored PaymentMethod string, which PopulateOrder fills from PaymentMethod.FullName,
        /// is the key for the payment option lookup.
        /// </summary>
        private PaymentMethod CreatePaymentMethod( Culture culture )
        {
            PaymentOption option = DataAccessContext.PaymentOptionRepository.GetOne(culture, PaymentMethod );
            return option.CreatePaymentMethod();
        }

        /// <summary>
        /// Maps OrderAmount names onto order fields: Discount becomes CouponDiscount and
        /// PointDiscount becomes RedeemPrice, and the other five keep their names.
        /// </summary>
        public void SetOrderAmount( OrderAmount orderAmount )
        {
            Subtotal = orderAmount.Subtotal;
            CouponDiscount = orderAmount.Discount;
            RedeemPrice = orderAmount.PointDiscount;
            ShippingCost = orderAmount.ShippingCost;
            HandlingFee = orderAmount.HandlingFee;
            Tax = orderAmount.Tax;
            GiftCertificate = orderAmount.GiftCertificate;
        }

        /// <summary>
        /// Reverses the copy made at checkout for the fields it handles. Coupon, gift certificate,
        /// shipping and payment are looked up again by their stored keys. Card data, StoreID and
        /// the cart-item-to-registry map stay at the CheckoutDetails defaults.
        /// </summary>
        public CheckoutDetails CreateCheckoutDetails( Culture culture )
        {
            CheckoutDetails checkout = new CheckoutDetails();
            checkout.BillingAddress = Billing;
            checkout.ShippingAddress = Shipping;
            checkout.Email = Email;
            checkout.CustomerComments = CustomerComments;
            checkout.Coupon = DataAccessContext.CouponRepository.GetOne( CouponID );
            checkout.ShippingMethod = CreateShippingMethod(culture);
            checkout.ShowShippingAddress = ShowShippingAddress;
            checkout.GiftCertificate = DataAccessContext.GiftCertificateRepository.GetOne( GiftCertificateCode );
            checkout.PaymentMethod = CreatePaymentMethod(culture);
            checkout.GiftRegistryID = GiftRegistryID;
            checkout.PaymentToken = PaymentToken;
            checkout.IsTaxExempt = IsTaxExempt;
            checkout.TaxExemptID = TaxExemptID;
            checkout.TaxExemptCountry = TaxExemptCountry;
            checkout.TaxExemptState = TaxExemptState;
            checkout.RedeemPoint = RedeemPoint;
            checkout.RedeemPrice = RedeemPrice;

            return checkout;
        }

        /// <summary>
        /// Rebuilds a cart from the stored items at their quantities and unit prices, with no
        /// product options. Each product is loaded for this order's StoreID with Culture.Null, and
        /// each item gets the cart details of the gift certificate found for its order item ID.
        /// </summary>
        public Cart CreateShoppingCart()
        {
            Cart cart = new Cart();

            // add order items to shopping cart
            foreach( OrderItem item in OrderItems )
            {
                // Each item costs three repository lookups, on top of the one made by OrderItems,
                // so the work grows with the number of items.
                string code = DataAccessContext.GiftCertificateRepository.GetCodeFromOrderItemID( item.OrderItemID );
                GiftCertificate gift = DataAccessContext.GiftCertificateRepository.GetOne( code );
                OrderCartItem newCartItem = new OrderCartItem(
                    cart.CartID,
                    DataAccessContext.ProductRepository.GetOne( Culture.Null,
                        item.ProductID, StoreID ),
                    item.Quantity,
                    item.UnitPrice,
                    OptionItemValueCollection.Null,
                    gift.CreateCartItemGiftDetails()
                    );
                cart.AddItem( newCartItem );
            }

            return cart;
        }
    }
}
