/*
 * Delete request that carries the required ProductID list of string product identifiers on top of
 * RequestMessage's members.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Products
{
    [DataContract( Name = "ProductDeleteRequestMessage" )]
    public class ProductDeleteRequestMessage : RequestMessage
    {
        [DataMember( IsRequired = true )]
        public IList<string> ProductID;
    }
}
