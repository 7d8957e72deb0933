/*
 * Puts a read-through cache in front of GoogleFeedTagRepositoryNoCache for Google feed tags. Reads
 * look up _dataCache under a signature string plus their arguments. On a null result, they load
 * from the inner repository and store the result under the same signature and arguments. Save and
 * Delete pass through to the inner repository and then clear the whole repository cache. No method
 * here takes a culture, so each entry serves every culture.
 */
using System.Collections.Generic;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.GoogleFeed;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class GoogleFeedTagRepository : IGoogleFeedTagRepository
    {
        #region Constant

        private const string RepositoryName = "GoogleFeedTagRepository";
        private const string GetOneSignature = "GetOne";
        private const string GetAllSignature = "GetAll";
        private const string GetAllByTagTypeSignature = "GetAllByTagType";
        private const string SearchGoogleFeedTagSignature = "SearchGoogleFeedTag";
        private const string GetTableSchemaSignature = "GetTableSchema";

        #endregion

        #region Attributes

        /// <summary>
        /// Dependency given to every cached read, naming the tag and tag type tables; the second
        /// constructor can swap it for another utility.
        /// </summary>
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility(
                                                            "GoogleFeedTag",
                                                            "GoogleFeedTagType"
                                                           );
        private DataCache _dataCache = new DataCache( RepositoryName );

        #endregion

        #region Private Methods

        /// <summary>
        /// Uncached repository that every method here forwards to, either on a cache miss or for
        /// writes.
        /// </summary>
        private GoogleFeedTagRepositoryNoCache _repository = new GoogleFeedTagRepositoryNoCache();

        #endregion

        #region Constructors

        public GoogleFeedTagRepository()
        {
        }

        public GoogleFeedTagRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        #endregion

        /// <summary>
        /// Clears every cached entry after the save returns, since GetAll, the per-type lists and
        /// the searches may all contain the saved tag. If the save throws, the clear does not run.
        /// </summary>
        public GoogleFeedTag Save( GoogleFeedTag googleFeedTag )
        {
            GoogleFeedTag returnValue = _repository.Save( googleFeedTag );

            _dataCache.ClearRepositoryCache();

            return returnValue;
        }

        /// <summary>
        /// Cached under its signature alone, so a single schema entry is shared by all callers
        /// until a save or delete clears the cache.
        /// </summary>
        public IList<TableSchemaItem> GetTableSchema()
        {
            IList<TableSchemaItem> returnTemp = (IList<TableSchemaItem>)_dataCache.GetValue(
                GetTableSchemaSignature, _cacheDependency );

            if (returnTemp == null)
            {
                returnTemp = _repository.GetTableSchema();

                _dataCache.SetValue(
                    GetTableSchemaSignature, returnTemp );
            }
            return returnTemp;
        }

        /// <summary>
        /// Keyed by tag ID alone. A tag the inner repository returns as null is never served from
        /// the cache, so that ID goes to the inner repository on each call.
        /// </summary>
        public GoogleFeedTag GetOne( string googleFeedTagID )
        {
            GoogleFeedTag returnTemp =
                (GoogleFeedTag)_dataCache.GetValue( GetOneSignature, _cacheDependency, googleFeedTagID );
            if (returnTemp == null)
            {
                returnTemp = _repository.GetOne( googleFeedTagID );
                _dataCache.SetValue( GetOneSignature, returnTemp, googleFeedTagID );
            }
            return returnTemp;
        }

        /// <summary>
        /// Shares GetAllSignature with the sorted overload. This one passes no extra key, while the
        /// other adds sortBy.
        /// </summary>
        public IList<GoogleFeedTag> GetAll()
        {
            IList<GoogleFeedTag> returnTemp = (IList<GoogleFeedTag>)_dataCache.GetValue( GetAllSignature, _cacheDependency );
            if (returnTemp == null)
            {
                returnTemp = _repository.GetAll();
                _dataCache.SetValue( GetAllSignature, returnTemp );
            }
            return returnTemp;
        }

        /// <summary>
        /// The cache entry is keyed by sortBy, and the inner call is given the same sortBy, so
        /// each sortBy value caches its own sorted list.
        /// </summary>
        public IList<GoogleFeedTag> GetAll( string sortBy )
        {
            IList<GoogleFeedTag> returnTemp = (IList<GoogleFeedTag>)_dataCache.GetValue( GetAllSignature, _cacheDependency, sortBy );
            if (returnTemp == null)
            {
                returnTemp = _repository.GetAll( sortBy );
                _dataCache.SetValue( GetAllSignature, returnTemp, sortBy );
            }
            return returnTemp;
        }
        
        /// <summary>
        /// Unsorted per-type list, keyed by the type ID alone.
        /// </summary>
        public IList<GoogleFeedTag> GetAllByTagTypeID( string googleFeedTagTypeID )
        {
            IList<GoogleFeedTag> returnTemp = (IList<GoogleFeedTag>)_dataCache.GetValue( GetAllByTagTypeSignature, _cacheDependency, googleFeedTagTypeID );
            if (returnTemp == null)
            {
                returnTemp = _repository.GetAllByTagTypeID( googleFeedTagTypeID );
                _dataCache.SetValue( GetAllByTagTypeSignature, returnTemp, googleFeedTagTypeID );
            }
            return returnTemp;
        }

        /// <summary>
        /// Keyed by sortBy then type ID. The inner repository receives the type ID first and sortBy
        /// second, the reverse of this method's own parameter order.
        /// </summary>
        public IList<GoogleFeedTag> GetAllByTagTypeID( string sortBy, string googleFeedTagTypeID )
        {
            IList<GoogleFeedTag> returnTemp = (IList<GoogleFeedTag>)_dataCache.GetValue( GetAllByTagTypeSignature, _cacheDependency, sortBy, googleFeedTagTypeID );
            if (returnTemp == null)
            {
                returnTemp = _repository.GetAllByTagTypeID( googleFeedTagTypeID, sortBy );
                _dataCache.SetValue( GetAllByTagTypeSignature, returnTemp, sortBy, googleFeedTagTypeID );
            }
            return returnTemp;
        }

        /// <summary>
        /// Deletes by tag ID only, then empties the cache so that no list or search still holds the
        /// removed tag.
        /// </summary>
        public void Delete( string googleFeedTagID )
        {
            _repository.Delete( googleFeedTagID );

            _dataCache.ClearRepositoryCache();
        }

        /// <summary>
        /// Same Pair approach as the mapping searches: First holds the list and Second the total
        /// count, so a cache hit restores howManyItems. The key is sortBy, the filter's ToString
        /// text and both indices, with no culture. Example: startIndex 10 and endIndex 19 on a miss
        /// run the search. If it reports 35 matches, a repeat call with the same arguments returns
        /// that list and sets howManyItems to 35 from the cache.
        /// </summary>
        public IList<GoogleFeedTag> SearchGoogleFeedTag( string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            howManyItems = 0;
            System.Web.UI.Pair returnTemp =
                        (System.Web.UI.Pair)_dataCache.GetValue( SearchGoogleFeedTagSignature, _cacheDependency, sortBy, searchFilter.ToString(), startIndex, endIndex );
            if (returnTemp == null)
            {
                returnTemp = new System.Web.UI.Pair();
                returnTemp.First = _repository.SearchGoogleFeedTag( sortBy, searchFilter, startIndex, endIndex, out howManyItems );
                returnTemp.Second = howManyItems;
                _dataCache.SetValue( SearchGoogleFeedTagSignature, returnTemp, sortBy, searchFilter.ToString(), startIndex, endIndex );
            }
            // Reads the count back from the pair on both paths, so a hit and a miss set
            // howManyItems the same way.
            howManyItems = ConvertUtilities.ToInt32( returnTemp.Second );
            return (IList<GoogleFeedTag>)returnTemp.First;
        }
    }
}
