/*
 * Caches order reads in front of OrderRepositoryNoCache, which does the data access itself. Each
 * read method looks up _dataCache under its own signature constant plus its arguments, watched
 * through _cacheDependency. On a miss it calls the uncached repository and stores the result under
 * the same key. Save, Delete and SetDefaultQBData write through the uncached repository and then
 * clear all of this repository's cache entries, so later reads fetch fresh data. SetStartupOrderID
 * and GetByIsQBExported pass straight through and leave the cache alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;

using System.Data.Common;

using Torvalio;
using Torvalio.Base.Data;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Data;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Orders;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    /// <summary>
    /// Wraps the uncached repository behind the same IOrderRepository contract, so callers can use
    /// either one.
    /// </summary>
    public class OrderRepository : IOrderRepository
    {
        /// <summary>
        /// The constants give each read method its own key prefix, so entries from different
        /// methods never share a key even when their arguments match.
        /// </summary>
        private const string RepositoryName = "OrderRepository";
        private const string GetOneSignature = "GetOne";
        private const string SearchOrderSignature = "SearchOrder";
        private const string ExportOrderSignature = "ExportOrder";
        private const string SumOrderSignature = "SumOrder";
        private const string GetOrdersByProcessedAndStatusSignature = "GetOrdersByProcessedAndStatus";
        private const string GetPaidOrdersByDateTimeSignature = "GetPaidOrdersByDateTime";
        private const string GetOrderSignature = "GetOrder";
        private const string GetTableSchemaSignature = "GetTableSchema";
        private const string GetTableOrderHistorySchemaSignature = "GetTableOrderHistorySchema";
        private const string GetMaximumOrderIDSignature = "GetMaximumOrderID";
        private const string GetOrderIDByGatewayIDSignature = "GetOrderIDByGatewayID";
        private const string GetLastestOrderSignature = "GetLastestOrder";

        /// <summary>
        /// Every entry this instance stores sits under RepositoryName, which lets
        /// ClearRepositoryCache drop them all in one call after a write.
        /// </summary>
        private DataCache _dataCache = new DataCache( RepositoryName );
        /// <summary>
        /// The default dependency is built from three names and is passed on every GetValue call;
        /// the second constructor replaces it.
        /// </summary>
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( "Orders", "OrderNote", "OrderTracking" );
        /// <summary>
        /// All real reads and writes go through this instance; this class only decides whether to
        /// call it.
        /// </summary>
        private OrderRepositoryNoCache _repository = new OrderRepositoryNoCache();

        public OrderRepository()
        {
        }

        /// <summary>
        /// Lets a caller supply the dependency used for cache lookups; the cache and the uncached
        /// repository are still created by the field initializers.
        /// </summary>
        public OrderRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        #region IOrderRepository Members

        public Order Save( Order order )
        {
            Order newOrder = _repository.Save( order );
            // Clearing after the save keeps earlier searches, sums and lookups from returning data
            // that predates this order.
            _dataCache.ClearRepositoryCache( );
            return newOrder;
        }

        /// <summary>
        /// Deletes first and then clears, so no cached list still contains the removed order.
        /// </summary>
        public void Delete( string orderID )
        {
            _repository.Delete( orderID );
            _dataCache.ClearRepositoryCache( );
        }

        public Order GetOne( string orderID )
        {
            Order order = (Order) _dataCache.GetValue( GetOneSignature, _cacheDependency,
                                        orderID );
            // A null lookup is treated as a miss, so an order the repository cannot find is
            // requested from it again on every call.
            if (order == null)
            {
                order = _repository.GetOne( orderID );
                _dataCache.SetValue( GetOneSignature, order,
                                        orderID );
            }

            return order;
        }

        /// <summary>
        /// Flattens the extra filter parameters into one key part so that different parameter
        /// values give different cache keys. Each value gets a leading comma: values 5 and "A" give
        /// ",5,A", and an empty array gives an empty string.
        /// </summary>
        private string ConvertDbParameterArrayToString( DbParameter[] parameterExtraFilter )
        {
            string parameterToString = string.Empty;

            foreach (DbParameter parameter in parameterExtraFilter)
            {
                parameterToString += "," + parameter.Value.ToString();
            };

            return parameterToString;
        }

        /// <summary>
        /// Paged search whose cache key holds every argument, including startIndex and endIndex.
        /// Each page is therefore cached as its own entry.
        /// </summary>
        public IList<Order> SearchOrder(
            string sortBy, SearchFilter searchFilter, string extraFilter, string storeID,
            int startIndex, int endIndex, out int howManyItems, params DbParameter[] parameterExtraFilter )
        {
            // An out parameter must be assigned before the method returns; on both a hit and a
            // miss it is overwritten further down.
            howManyItems = 0;

            // Only the parameter values, joined by ConvertDbParameterArrayToString, go into the
            // key; the parameter names do not.
            Pair pair = (Pair)_dataCache.GetValue( SearchOrderSignature, _cacheDependency,
                                                   sortBy, searchFilter.ToString(), extraFilter, storeID,
                                                   startIndex, endIndex, ConvertDbParameterArrayToString(parameterExtraFilter) );
            if (pair == null)
            {
                pair = new Pair( );
                pair.First = _repository.SearchOrder( sortBy, searchFilter, extraFilter, storeID,
                                                      startIndex, endIndex, out howManyItems, parameterExtraFilter );
                // The list and the total row count are cached together, so a cache hit can still
                // fill howManyItems without asking the repository.
                pair.Second = howManyItems;

                _dataCache.SetValue( SearchOrderSignature, pair,
                                     sortBy, searchFilter.ToString(), extraFilter, storeID,
                                     startIndex, endIndex, ConvertDbParameterArrayToString( parameterExtraFilter ) );
            }

            // Reading the count back from the pair works the same way on a hit and on a miss,
            // where it was just stored.
            howManyItems = ConvertUtilities.ToInt32( pair.Second );
            return (IList<Order>)pair.First;
        }

        /// <summary>
        /// Same flow as the string-filter overload; here the typed filter enters the key through
        /// its ToString result.
        /// </summary>
        public IList<Order> SearchOrder(
            string sortBy, SearchFilter searchFilter, OrderCreateExtraFilter extraFilter, string storeID,
            int startIndex, int endIndex, out int howManyItems, params DbParameter[] parameterExtraFilter )
        {
            howManyItems = 0;

            Pair pair = (Pair)_dataCache.GetValue( SearchOrderSignature, _cacheDependency,
                                                   sortBy, searchFilter.ToString( ), extraFilter.ToString(), storeID,
                                                   startIndex, endIndex, ConvertDbParameterArrayToString( parameterExtraFilter ) );
            if (pair == null)
            {
                pair = new Pair( );
                pair.First = _repository.SearchOrder( sortBy, searchFilter, extraFilter, storeID,
                                                      startIndex, endIndex, out howManyItems, parameterExtraFilter );
                pair.Second = howManyItems;

                _dataCache.SetValue( SearchOrderSignature, pair,
                                     sortBy, searchFilter.ToString( ), extraFilter.ToString(), storeID,
                                     startIndex, endIndex, ConvertDbParameterArrayToString( parameterExtraFilter ) );
            }

            howManyItems = ConvertUtilities.ToInt32( pair.Second );
            return (IList<Order>)pair.First;
        }

        /// <summary>
        /// Unpaged search. Its key has no start or end index, so it holds fewer parts than the
        /// paged overloads under the same signature.
        /// </summary>
        public IList<Order> SearchOrder(
            string sortBy, SearchFilter searchFilter, string extraFilter, string storeID, out int howManyItems, params DbParameter[] parameterExtraFilter )
        {
            howManyItems = 0;

            Pair pair = (Pair)_dataCache.GetValue( SearchOrderSignature, _cacheDependency,
                                                   sortBy, searchFilter.ToString( ), extraFilter, storeID, ConvertDbParameterArrayToString( parameterExtraFilter ) );
            if (pair == null)
            {
                pair = new Pair( );
                pair.First = _repository.SearchOrder( sortBy, searchFilter, extraFilter, storeID, out howManyItems, parameterExtraFilter );
                pair.Second = howManyItems;

                _dataCache.SetValue( SearchOrderSignature, pair,
                                     sortBy, searchFilter.ToString( ), extraFilter, storeID, ConvertDbParameterArrayToString( parameterExtraFilter ) );
            }

            howManyItems = ConvertUtilities.ToInt32( pair.Second );
            return (IList<Order>)pair.First;
        }

        /// <summary>
        /// Unpaged search with the typed filter; the list and count are cached as a Pair, as in the
        /// other overloads.
        /// </summary>
        public IList<Order> SearchOrder(
            string sortBy, SearchFilter searchFilter, OrderCreateExtraFilter extraFilter, string storeID, out int howManyItems, params DbParameter[] parameterExtraFilter )
        {
            howManyItems = 0;

            Pair pair = (Pair)_dataCache.GetValue( SearchOrderSignature, _cacheDependency,
                                                   sortBy, searchFilter.ToString(), extraFilter.ToString(), storeID, ConvertDbParameterArrayToString( parameterExtraFilter ) );
            if (pair == null)
            {
                pair = new Pair();
                pair.First = _repository.SearchOrder( sortBy, searchFilter, extraFilter, storeID, out howManyItems, parameterExtraFilter );
                pair.Second = howManyItems;

                _dataCache.SetValue( SearchOrderSignature, pair,
                                     sortBy, searchFilter.ToString( ), extraFilter.ToString(), storeID, ConvertDbParameterArrayToString( parameterExtraFilter ) );
            }

            howManyItems = ConvertUtilities.ToInt32( pair.Second );
            return (IList<Order>)pair.First;
        }

        /// <summary>
        /// Export returns only a list, so the list itself is cached, with no count pair.
        /// </summary>
        public IList<Order> ExportOrder(
            string sortBy, SearchFilter searchFilter, OrderCreateExtraFilter extraFilter, string storeID, params DbParameter[] parameterExtraFilter )
        {
            IList<Order> orders = (IList<Order>) _dataCache.GetValue( ExportOrderSignature, _cacheDependency,
                                                         sortBy, searchFilter.ToString(), extraFilter.ToString(), storeID, ConvertDbParameterArrayToString( parameterExtraFilter ) );
            if (orders == null)
            {
                orders = _repository.ExportOrder( sortBy, searchFilter, extraFilter, storeID, parameterExtraFilter );

                _dataCache.SetValue( ExportOrderSignature, orders,
                                     sortBy, searchFilter.ToString( ), extraFilter.ToString(), storeID, ConvertDbParameterArrayToString( parameterExtraFilter ) );
            }
            
            return orders;
        }

        /// <summary>
        /// The sum is cached per filter, extra filter and store.
        /// </summary>
        public decimal SumOrder( SearchFilter searchFilter, OrderCreateExtraFilter extraFilter, string storeID  )
        {
            decimal sum = ConvertUtilities.ToDecimal( _dataCache.GetValue( SumOrderSignature, _cacheDependency, searchFilter.ToString(), extraFilter.ToString(), storeID ) );
            // A zero sum counts as a miss, so a total that is truly zero is computed by the
            // repository on every call.
            if (sum == 0)
            {
                sum = _repository.SumOrder( searchFilter, extraFilter, storeID );
                _dataCache.SetValue( SumOrderSignature, sum, 
                                     searchFilter.ToString(), extraFilter.ToString(), storeID );
            }
        
            
            return sum;
        }

        /// <summary>
        /// The key holds the processed flag and the status string, so each combination is cached on
        /// its own.
        /// </summary>
        public IList<Order> GetOrdersByProcessedAndStatus( bool processed, string status )
        {
            IList<Order> orders = (IList<Order>)_dataCache.GetValue( GetOrdersByProcessedAndStatusSignature, _cacheDependency, 
                                                                     processed, status );
            if (orders == null)
            {
                orders = _repository.GetOrdersByProcessedAndStatus( processed, status );
                _dataCache.SetValue( GetOrdersByProcessedAndStatusSignature, orders, 
                                     processed, status );
            }

            return orders;
        }

        /// <summary>
        /// The key holds all three arguments; for example, start 100, 7 days and limit 50 gets one
        /// entry, and changing any of the three gives another.
        /// </summary>
        public IList<Order> GetOrder( int startOrderID, int numberOfDays, int limitCount )
        {
            IList<Order> orders = (IList<Order>)_dataCache.GetValue( GetOrderSignature, _cacheDependency,
                                                                     startOrderID, numberOfDays, limitCount );
            if (orders == null)
            {
                orders = _repository.GetOrder( startOrderID, numberOfDays, limitCount );
                _dataCache.SetValue( GetOrderSignature, orders,
                                     startOrderID, numberOfDays, limitCount );
            }

            return orders;
        }

        /// <summary>
        /// Both from and to must have values, because Value is read on each of them to build the
        /// key before the repository is called.
        /// </summary>
        public IList<Order> GetPaidOrdersByDateTime( DateTime? from, DateTime? to )
        {
            // Formatting with the US culture makes the key text independent of the current thread
            // culture, so one date range always maps to the same entry.
            IList<Order> orders = (IList<Order>)_dataCache.GetValue( GetPaidOrdersByDateTimeSignature, _cacheDependency,
                                                                     from.Value.ToString( Culture.USCultureInfo ), to.Value.ToString( Culture.USCultureInfo ) );
            if (orders == null)
            {
                orders = _repository.GetPaidOrdersByDateTime( from, to );
                _dataCache.SetValue( GetPaidOrdersByDateTimeSignature, orders,
                                     from.Value.ToString( Culture.USCultureInfo ), to.Value.ToString( Culture.USCultureInfo ) );
            }

            return orders;
        }

        /// <summary>
        /// Each limitCount value gets its own cached list until the next write clears the
        /// repository cache.
        /// </summary>
        public IList<Order> GetLastestOrder( int limitCount )
        {
            IList<Order> orders = (IList<Order>)_dataCache.GetValue( GetLastestOrderSignature, _cacheDependency,
                                                                     limitCount );
            if (orders == null)
            {
                orders = _repository.GetLastestOrder( limitCount );
                _dataCache.SetValue( GetLastestOrderSignature, orders,
                                     limitCount );
            }

            return orders;
        }

        /// <summary>
        /// No key parts are added, so the whole table schema lives in a single entry under its
        /// signature.
        /// </summary>
        public IList<TableSchemaItem> GetTableSchema()
        {
            IList<TableSchemaItem> tableSchema =
                (IList<TableSchemaItem>)_dataCache.GetValue( GetTableSchemaSignature, _cacheDependency );
            if (tableSchema == null)
            {
                tableSchema = _repository.GetTableSchema();
                _dataCache.SetValue( GetTableSchemaSignature, tableSchema );
            }

            return tableSchema;
        }

        public IList<TableSchemaItem> GetTableOrderHistorySchema()
        {
            IList<TableSchemaItem> tableSchema =
                (IList<TableSchemaItem>)_dataCache.GetValue( GetTableOrderHistorySchemaSignature, _cacheDependency );
            if (tableSchema == null)
            {
                tableSchema = _repository.GetTableOrderHistorySchema();
                _dataCache.SetValue( GetTableOrderHistorySchemaSignature, tableSchema );
            }

            return tableSchema;
        }

        /// <summary>
        /// An empty or null cached value counts as a miss, so the repository is asked whenever
        /// nothing usable is cached.
        /// </summary>
        public string GetMaximumOrderID()
        {
            string maxOrderID = (string)_dataCache.GetValue( GetMaximumOrderIDSignature, _cacheDependency );
            // The cached maximum ID is replaced only on a miss or after a write clears the cache;
            // Save clears it, so a newly saved order is seen.
            if (String.IsNullOrEmpty(maxOrderID))
            {
                maxOrderID = _repository.GetMaximumOrderID();
                _dataCache.SetValue( GetMaximumOrderIDSignature, maxOrderID );
            }

            return maxOrderID;
        }

        /// <summary>
        /// Goes straight to the uncached repository; the cache is not cleared here.
        /// </summary>
        public void SetStartupOrderID( string startOrderID )
        {
            _repository.SetStartupOrderID( startOrderID );
        }

        /// <summary>
        /// Maps a gateway order ID to the order ID, cached per gateway ID.
        /// </summary>
        public string GetOrderIDByGatewayID( string gatewayOrderID )
        {
            string orderID = (string)_dataCache.GetValue( GetOrderIDByGatewayIDSignature, _cacheDependency, gatewayOrderID );
            // When the repository returns null or an empty string, it is stored but still treated
            // as a miss on the next lookup.
            if (String.IsNullOrEmpty( orderID ))
            {
                orderID = _repository.GetOrderIDByGatewayID( gatewayOrderID );
                _dataCache.SetValue( GetOrderIDByGatewayIDSignature, orderID, gatewayOrderID );
            }

            return orderID;

        }
        #region IOrderRepository Members

        /// <summary>
        /// Always reads through the uncached repository, so its results are never stored in or
        /// served from the cache.
        /// </summary>
        public IList<Order> GetByIsQBExported( bool qbIsExported, string storeID, string existList )
        {
            IList<Order> orders = _repository.GetByIsQBExported( qbIsExported, storeID, existList );
            return orders;
        }

        #endregion

        #endregion

        #region IOrderRepository Members


        /// <summary>
        /// Writes through the repository and then clears the cache, like Save and Delete, because
        /// cached orders may hold the changed data.
        /// </summary>
        public void SetDefaultQBData( string qbTxnID )
        {
            _repository.SetDefaultQBData( qbTxnID );
            _dataCache.ClearRepositoryCache();
        }

        #endregion        
    }
}
