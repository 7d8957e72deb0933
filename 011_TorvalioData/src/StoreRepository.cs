/*
 * Caches the results of StoreRepositoryNoCache in a DataCache named for this repository, keyed by
 * method signature plus arguments. Reads try the cache first; on a miss they query through the
 * uncached repository and store what came back. Save and Delete write through and then clear every
 * cached entry for the repository. Search results are cached together with their total count, so a
 * cache hit can still fill the out parameter.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Stores;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class StoreRepository : IStoreRepository
    {
        private const string RepositoryName = "StoreRepository";
        private const string GetOneSignature = "GetOne";
        private const string SearchStoreSignature = "SearchStore";
        private const string GetTableSchemaSignature = "GetTableSchema";
        private const string GetStoreIDByUrlNameSignature = "GetStoreIDByUrlName";
        private const string GetStoreIDByStoreNameSignature = "GetStoreIDByStoreName";
        private const string GetAllSignature = "GetAll";
        private const string TableName = "Store";
        private DataCache _dataCache = new DataCache( RepositoryName );
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( TableName );
        private StoreRepositoryNoCache _repository = new StoreRepositoryNoCache();

        public StoreRepository()
        {
        }

        /// <summary>
        /// The default dependency utility from the field initializer is replaced by the one
        /// supplied.
        /// </summary>
        public StoreRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        public Store Save( Store store )
        {
            Store returnStore = _repository.Save( store );
            _dataCache.ClearRepositoryCache();

            return returnStore;
        }

        public void Delete( string storeID )
        {
            _repository.Delete( storeID );
            _dataCache.ClearRepositoryCache();
        }

        public Store GetOne( string storeID )
        {
            Store returnStore = (Store)_dataCache.GetValue( GetOneSignature, _cacheDependency, storeID );
            if (returnStore == null)
            {
                returnStore = _repository.GetOne( storeID );
                _dataCache.SetValue( GetOneSignature, returnStore, storeID );
            }

            return returnStore;
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            // The key is the signature alone, so one schema list is shared by all callers.
            IList<TableSchemaItem> returnList = (IList<TableSchemaItem>)_dataCache.GetValue( GetTableSchemaSignature,
                _cacheDependency );

            if (returnList == null)
            {
                returnList = _repository.GetTableSchema();
                _dataCache.SetValue( GetTableSchemaSignature, returnList );
            }

            return returnList;
        }

        public IList<Store> SearchStore( string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            Pair result;

            // Set before the lookup because an out parameter must be assigned on every path. On a
            // miss, the uncached search overwrites it.
            howManyItems = 0;

            // The key covers the sort text, the filter's string form and both paging indexes, so
            // each page of each search is cached separately.
            result = (Pair)_dataCache.GetValue( SearchStoreSignature, _cacheDependency, sortBy, searchFilter.ToString(),
                startIndex, endIndex );

            if (result == null)
            {
                // Pair holds the page of stores in First and the total match count in Second,
                // letting one cache entry restore both results.
                result = new Pair();

                result.First = _repository.SearchStore( sortBy, searchFilter,
                    startIndex, endIndex, out howManyItems );

                result.Second = howManyItems;

                _dataCache.SetValue( SearchStoreSignature, result,
                    sortBy, searchFilter.ToString(), startIndex, endIndex );
            }

            // Read from the Pair on both hit and miss. For example, a cached search that matched
            // 42 stores returns 42 here even when the page holds ten.
            howManyItems = ConvertUtilities.ToInt32( result.Second );

            return (IList<Store>)result.First;

        }

        public string GetStoreIDByUrlName( string urlName )
        {
            string storeID = (string)_dataCache.GetValue( GetStoreIDByUrlNameSignature, _cacheDependency, urlName );

            // A null or empty id counts as a miss. The uncached lookup returns "0" when nothing
            // matches, and that value is cached like any other id.
            if (string.IsNullOrEmpty( storeID ))
            {
                storeID = _repository.GetStoreIDByUrlName( urlName );
                _dataCache.SetValue( GetStoreIDByUrlNameSignature, storeID, urlName );

            }

            return storeID;
        }

        public string GetStoreIDByStoreName( string storeName )
        {
            string storeID = (string)_dataCache.GetValue( GetStoreIDByStoreNameSignature, _cacheDependency, storeName );

            if (string.IsNullOrEmpty( storeID ))
            {
                storeID = _repository.GetStoreIDByStoreName( storeName );
                _dataCache.SetValue( GetStoreIDByStoreNameSignature, storeID, storeName );

            }

            return storeID;
        }

        public IList<Store> GetAll( string sortBy )
        {

            IList<Store> returnList = (IList<Store>)_dataCache.GetValue( GetAllSignature, _cacheDependency, sortBy );
            if (returnList == null)
            {
                returnList = _repository.GetAll( sortBy );
                _dataCache.SetValue( GetAllSignature, returnList, sortBy );
            }

            return returnList;
        }
    }
}
