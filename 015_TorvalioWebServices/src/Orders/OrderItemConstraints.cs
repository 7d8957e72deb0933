/*
 * Wire contract for one line of an order, nested in OrderConstraints.OrderItems. The item, order
 * and product IDs are IsRequired, and recurring details hang off OrderItemRecurring.
 */
using System.Web;
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Orders
{
    [DataContract( Name = "OrderItemConstraints" )]
    public class OrderItemConstraints
    {
        [DataMember( IsRequired = true )]
        public string OrderItemID;
        [DataMember( IsRequired = true )]
        public string OrderID;
        [DataMember( IsRequired = true )]
        public string ProductID;
        [DataMember()]
        public string Name;
        [DataMember()]
        public int Quantity;
        [DataMember()]
        public string Sku;
        [DataMember()]
        public string Model;
        [DataMember()]
        public decimal UnitPrice;
        [DataMember()]
        public string GiftRegistryItemID;
        [DataMember()]
        public string UploadFile;
        [DataMember()]
        public string RecurringID;

        /// <summary>
        /// OrderItemRecurringConstraints carries its own required OrderItemID, alongside the
        /// RecurringID string above.
        /// </summary>
        [DataMember()]
        public OrderItemRecurringConstraints OrderItemRecurring;

        [DataMember()]
        public int DownloadCount;
    }
}
