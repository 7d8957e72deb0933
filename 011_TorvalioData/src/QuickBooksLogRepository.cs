using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Deluxe.Data;
using Torvalio.Deluxe.Domain.DataInterfaces;
using Torvalio.Deluxe.Domain.QuickBooks;

namespace Torvalio.Data
{
    /// <summary>
    /// Cached repository of QuickBooks export logs, registered with
    /// Torvalio.Deluxe.Data.QuickBooksLogRepositoryNoCache, which it wraps. Save clears the cache.
    /// </summary>
    public class QuickBooksLogRepository : IQuickBooksLogRepository
    {
        private const string RepositoryName = "QuickBooksLogRepository";
        private const string GetOneSignature = "GetOne";
        private const string TableName = "QuickBooksLog";

        private DataCache _dataCache = new DataCache( RepositoryName );
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( TableName );
        private QuickBooksLogRepositoryNoCache _repository = new QuickBooksLogRepositoryNoCache();

        public QuickBooksLogRepository()
        {
        }

        public QuickBooksLog GetOne( string qbLogID )
        {
            // A null from the cache counts as a miss, so an ID with no log goes to the underlying
            // repository again on every call.
            QuickBooksLog result = (QuickBooksLog) _dataCache.GetValue( GetOneSignature, _cacheDependency, qbLogID );
            if ( result == null )
            {
                result = _repository.GetOne( qbLogID );
                _dataCache.SetValue( GetOneSignature, result, qbLogID );
            }

            return result;
        }

        public QuickBooksLog Save( QuickBooksLog quickBooksLog )
        {
            QuickBooksLog result = _repository.Save( quickBooksLog );
            // This clears every cached entry of this repository, not only the saved log, so no
            // later GetOne returns a log as it was before the save.
            _dataCache.ClearRepositoryCache();
            return result;
        }
    }
}
