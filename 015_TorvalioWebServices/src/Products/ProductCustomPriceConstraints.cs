/*
 * Holds a product's default and minimum custom prices as decimals, both optional and zero unless
 * set.
 */
using System.Runtime.Serialization;

namespace Torvalio.WebServices.Products
{
    [DataContract( Name = "ProductCustomPriceConstraints" )]
    public class ProductCustomPriceConstraints
    {
        [DataMember]
        public decimal DefaultPrice;
        [DataMember]
        public decimal MinimumPrice;
    }
}
