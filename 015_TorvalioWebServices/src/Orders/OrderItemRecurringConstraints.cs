/*
 * Wire contract for the recurring state of one order item. Only OrderItemID is required, and
 * UpdateTime is a non-nullable DateTime that arrives as DateTime.MinValue when omitted.
 */
using System;
using System.Web;
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Orders
{
    [DataContract( Name = "OrderItemRecurringConstraints" )]
    public class OrderItemRecurringConstraints
    {
        [DataMember( IsRequired = true )]
        public string OrderItemID;
        [DataMember()]
        public string RecurringStatus;
        [DataMember()]
        public string RecurringPeriod;
        [DataMember()]
        public string RecurringReceiptID;
        [DataMember()]
        public DateTime UpdateTime;
    }
}
