/*
 * Request for a page of stores, carrying the search filter whose type, field, values and index
 * range StoreService applies.
 */
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.SearchFilters;

namespace Torvalio.WebServices.Stores
{
    [DataContract(Name = "StoreListRequestMessage")]
    public class StoreListRequestMessage : RequestMessage
    {
        [DataMember( IsRequired = true )]
        public SearchFilterConstraints SearchFilter;
    }
}
