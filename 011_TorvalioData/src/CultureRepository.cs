/*
 * Wraps CultureRepositoryNoCache with a DataCache scoped to this repository, keyed by a method
 * signature plus the call's arguments. Each read asks the cache first, passing the cache
 * dependency, and on a miss calls the uncached repository and stores the result under the same
 * key. Each write calls through and then clears the whole repository cache, so a Save or Delete
 * made through this class leaves no earlier entry behind.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Products;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using System.Web.UI;

namespace Torvalio.Data
{
    public class CultureRepository : ICultureRepository
    {
        #region Private

        private const string RepositoryName = "CultureRepository";

        private const string GetOneSignature = "GetOne";
        private const string GetAllSignature = "GetAll";
        private const string GetByEnabledSignature = "GetByEnabled";
        private const string GetIDByNameSignature = "GetIDByName";
        private const string SearchCultureSignature = "SearchCulture";
        private const string GetTableSchemaSignature = "GetTableSchema";

        private DataCache _dataCache;
        private ICacheDependencyUtility _cacheDependency;
        private CultureRepositoryNoCache _repository;

        private const string TableName = "Culture";
        #endregion

        #region Constructor
        /// <summary>
        /// Builds a cache dependency on the Culture table; the second constructor lets callers
        /// supply their own dependency instead.
        /// </summary>
        public CultureRepository()
        {
            _dataCache = new DataCache( RepositoryName );
            _cacheDependency = new CacheDependencyUtility( TableName );
            _repository = new CultureRepositoryNoCache();
        }

        public CultureRepository( ICacheDependencyUtility cacheDependency )
        {
            _dataCache = new DataCache( RepositoryName );
            _cacheDependency = cacheDependency;
            _repository = new CultureRepositoryNoCache();
        }
        #endregion

        #region Public Methods

        public Culture Save( Culture culture )
        {
            Culture retVal = _repository.Save( culture );

            _dataCache.ClearRepositoryCache();

            return retVal;
        }

        /// <summary>
        /// A null from the cache counts as a miss and is refilled from the uncached repository.
        /// </summary>
        public Culture GetOne( string cultureID )
        {
            Culture retVal = (Culture) _dataCache.GetValue(
                GetOneSignature, _cacheDependency, cultureID );

            if( retVal == null )
            {
                retVal = _repository.GetOne( cultureID );
                _dataCache.SetValue( GetOneSignature, retVal, cultureID );
            }

            return retVal;
        }

        public string GetIDByName( string name )
        {
            string retVal = (string) _dataCache.GetValue(
                GetIDByNameSignature, _cacheDependency, name );

            // A cached "0" also counts as a miss, so a name that resolves to "0" reaches the
            // database on every call and its entry is rewritten each time.
            if( retVal == null || retVal == "0" )
            {
                retVal = _repository.GetIDByName( name );
                _dataCache.SetValue( GetIDByNameSignature, retVal, name );
            }

            return retVal;
        }

        public void Delete( string cultureID )
        {
            _repository.Delete( cultureID );
            _dataCache.ClearRepositoryCache();
        }

        public IList<Culture> GetAll()
        {
            IList<Culture> retVal = (IList<Culture>) _dataCache.GetValue(
                GetAllSignature, _cacheDependency );

            if( retVal == null )
            {
                retVal = _repository.GetAll();
                _dataCache.SetValue( GetAllSignature, retVal );
            }

            return retVal;
        }

        public IList<Culture> GetByEnabled( bool enabled )
        {
            IList<Culture> retVal = (IList<Culture>) _dataCache.GetValue(
                GetByEnabledSignature, _cacheDependency, enabled );

            if( retVal == null )
            {
                retVal = _repository.GetByEnabled( enabled );
                _dataCache.SetValue( GetByEnabledSignature, retVal, enabled );
            }

            return retVal;
        }

        /// <summary>
        /// Caches the page and the total count together in a Pair so that a hit can restore
        /// howManyItems. The key uses searchFilter.ToString(), so two filters with the same text
        /// share one entry. E.g. a hit for rows 0 to 9 of 42 matches returns the ten cached
        /// cultures and sets howManyItems to 42.
        /// </summary>
        public IList<Culture> SearchCulture(
            string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            // An out parameter has to be assigned on every path; this value is replaced below by
            // the cached or freshly counted total.
            howManyItems = 0;
            Pair pairRetVal = (Pair) _dataCache.GetValue(
                SearchCultureSignature, _cacheDependency, sortBy, searchFilter.ToString(), startIndex, endIndex );

            if( pairRetVal == null )
            {
                pairRetVal = new Pair();
                pairRetVal.First = _repository.SearchCulture( sortBy, searchFilter, startIndex, endIndex, out howManyItems );
                pairRetVal.Second = howManyItems;

                _dataCache.SetValue( SearchCultureSignature, pairRetVal, sortBy, searchFilter.ToString(), startIndex, endIndex );
            }

            howManyItems = ConvertUtilities.ToInt32( pairRetVal.Second );

            return (IList<Culture>) pairRetVal.First;
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            IList<TableSchemaItem> retVal = (IList<TableSchemaItem>) _dataCache.GetValue(
                GetTableSchemaSignature, _cacheDependency );

            if( retVal == null )
            {
                retVal = _repository.GetTableSchema();
                _dataCache.SetValue( GetTableSchemaSignature, retVal );
            }

            return retVal;
        }

        #endregion
    }
}
