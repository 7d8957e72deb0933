using System.Collections.Generic;
using System.Web.UI;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Deluxe.Domain.DataInterfaces;
using Torvalio.Deluxe.Domain.Marketing;
using Torvalio.Shared.Utilities;

namespace Torvalio.Deluxe.Data
{
    /// <summary>
    /// Caches each page of an affiliate's order search together with its total. A miss reads
    /// through to AffiliateOrderRepositoryNoCache and stores the result.
    /// </summary>
    public class AffiliateOrderRepository : IAffiliateOrderRepository
    {
        private const string RepositoryName = "AffiliateOrderRepository";
        private const string SearchAffiliateOrderSignature = "SearchAffiliateOrder";
        private const string TableName = "AffiliateOrders";

        private DataCache _dataCache = new DataCache( RepositoryName );
        /// <summary>
        /// A change to the AffiliateOrders table drops every cached search on the next read.
        /// </summary>
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( TableName );
        private AffiliateOrderRepositoryNoCache _repository = new AffiliateOrderRepositoryNoCache();

        public AffiliateOrderRepository()
        {
        }

        /// <summary>
        /// Lets the caller supply the dependency that decides when cached searches go stale.
        /// </summary>
        public AffiliateOrderRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        public IList<AffiliateOrder> SearchAffiliateOrder( string affiliateCode, string sortBy, SearchFilter searchFilter, string extraFilter,
            int startIndex, int endIndex, out int howManyItems )
        {
            // An out value must be set on every path. It is overwritten below from the cached or
            // fresh total.
            howManyItems = 0;
            // The key holds the affiliate, the sort, both filters and the page bounds.
            Pair pair = (Pair) _dataCache.GetValue( SearchAffiliateOrderSignature, _cacheDependency, affiliateCode, sortBy,
                searchFilter.ToString(), extraFilter, startIndex, endIndex );

            if ( pair == null )
            {
                // The page and the pre-paging total are cached together. A hit then returns both
                // without running a query.
                pair = new Pair();
                pair.First = _repository.SearchAffiliateOrder( affiliateCode, sortBy, searchFilter, extraFilter,
                    startIndex, endIndex, out howManyItems );
                pair.Second = howManyItems;
                _dataCache.SetValue( SearchAffiliateOrderSignature, pair, affiliateCode, sortBy,
                    searchFilter.ToString(), extraFilter, startIndex, endIndex );
            }

            // On a hit the total comes from the cached Pair, so it matches the total at the time
            // the page was read.
            howManyItems = ConvertUtilities.ToInt32( pair.Second );
            return (IList<AffiliateOrder>) pair.First;
        }
    }
}
