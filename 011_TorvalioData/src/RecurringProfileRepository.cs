/*
 * Caches recurring profile lookups in front of RecurringProfileRepositoryNoCache. Each entry is
 * keyed by a method signature plus the ID argument and looked up with a dependency built from the
 * RecurringProfile and OrderItem names. Reads return a cached value when one exists and otherwise
 * query the uncached repository. Save and Delete write through to it and then clear the whole
 * repository cache, so profiles and ID mappings are reloaded afterwards.
 */
using System.Data;
using Torvalio.Base.Data;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Orders;

namespace Torvalio.Data
{
    public class RecurringProfileRepository : IRecurringProfileRepository
    {
        private const string RepositoryName = "RecurringProfileRepository";

        private const string GetOneSignature = "GetOne";
        private const string GetOrderItemIDByReferenceIDSignature = "GetOrderItemIDByReferenceID";
        private const string GetRecurringIDFromReferenceIDSignature = "GetRecurringIDFromReferenceID";

        private DataCache _dataCache = new DataCache( RepositoryName );
        private ICacheDependencyUtility _cacheDependency =
            new CacheDependencyUtility( "RecurringProfile", "OrderItem" );

        private RecurringProfileRepositoryNoCache _repository =
            new RecurringProfileRepositoryNoCache();

        public RecurringProfileRepository()
        {
        }

        public RecurringProfileRepository( ICacheDependencyUtility cacheDependency )
        {
            // Lets the caller supply the dependency used by every GetValue lookup instead of the
            // default one.
            _cacheDependency = cacheDependency;
        }


        // Public methods ----------------------------------   

        public RecurringProfile Save( RecurringProfile recurringProfile )
        {
            RecurringProfile returnObject = _repository.Save( recurringProfile );
            // The cache is cleared only after the save returns, so an exception from the store
            // leaves existing entries in place.
            _dataCache.ClearRepositoryCache();

            return returnObject;
        }

        public RecurringProfile GetOne( string recurringID )
        {
            RecurringProfile returnObject =
                (RecurringProfile)_dataCache.GetValue( GetOneSignature, _cacheDependency, recurringID );

            if ( returnObject == null )
            {
                returnObject = _repository.GetOne( recurringID );
                _dataCache.SetValue( GetOneSignature, returnObject, recurringID );
            }

            return returnObject;
        }

        public string GetOrderItemIDByReferenceID( string referenceID )
        {
            object returnObject =
                (object)_dataCache.GetValue( GetOrderItemIDByReferenceIDSignature,
                    _cacheDependency, referenceID );

            if ( returnObject == null )
            {
                returnObject = _repository.GetOrderItemIDByReferenceID( referenceID );                
            }

            // No profile with referenceID gives an empty ID.
            return System.Convert.ToString( returnObject );
        }

        public void Delete( string recurringID )
        {
            _repository.Delete( recurringID );
            // Clearing after the delete means no cached profile or mapping for the removed ID is
            // served afterwards.
            _dataCache.ClearRepositoryCache();
        }

        public string GetRecurringIDFromReferenceID( string referenceID )
        {
            object returnObject =
                (object)_dataCache.GetValue( GetRecurringIDFromReferenceIDSignature,
                    _cacheDependency, referenceID );

            if ( returnObject == null )
            {
                returnObject = _repository.GetRecurringIDFromReferenceID( referenceID );
                // The mapping from reference ID to recurring ID is cached under its own signature,
                // separate from the order item mapping for the same reference ID.
                _dataCache.SetValue( GetRecurringIDFromReferenceIDSignature, returnObject, referenceID );
            }

            return returnObject.ToString();
        }      
    }
}
