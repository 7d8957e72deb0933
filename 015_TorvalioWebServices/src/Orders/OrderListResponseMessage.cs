/*
 * Reply listing orders, one OrderConstraints per order, with errors in the ErrorMessage inherited
 * from ResponseMessage.
 */
using System.Collections.Generic;
using System.Web;
using System.Runtime.Serialization;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Orders
{
    [DataContract( Name = "OrderListResponseMessage" )]
    public class OrderListResponseMessage : ResponseMessage
    {
        [DataMember( IsRequired = true )]
        public IList<OrderConstraints> Orders;
    }
}
