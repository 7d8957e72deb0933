/*
 * Serializable contract for one commission payment made to an affiliate. The payment ID and
 * affiliate code are required; amount, paid date and note are copied from the domain
 * AffiliatePayment.
 */
using System;
using System.Runtime.Serialization;

namespace Torvalio.WebServices.CommissionPayments
{
    [DataContract(Name = "CommissionPaymentConstraints"), Serializable]
    public class CommissionPaymentConstraints
    {
        [DataMember (IsRequired = true)]
        public string AffiliatePaymentID;
        [DataMember(IsRequired = true)]
        public string AffiliateCode;
        [DataMember]
        public decimal Amount;
        [DataMember]
        public DateTime PaidDate;
        [DataMember]
        public string PaymentNote;
    }
}
