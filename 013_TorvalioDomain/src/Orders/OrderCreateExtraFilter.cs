using System;

namespace Torvalio.Domain.Orders
{
    /// <summary>
    /// Processed and payment conditions for order searches. Both default to ShowAll, so a new
    /// filter narrows nothing.
    /// </summary>
    [Serializable]
    public class OrderCreateExtraFilter
    {
        private BoolFilter _processStatus = BoolFilter.ShowAll;
        private BoolFilter _paymentStatus = BoolFilter.ShowAll;

        public OrderCreateExtraFilter()
        {
        }

        public BoolFilter ProcessStatus
        {
            get { return _processStatus; }
            set { _processStatus = value; }
        }

        public BoolFilter PaymentStatus
        {
            get { return _paymentStatus; }
            set { _paymentStatus = value; }
        }

        /// <summary>
        /// Part of the cache keys of the order searches, so two filters print the same text only
        /// when both statuses match. For example, "Process: ShowAll, Payment: ShowAll".
        /// </summary>
        public override string ToString()
        {
            return "Process: " + _processStatus.ToString() + ", Payment: " + _paymentStatus.ToString();
        }
    }
}
