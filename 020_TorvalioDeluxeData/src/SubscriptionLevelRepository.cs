using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Deluxe.Domain.DataInterfaces;
using Torvalio.Deluxe.Domain.Users;

namespace Torvalio.Deluxe.Data
{
    public class SubscriptionLevelRepository : ISubscriptionLevelRepository
    {
        private const string RepositoryName = "SubscriptionLevelRepository";
        private const string GetOneSignature = "GetOne";
        private const string TableName = "SubscriptionLevel";

        private DataCache _dataCache = new DataCache( RepositoryName );
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( TableName );
        private SubscriptionLevelRepositoryNoCache _repository = new SubscriptionLevelRepositoryNoCache();

        public SubscriptionLevelRepository()
        {
        }

        public SubscriptionLevelRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        /// <summary>
        /// Lets a caller supply the dependency that decides when cached levels go stale, in place
        /// of the one bound to the SubscriptionLevel table.
        /// </summary>
        public SubscriptionLevel GetOne( string subscriptionLevelID )
        {
            SubscriptionLevel result = (SubscriptionLevel) _dataCache.GetValue(
                GetOneSignature, _cacheDependency, subscriptionLevelID );
            // A null means a cache miss. The level read from the database is then stored under its
            // ID.
            if ( result == null )
            {
                result = _repository.GetOne( subscriptionLevelID );
                _dataCache.SetValue( GetOneSignature, result, subscriptionLevelID );
            }

            return result;
        }
    }
}
