/*
 * Defines storage for Order records: save, read and delete by ID, plus a family of searches that
 * combine a SearchFilter, an extra filter and a store ID. The extra filter comes either as a raw
 * string or as an OrderCreateExtraFilter object, and each form has a paged and an unpaged
 * overload. Export and sum reuse the same filter inputs. Further members fetch orders by status,
 * paid date range, start ID, gateway ID or export flag, and read or set the order ID range.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Torvalio.Domain.Orders;
using Torvalio.Base.Domain;
using Torvalio.Domain.DataInterfaces;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IOrderRepository
    {        
        Order Save( Order order );
        void Delete( string orderId );
        Order GetOne( string orderID );
        /// <summary>
        /// parameterExtraFilter is a params array, so callers may leave it out and the
        /// implementation then receives an empty array.
        /// </summary>
        IList<Order> SearchOrder( string sortBy, SearchFilter searchFilter, string extraFilter, String storeID, int startIndex, int endIndex,
            out int howManyItems, params DbParameter[] parameterExtraFilter );
        IList<Order> SearchOrder( string sortBy, SearchFilter searchFilter, OrderCreateExtraFilter extraFilter, String storeID, int startIndex, int endIndex,
            out int howManyItems, params DbParameter[] parameterExtraFilter );
        /// <summary>
        /// The unpaged overloads drop startIndex and endIndex but still return howManyItems through
        /// out.
        /// </summary>
        IList<Order> SearchOrder( string sortBy, SearchFilter searchFilter, String extraFilter, String storeID,
            out int howManyItems, params DbParameter[] parameterExtraFilter );
        IList<Order> SearchOrder( string sortBy, SearchFilter searchFilter, OrderCreateExtraFilter extraFilter, String storeID,
            out int howManyItems, params DbParameter[] parameterExtraFilter );
        IList<Order> ExportOrder( string sortBy, SearchFilter searchFilter, OrderCreateExtraFilter extraFilter, String storeID,
            params DbParameter[] parameterExtraFilter );
            

        /// <summary>
        /// The sum takes only the object form of the extra filter, with no DbParameter array and no
        /// paging.
        /// </summary>
        decimal SumOrder( SearchFilter searchFilter, OrderCreateExtraFilter extrafilter, String storeID );

        IList<Order> GetOrdersByProcessedAndStatus( bool processed, string status );
        /// <summary>
        /// Both bounds are Nullable&lt;DateTime&gt;, so either may be passed as null.
        /// </summary>
        IList<Order> GetPaidOrdersByDateTime( Nullable<DateTime> from, Nullable<DateTime> to );
        /// <summary>
        /// This member takes an int start order ID, while GetOne takes a string; numberOfDays and
        /// limitCount are separate limits.
        /// </summary>
        IList<Order> GetOrder( int startOrderID, int numberOfDays, int limitCount );

        IList<TableSchemaItem> GetTableSchema();
        IList<TableSchemaItem> GetTableOrderHistorySchema();

        /// <summary>
        /// The highest order ID is returned as a String, which matches the string parameter of
        /// SetStartupOrderID below it.
        /// </summary>
        String GetMaximumOrderID();
        void SetStartupOrderID( string startOrderID );

        string GetOrderIDByGatewayID( string gatewayOrderID );
        /// <summary>
        /// existList is passed as a string, not a collection; IProductRepository has a same-named
        /// member with the same flag, store ID and existList inputs.
        /// </summary>
        IList<Order> GetByIsQBExported( bool qbIsExported, string storeID, string existList );
        void SetDefaultQBData( string qbTxnID );
        IList<Order> GetLastestOrder( int limitCount );
    }
}
