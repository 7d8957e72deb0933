using System.Collections.Generic;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Deluxe.Domain.BundlePromotion;
using Torvalio.Deluxe.Domain.DataInterfaces;

namespace Torvalio.Deluxe.Data
{
    public class PromotionGroupRepository : IPromotionGroupRepository
    {
        private const string RepositoryName = "PromotionGroupRepository";
        private const string GetPromotionGroupSubGroupSignature = "GetPromotionGroupSubGroup";
        private const string TableName = "PromotionGroupSubGroup";

        private DataCache _dataCache = new DataCache( RepositoryName );
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( TableName );
        private PromotionGroupRepositoryNoCache _repository = new PromotionGroupRepositoryNoCache();

        public PromotionGroupRepository()
        {
        }

        /// <summary>
        /// Lets a caller supply the dependency that decides when cached sub-groups go stale, in
        /// place of the one bound to the PromotionGroupSubGroup table.
        /// </summary>
        public PromotionGroupRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        public IList<PromotionGroupSubGroup> GetPromotionGroupSubGroup( string promotionGroupID )
        {
            IList<PromotionGroupSubGroup> result = (IList<PromotionGroupSubGroup>) _dataCache.GetValue(
                GetPromotionGroupSubGroupSignature, _cacheDependency, promotionGroupID );
            // A null means a cache miss. An empty list for a group with no sub-groups is cached
            // too.
            if ( result == null )
            {
                result = _repository.GetPromotionGroupSubGroup( promotionGroupID );
                _dataCache.SetValue( GetPromotionGroupSubGroupSignature, result, promotionGroupID );
            }

            return result;
        }
    }
}
