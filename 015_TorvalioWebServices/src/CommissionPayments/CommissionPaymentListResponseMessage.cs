/*
 * Response for ListCommissionPayments. CommissionPayments is null after a failed ticket check, and
 * ErrorMessage is non-empty whenever the call fails.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.CommissionPayments
{
    [DataContract( Name = "CommissionPaymentListResponseMessage" ), Serializable]
    public class CommissionPaymentListResponseMessage : ResponseMessage
    {
        [DataMember( IsRequired = true )]
        public IList<CommissionPaymentConstraints> CommissionPayments;
    }
}
