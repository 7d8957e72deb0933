/*
 * Caches order item reads in front of OrderItemRepositoryNoCache. Each read method looks up a
 * DataCache entry keyed by its signature string and arguments, and on a miss it calls the uncached
 * repository and stores the result. Each write method passes the call through and then clears the
 * whole repository cache, so any later read goes back to the database. The cache dependency, which
 * by default lists the OrderItem, Orders and OrderItemRecurring tables, is passed with every
 * lookup.
 */
using System.Collections.Generic;
using System.Data;
using Torvalio.Base.Data;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Orders;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class OrderItemRepository : IOrderItemRepository
    {
        #region Private

        private const string RepositoryName = "OrderItemRepository";
        private const string GetOneSignature = "GetOne";
        private const string GetByOrderIDSignature = "GetByOrderID";
        private const string GetSubtotalSignature = "GetSubtotal";
        private const string GetAllChildOrderRecurringSignature = "GetAllChildOrderRecurring";
        private const string GetTableSchemaSignature = "GetTableSchema";
        private const string ExportOrderItemSignature = "ExportOrderItem";

        /// <summary>
        /// One cache instance per repository object, named by RepositoryName; ClearRepositoryCache
        /// empties entries under that name.
        /// </summary>
        private DataCache _dataCache = new DataCache( RepositoryName );
        private ICacheDependencyUtility _cacheDependency =
            new CacheDependencyUtility( new string[] { "OrderItem", "Orders", "OrderItemRecurring" } );

        /// <summary>
        /// Every database call goes through this instance; this class only adds caching around it.
        /// </summary>
        private OrderItemRepositoryNoCache _repository = new OrderItemRepositoryNoCache();
        #endregion
        #region Constructor
        public OrderItemRepository()
        {
        }
        /// <summary>
        /// Replaces the default dependency on the three order tables with the one given, such as a
        /// different set of tables.
        /// </summary>
        public OrderItemRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }
        #endregion
        #region Method

        public OrderItem Save( OrderItem orderItem )
        {
            OrderItem result = _repository.Save( orderItem );
            // The cache is cleared only after the save has returned, so a save that throws leaves
            // the cached entries as they were.
            _dataCache.ClearRepositoryCache();

            return result;
        }

        public OrderItem GetOne( string orderItemID )
        {
            OrderItem result = (OrderItem)_dataCache.GetValue( GetOneSignature, _cacheDependency, orderItemID );
            // A null from the cache counts as a miss, so a null result from the inner repository
            // is fetched again on every call.
            if( result == null )
            {
                result = _repository.GetOne( orderItemID );
                _dataCache.SetValue( GetOneSignature, result, orderItemID );
            }

            return result;
        }

        public void Delete( string orderItemID )
        {
            _repository.Delete( orderItemID );
            _dataCache.ClearRepositoryCache();
        }

        public void DeleteByOrderID( string orderID )
        {
            _repository.DeleteByOrderID( orderID );
            _dataCache.ClearRepositoryCache();
        }

        public IList<OrderItem> GetByOrderID( string orderID )
        {
            // The key includes orderID, so each order's item list is cached separately.
            IList<OrderItem> result = (IList<OrderItem>)_dataCache.GetValue( GetByOrderIDSignature, _cacheDependency, orderID );
            if( result == null )
            {
                result = _repository.GetByOrderID( orderID );
                _dataCache.SetValue( GetByOrderIDSignature, result, orderID );
            }

            return result;
        }

        public decimal GetSubtotal( string orderID )
        {
            decimal result = ConvertUtilities.ToDecimal( _dataCache.GetValue( GetSubtotalSignature, _cacheDependency, orderID ) );
            // Zero is both the value for a missing entry and a real subtotal, so an order whose
            // subtotal is 0 is queried again on every call.
            if( result == 0 )
            {
                result = _repository.GetSubtotal( orderID );
                _dataCache.SetValue( GetSubtotalSignature, result, orderID );
            }

            return result;
        }

        public void UpdateRecurringItem( OrderItemRecurring orderItemRecurring )
        {
            _repository.UpdateRecurringItem( orderItemRecurring );
            _dataCache.ClearRepositoryCache();
        }

        public DataTable GetAllChildOrderRecurring( int orderID )
        {
            DataTable result = (DataTable)_dataCache.GetValue( GetAllChildOrderRecurringSignature, _cacheDependency, orderID );
            if( result == null )
            {
                result = _repository.GetAllChildOrderRecurring( orderID );
                _dataCache.SetValue( GetAllChildOrderRecurringSignature, result, orderID );
            }

            return result;
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            // The schema does not depend on any argument, so a single entry under this signature
            // serves every call.
            IList<TableSchemaItem> result = (IList<TableSchemaItem>)_dataCache.GetValue( GetTableSchemaSignature, _cacheDependency );
            if( result == null )
            {
                result = _repository.GetTableSchema();
                _dataCache.SetValue( GetTableSchemaSignature, result );
            }

            return result;
        }

        public IList<OrderItem> ExportOrderItem( string sortBy, SearchFilter searchFilter )
        {
            // The key uses sortBy and searchFilter.ToString(), so two filters with the same string
            // form share one cached result.
            IList<OrderItem> result = (IList<OrderItem>)_dataCache.GetValue( ExportOrderItemSignature, _cacheDependency, sortBy, searchFilter.ToString() );
            if( result == null )
            {
                result = _repository.ExportOrderItem( sortBy, searchFilter );
                _dataCache.SetValue( ExportOrderItemSignature, result, sortBy, searchFilter.ToString() );
            }

            return result;
        }
        #endregion
    }
}
