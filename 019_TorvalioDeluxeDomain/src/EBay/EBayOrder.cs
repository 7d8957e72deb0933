using System;
using System.Collections.Generic;
using Torvalio.Base.Domain;

namespace Torvalio.Deluxe.Domain.EBay
{
    /// <summary>
    /// An order eBay holds for the seller, with amounts in the order currency.
    /// </summary>
    public class EBayOrder
    {
        private string _orderID = string.Empty;
        private string _buyerID = string.Empty;
        private string _checkoutMessage = string.Empty;
        /// <summary>
        /// Money is decimal here but double on EBayItem and EBayTemplate, so moving amounts between
        /// them can lose exactness.
        /// </summary>
        private decimal _adjustmentAmount = 0;
        private decimal _amountPaid = 0;
        private decimal _amountSaved = 0;
        private decimal _subTotal = 0;
        private decimal _total = 0;
        /// <summary>
        /// Defaults to the local time the object was built. An order read without a creation time
        /// shows when it was built in memory, not when it was placed.
        /// </summary>
        private DateTime _createdTime = DateTime.Now;
        private string _currency = string.Empty;
        private bool _isCheckoutCompleted = false;
        /// <summary>
        /// The address and the transaction list start as new objects, never null, so an order with
        /// no shipping data or items can be read without null checks.
        /// </summary>
        private ShippingAddress _shippingAddress = new ShippingAddress();
        private IList<EBayOrderTransaction> _itemTransactions = new List<EBayOrderTransaction>();

        public string OrderID
        {
            get { return _orderID; }
            set { _orderID = value; }
        }

        public string BuyerID
        {
            get { return _buyerID; }
            set { _buyerID = value; }
        }

        public string CheckoutMessage
        {
            get { return _checkoutMessage; }
            set { _checkoutMessage = value; }
        }

        public decimal AdjustmentAmount
        {
            get { return _adjustmentAmount; }
            set { _adjustmentAmount = value; }
        }

        public decimal AmountPaid
        {
            get { return _amountPaid; }
            set { _amountPaid = value; }
        }

        public decimal AmountSaved
        {
            get { return _amountSaved; }
            set { _amountSaved = value; }
        }

        public decimal SubTotal
        {
            get { return _subTotal; }
            set { _subTotal = value; }
        }

        public decimal Total
        {
            get { return _total; }
            set { _total = value; }
        }

        public DateTime CreatedTime
        {
            get { return _createdTime; }
            set { _createdTime = value; }
        }

        public string Currency
        {
            get { return _currency; }
            set { _currency = value; }
        }

        public bool IsCheckoutCompleted
        {
            get { return _isCheckoutCompleted; }
            set { _isCheckoutCompleted = value; }
        }

        public ShippingAddress ShippingAddress
        {
            get { return _shippingAddress; }
            set { _shippingAddress = value; }
        }

        public IList<EBayOrderTransaction> ItemTransactions
        {
            get { return _itemTransactions; }
            set { _itemTransactions = value; }
        }
    }
}
