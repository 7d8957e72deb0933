/*
 * Response for ListCommissionPendings. The list is null when the ticket is rejected, and a
 * non-empty ErrorMessage reports any failure.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.CommissionPendings
{
    [DataContract(Name = "CommissionPendingListResponseMessage"), Serializable]
    public class CommissionPendingListResponseMessage : ResponseMessage
    {
        [DataMember( IsRequired = true )]
        public IList<CommissionPendingConstraints> CommissionPendings;
    }
}
