/*
 * Serves admin records through a data cache placed in front of AdminRepositoryNoCache, which runs
 * the SQL. Each read builds a key from a method signature plus its arguments and asks the cache
 * first. On a null result it calls the uncached repository and stores what comes back under the
 * same key. Save and Delete go straight to the uncached repository and then call
 * ClearRepositoryCache. Every cached read passes the Admin table dependency object to GetValue.
 */
#region USING STATEMENTS

using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Web.UI;
using Torvalio.Base.Data;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Users;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

#endregion

namespace Torvalio.Data
{
    public class AdminRepository : IAdminRepository
    {
        #region Private

        #region Constants

        private const string RepositoryName = "AdminRepository";
        private const string GetOneSignature = "GetOne";
        private const string GetIDFromUserNameSignature = "GetIDFromUserName";
        private const string SearchAdminSignature = "SearchAdmin";
        private const string GetTableSchemaSignature = "GetTableSchema";
        private const string TableName = "Admin";

        #endregion

        #region Private Members

        /// <summary>
        /// Named by RepositoryName; reads store entries here and writes clear them.
        /// </summary>
        private DataCache _dataCache = new DataCache( RepositoryName );
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( TableName );
        private AdminRepositoryNoCache _repository = new AdminRepositoryNoCache();

        #endregion

        #endregion

        #region Constructor

        public AdminRepository()
        {
        }

        /// <summary>
        /// Replaces the default Admin table dependency; the supplied object is what every later
        /// GetValue call receives.
        /// </summary>
        public AdminRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        #endregion

        #region Public Methods

        public Admin Save( Admin admin )
        {
            Admin adminToReturn = _repository.Save( admin );

            // Runs only after the save returns, so if the database call throws, the cache is left
            // as it was.
            _dataCache.ClearRepositoryCache();

            return adminToReturn;
        }

        public Admin GetOne( string adminID )
        {
            // A null from the cache counts as a miss. The key parts passed here must match the
            // ones given to SetValue below, or the stored entry would never be found.
            Admin admin = ( Admin )_dataCache.GetValue( GetOneSignature, _cacheDependency, adminID );

            if ( admin == null )
            {
                admin = _repository.GetOne( adminID );
                _dataCache.SetValue( GetOneSignature, admin, adminID );
            }

            return admin;
        }

        public string GetIDFromUserName( string userName )
        {
            object value = _dataCache.GetValue( GetIDFromUserNameSignature, _cacheDependency, userName );

            if ( value == null )
            {
                value = _repository.GetIDFromUserName( userName );
                _dataCache.SetValue( GetIDFromUserNameSignature, value, userName );
            }

            return ConvertUtilities.ToString( value );
        }

        public void Delete( string adminID )
        {
            _repository.Delete( adminID );
            _dataCache.ClearRepositoryCache();
        }

        public IList<Admin> SearchAdmin( string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            howManyItems = 0;

            // The filter enters the key only as its ToString text, so two filters with equal text
            // share one cached page. The page bounds are part of the key too, so each page is
            // cached on its own.
            Pair pairToReturn = ( Pair )_dataCache.GetValue( SearchAdminSignature, _cacheDependency, sortBy, searchFilter.ToString(), startIndex, endIndex );

            if ( pairToReturn == null )
            {
                // The page and the total row count are cached together in a Pair, so a cache hit
                // can still fill howManyItems without running the query again.
                pairToReturn = new Pair();
                pairToReturn.First = _repository.SearchAdmin( sortBy, searchFilter, startIndex, endIndex, out howManyItems );
                pairToReturn.Second = howManyItems;

                _dataCache.SetValue( SearchAdminSignature, pairToReturn, sortBy, searchFilter.ToString(), startIndex, endIndex );
            }

            // Reads the count from the Pair on both paths, replacing the zero set at the top.
            howManyItems = ConvertUtilities.ToInt32( pairToReturn.Second );
            return ( IList<Admin> )pairToReturn.First;
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            // Keyed by the signature alone because the schema takes no arguments.
            IList<TableSchemaItem> tableSchemaList = ( IList<TableSchemaItem> )_dataCache.GetValue( GetTableSchemaSignature, _cacheDependency );

            if ( tableSchemaList == null )
            {
                tableSchemaList = _repository.GetTableSchema();
                _dataCache.SetValue( GetTableSchemaSignature, tableSchemaList );
            }

            return tableSchemaList;
        }

        #endregion
    }
}
