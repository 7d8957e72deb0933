/*
 * Puts a DataCache in front of ShippingWeightRateRepositoryNoCache for weight-based shipping
 * rates. Read methods look up a key made of a signature string and their arguments, passing the
 * table dependency, and on a miss call the uncached repository and store its result. Save, Delete
 * and DeleteByShippingID pass each write through and then clear the whole repository cache, so
 * every cached read is fetched again afterwards. Paged searches store their page list and total
 * count together in one Pair.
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
    public class ShippingWeightRateRepository : IShippingWeightRateRepository
    {
        #region Private

        private const string RepositoryName = "ShippingWeightRateRepository";
        private const string GetOneSignature = "GetOne";
        private const string SearchShippingWeightRateItemSignature = "SearchShippingWeightRateItem";
        private const string GetAllByShippingIDSignature = "GetAllByShippingID";
        private const string GetTableSchemaSignature = "GetTableSchema";

        private const string TableName = "ShippingWeightRate";

        /// <summary>
        /// Holds the entries of all read methods under RepositoryName; ClearRepositoryCache drops
        /// them all at once.
        /// </summary>
        private DataCache _dataCache = new DataCache( RepositoryName );
        private ICacheDependencyUtility _cacheDependency
            = new CacheDependencyUtility( TableName );
        private ShippingWeightRateRepositoryNoCache _repository
            = new ShippingWeightRateRepositoryNoCache();

        #endregion

        public ShippingWeightRateRepository()
        {
        }

        /// <summary>
        /// Only the dependency handed to GetValue changes; the cache and the uncached repository
        /// are still created by the field initializers.
        /// </summary>
        public ShippingWeightRateRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        public ShippingWeightRate Save( ShippingWeightRate shippingWeightRate )
        {
            // The write happens before the cache is cleared, so if it throws, the clear is skipped
            // and the cached entries remain.
            ShippingWeightRate shippingWeightRateNew = _repository.Save( shippingWeightRate );

            _dataCache.ClearRepositoryCache();

            return shippingWeightRateNew;
        }

        public ShippingWeightRate GetOne( string shippingWeightRateID )
        {
            ShippingWeightRate shippingWeightRate = (ShippingWeightRate)_dataCache.GetValue(
                GetOneSignature, _cacheDependency, shippingWeightRateID );

            // Any null from the cache counts as a miss and triggers a database read followed by
            // SetValue under the same ID key.
            if ( shippingWeightRate == null )
            {
                shippingWeightRate = _repository.GetOne( shippingWeightRateID );

                _dataCache.SetValue( GetOneSignature, shippingWeightRate, shippingWeightRateID );
            }

            return shippingWeightRate;
        }

        public void Delete( string shippingWeightRateID )
        {
            _repository.Delete( shippingWeightRateID );

            // Cleared after the delete so that lists and searches still holding the removed row
            // are not returned.
            _dataCache.ClearRepositoryCache();
        }

        public void DeleteByShippingID( string shippingID )
        {
            _repository.DeleteByShippingID( shippingID );

            _dataCache.ClearRepositoryCache();
        }

        public IList<ShippingWeightRate> GetAllByShippingID( string shippingID, string sortBy )
        {
            // Cached per pair of shippingID and sortBy, so each sort order of the same shipping is
            // a separate entry.
            IList<ShippingWeightRate> shippingWeightRate = (IList<ShippingWeightRate>)_dataCache.GetValue(
                GetAllByShippingIDSignature, _cacheDependency, shippingID, sortBy );

            if ( shippingWeightRate == null )
            {
                shippingWeightRate = _repository.GetAllByShippingID( shippingID, sortBy );

                _dataCache.SetValue( GetAllByShippingIDSignature, shippingWeightRate, shippingID, sortBy );
            }

            return shippingWeightRate;
        }

        public IList<ShippingWeightRate> SearchShippingWeightRateItem( string 
            shippingID, string sortBy, SearchFilter searchFilter, int startIndex,
                int endIndex, out int howManyItems )
        {
            howManyItems = 0;
            
            // searchFilter.ToString() and both page bounds are part of the key, so each page of
            // each filter is cached separately; a null searchFilter throws here.
            Pair cachedPair = (Pair)_dataCache.GetValue(
                SearchShippingWeightRateItemSignature, _cacheDependency, 
                    shippingID, sortBy, searchFilter.ToString(), startIndex, endIndex );
            
            if ( cachedPair == null )
            {
                // The out count cannot be cached by itself, so the page list goes into First and
                // the count into Second.
                cachedPair = new Pair();

                cachedPair.First = _repository.SearchShippingWeightRateItem(
                    shippingID, sortBy, searchFilter, startIndex, endIndex, out howManyItems );

                cachedPair.Second = howManyItems;

                _dataCache.SetValue( SearchShippingWeightRateItemSignature, cachedPair, 
                    shippingID, sortBy, searchFilter.ToString(), startIndex, endIndex );
            }

            // Read back from the pair on both paths, so hits and misses report the count the same
            // way.
            howManyItems = ConvertUtilities.ToInt32( cachedPair.Second );
            return (IList<ShippingWeightRate>)cachedPair.First;
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            // No arguments go into this key, so one cached schema list serves every caller until
            // the cache is cleared.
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
