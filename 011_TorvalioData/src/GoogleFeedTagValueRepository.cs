/*
 * Puts a DataCache in front of GoogleFeedTagValueRepositoryNoCache. Each read looks up a result
 * stored under a method signature plus its arguments, and on a miss it loads from the database and
 * stores what came back. Save and Delete call straight through and then clear the whole repository
 * cache, so every cached read reloads on next use. Lookups use a dependency built on the
 * GoogleFeedTag and GoogleFeedTagValue tables, unless the second constructor supplies another one.
 */
using System.Collections.Generic;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.GoogleFeed;

namespace Torvalio.Data
{
    public class GoogleFeedTagValueRepository : IGoogleFeedTagValueRepository
    {
        private const string RepositoryName = "GoogleFeedTagValueRepository";

        private const string GetTableSchemaSignature = "GetTableSchema";
        private const string GetOneSignature = "GetOne";
        private const string GetOneByTagIDSignature = "GetOneByTagID";
        private const string GetAllSignature = "GetAll";

        /// <summary>
        /// Covers both tables the value queries read, since they join GoogleFeedTag for the tag
        /// name and type.
        /// </summary>
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( new string[] { "GoogleFeedTag", "GoogleFeedTagValue" } );
        private DataCache _dataCache = new DataCache( RepositoryName );
        private readonly GoogleFeedTagValueRepositoryNoCache _repository = new GoogleFeedTagValueRepositoryNoCache();

        #region Constructors

        public GoogleFeedTagValueRepository() { }

        /// <summary>
        /// Replaces only the dependency; the data cache and the inner repository still come from
        /// the field initializers.
        /// </summary>
        public GoogleFeedTagValueRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        #endregion
        #region IGoogleFeedTagValueRepository Members

        /// <summary>
        /// The cache is cleared only after the write returns, so a save that throws leaves the
        /// cached entries as they were.
        /// </summary>
        public GoogleFeedTagValue Save( GoogleFeedTagValue googleFeedTagValue )
        {
            GoogleFeedTagValue returnGoogleFeedTagValue = _repository.Save( googleFeedTagValue );
            _dataCache.ClearRepositoryCache();
            return returnGoogleFeedTagValue;
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            // A null from the cache means a miss. The schema takes no arguments, so the signature
            // alone is its key.
            IList<TableSchemaItem> returnTableSchemaItemList = (IList< TableSchemaItem >)_dataCache.GetValue( GetTableSchemaSignature, _cacheDependency );

            if ( returnTableSchemaItemList == null )
            {
                returnTableSchemaItemList = _repository.GetTableSchema();
                _dataCache.SetValue( GetTableSchemaSignature, returnTableSchemaItemList );
            }

            return returnTableSchemaItemList;
        }

        public GoogleFeedTagValue GetOne( string googleFeedTagValueID )
        {
            // The ID is part of the key, so each value ID gets its own entry, and whatever the
            // inner GetOne returns is stored.
            GoogleFeedTagValue returnGoogleFeedTagValue = (GoogleFeedTagValue)_dataCache.GetValue( GetOneSignature, _cacheDependency, googleFeedTagValueID );
            if ( returnGoogleFeedTagValue == null )
            {
                returnGoogleFeedTagValue = new GoogleFeedTagValue();

                returnGoogleFeedTagValue = _repository.GetOne( googleFeedTagValueID );

                _dataCache.SetValue( GetOneSignature, returnGoogleFeedTagValue, googleFeedTagValueID );
            }

            return returnGoogleFeedTagValue;
        }

        public IList<GoogleFeedTagValue> GetAll()
        {
            IList<GoogleFeedTagValue> returnGoogleFeedTagValueList = (IList<GoogleFeedTagValue>)_dataCache.GetValue( GetAllSignature, _cacheDependency );

            if ( returnGoogleFeedTagValueList == null )
            {
                returnGoogleFeedTagValueList = new List<GoogleFeedTagValue>();

                returnGoogleFeedTagValueList = _repository.GetAll();

                _dataCache.SetValue( GetAllSignature, returnGoogleFeedTagValueList );
            }

            return returnGoogleFeedTagValueList;
        }

        public IList<GoogleFeedTagValue> GetAll( string sortBy )
        {
            // The sort text is an extra key part, so each distinct sortBy value is cached on its
            // own.
            IList<GoogleFeedTagValue> returnGoogleFeedTagValueList = (IList<GoogleFeedTagValue>)_dataCache.GetValue( GetAllSignature, _cacheDependency, sortBy );

            if ( returnGoogleFeedTagValueList == null )
            {
                returnGoogleFeedTagValueList = new List<GoogleFeedTagValue>();

                returnGoogleFeedTagValueList = _repository.GetAll( sortBy );

                _dataCache.SetValue( GetAllSignature, returnGoogleFeedTagValueList, sortBy );
            }

            return returnGoogleFeedTagValueList;
        }



        public IList<GoogleFeedTagValue> GetAllByTagID( string googleFeedTagID )
        {
            // Per-tag lists are keyed by this signature with the tag ID as the only extra part.
            IList<GoogleFeedTagValue> returnGoogleFeedTagValueList = (IList<GoogleFeedTagValue>)_dataCache.GetValue( GetOneByTagIDSignature, _cacheDependency, googleFeedTagID );

            if ( returnGoogleFeedTagValueList == null )
            {
                returnGoogleFeedTagValueList = _repository.GetAllByTagID( googleFeedTagID );

                _dataCache.SetValue( GetOneByTagIDSignature, returnGoogleFeedTagValueList, googleFeedTagID );
            }

            return returnGoogleFeedTagValueList;
        }

        public IList<GoogleFeedTagValue> GetAllByTagID( string sortBy, string googleFeedTagID )
        {
            // Uses the same signature as the one-argument overload but adds one more key part, so
            // the entries do not collide. The sortBy value is part of the key and is passed on to
            // the query.
            IList<GoogleFeedTagValue> returnGoogleFeedTagValueList = (IList<GoogleFeedTagValue>)_dataCache.GetValue( GetOneByTagIDSignature, _cacheDependency, sortBy, googleFeedTagID );

            if ( returnGoogleFeedTagValueList == null )
            {
                // The inner overload takes the tag ID first and the sort second, the reverse of
                // this method's parameters.
                returnGoogleFeedTagValueList = _repository.GetAllByTagID( googleFeedTagID, sortBy );

                _dataCache.SetValue( GetOneByTagIDSignature, returnGoogleFeedTagValueList, sortBy, googleFeedTagID );
            }

            return returnGoogleFeedTagValueList;
        }

        public void Delete( string googleFeedTagValueID )
        {
            _repository.Delete( googleFeedTagValueID );
            // Same order as Save: the write comes first, and a failing delete leaves the cache
            // untouched.
            _dataCache.ClearRepositoryCache();
        }
                
        #endregion
    }
}
