/*
 * Request carrying a required list of complete order contracts to save, each shaped like the
 * listed orders.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Orders
{
    [DataContract( Name = "OrderSaveRequestMessage" )]
    public class OrderSaveRequestMessage : RequestMessage
    {
        [DataMember( IsRequired = true )]
        public IList<OrderConstraints> Orders;
    }
}
