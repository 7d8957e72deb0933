/*
 * Holds a product's prices in one store: a base price, a retail price and three wholesale tiers,
 * each with a matching UseDefault flag.
 */
using System.Runtime.Serialization;
using Torvalio.Domain;
using Torvalio.Domain.Products;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Data;
using System.Data.Common;

namespace Torvalio.WebServices.Products
{
    [DataContract( Name = "ProductPriceConstraints" )]
    public class ProductPriceConstraints
    {
        /// <summary>
        /// ProductID has no initializer, so it is null unless set, unlike StoreID, which defaults
        /// to "0".
        /// </summary>
        [DataMember( IsRequired = true )]
        public string ProductID;

        [DataMember( IsRequired = true )]
        public decimal Price;

        [DataMember( IsRequired = true )]
        public decimal RetailPrice;

        [DataMember( IsRequired = true )]
        public decimal WholeSalePrice;

        [DataMember( IsRequired = true )]
        public decimal WholeSalePrice2;

        [DataMember( IsRequired = true )]
        public decimal WholeSalePrice3;

        [DataMember( IsRequired = true )]
        public string StoreID = "0";

        /// <summary>
        /// The five UseDefault flags start true in objects built in code but arrive false when a
        /// message omits them, because the serializer skips initializers.
        /// </summary>
        [DataMember]
        public bool UseDefaultPrice = true;

        [DataMember]
        public bool UseDefaultRetailPrice = true;

        [DataMember]
        public bool UseDefaultWholeSalePrice = true;

        [DataMember]
        public bool UseDefaultWholeSalePrice2 = true;

        [DataMember]
        public bool UseDefaultWholeSalePrice3 = true;
    }
}
