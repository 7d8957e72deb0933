/*
 * Puts a read-through cache in front of the uncached shipping-zone-group repository. Each read
 * builds a key from a signature constant plus its arguments and asks the DataCache, under a
 * dependency on the ShippingZoneGroup and ShippingZoneItem tables. On a null result it loads from
 * the uncached repository and stores the value under the same key. Paged searches store their page
 * and total count together in one Pair, so a cache hit restores both. Save and Delete pass through
 * to the uncached repository and then clear this repository's cache.
 */
using System.Collections.Generic;
using Torvalio.Domain;
using Torvalio.Domain.Shipping;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Shared.Utilities;
using System.Web.UI;
using Torvalio.Base.Data;

namespace Torvalio.Data
{
    public class ShippingZoneGroupRepository : IShippingZoneGroupRepository
    {
        /// <summary>
        /// Passed to the DataCache, while the signature constants below tell the cached methods
        /// apart within it.
        /// </summary>
        private const string RepositoryName = "ShippingZoneGroupRepository";
        private const string GetOneSignature = "GetOne";
        private const string GetShippingZoneItemByZoneGroupIDSignature = "GetShippingZoneItemByZoneGroupID";
        private const string GetOneShippingZoneItemSignature = "GetOneShippingZoneItem";
        private const string SearchShippingZoneItemSignature = "SearchShippingZoneItem";
        private const string GetShippingZoneItemTableSchemaSignature = "GetShippingZoneItemTableSchema";
        private const string GetAllSignature = "GetAll";
        private const string SearchShippingZoneGroupSignature = "SearchShippingZoneGroup";
        private const string GetTableSchemaSignature = "GetTableSchema";

        private DataCache _dataCache = new DataCache( RepositoryName );
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility(
            "ShippingZoneGroup", "ShippingZoneItem" );
        private ShippingZoneGroupRepositoryNoCache _repository = new ShippingZoneGroupRepositoryNoCache();

        public ShippingZoneGroupRepository()
        {
        }

        /// <summary>
        /// Lets a caller replace the default two-table dependency that every cache read uses.
        /// </summary>
        public ShippingZoneGroupRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        public IList<ShippingZoneItem> GetShippingZoneItemByZoneGroupID( string zoneGroupID )
        {
            // The key is the signature plus the group ID, so each group's item list is cached
            // separately.
            IList<ShippingZoneItem> itemList = (IList<ShippingZoneItem>) _dataCache.GetValue( GetShippingZoneItemByZoneGroupIDSignature, _cacheDependency, zoneGroupID );

            if ( itemList == null )
            {
                itemList = _repository.GetShippingZoneItemByZoneGroupID( zoneGroupID );
                _dataCache.SetValue( GetShippingZoneItemByZoneGroupIDSignature, itemList, zoneGroupID );
            }

            return itemList;
        }

        public IList<ShippingZoneItem> SearchShippingZoneItems( string zoneGroupID, string sortBy, SearchFilter searchFilter,
                            int startIndex, int endIndex, out int howManyItems )
        {
            howManyItems = 0;
            
            // The key includes the group ID, sortBy, the filter's string form and both indexes, so
            // each page of each sort and filter is its own entry. searchFilter must not be null,
            // because ToString() is called on it here.
            Pair resultPair =
                (Pair) _dataCache.GetValue( SearchShippingZoneItemSignature, _cacheDependency,
                    zoneGroupID, sortBy, searchFilter.ToString(), startIndex, endIndex );

            if ( resultPair == null )
            {
                // On a miss, the repository fills howManyItems with the total match count. That
                // count is boxed into Second, beside the page list in First.
                resultPair = new Pair();

                resultPair.First =
                    _repository.SearchShippingZoneItems( zoneGroupID, sortBy, searchFilter,
                    startIndex, endIndex, out howManyItems );

                resultPair.Second = howManyItems;

                _dataCache.SetValue( SearchShippingZoneItemSignature, resultPair, zoneGroupID, sortBy, searchFilter.ToString(),
                                    startIndex, endIndex );
            }

            // On both paths the count is read back from the Pair. For example, a first call for
            // indexes 0 to 9 that finds 42 matches stores the page and 42. A repeat call with the
            // same arguments then returns that page and sets howManyItems to 42 without querying.
            howManyItems = ConvertUtilities.ToInt32( resultPair.Second );
            return (IList<ShippingZoneItem>) resultPair.First;
        }

