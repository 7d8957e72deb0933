/*
 * Puts a read-through cache in front of RmaActionRepositoryNoCache. Each read first asks a
 * DataCache named after this repository for an entry keyed by the method name and its arguments.
 * Only on a miss does it query the database and store the result. Save and Delete pass straight to
 * the database and then clear this repository's whole cache, so no cached list or single action
 * outlives a write.
 */
using System.Collections.Generic;
using Torvalio.Base.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain;
using System.Collections;
using Torvalio.Base.Data.Caching;
using Torvalio.Domain.Returns;
using System.Web.UI;

namespace Torvalio.Data
{
    public class RmaActionRepository : IRmaActionRepository
    {
        private const string RepositoryName = "RmaActionRepository";
        private const string GetOneSignature = "GetOne";
        private const string GetAllSignature = "GetAll";
        private const string SearchRmaActionSignature = "SearchRmaAction";
        private const string GetTableSchemaSignature = "GetTableSchema";

        private DataCache _dataCache = new DataCache( RepositoryName );
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( "RmaAction" );
        private RmaActionRepositoryNoCache _repository = new RmaActionRepositoryNoCache();

        public RmaActionRepository()
        {
        }

        /// <summary>
        /// Lets a caller supply its own cache dependency in place of the default one built for
        /// "RmaAction"; the cache and the inner repository are still created by the field
        /// initializers.
        /// </summary>
        public RmaActionRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }
        
        public RmaAction Save( RmaAction rmaAction )
        {
            RmaAction returnValue = _repository.Save( rmaAction );
            _dataCache.ClearRepositoryCache();

            return returnValue;
        }

        public RmaAction GetOne( string rmaActionID )
        {
            RmaAction returnValue = (RmaAction)_dataCache.GetValue( GetOneSignature,
                _cacheDependency, rmaActionID );

            // A null from the cache counts as a miss; the loaded value is then stored under the
            // same signature and ID for later calls.
            if ( returnValue == null )
            {
                returnValue = _repository.GetOne( rmaActionID );
                _dataCache.SetValue( GetOneSignature, returnValue, rmaActionID );
            }

            return returnValue;
        }

        public IList<RmaAction> GetAll( BoolFilter isEnabled )
        {
            IList<RmaAction> returnValue = (IList<RmaAction>)_dataCache.GetValue( GetAllSignature,
                _cacheDependency, isEnabled );

            if ( returnValue == null )
            {
                returnValue = _repository.GetAll( isEnabled );
                _dataCache.SetValue( GetAllSignature, returnValue, isEnabled );
            }

            return returnValue;
        }

        public void Delete( string rmaActionID )
        {
            _repository.Delete( rmaActionID );
            _dataCache.ClearRepositoryCache();
        }

        public IList<RmaAction> SearchRmaAction( string sortBy, SearchFilter searchFilter )
        {
            // The filter enters the cache key through its ToString text, so two filters that print
            // the same share one entry, and a null filter throws before the cache is consulted.
            // The list is kept in the First slot of a Pair and cast back out on return.
            Pair pair = (Pair) _dataCache.GetValue( SearchRmaActionSignature,
                _cacheDependency, sortBy, searchFilter.ToString() );

            if ( pair == null )
            {
                pair = new Pair();
                pair.First = _repository.SearchRmaAction( sortBy, searchFilter );
                _dataCache.SetValue( SearchRmaActionSignature, pair, sortBy, searchFilter.ToString() );
            }

            return (IList<RmaAction>)pair.First;
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            IList<TableSchemaItem> returnValue = (IList<TableSchemaItem>)_dataCache.GetValue( GetTableSchemaSignature,
            _cacheDependency );

            if ( returnValue == null )
            {
                returnValue = _repository.GetTableSchema();
                // The schema call takes no arguments, so one entry keyed by the method name alone
                // serves every call.
                _dataCache.SetValue( GetTableSchemaSignature, returnValue );
            }

            return returnValue;
        }
    }
}
