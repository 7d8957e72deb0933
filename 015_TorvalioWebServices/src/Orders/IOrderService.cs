/*
 * WCF contract for orders: one list operation, plus add, update and delete operations that each
 * return a plain ResponseMessage.
 */
using System.ServiceModel;
using Torvalio.WebServices.Base;

namespace Torvalio.WebServices.Orders
{
    [ServiceContract( Name = "IOrderService" )]
    public interface IOrderService
    {
        [OperationContract]
        OrderListResponseMessage ListOrders( OrderListRequestMessage ListMessage );

        [OperationContract]
        ResponseMessage AddOrders( OrderSaveRequestMessage AddMessage );

        /// <summary>
        /// Takes the same OrderSaveRequestMessage type as AddOrders, so only the operation name
        /// separates the two.
        /// </summary>
        [OperationContract]
        ResponseMessage UpdateOrders( OrderSaveRequestMessage UpdateMessage );

        [OperationContract]
        ResponseMessage DeleteOrders( OrderDeleteRequestMessage DeleteMessage );
    }
}
