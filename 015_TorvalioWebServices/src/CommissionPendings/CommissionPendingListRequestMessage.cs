/*
 * Request for one affiliate's commission orders. AffiliateCode and SearchFilter are required, and
 * the optional ExtraFilter string is passed unchanged to the repository search, alongside the
 * filter and its index range.
 */
using System;
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.SearchFilters;

namespace Torvalio.WebServices.CommissionPendings
{
    [DataContract(Name = "CommissionPendingListRequestMessage"), Serializable]
    public class CommissionPendingListRequestMessage : RequestMessage
    {
        [DataMember( IsRequired = true )]
        public string AffiliateCode;

        [DataMember( IsRequired = true )]
        public SearchFilterConstraints SearchFilter;

        [DataMember]
        public string ExtraFilter;
    }
}
