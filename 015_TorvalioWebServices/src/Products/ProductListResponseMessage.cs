/*
 * Answers a product list request, returning each match as a ProductConstraints in the required
 * Products list alongside ResponseMessage's members.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Products
{
    [DataContract( Name = "ProductListResponseMessage" )]
    public class ProductListResponseMessage : ResponseMessage
    {
        [DataMember( IsRequired = true )]
        public IList<ProductConstraints> Products;
    }
}
