/*
 * Serializable contract for one affiliate order and its commission. The affiliate order, affiliate
 * and order IDs are required; Commission, AffiliatePaymentID, Pending and PaymentStatus are copied
 * as stored on the domain AffiliateOrder.
 */
using System;
using System.Runtime.Serialization;

namespace Torvalio.WebServices.CommissionPendings
{
    [DataContract( Name = "CommissionPendingConstraints" ), Serializable]
    public class CommissionPendingConstraints
    {
        [DataMember( IsRequired = true )]
        public string AffiliateOrderID;
        [DataMember( IsRequired = true )]
        public string AffiliateCode;
        [DataMember( IsRequired = true )]
        public string OrderID;
        [DataMember]
        public decimal Commission;
        [DataMember]
        public string AffiliatePaymentID;
        [DataMember]
        public bool Pending;
        [DataMember]
        public bool PaymentStatus;
    }
}
