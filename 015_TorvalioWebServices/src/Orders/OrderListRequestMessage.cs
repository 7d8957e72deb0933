/*
 * Request for a page of orders. StoreID and SearchFilter are both required: one names the store
 * and the other carries the search constraints.
 */
using System.Web;
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.SearchFilters;

namespace Torvalio.WebServices.Orders
{
    [DataContract( Name = "OrderListRequestMessage" )]
    public class OrderListRequestMessage : RequestMessage
    {
        [DataMember( IsRequired = true )]
        public string StoreID;
        [DataMember( IsRequired = true )]
        public SearchFilterConstraints SearchFilter;
    }
}
