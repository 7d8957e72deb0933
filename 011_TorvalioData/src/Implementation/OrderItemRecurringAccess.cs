/*
 * Stores, per order item, a recurring status, period, receipt ID and update time in the
 * OrderItemRecurring table, with OrderItemID as the key for every update, delete and lookup.
 * CreateOneFromRow maps the five selected columns to an OrderItemRecurring, and GetOne returns
 * null when no row matches.
 */
using System;
using System.Data;
using System.Data.Common;
using Torvalio.Domain.Orders;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data.Implementation
{
    class OrderItemRecurringAccess
    {
        private OrderItemRecurring CreateOneFromRow( DataRow row )
        {
            OrderItemRecurring orderItem = new OrderItemRecurring();
            orderItem.OrderItemID = row[ "OrderItemID" ].ToString();
            orderItem.RecurringStatus = row[ "RecurringStatus" ].ToString();
            orderItem.RecurringPeriod = row[ "RecurringPeriod" ].ToString();
            orderItem.RecurringReceiptID = row[ "RecurringReceiptID" ].ToString();
            // The string columns become empty strings when NULL, while UpdateTime goes through
            // ConvertUtilities.ToDateTime.
            orderItem.UpdateTime = ConvertUtilities.ToDateTime( row[ "UpdateTime" ] );

            return orderItem;
        }

        /// <summary>
        /// Inserts all five columns and returns the same object it was given; nothing is read back
        /// and the affected-row count is ignored.
        /// </summary>
        public OrderItemRecurring Create( OrderItemRecurring orderItemRecurring )
        {
            String sql = @"INSERT INTO OrderItemRecurring (OrderItemID, RecurringStatus, RecurringPeriod, RecurringReceiptID, UpdateTime ) VALUES (@OrderItemID, @RecurringStatus, @RecurringPeriod, @RecurringReceiptID, @UpdateTime);";            

            DbParameter[] dbParams = new DbParameter[ 5 ];
            dbParams[ 0 ] = DataAccess.CreateParameterString( orderItemRecurring.OrderItemID );
            dbParams[ 1 ] = DataAccess.CreateParameterString( orderItemRecurring.RecurringStatus );
            dbParams[ 2 ] = DataAccess.CreateParameterString( orderItemRecurring.RecurringPeriod );
            dbParams[ 3 ] = DataAccess.CreateParameterString( orderItemRecurring.RecurringReceiptID );
            dbParams[ 4 ] = DataAccess.CreateParameterDateTime( orderItemRecurring.UpdateTime );

            DataAccess.ExecuteNonQuery( sql, dbParams );

            return orderItemRecurring;
        }

        /// <summary>
        /// Rewrites status, period and update time, but leaves RecurringReceiptID as stored.
        /// OrderItemID comes last in the parameters because its placeholder is last in the
        /// statement.
        /// </summary>
        public void Update( OrderItemRecurring orderItemRecurring )
        {
            String sql = @"UPDATE OrderItemRecurring SET RecurringStatus = @RecurringStatus, RecurringPeriod = @RecurringPeriod, UpdateTime = @UpdateTime WHERE  OrderItemID = @OrderItemID;";

            DbParameter[] dbParams = new DbParameter[ 4 ];
            dbParams[ 0 ] = DataAccess.CreateParameterString( orderItemRecurring.RecurringStatus );
            dbParams[ 1 ] = DataAccess.CreateParameterString( orderItemRecurring.RecurringPeriod );
            dbParams[ 2 ] = DataAccess.CreateParameterDateTime( orderItemRecurring.UpdateTime );
            dbParams[ 3 ] = DataAccess.CreateParameterString( orderItemRecurring.OrderItemID );

            DataAccess.ExecuteNonQuery( sql, dbParams );
        }

        /// <summary>
        /// Removes the row, if any, for this order item; a missing ID simply affects no rows.
        /// </summary>
        public void Delete( String orderItemID )
        {
            String sql = @"DELETE FROM OrderItemRecurring WHeRE OrderItemID = @OrderItemID; ";
            DbParameter[] dbParams = new DbParameter[ 1 ];
            dbParams[ 0 ] = DataAccess.CreateParameterString( orderItemID );
            DataAccess.ExecuteNonQuery( sql, dbParams );
        }

        /// <summary>
        /// Returns null, not an empty object, when the order item has no row, so callers must test
        /// the result before use.
        /// </summary>
        public OrderItemRecurring GetOne( String orderItemID )
        {
            string sql = @"SELECT OrderItemID, RecurringStatus, RecurringPeriod, RecurringReceiptID, UpdateTime FROM OrderItemRecurring WHERE OrderItemID = @OrderItemID; ";

            DataTable table;
            DbParameter[] dbParams = new DbParameter[ 1 ];
            dbParams[ 0 ] = DataAccess.CreateParameterString( orderItemID );
            table = DataAccess.ExecuteSelect( sql, dbParams );

            if( table.Rows.Count > 0 )
                return CreateOneFromRow( table.Rows[0] );
            else
                return null;
        }
    }
}
