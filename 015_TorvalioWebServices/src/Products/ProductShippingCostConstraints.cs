/*
 * Data contract carrying a fixed shipping cost for one product and shipping option pairing. Both
 * IDs default to "0".
 */
using System.Runtime.Serialization;

namespace Torvalio.WebServices.Products
{
    [DataContract(Name = "ProductShippingCostConstraints")]
    public class ProductShippingCostConstraints
    {
        [DataMember]
        public string ProductID = "0";
        [DataMember]
        public string ShippingID = "0";
        [DataMember]
        public decimal FixedShippingCost;
    }
}
