/*
 * Defines storage for OrderItem rows grouped under an order ID. Items are saved, read and deleted
 * singly or per order, summed into a decimal subtotal, exported by filter, and updated for
 * recurring items.
 */
using System.Collections.Generic;
using System.Data;
using Torvalio.Base.Domain;
using Torvalio.Domain.Orders;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IOrderItemRepository
    {
        OrderItem Save( OrderItem orderItem );
        OrderItem GetOne( string orderItemID );
        void Delete( string orderItemID );
        void DeleteByOrderID( string orderID );
        IList<OrderItem> GetByOrderID( string orderID );
        decimal GetSubtotal( string OrderID );
        IList<OrderItem> ExportOrderItem( string sortOrder, SearchFilter searchFilter );
        void UpdateRecurringItem( OrderItemRecurring orderItemRecurring );
        /// <summary>
        /// This member takes the order ID as an int, unlike the string IDs elsewhere, and returns a
        /// raw DataTable instead of entities.
        /// </summary>
        DataTable GetAllChildOrderRecurring( int orderID );

        IList<TableSchemaItem> GetTableSchema();
    }
}
