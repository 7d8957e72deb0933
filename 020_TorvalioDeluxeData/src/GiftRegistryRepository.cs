using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Deluxe.Domain.DataInterfaces;
using Torvalio.Deluxe.Domain.GiftRegistry;

namespace Torvalio.Deluxe.Data
{
    public class GiftRegistryRepository : IGiftRegistryRepository
    {
        private const string RepositoryName = "GiftRegistryRepository";
        private const string GetOneSignature = "GetOne";
        private const string TableName = "GiftRegistry";

        private DataCache _dataCache = new DataCache( RepositoryName );
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( TableName );
        private GiftRegistryRepositoryNoCache _repository = new GiftRegistryRepositoryNoCache();

        public GiftRegistryRepository()
        {
        }

        /// <summary>
        /// Lets a caller supply the dependency that decides when cached registries go stale, in
        /// place of the one bound to the GiftRegistry table.
        /// </summary>
        public GiftRegistryRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        public GiftRegistry GetOne( string giftRegistryID )
        {
            GiftRegistry result = (GiftRegistry) _dataCache.GetValue(
                GetOneSignature, _cacheDependency, giftRegistryID );
            // A null from the cache counts as a miss. The registry is then read and stored under
            // its ID.
            if ( result == null )
            {
                result = _repository.GetOne( giftRegistryID );
                _dataCache.SetValue( GetOneSignature, result, giftRegistryID );
            }

            return result;
        }
    }
}
