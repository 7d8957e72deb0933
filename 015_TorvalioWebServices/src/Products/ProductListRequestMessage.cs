/*
 * Requests a product list with a search filter plus store, culture and category identifiers, all
 * of them required. Required only means each member must be present in the message, so empty
 * strings still pass deserialization.
 */
using System;
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.SearchFilters;

namespace Torvalio.WebServices.Products
{
    [DataContract( Name = "ProductListRequestMessage" )]
    public class ProductListRequestMessage : RequestMessage
    {
        [DataMember( IsRequired = true )]
        public SearchFilterConstraints SearchFilter;

        [DataMember( IsRequired = true )]
        public string StoreID = String.Empty;

        [DataMember( IsRequired = true )]
        public string CultureID = String.Empty;

        [DataMember( IsRequired = true )]
        public string CategoryID = String.Empty;
    }
}