        public IList<TableSchemaItem> GetShippingZoneItemTableSchemas()
        {
            // No key arguments are passed, so one schema list is cached for all callers under this
            // signature.
            IList<TableSchemaItem> schemaList =
                (IList<TableSchemaItem>) _dataCache.GetValue( GetShippingZoneItemTableSchemaSignature, _cacheDependency );
            if ( schemaList == null )
            {
                schemaList = _repository.GetShippingZoneItemTableSchemas();
                _dataCache.SetValue( GetShippingZoneItemTableSchemaSignature, schemaList );
            }

            return schemaList;
        }

        public ShippingZoneGroup Save( ShippingZoneGroup zoneGroup )
        {
            ShippingZoneGroup newZoneGroup = _repository.Save( zoneGroup );

            // The whole repository cache is cleared rather than single keys, because cached lists,
            // searches and item lists may include the saved group. It runs only after the save
            // returns, so a failed save leaves the cache alone.
            _dataCache.ClearRepositoryCache();

            return newZoneGroup;
        }

        public ShippingZoneGroup GetOne( string zoneGroupID )
        {
            // The key is the group ID, and the uncached result is stored exactly as returned.
            ShippingZoneGroup zoneGroup =
                (ShippingZoneGroup) _dataCache.GetValue( GetOneSignature, _cacheDependency, zoneGroupID );

            if ( zoneGroup == null )
            {
                zoneGroup = _repository.GetOne( zoneGroupID );
                _dataCache.SetValue( GetOneSignature, zoneGroup, zoneGroupID );
            }

            return zoneGroup;
        }

        public void Delete( string zoneGroupID )
        {
            _repository.Delete( zoneGroupID );
            // The cache is cleared after the delete, for the same reason as in Save.
            _dataCache.ClearRepositoryCache();
        }

        public IList<ShippingZoneGroup> GetAll( string sortBy )
        {
            // The key is sortBy, so each sort order gets its own cached list.
            IList<ShippingZoneGroup> zoneGroupList =
                (IList<ShippingZoneGroup>) _dataCache.GetValue( GetAllSignature, _cacheDependency, sortBy );
            if ( zoneGroupList == null )
            {
                zoneGroupList = _repository.GetAll( sortBy );
                _dataCache.SetValue( GetAllSignature, zoneGroupList, sortBy );
            }

            return zoneGroupList;
        }

        public IList<ShippingZoneGroup> SearchShippingZoneGroups( string sortBy, SearchFilter searchFilter,
                            int startIndex, int endIndex, out int howManyItems )
        {
            howManyItems = 0;

            // Uses the same Pair scheme as SearchShippingZoneItems, keyed without a group ID.
            // searchFilter again must not be null.
            Pair resultPair =
                (Pair) _dataCache.GetValue( SearchShippingZoneGroupSignature, _cacheDependency,
                    sortBy, searchFilter.ToString(), startIndex, endIndex );

            if ( resultPair == null )
            {
                resultPair = new Pair();

                resultPair.First =
                    _repository.SearchShippingZoneGroups( sortBy, searchFilter,
                    startIndex, endIndex, out howManyItems );

                resultPair.Second = howManyItems;

                _dataCache.SetValue( SearchShippingZoneGroupSignature, resultPair, sortBy, searchFilter.ToString(),
                                    startIndex, endIndex );
            }

            howManyItems = ConvertUtilities.ToInt32( resultPair.Second );
            return (IList<ShippingZoneGroup>) resultPair.First;
        }

        public IList<TableSchemaItem> GetTableSchemas()
        {
            // Like the item schema, this is a single entry with no key arguments under its own
            // signature.
            IList<TableSchemaItem> schemaList =
                (IList<TableSchemaItem>) _dataCache.GetValue( GetTableSchemaSignature, _cacheDependency );
            if ( schemaList == null )
            {
                schemaList = _repository.GetTableSchemas();
                _dataCache.SetValue( GetTableSchemaSignature, schemaList );
            }

            return schemaList;
        }

        
    }
}
