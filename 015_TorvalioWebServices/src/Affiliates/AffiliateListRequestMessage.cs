/*
 * Request for a page of affiliates: the inherited Ticket authenticates the call, and SearchFilter
 * supplies the filter plus the StartIndex and EndIndex of the page.
 */
using System;
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.SearchFilters;

namespace Torvalio.WebServices.Affiliates
{
    [DataContract(Name = "AffiliateListRequestMessage"), Serializable]
    public class AffiliateListRequestMessage : RequestMessage
    {
        [DataMember( IsRequired = true )]
        public SearchFilterConstraints SearchFilter;
    }
}
