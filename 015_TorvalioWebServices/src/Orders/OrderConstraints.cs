/*
 * Wire contract for one order, used by the order list and save messages. It gathers header data,
 * payment and gateway results, totals and currency, tracking, tax-exemption fields, reward points
 * and subscription flags. It also nests the billing address, the shipping address in its customer
 * form, and the order items. OrderID and StoreID are IsRequired, so incoming data missing either
 * fails deserialization. Every other member is optional, and a value-type member that is left out
 * arrives as its default, such as false, zero or DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Torvalio.WebServices.Base;
using System.Runtime.Serialization;
using Torvalio.WebServices.Customers;

namespace Torvalio.WebServices.Orders
{
    [DataContract( Name = "OrderConstraints" )]
    public class OrderConstraints
    {
        [DataMember( IsRequired = true )]
        public string OrderID;
        [DataMember()]
        public string CustomerID;
        [DataMember()]
        public DateTime OrderDate;
        [DataMember()]
        public string UserName;
        [DataMember()]
        public string Email;
        [DataMember()]
        public string CustomerComments;
        [DataMember()]
        public DateTime ShippedDate;
        [DataMember()]
        public string ShippingMethod;
        [DataMember()]
        public string PaymentMethod;
        [DataMember()]
        public string GatewayPaymentStatus;
        [DataMember()]
        public string GatewayOrderID;
        [DataMember()]
        public bool PaymentComplete;
        [DataMember()]
        public bool Processed;
        [DataMember()]
        public string Status;
        [DataMember()]
        public bool Cancelled;
        [DataMember()]
        public string IPAddress;
        [DataMember()]
        public string CouponID;
        [DataMember()]
        public decimal Subtotal;
        [DataMember()]
        public decimal Tax;
        [DataMember()]
        public decimal ShippingCost;
        [DataMember()]
        public decimal CouponDiscount;
        [DataMember()]
        public string BaseCurrencyCode;
        [DataMember()]
        public string UserCurrencyCode;
        [DataMember()]
        public double UserConversionRate;
        [DataMember()]
        public string InvoiceNotes;
        [DataMember()]
        public string GiftCertificateCode;
        /// <summary>
        /// This is a decimal amount, distinct from the GiftCertificateCode string above.
        /// </summary>
        [DataMember()]
        public decimal GiftCertificate;
        [DataMember()]
        public string TrackingNumber;
        [DataMember()]
        public string TrackingMethod;
        [DataMember()]
        public string GiftRegistryID;
        [DataMember()]
        public bool ShowShippingAddress;
        [DataMember()]
        public string ShippingID;
        [DataMember()]
        public Decimal HandlingFee;
        [DataMember()]
        public DateTime QbPostDate;
        [DataMember()]
        public string QbReferenceCode;
        [DataMember()]
        public bool ContainsRecurring;
        [DataMember()]
        public string ParentID;
        [DataMember()]
        public string PaymentToken;
        [DataMember()]
        public string AvsAddrStatus;
        [DataMember()]
        public string AvsZipStatus;
        [DataMember()]
        public string CvvStatus;
        [DataMember( IsRequired = true )]
        public string StoreID;
        [DataMember()]
        public string QBTxnID;
        [DataMember()]
        public bool IsQBExported;
        [DataMember()]
        public string PONumber;

        [DataMember()]
        public bool IsTaxExempt;
        [DataMember()]
        public string TaxExemptID;
        [DataMember()]
        public string TaxExemptCountry;
        [DataMember()]
        public string TaxExemptState;


        /// <summary>
        /// Billing uses the plain address contract, while Shipping uses ShippingAddressConstraints,
        /// which adds ID, alias and residential fields.
        /// </summary>
        [DataMember()]
        public AddressConstraints Billing;
        [DataMember()]
        public ShippingAddressConstraints Shipping;
        [DataMember()]
        public List<OrderItemConstraints> OrderItems;

        /// <summary>
        /// RedeemPoint and PointEarned are whole-number point counts, while RedeemPrice is a
        /// decimal amount.
        /// </summary>
        [DataMember()]
        public int RedeemPoint;
        [DataMember()]
        public decimal RedeemPrice;
        [DataMember()]
        public int PointEarned;
        [DataMember()]
        public bool IsPointApplied;
        [DataMember()]
        public bool IsSubscriptionApplied;
    }
}
