/*
 * Forwards order lookups to the shared repositories: one order by its ID, and the order items that
 * belong to an order ID.
 */
using Torvalio.Domain.Orders;
using System.Collections.Generic;

namespace Torvalio.Domain.DataSources
{
    public class OrdersDataSource
    {
        public Order OrdersGetOne( string orderID )
        {
            return DataAccessContext.OrderRepository.GetOne( orderID );
        }

        public IList<OrderItem> OrderItemGetByOrderID( string orderID )
        {
            return DataAccessContext.OrderItemRepository.GetByOrderID( orderID );
        }
    }
}
