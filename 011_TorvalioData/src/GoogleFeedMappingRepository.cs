/*
 * Wraps GoogleFeedMappingRepositoryNoCache with a read-through cache for the Google feed option
 * and spec mappings. Each read first asks _dataCache for an entry under a method signature plus
 * the call's arguments. Only when that returns null does it call the inner repository and store
 * the result under the same signature and arguments. Each save, update and delete goes straight to
 * the inner repository and then clears the whole repository cache, so later reads rebuild from the
 * inner repository. Option and spec methods share the one _dataCache, so a write to either kind
 * empties the cached results of both.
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
    /// <summary>
    /// Implements the same interface as the inner repository, so either the cached or the uncached
    /// form can stand wherever IGoogleFeedMappingRepository is expected.
    /// </summary>
    public class GoogleFeedMappingRepository : IGoogleFeedMappingRepository
    {
        /// <summary>
        /// Name given to _dataCache, the cache that every method in this class reads from, writes
        /// to and clears.
        /// </summary>
        private const string RepositoryName = "GoogleFeedOptionMappingRepository";
        private const string RepositoryName1 = "GoogleFeedSpecMappingRepository";

        /// <summary>
        /// Each read method looks up and stores its results under its own signature string,
        /// followed by the arguments of the call.
        /// </summary>
        private const string GetGoogleOptionMappingTableSchemaSignature = "GetGoogleOptionMappingTableSchema";
        private const string GetGoogleSpecMappingTableSchemaSignature = "GetGoogleSpecMappingTableSchema";
        private const string GetOneGoogleOptionMappingSignature = "GetOneGoogleOptionMapping";
        private const string GetOneGoogleSpecMappingSignature = "GetOneGoogleSpecMapping";
        private const string GetAllGoogleOptionMappingSignature = "GetAllGoogleOptionMapping";
        private const string GetAllGoogleSpecMappingSignature = "GetAllGoogleSpecMapping";
        private const string SearchGoogleOptionMappingSignature = "SearchGoogleOptionMapping";
        private const string SearchGoogleSpecMappingSignature = "SearchGoogleSpecMapping";

        /// <summary>
        /// Dependency passed to every cached GetValue call. It lists the tag and tag value tables,
        /// both mapping tables, and the specification and option group tables with their locale
        /// tables. The second constructor can replace it.
        /// </summary>
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility(
                                                                                      "GoogleFeedTag",
                                                                                      "GoogleFeedTagValue",
                                                                                      "GoogleOptionMapping",
                                                                                      "GoogleSpecMapping",
                                                                                      "SpecificationGroup",
                                                                                      "SpecificationGroupLocale",
                                                                                      "SpecificationItem",
                                                                                      "SpecificationItemLocale",
                                                                                      "OptionGroup",
                                                                                      "OptionGroupLocale"
                                                                                     );
        private DataCache _dataCache = new DataCache( RepositoryName );
        private DataCache _dataCache1 = new DataCache( RepositoryName1 );

        #region Private Methods

        /// <summary>
        /// Uncached repository that does the actual data access; this class only adds caching in
        /// front of it and forwards each call.
        /// </summary>
        private GoogleFeedMappingRepositoryNoCache _repository = new GoogleFeedMappingRepositoryNoCache();

        #endregion

        #region Constructors

        public GoogleFeedMappingRepository()
        {
        }

        /// <summary>
        /// Lets a caller supply its own dependency utility in place of the default table list; the
        /// caches and the inner repository are still created by the field initializers.
        /// </summary>
        public GoogleFeedMappingRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        #endregion

        /// <summary>
        /// The schema is cached under the signature alone, with no culture or other key, so one
        /// entry serves every caller until a write clears the cache.
        /// </summary>
        public IList<TableSchemaItem> GetGoogleOptionMappingTableSchema()
        {
            IList<TableSchemaItem> returnTemp = (IList<TableSchemaItem>)_dataCache.GetValue(
                GetGoogleOptionMappingTableSchemaSignature, _cacheDependency );

            if (returnTemp == null)
            {
                returnTemp = _repository.GetGoogleOptionMappingTableSchema();

                _dataCache.SetValue(
                    GetGoogleOptionMappingTableSchemaSignature, returnTemp );
            }
            return returnTemp;
        }

        public IList<TableSchemaItem> GetGoogleSpecMappingTableSchema()
        {
            IList<TableSchemaItem> returnTemp = (IList<TableSchemaItem>)_dataCache.GetValue(
                GetGoogleSpecMappingTableSchemaSignature, _cacheDependency );

            if (returnTemp == null)
            {
                returnTemp = _repository.GetGoogleSpecMappingTableSchema();

                _dataCache.SetValue(
                    GetGoogleSpecMappingTableSchemaSignature, returnTemp );
            }
            return returnTemp;
        }

        /// <summary>
        /// The write runs first and the clear second, so if the inner save throws, the clear is
        /// skipped and the cache keeps its entries. The clear drops every cached read of this
        /// repository, lists and searches included, since any of them may hold the changed mapping.
        /// </summary>
        public GoogleOptionMapping SaveGoogleOptionMapping( Culture culture, GoogleOptionMapping googleOptionMapping )
        {
            GoogleOptionMapping returnValue = _repository.SaveGoogleOptionMapping( culture, googleOptionMapping );

            _dataCache.ClearRepositoryCache();

            return returnValue;
        }

        public GoogleSpecMapping SaveGoogleSpecMapping( Culture culture, GoogleSpecMapping googleSpecMapping )
        {
            GoogleSpecMapping returnValue = _repository.SaveGoogleSpecMapping( culture, googleSpecMapping );

            _dataCache.ClearRepositoryCache();

            return returnValue;
        }

        /// <summary>
        /// The old tag and option group IDs go to the inner update together with the new mapping.
        /// As with saves, the whole cache is cleared afterwards rather than only the keys for the
        /// old and new IDs.
        /// </summary>
        public GoogleOptionMapping UpdateGoogleOptionMapping( Culture culture, string oldGoogleFeedTagID, string oldOptionGroupID, GoogleOptionMapping newGoogleOptionMapping )
        {
            GoogleOptionMapping returnValue = _repository.UpdateGoogleOptionMapping( culture, oldGoogleFeedTagID, oldOptionGroupID, newGoogleOptionMapping );

            _dataCache.ClearRepositoryCache();

            return returnValue;
        }

        public GoogleSpecMapping UpdateGoogleSpecMapping( Culture culture, string oldTagValueID, string oldSpecValue, GoogleSpecMapping newGoogleSpecMapping )
        {
            GoogleSpecMapping returnValue = _repository.UpdateGoogleSpecMapping( culture, oldTagValueID, oldSpecValue, newGoogleSpecMapping );

            _dataCache.ClearRepositoryCache();

            return returnValue;
        }

        /// <summary>
        /// Keyed by culture ID, tag ID and option group ID, so the same mapping is cached
        /// separately per culture. A null from the inner repository is passed to SetValue, but the
        /// next read sees null again and goes back to the inner repository, so a missing mapping is
        /// looked up on every call.
        /// </summary>
        public GoogleOptionMapping GetOneGoogleOptionMapping( Culture culture, string googleFeedTagID, string optionGroupID )
        {
            GoogleOptionMapping returnTemp =
                (GoogleOptionMapping)_dataCache.GetValue( GetOneGoogleOptionMappingSignature, _cacheDependency, culture.CultureID, googleFeedTagID, optionGroupID );
            if (returnTemp == null)
            {
                returnTemp = new GoogleOptionMapping();
                returnTemp = _repository.GetOneGoogleOptionMapping( culture, googleFeedTagID, optionGroupID );
                _dataCache.SetValue( GetOneGoogleOptionMappingSignature, returnTemp, new object[] { culture.CultureID, googleFeedTagID, optionGroupID } );
            }
            return returnTemp;
        }

        /// <summary>
        /// Same lookup as the option version, keyed by culture ID, tag value ID and specification
        /// item value.
        /// </summary>
        public GoogleSpecMapping GetOneGoogleSpecMapping( Culture culture, string googleFeedTagValueID, string specificationItemValue )
        {
            GoogleSpecMapping returnTemp =
                (GoogleSpecMapping)_dataCache.GetValue( GetOneGoogleSpecMappingSignature, _cacheDependency, culture.CultureID, googleFeedTagValueID, specificationItemValue );
            if (returnTemp == null)
            {
                returnTemp = new GoogleSpecMapping();
                returnTemp = _repository.GetOneGoogleSpecMapping( culture, googleFeedTagValueID, specificationItemValue );
                _dataCache.SetValue( GetOneGoogleSpecMappingSignature, returnTemp, new object[] { culture.CultureID, googleFeedTagValueID, specificationItemValue } );
            }
            return returnTemp;
        }

        /// <summary>
        /// One cached list per culture ID. For example, two cultures give two separate entries, and
        /// the next save, update or delete removes both.
        /// </summary>
        public IList<GoogleOptionMapping> GetAllGoogleOptionMapping( Culture culture )
        {
            IList<GoogleOptionMapping> returnTemp = (IList<GoogleOptionMapping>)_dataCache.GetValue( GetAllGoogleOptionMappingSignature, _cacheDependency, culture.CultureID );
            if (returnTemp == null)
            {
                returnTemp = new List<GoogleOptionMapping>();
                returnTemp = _repository.GetAllGoogleOptionMapping( culture );
                _dataCache.SetValue( GetAllGoogleOptionMappingSignature, returnTemp, culture.CultureID );
            }
            return returnTemp;
        }

        public IList<GoogleSpecMapping> GetAllGoogleSpecMapping( Culture culture )
        {
            IList<GoogleSpecMapping> returnTemp = (IList<GoogleSpecMapping>)_dataCache.GetValue( GetAllGoogleSpecMappingSignature, _cacheDependency, culture.CultureID );
            if (returnTemp == null)
            {
                returnTemp = new List<GoogleSpecMapping>();
                returnTemp = _repository.GetAllGoogleSpecMapping( culture );
                _dataCache.SetValue( GetAllGoogleSpecMappingSignature, returnTemp, culture.CultureID );
            }
            return returnTemp;
        }

        /// <summary>
        /// Caches the page and its total count together in a Pair, with First holding the list and
        /// Second the count, so a cache hit can restore howManyItems without running the search.
        /// The filter takes part in the key only through searchFilter.ToString().
        /// </summary>
        public IList<GoogleOptionMapping> SearchGoogleOptionMapping( Culture culture, string sortBy, SearchFilter searchFilter,
            int startIndex, int endIndex, out int howManyItems )
        {
            howManyItems = 0;
            System.Web.UI.Pair returnTemp =
                (System.Web.UI.Pair)_dataCache.GetValue( SearchGoogleOptionMappingSignature, _cacheDependency, sortBy, culture.CultureID, searchFilter.ToString(), startIndex, endIndex );
            if (returnTemp == null)
            {
                returnTemp = new System.Web.UI.Pair();
                returnTemp.First = _repository.SearchGoogleOptionMapping( culture, sortBy, searchFilter, startIndex, endIndex, out howManyItems );
                returnTemp.Second = howManyItems;
                _dataCache.SetValue( SearchGoogleOptionMappingSignature, returnTemp, culture.CultureID, sortBy, searchFilter.ToString(), startIndex, endIndex );
            }
            // Both paths end here. On a miss, howManyItems was already set by the inner call, and
            // this line reads the same value back from the pair. On a hit, this is the only place
            // the count is set.
            howManyItems = ConvertUtilities.ToInt32( returnTemp.Second );
            return (IList<GoogleOptionMapping>)returnTemp.First;
        }

        /// <summary>
        /// Example: a first call with startIndex 0 and endIndex 9 that finds 42 matches stores a
        /// Pair of that page and 42. An identical second call finds the Pair, returns the same page
        /// and sets howManyItems to 42 without calling the inner repository.
        /// </summary>
        public IList<GoogleSpecMapping> SearchGoogleSpecMapping( Culture culture, string sortBy, SearchFilter searchFilter,
            int startIndex, int endIndex, out int howManyItems )
        {
            howManyItems = 0;
            System.Web.UI.Pair returnTemp =
                (System.Web.UI.Pair)_dataCache.GetValue( SearchGoogleSpecMappingSignature, _cacheDependency, culture.CultureID, sortBy, searchFilter.ToString(), startIndex, endIndex );
            if (returnTemp == null)
            {
                returnTemp = new System.Web.UI.Pair();
                returnTemp.First = _repository.SearchGoogleSpecMapping( culture, sortBy, searchFilter, startIndex, endIndex, out howManyItems );
                returnTemp.Second = howManyItems;
                _dataCache.SetValue( SearchGoogleSpecMappingSignature, returnTemp, culture.CultureID, sortBy, searchFilter.ToString(), startIndex, endIndex );
            }
            howManyItems = ConvertUtilities.ToInt32( returnTemp.Second );
            return (IList<GoogleSpecMapping>)returnTemp.First;
        }

        /// <summary>
        /// Delete takes no culture, and the cache is cleared only after the inner delete returns.
        /// </summary>
        public void DeleteGoogleOptionMapping( string googleFeedTagID, string optionGroupID )
        {
            _repository.DeleteGoogleOptionMapping( googleFeedTagID, optionGroupID );

            _dataCache.ClearRepositoryCache();
        }

        /// <summary>
        /// Same order as the option delete: the inner delete runs first, then the shared cache is
        /// emptied, option entries included.
        /// </summary>
        public void DeleteGoogleSpecMapping( string googleFeedTagValueID, string specificationValue )
        {
            _repository.DeleteGoogleSpecMapping( googleFeedTagValueID, specificationValue );

            _dataCache.ClearRepositoryCache();
        }

    }
}
