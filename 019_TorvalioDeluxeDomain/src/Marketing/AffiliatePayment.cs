using System;

namespace Torvalio.Deluxe.Domain.Marketing
{
    /// <summary>
    /// One commission payout to an affiliate.
    /// </summary>
    public class AffiliatePayment
    {
        /// <summary>
        /// The ID is kept as text and a new payment starts at "0". The note and code start empty
        /// and the amount at zero.
        /// </summary>
        private string _affiliatePaymentID = "0";
        private string _affiliateCode = string.Empty;
        private decimal _amount = 0;
        /// <summary>
        /// Defaults to the local time when the object is built, not UTC. A payment read from the
        /// database gets its stored date instead.
        /// </summary>
        private DateTime _paidDate = DateTime.Now;
        private string _paymentNote = string.Empty;

        public string AffiliatePaymentID
        {
            get { return _affiliatePaymentID; }
            set { _affiliatePaymentID = value; }
        }

        public string AffiliateCode
        {
            get { return _affiliateCode; }
            set { _affiliateCode = value; }
        }

        public decimal Amount
        {
            get { return _amount; }
            set { _amount = value; }
        }

        public DateTime PaidDate
        {
            get { return _paidDate; }
            set { _paidDate = value; }
        }

        public string PaymentNote
        {
            get { return _paymentNote; }
            set { _paymentNote = value; }
        }
    }
}
