/*
 * Request for one affiliate's commission payments: AffiliateCode selects the affiliate, and
 * SearchFilter carries the filter and the StartIndex and EndIndex of the page.
 */
using System;
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.SearchFilters;

namespace Torvalio.WebServices.CommissionPayments
{
    [DataContract(Name = "CommissionPaymentListRequestMessage"), Serializable]
    public class CommissionPaymentListRequestMessage : RequestMessage
    {
        [DataMember( IsRequired = true )]
        public string AffiliateCode;

        [DataMember( IsRequired = true )]
        public SearchFilterConstraints SearchFilter;
    }
}
