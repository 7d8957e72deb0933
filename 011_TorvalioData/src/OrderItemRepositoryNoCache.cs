/*
 * Reads and writes order item rows with parameterized SQL through DataAccess, with no caching of
 * results. Save inserts when the ID is "0" and updates otherwise; an insert takes the new identity
 * back in the same batch and, for recurring items, writes the linked recurring record through the
 * shared _orderItemRecurringAccess. Every row turned into an OrderItem also fetches its recurring
 * record, so list reads make one extra call per row. Deleting one item runs in a transaction scope
 * and removes gift certificates, then the item row, then its recurring record.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Torvalio;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Data.Implementation;
using Torvalio.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Domain.DataInterfaces;
using static Torvalio.Domain.DataAccessContext;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

#endregion

namespace Torvalio.Data
{
    public class OrderItemRepositoryNoCache : IOrderItemRepository
    {
        #region Private

        /// <summary>
        /// Column list shared by every SELECT here, so CreateOneFromRow always finds the columns it
        /// reads; the leading and trailing spaces let it be concatenated straight between "SELECT "
        /// and "FROM".
        /// </summary>
        private const string AllOrderItemFields =
            " OrderItemID, OrderID, ProductID, Name, Quantity, Sku, Model, UnitPrice, GiftRegistryItemID, UploadFile, OrderItem.RecurringID, DownloadCount ";

        private OrderItem Create( OrderItem orderItem )
        {
            // The batch ends with SELECT @@Identity so that ExecuteScalar returns the new
            // OrderItemID in the same round trip as the insert.
            string sql = "INSERT INTO OrderItem (OrderID, ProductID, Quantity, Name, Sku, Model, UnitPrice, " +
                "GiftRegistryItemID, UploadFile, RecurringID, DownloadCount ) " +
                "VALUES ( @OrderID, @ProductID, @Quantity,  @Name , @Sku, @Model, @UnitPrice, @GiftRegistryItemID, " +
                "@UploadFile, @RecurringID ,  @DownloadCount) ; SELECT @@Identity; ";

            // These parameters are created without names, so their order follows the placeholders
            // in the SQL; keep both lists in step when adding a column.
            DbParameter[] parameters = 
            {
                DataAccess.CreateParameterString( orderItem.OrderID ),
                DataAccess.CreateParameterString( orderItem.ProductID ),
                DataAccess.CreateParameterInt32( orderItem.Quantity ),
                DataAccess.CreateParameterString( orderItem.Name ),
                DataAccess.CreateParameterString( orderItem.Sku ),
                DataAccess.CreateParameterString( orderItem.Model ),
                DataAccess.CreateParameterDecimalMoney( orderItem.UnitPrice ),
                DataAccess.CreateParameterString( orderItem.GiftRegistryItemID ),
                DataAccess.CreateParameterString( orderItem.UploadFile ),
                DataAccess.CreateParameterString( orderItem.RecurringID ),
                DataAccess.CreateParameterInt32( orderItem.DownloadCount ),
            
            };

            string id = DataAccess.ExecuteScalar( sql, parameters );
            // The new ID is copied into the recurring child before its insert, so that the
            // recurring row links back to this item.
            orderItem.OrderItemID = id;
            orderItem.OrderItemRecurring.OrderItemID = id;
            // "0" marks a non-recurring item: RecurringID "0" skips the recurring insert, while
            // any other value such as "5" creates the record.
            if ( orderItem.RecurringID != "0" )
                _orderItemRecurringAccess.Create( orderItem.OrderItemRecurring );
            return orderItem;
        }

        /// <summary>
        /// Only quantity, name, SKU, unit price and download count change; order, product, model,
        /// gift registry, upload file and recurring fields keep their inserted values, and the
        /// recurring record is changed only through UpdateRecurringItem.
        /// </summary>
        private OrderItem Update( OrderItem orderItem )
        {
            string sql = "UPDATE OrderItem SET " +
                    " Quantity = @Quantity , " +
                    " Name = @Name , " +
                    " Sku = @Sku , " +
                    " UnitPrice = @UnitPrice , " +
                    " DownloadCount = @DownloadCount " +
                    "WHERE OrderItemID = @OrderItemID "
                    ;

            // The key parameter comes last to match @OrderItemID in the WHERE clause.
            DbParameter[] parameters = 
            {
                DataAccess.CreateParameterInt32( orderItem.Quantity ),
                DataAccess.CreateParameterString( orderItem.Name ),
                DataAccess.CreateParameterString( orderItem.Sku ),
                DataAccess.CreateParameterDecimalMoney( orderItem.UnitPrice ),
                DataAccess.CreateParameterInt32( orderItem.DownloadCount ),

                DataAccess.CreateParameterString( orderItem.OrderItemID ),
            };


            DataAccess.ExecuteNonQuery( sql, parameters );
            return orderItem;
        }

        /// <summary>
        /// Text columns use ToString, so a DBNull becomes an empty string, while numeric columns go
        /// through ConvertUtilities.
        /// </summary>
        private OrderItem CreateOneFromRow( DataRow row )
        {
            OrderItem orderItem = new OrderItem();
            orderItem.OrderItemID = row["OrderItemID"].ToString();
            orderItem.OrderID = row["OrderID"].ToString();
            orderItem.ProductID = row["ProductID"].ToString();
            orderItem.Name = row["Name"].ToString();
            orderItem.Quantity = ConvertUtilities.ToInt32( row["Quantity"] );
            orderItem.Sku = row["Sku"].ToString();
            orderItem.Model = row["Model"].ToString();
            orderItem.UnitPrice = ConvertUtilities.ToDecimal( row["UnitPrice"] );
            orderItem.GiftRegistryItemID = row["GiftRegistryItemID"].ToString();
            orderItem.UploadFile = row["UploadFile"].ToString();
            orderItem.RecurringID = row["RecurringID"].ToString();
            // Each row triggers a separate lookup of its recurring record by the item's ID.
            orderItem.OrderItemRecurring = _orderItemRecurringAccess.GetOne( orderItem.OrderItemID );
            orderItem.DownloadCount = ConvertUtilities.ToInt32( row["DownloadCount"] );

            return orderItem;
        }

        /// <summary>
        /// Gift certificates are removed before the item row and the recurring record after it;
        /// Delete wraps all three in one transaction.
        /// </summary>
        private void DeleteOrderItemAndRelatedDetails( string orderItemID )
        {
            DataAccessContext.GiftCertificateRepository.DeleteByOrderItemID( orderItemID );

            string sql = "DELETE FROM OrderItem WHERE OrderItemID = @OrderItemID; ";

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString( orderItemID )
            };

            DataAccess.ExecuteNonQuery( sql, parameters );
            _orderItemRecurringAccess.Delete( orderItemID );
        }

        /// <summary>
        /// endIndex is inclusive but capped by the row count: with 3 rows, start 0 and end 3, i
        /// runs 0, 1, 2 and stops at 3 because of Rows.Count.
        /// </summary>
        private IList<OrderItem> ConvertTableToList( DataTable table, int startIndex, int endIndex )
        {
            IList<OrderItem> orderItemCollection = new List<OrderItem>();

            for ( int i = startIndex; i <= endIndex && i < table.Rows.Count; ++i )
            {
                orderItemCollection.Add( CreateOneFromRow( table.Rows[i] ) );
            }

            return orderItemCollection;
        }

        private IList<OrderItem> ConvertTableToList( DataTable table )
        {
            // Passing Rows.Count as the end relies on the row-count cap in the loop to avoid
            // reading past the last row.
            return ConvertTableToList( table, 0, table.Rows.Count );
        }

        /// <summary>
        /// Sort text must be one or more comma-separated column names, each optionally followed by
        /// ASC or DESC; "Name DESC, Sku" becomes "ORDER BY Name DESC, Sku", while "Name;x" or blank
        /// text yields "" and the query stays unordered.
        /// </summary>
        private string CreateSortByText( string sortBy )
        {
            if ( sortBy == null || sortBy.Trim() == "" )
                return "";
            else if ( !Regex.IsMatch( sortBy, @"^\s*[A-Za-z0-9_\.\[\]]+(\s+(ASC|DESC))?\s*(,\s*[A-Za-z0-9_\.\[\]]+(\s+(ASC|DESC))?\s*)*$", RegexOptions.IgnoreCase ) )
                return "";
            else
                return "ORDER BY " + sortBy;
        }

        #endregion

        #region IOrderItemRepository Members

        public OrderItem Save( OrderItem orderItem )
        {
            OrderItem retOrderItem;
            
            // An ID of "0" marks an item not yet stored.
            if ( orderItem.OrderItemID == "0" )
                retOrderItem = Create( orderItem );
            else
                retOrderItem = Update( orderItem );

            return retOrderItem;
        }

        public OrderItem GetOne( string orderItemID )
        {
            string sql = "SELECT " + AllOrderItemFields +
                "FROM OrderItem WHERE OrderItemID = @OrderItemID;";

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString( orderItemID )
            };

            DataTable table = DataAccess.ExecuteSelect( sql, parameters );

            // Returns null when no row matches, so callers must check for it.
            if ( table.Rows.Count > 0 )
                return CreateOneFromRow( table.Rows[0] );
            else
                return null;
        }

        public void Delete( string orderItemID )
        {
            // Complete is reached only if the deletes finish without an exception.
            using ( DataTransactionScope transaction = new DataTransactionScope() )
            {
                DeleteOrderItemAndRelatedDetails( orderItemID );
                transaction.Complete();
            }
        }

        /// <summary>
        /// Unlike Delete, this removes only the OrderItem rows, without gift certificates or
        /// recurring records and outside a transaction scope.
        /// </summary>
        public void DeleteByOrderID( string orderID )
        {
            string sql = "DELETE FROM OrderItem WHERE OrderID = @OrderID; ";

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString( orderID )
            };

            DataAccess.ExecuteNonQuery( sql, parameters );
        }

        public IList<OrderItem> GetByOrderID( string orderID )
        {
            // Sorting by OrderItemID returns the items of an order in their insertion order of
            // keys.
            string sql = "SELECT " + AllOrderItemFields +
                "FROM OrderItem WHERE OrderID = @OrderID ORDER BY OrderItemID; ";

            DbParameter[] parameters =
            {
                DataAccess.CreateParameterString( orderID )
            };

            
            DataTable itemsTable = DataAccess.ExecuteSelect( sql, parameters );
            

            return ConvertTableToList( itemsTable, 0, itemsTable.Rows.Count );
        }

        public decimal GetSubtotal( string OrderID )
        {
            // Example: rows of 2 at 10.00 and 1 at 5.50 give a subtotal of 25.50.
            string sql = "SELECT SUM ( UnitPrice * Quantity ) FROM OrderItem Where OrderID = @OrderID ";
            DbParameter[] paramters =
            {
                DataAccess.CreateParameterString( OrderID )
            };


            string subTotal = DataAccess.ExecuteScalar( sql, paramters );
            // SUM over no matching rows gives SQL NULL, so an empty result is treated as 0.
            if ( string.IsNullOrEmpty( subTotal ) )
                subTotal = "0";
            return ConvertUtilities.ToDecimal( subTotal );
        }

        public void UpdateRecurringItem( OrderItemRecurring orderItemRecurring )
        {
            _orderItemRecurringAccess.Update( orderItemRecurring );
        }

        /// <summary>
        /// Returns child orders whose ParentID is orderID and that contain recurring items,
        /// left-joined to their items and recurring status; a child order without items still
        /// appears with null item columns.
        /// </summary>
        public DataTable GetAllChildOrderRecurring( int orderID )
        {
            string sql = "" +

            "SELECT A.OrderID, OrderItemID, GatewayPaymentStatus, RecurringStatus, RecurringPeriod " +
            "FROM ( " +
                "SELECT * FROM Orders WHERE ParentID = @ParentID AND ContainsRecurring = @ContainsRecurring " +
            ") AS A " +
            "LEFT JOIN " +
                "(SELECT OrderItem.OrderItemID, OrderID, RecurringStatus, RecurringPeriod " +
                "FROM OrderItem " +
                "LEFT JOIN OrderItemRecurring ON OrderItem.OrderItemID = OrderItemRecurring.OrderItemID " +
                ") AS B ON A.OrderID = B.OrderID";


            // Order matters: the first parameter fills @ParentID and the second
            // @ContainsRecurring.
            DbParameter[] parameters =
            {
                DataAccess.CreateParameterInt32( orderID ),
                DataAccess.CreateParameterBool( true )
            };

            DataTable allOrder = DataAccess.ExecuteSelect( sql, parameters );
            return allOrder;
        }

        #endregion

        #region Torvalio.Domain.IRepository implementation

        public IList<TableSchemaItem> GetTableSchema()
        {
            // WHERE 0 = 1 returns no rows but keeps the column shape, which the schema conversion
            // reads.
            DataTable table = DataAccess.ExecuteSelect( "SELECT " + AllOrderItemFields +
                "FROM  OrderItem WHERE 0 = 1; " );

            return RepositoryUtilities.ConvertTableToSchemaItemList( table );
        }

        /// <summary>
        /// One recurring-access instance serves every create, read, update and delete of this
        /// repository object.
        /// </summary>
        private OrderItemRecurringAccess _orderItemRecurringAccess = new OrderItemRecurringAccess();
        #endregion

        //= Usage: Export Order Item
        public IList<OrderItem> ExportOrderItem( string sortBy, SearchFilter searchFilter )
        {
            // The search helper fills this list with the parameters its WHERE clause refers to.
            ArrayList cmdParameters = new ArrayList();

            SearchFilterHelperNew searchHelper = new SearchFilterHelperNew();
            string strWhere = searchHelper.CreateCommandWithWhere( searchFilter, searchFilter.FieldName, cmdParameters );

            // If the sort text fails the pattern check, the export runs with the filter only and
            // no ORDER BY.
            string sql = "SELECT " + AllOrderItemFields + "FROM OrderItem " + strWhere + CreateSortByText( sortBy ) + "; ";
            DataTable table = DataAccess.ExecuteSelect( sql, DataAccess.ConvertArrayListToDbParameters( cmdParameters ) );

            return ConvertTableToList( table );
        }
    }
}
