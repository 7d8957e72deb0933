using System.Collections.Generic;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Deluxe.Domain.DataInterfaces;
using Torvalio.Deluxe.Domain.EBay;

namespace Torvalio.Deluxe.Data
{
    /// <summary>
    /// Caches listings by item number and order links by eBay order ID. Writes go through
    /// EBayListRepositoryNoCache.
    /// </summary>
    public class EBayListRepository : IEBayListRepository
    {
        private const string RepositoryName = "EBayListRepository";
        private const string GetEBayListByItemNumberSignature = "GetEBayListByItemNumber";
        private const string GetEBayListOrderByIDSignature = "GetEBayListOrderByID";
        private const string TableName = "EBayList";

        /// <summary>
        /// One cache for the repository; Save clears it all, so both lookups are read again after
        /// any change.
        /// </summary>
        private DataCache _dataCache = new DataCache( RepositoryName );
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( TableName );
        private EBayListRepositoryNoCache _repository = new EBayListRepositoryNoCache();

        public EBayListRepository()
        {
        }

        /// <summary>
        /// Lets the caller supply the dependency that decides when cached lookups go stale.
        /// </summary>
        public EBayListRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        /// <summary>
        /// The cache is cleared after the write succeeds, so the next lookup reads the saved rows.
        /// </summary>
        public EBayList Save( EBayList eBayList )
        {
            EBayList result = _repository.Save( eBayList );
            _dataCache.ClearRepositoryCache();
            return result;
        }

        public IList<EBayList> GetEBayListByItemNumber( string itemNumber )
        {
            IList<EBayList> result = (IList<EBayList>) _dataCache.GetValue( GetEBayListByItemNumberSignature, _cacheDependency, itemNumber );
            // An empty list is not null, so a miss for an unknown item number is cached as well.
            if ( result == null )
            {
                result = _repository.GetEBayListByItemNumber( itemNumber );
                _dataCache.SetValue( GetEBayListByItemNumberSignature, result, itemNumber );
            }

            return result;
        }

        public IList<EBayListOrder> GetEBayListOrderByID( string eBayOrderID )
        {
            // Keyed by eBay order ID alone, under its own signature, apart from item number
            // lookups.
            IList<EBayListOrder> result = (IList<EBayListOrder>) _dataCache.GetValue( GetEBayListOrderByIDSignature, _cacheDependency, eBayOrderID );
            if ( result == null )
            {
                result = _repository.GetEBayListOrderByID( eBayOrderID );
                _dataCache.SetValue( GetEBayListOrderByIDSignature, result, eBayOrderID );
            }

            return result;
        }
    }
}
