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
    /// Caches each page of an affiliate's payment search together with its total. A miss reads
    /// through to AffiliatePaymentRepositoryNoCache.
    /// </summary>
    public class AffiliatePaymentRepository : IAffiliatePaymentRepository
    {
        private const string RepositoryName = "AffiliatePaymentRepository";
        private const string SearchAffiliatePaymentSignature = "SearchAffiliatePayment";
        private const string TableName = "AffiliatePayment";

        private DataCache _dataCache = new DataCache( RepositoryName );
        /// <summary>
        /// A change to the AffiliatePayment table drops every cached search on the next read.
        /// </summary>
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( TableName );
        private AffiliatePaymentRepositoryNoCache _repository = new AffiliatePaymentRepositoryNoCache();

        public AffiliatePaymentRepository()
        {
        }

        /// <summary>
        /// Lets the caller supply the dependency that decides when cached searches go stale.
        /// </summary>
        public AffiliatePaymentRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        public IList<AffiliatePayment> SearchAffiliatePayment( string affiliateCode, string sortBy, SearchFilter searchFilter,
            int startIndex, int endIndex, out int howManyItems )
        {
            howManyItems = 0;
            // The key holds the affiliate, the sort, the filter and the page bounds. Two pages of
            // one search are cached apart.
            Pair pair = (Pair) _dataCache.GetValue( SearchAffiliatePaymentSignature, _cacheDependency, affiliateCode, sortBy,
                searchFilter.ToString(), startIndex, endIndex );

            if ( pair == null )
            {
                // The page and its pre-paging total are stored as one Pair, so a hit needs no
                // query.
                pair = new Pair();
                pair.First = _repository.SearchAffiliatePayment( affiliateCode, sortBy, searchFilter,
                    startIndex, endIndex, out howManyItems );
                pair.Second = howManyItems;
                _dataCache.SetValue( SearchAffiliatePaymentSignature, pair, affiliateCode, sortBy,
                    searchFilter.ToString(), startIndex, endIndex );
            }

            // On a hit the total comes from the cached Pair, not from a new count.
            howManyItems = ConvertUtilities.ToInt32( pair.Second );
            return (IList<AffiliatePayment>) pair.First;
        }
    }
}
