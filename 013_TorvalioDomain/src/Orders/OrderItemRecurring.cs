/*
 * Holds the recurring billing details of one order item as settable properties. IDs default to
 * "0", status and period default to empty, and UpdateTime defaults to the date the instance was
 * created.
 */
using System;
using Torvalio;
using Torvalio.Domain.Orders;

namespace Torvalio.Domain.Orders
{
    public class OrderItemRecurring
    {
        private string _orderItemID = "0";
        private string _recurringStatus = string.Empty;
        private string _recurringPeriod = string.Empty;
        private string _recurringReceiptID = "0";
        /// <summary>
        /// DateTime.Today is the local date at midnight, taken when each instance is constructed.
        /// </summary>
        private DateTime _updateTime = DateTime.Today;


        public OrderItemRecurring( )
        {
            
        }

        public string OrderItemID
        {
            get { return _orderItemID; }
            set { _orderItemID = value; }
        }

        public string RecurringStatus
        {
            get { return _recurringStatus; }
            set { _recurringStatus = value; }
        }

        public string RecurringPeriod
        {
            get { return _recurringPeriod; }
            set { _recurringPeriod = value; }
        }

        public string RecurringReceiptID
        {
            get { return _recurringReceiptID; }
            set { _recurringReceiptID = value; }
        }

        public DateTime UpdateTime
        {
            get { return _updateTime; }
            set { _updateTime = value; }
        }
    }
}
