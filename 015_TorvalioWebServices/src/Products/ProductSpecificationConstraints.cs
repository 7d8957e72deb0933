/*
 * Assigns one specification value to a product, keyed by ProductID and SpecificationItemID. No
 * member is required, and Value is null unless set.
 */
using System.Runtime.Serialization;
using Torvalio.Domain.Products;
using Torvalio.Domain;
using System.Data.Common;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Data;

namespace Torvalio.WebServices.Products
{
    [DataContract( Name = "ProductSpecificationConstraints" )]
    public class ProductSpecificationConstraints
    {
        [DataMember]
        public string ProductID = "0";

        [DataMember]
        public string SpecificationItemID = "0";

        [DataMember]
        public string Value;
    }
}
