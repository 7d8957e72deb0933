/*
 * Data contract describing the stock for one option combination of a product, along with the
 * option item IDs it contains. Stock tracking is enabled by default.
 */
using System.Runtime.Serialization;

namespace Torvalio.WebServices.Products
{
    [DataContract(Name = "ProductStockConstraints")]
    public class ProductStockConstraints
    {
        [DataMember]
        public string OptionCombinationID = "0";
        [DataMember]
        public int Stock;
        [DataMember]
        public bool StockEnabled = true;
        [DataMember]
        public string[] OptionItemIDs;
    }
}
