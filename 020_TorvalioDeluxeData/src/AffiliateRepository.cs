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
    /// Caches each page of an affiliate search with its total. A miss reads through to
    /// AffiliateRepositoryNoCache.
    /// </summary>
    public class AffiliateRepository : IAffiliateRepository
    {
        private const string RepositoryName = "AffiliateRepository";
        private const string SearchAffiliateSignature = "SearchAffiliate";
        private const string TableName = "Affiliate";

        private DataCache _dataCache = new DataCache( RepositoryName );
        /// <summary>
        /// A change to the Affiliate table drops every cached search on the next read.
        /// </summary>
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( TableName );
        private AffiliateRepositoryNoCache _repository = new AffiliateRepositoryNoCache();

        public AffiliateRepository()
        {
        }

        /// <summary>
        /// Lets the caller supply the dependency that decides when cached searches go stale.
        /// </summary>
        public AffiliateRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        public IList<Affiliate> SearchAffiliate( string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            // The out value must be set on every path. It is replaced below from the Pair.
            howManyItems = 0;
            // Each page of each search is cached separately, with its total in a Pair.
            Pair pair = (Pair) _dataCache.GetValue( SearchAffiliateSignature, _cacheDependency, sortBy, searchFilter.ToString(),
                startIndex, endIndex );

            if ( pair == null )
            {
                // The list and the total are stored together, so a hit returns both with no query.
                pair = new Pair();
                pair.First = _repository.SearchAffiliate( sortBy, searchFilter, startIndex, endIndex, out howManyItems );
                pair.Second = howManyItems;
                _dataCache.SetValue( SearchAffiliateSignature, pair, sortBy, searchFilter.ToString(), startIndex, endIndex );
            }

            // On a hit the total is the one cached with this page.
            howManyItems = ConvertUtilities.ToInt32( pair.Second );
            return (IList<Affiliate>) pair.First;
        }
    }
}
