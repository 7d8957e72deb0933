/*
 * Request naming orders to delete; OrderID is a required list of order ID strings, one per order.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Orders
{
    [DataContract( Name = "OrderDeleteRequestMessage" )]
    public class OrderDeleteRequestMessage : RequestMessage
    {
        [DataMember( IsRequired = true )]
        public IList<string> OrderID;
    }
}
