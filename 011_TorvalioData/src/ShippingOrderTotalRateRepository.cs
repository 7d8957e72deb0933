/*
 * Puts a cache in front of ShippingOrderTotalRateRepositoryNoCache for order-total shipping rates.
 * Reads look in a DataCache under a signature string plus their arguments, consulting the table
 * dependency, and on a miss load from the uncached repository and store the result. Every write
 * (Save, Delete, DeleteByShippingID) goes through first and then clears the whole repository
 * cache, so later reads of any key return to the database. Paged searches cache their page and
 * total count together as one Pair.
 */
using System.Collections.Generic;
using System.Web.UI;
using System.Data;
using System.Data.SqlClient;
using Torvalio.Base.Data;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain.Shipping;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class ShippingOrderTotalRateRepository : IShippingOrderTotalRateRepository
    {
        #region Private

        private const string RepositoryName = "ShippingOrderTotalRateRepository";
        private const string GetOneSignature = "GetOne";
        private const string SearchShippingOrderTotalRateItemSignature = "SearchShippingOrderTotalRateItem";
        private const string GetAllByShippingIDSignature = "GetAllByShippingID";
        private const string GetTableSchemaSignature = "GetTableSchema";

        private const string TableName = "ShippingOrderTotalRate";

        /// <summary>
        /// Shared by every read method; ClearRepositoryCache empties all entries stored under
        /// RepositoryName, not only keys touched by a write.
        /// </summary>
        private DataCache _dataCache = new DataCache( RepositoryName );
        private ICacheDependencyUtility _cacheDependency
            = new CacheDependencyUtility( TableName );
        private ShippingOrderTotalRateRepositoryNoCache _repository
            = new ShippingOrderTotalRateRepositoryNoCache();

        #endregion

        public ShippingOrderTotalRateRepository()
        {
        }

        /// <summary>
        /// Swaps in a caller-supplied dependency for GetValue checks; the cache itself and the
        /// uncached repository keep their defaults.
        /// </summary>
        public ShippingOrderTotalRateRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        public ShippingOrderTotalRate Save( ShippingOrderTotalRate shippingOrderTotalRate )
        {
            // For a new rate, whose ID is "0", the uncached repository inserts it and sets the new
            // ID on the same object it returns.
            ShippingOrderTotalRate shippingOrderTotalRateNew = _repository.Save( shippingOrderTotalRate );

            // Cleared after the write so that lists and searches that held the old row are not
            // served afterwards.
            _dataCache.ClearRepositoryCache();

            return shippingOrderTotalRateNew;
        }

        public ShippingOrderTotalRate GetOne( string shippingOrderTotalRateID )
        {
            ShippingOrderTotalRate shippingOrderTotalRate = (ShippingOrderTotalRate)_dataCache.GetValue(
                GetOneSignature, _cacheDependency, shippingOrderTotalRateID );

            if ( shippingOrderTotalRate == null )
            {
                shippingOrderTotalRate = _repository.GetOne( shippingOrderTotalRateID );

                _dataCache.SetValue( GetOneSignature, shippingOrderTotalRate, shippingOrderTotalRateID );
            }

            return shippingOrderTotalRate;
        }

        public void Delete( string shippingOrderTotalRateID )
        {
            _repository.Delete( shippingOrderTotalRateID );

            _dataCache.ClearRepositoryCache();
        }

        public void DeleteByShippingID( string shippingID )
        {
            _repository.DeleteByShippingID( shippingID );

            _dataCache.ClearRepositoryCache();
        }

        public IList<ShippingOrderTotalRate> GetAllByShippingID( string shippingID, string sortBy )
        {
            // Both shippingID and sortBy are part of the key, so the same shipping sorted two ways
            // takes two cache entries.
            IList<ShippingOrderTotalRate> shippingOrderTotalRate = (IList<ShippingOrderTotalRate>)_dataCache.GetValue(
                GetAllByShippingIDSignature, _cacheDependency, shippingID, sortBy );

            if ( shippingOrderTotalRate == null )
            {
                shippingOrderTotalRate = _repository.GetAllByShippingID( shippingID, sortBy );

                _dataCache.SetValue( GetAllByShippingIDSignature, shippingOrderTotalRate, shippingID, sortBy );
            }

            return shippingOrderTotalRate;
        }

        public IList<ShippingOrderTotalRate> SearchShippingOrderTotalRateItem( string 
            shippingID, string sortBy, SearchFilter searchFilter, int startIndex,
                int endIndex, out int howManyItems )
        {
            howManyItems = 0;
            
            // The key includes searchFilter.ToString() and both page bounds, so each page of each
            // filter is a separate entry; searchFilter must not be null because ToString is called
            // on it.
            Pair cachedPair = (Pair)_dataCache.GetValue(
                SearchShippingOrderTotalRateItemSignature, _cacheDependency, 
                    shippingID, sortBy, searchFilter.ToString(), startIndex, endIndex );
            
            if ( cachedPair == null )
            {
                // The page list and the out count are stored together because an out value cannot
                // be cached on its own; First holds the list, Second the total match count.
                cachedPair = new Pair();

                cachedPair.First = _repository.SearchShippingOrderTotalRateItem(
                    shippingID, sortBy, searchFilter, startIndex, endIndex, out howManyItems );

                cachedPair.Second = howManyItems;

                _dataCache.SetValue( SearchShippingOrderTotalRateItemSignature, cachedPair, 
                    shippingID, sortBy, searchFilter.ToString(), startIndex, endIndex );
            }

            // On a hit the count comes from the cached pair; on a miss it passes through the pair
            // as well, so both paths report it the same way.
            howManyItems = ConvertUtilities.ToInt32( cachedPair.Second );
            return (IList<ShippingOrderTotalRate>)cachedPair.First;
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            // The schema key has no arguments, so one cached list serves every caller until the
            // cache is cleared.
            IList<TableSchemaItem> tableSchemaList =
                (IList<TableSchemaItem>)_dataCache.GetValue( GetTableSchemaSignature, _cacheDependency );
            if ( tableSchemaList == null )
            {
                tableSchemaList = _repository.GetTableSchema();

                _dataCache.SetValue( GetTableSchemaSignature, tableSchemaList );
            }

            return tableSchemaList;
        }
    }
}
