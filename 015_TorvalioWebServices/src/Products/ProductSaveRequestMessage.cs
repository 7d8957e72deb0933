/*
 * Request body for saving products: the product list plus a store ID and a culture ID. All three
 * are required members, on top of whatever RequestMessage carries.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Products
{
    [DataContract( Name = "ProductSaveRequestMessage" )]
    public class ProductSaveRequestMessage : RequestMessage
    {
        [DataMember( IsRequired = true )]
        public IList<ProductConstraints> Products;

        [DataMember( IsRequired = true )]
        public string StoreID;

        [DataMember( IsRequired = true )]
        public string CultureID;
    }
}
