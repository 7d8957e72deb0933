using System;

namespace Torvalio.Deluxe.Domain.Marketing
{
    /// <summary>
    /// The commission an affiliate earns on one order. AffiliatePaymentID is "0" until a payment
    /// covers the commission.
    /// </summary>
    public class AffiliateOrder
    {
        /// <summary>
        /// IDs default to the text "0", not empty, so a record not yet stored reads as ID 0.
        /// </summary>
        private string _affiliateOrderID = "0";
        private string _affiliateCode = string.Empty;
        private string _orderID = "0";
        private decimal _commission = 0;
        private string _affiliatePaymentID = "0";
        /// <summary>
        /// A new record starts pending and unpaid. Pending, PaymentStatus and AffiliatePaymentID
        /// are set independently, so change them together.
        /// </summary>
        private bool _pending = true;
        private bool _paymentStatus = false;

        public string AffiliateOrderID
        {
            get { return _affiliateOrderID; }
            set { _affiliateOrderID = value; }
        }

        public string AffiliateCode
        {
            get { return _affiliateCode; }
            set { _affiliateCode = value; }
        }

        public string OrderID
        {
            get { return _orderID; }
            set { _orderID = value; }
        }

        public decimal Commission
        {
            get { return _commission; }
            set { _commission = value; }
        }

        public string AffiliatePaymentID
        {
            get { return _affiliatePaymentID; }
            set { _affiliatePaymentID = value; }
        }

        public bool Pending
        {
            get { return _pending; }
            set { _pending = value; }
        }

        public bool PaymentStatus
        {
            get { return _paymentStatus; }
            set { _paymentStatus = value; }
        }
    }
}
