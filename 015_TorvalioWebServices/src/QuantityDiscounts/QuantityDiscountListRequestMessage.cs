/*
 * Requests a quantity discount list; the required SearchFilter supplies both the filter and the
 * StartIndex and EndIndex window the service uses.
 */
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.SearchFilters;

namespace Torvalio.WebServices.QuantityDiscounts
{
    [DataContract( Name = "QuantityDiscountListRequestMessage" )]
    public class QuantityDiscountListRequestMessage : RequestMessage
    {
        [DataMember( IsRequired = true )]
        public SearchFilterConstraints SearchFilter;
    }
}
