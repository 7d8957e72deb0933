/*
 * Puts a read-through cache in front of a content menu item store that does no caching of its own,
 * and passes every call on to it. Each read looks up a DataCache entry keyed by an operation name
 * plus the call's arguments. On a miss it queries the uncached repository and stores the answer.
 * Each write calls the store first and then clears this repository's whole cache, so the next
 * reads fetch fresh data. GetMaxSortOrder is the one call that skips the cache entirely.
 */
using System;
using System.Data;
using System.Web.UI;
using Torvalio.Base.Data;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.Contents;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Domain.Stores;
using Torvalio.Base.Data.Caching;
using System.Collections.Generic;

namespace Torvalio.Data
{
    public class ContentMenuItemRepository : IContentMenuItemRepository
    {
        #region Private

        /// <summary>
        /// The DataCache is constructed with this name, so ClearRepositoryCache wipes only entries
        /// made under it.
        /// </summary>
        const string RepositoryName = "ContentMenuItemRepository";

        /// <summary>
        /// Each signature starts the cache key of one read method, so methods that take the same
        /// arguments still get separate entries.
        /// </summary>
        const string GetOneSignature = "GetOne";
        const string GetLocalesSignature = "GetLocales";
        const string SearchContentMenuItemSignature = "SearchContentMenuItem";
        const string GetByContentMenuIDSignature = "GetByContentMenuID";
        const string GetTableSchemaSignature = "GetTableSchema";
        const string GetAllSignature = "GetAll";
        const string GetContentMenuItemIDFromUrlNameSignature = "GetContentMenuItemIDFromUrlName";
        const string GetByPositionSignature = "GetByPosition";
        const string GetByStoreIDSignature = "GetByStoreID";

        DataCache _dataCache = new DataCache( RepositoryName );
        /// <summary>
        /// Passed to every GetValue call but never to SetValue; it is built from the two names
        /// listed here.
        /// </summary>
        ICacheDependencyUtility _cacheDependency =
            new CacheDependencyUtility( new string[] { "ContentMenuItemLocale", "ContentMenuItem" } );
        /// <summary>
        /// All real data access goes through this instance; this class adds only caching on top of
        /// it.
        /// </summary>
        ContentMenuItemRepositoryNoCache _repository = new ContentMenuItemRepositoryNoCache();

        #endregion

        public ContentMenuItemRepository()
        {
        }

        /// <summary>
        /// Replaces only the cache dependency; the DataCache and the uncached repository stay the
        /// default instances created by the field initialisers.
        /// </summary>
        public ContentMenuItemRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        public ContentMenuItem Save( ContentMenuItem contentmenuitem )
        {
            ContentMenuItem result = _repository.Save( contentmenuitem );

            // Clearing runs only after Save returns, so if Save throws, the cache keeps its old
            // entries.
            _dataCache.ClearRepositoryCache();

            return result;
        }

        public ContentMenuItem GetOne(
            Culture culture,
            string contentmenuitemID )
        {
            // culture is dereferenced for its CultureID before any lookup, so a null culture
            // throws before the cache or the store is touched.
            ContentMenuItem result =
                (ContentMenuItem) _dataCache.GetValue( GetOneSignature, _cacheDependency,
                culture.CultureID, contentmenuitemID );

            // A null from GetValue counts as a miss, so an item the store returns as null is never
            // served from cache and is queried again on every call.
            if ( result == null )
            {
                result = _repository.GetOne( culture, contentmenuitemID );

                _dataCache.SetValue( GetOneSignature, result,
                    culture.CultureID, contentmenuitemID );
            }

            return result;
        }

        public IList<ContentMenuItem> GetByContentMenuID(
            Culture culture,
            string contentMenuID,
            string sortBy,
            BoolFilter isEnabled )
        {
            IList<ContentMenuItem> result =
                (IList<ContentMenuItem>) _dataCache.GetValue( GetByContentMenuIDSignature, _cacheDependency,
                culture.CultureID, contentMenuID, sortBy, isEnabled );

            if ( result == null )
            {
                result = _repository.GetByContentMenuID( culture, contentMenuID, sortBy, isEnabled );
                _dataCache.SetValue( GetByContentMenuIDSignature, result,
                    culture.CultureID, contentMenuID, sortBy, isEnabled );
            }

            return result;
        }

        public IList<ContentMenuItem> GetByContentMenuID(
            Culture culture,
            string contentMenuID,
            string sortBy,
            BoolFilter isEnabled,
            BoolFilter contentIsEnabled )
        {
            // Shares the signature of the four-argument overload; the two overloads' entries
            // differ only in the extra contentIsEnabled part added to the key.
            IList<ContentMenuItem> result =
                (IList<ContentMenuItem>) _dataCache.GetValue( GetByContentMenuIDSignature, _cacheDependency,
                culture.CultureID, contentMenuID, sortBy, isEnabled, contentIsEnabled );

            if ( result == null )
            {
                result = _repository.GetByContentMenuID( culture, contentMenuID, sortBy, isEnabled,
                    contentIsEnabled );
                _dataCache.SetValue( GetByContentMenuIDSignature, result,
                    culture.CultureID, contentMenuID, sortBy, isEnabled, contentIsEnabled );
            }

            return result;
        }

        public IList<ContentMenuItem> GetByPosition(
            Culture culture,
            string menuPosition,
            string sortBy,
            BoolFilter isEnabled )
        {
            // Keyed by position, sort and filter as well as culture, so for example a different
            // sortBy value makes a separate entry rather than reusing the list.
            IList<ContentMenuItem> result =
                (IList<ContentMenuItem>) _dataCache.GetValue( GetByPositionSignature, _cacheDependency,
                culture.CultureID, menuPosition, sortBy, isEnabled );

            if ( result == null )
            {
                result = _repository.GetByPosition( culture, menuPosition, sortBy, isEnabled );
                _dataCache.SetValue( GetByPositionSignature, result,
                    culture.CultureID, menuPosition, sortBy, isEnabled );
            }

            return result;
        }

        public String GetContentMenuItemIDFromUrlName( string urlName )
        {
            object resultObj = _dataCache.GetValue( GetContentMenuItemIDFromUrlNameSignature, _cacheDependency,
                urlName );

            if ( resultObj == null )
            {
                resultObj = _repository.GetContentMenuItemIDFromUrlName( urlName );
                _dataCache.SetValue( GetContentMenuItemIDFromUrlNameSignature, resultObj,
                    urlName );
            }

            // The cached object is returned through ToString, so the caller receives the string
            // form of whatever the store produced.
            return resultObj.ToString();
        }

        public void Delete( string contentmenuitemID )
        {
            // The store is changed first and the cache is cleared only after it returns.
            _repository.Delete( contentmenuitemID );
            _dataCache.ClearRepositoryCache();
        }

        public void DeleteLocalesByCultureID( string contentmenuitemID )
        {
            // Clears the whole repository cache, not only the locale lists, because item reads may
            // carry locale text.
            _repository.DeleteLocalesByCultureID( contentmenuitemID );
            _dataCache.ClearRepositoryCache();
        }

        public IList<ILocale> GetLocales( string contentmenuitemID )
        {
            // Keyed by the item ID alone with no culture, because the list covers the item's
            // locales.
            IList<ILocale> result =
                (IList<ILocale>) _dataCache.GetValue( GetLocalesSignature, _cacheDependency,
                contentmenuitemID );

            if ( result == null )
            {
                result = _repository.GetLocales( contentmenuitemID );
                _dataCache.SetValue( GetLocalesSignature, result,
                    contentmenuitemID );
            }
            return result;
        }

        public IList<ContentMenuItem> GetAll( Culture culture, BoolFilter enabled )
        {
            // The filter goes into the key as its ToString text, while the other list reads pass
            // BoolFilter values directly.
            IList<ContentMenuItem> result =
                (IList<ContentMenuItem>) _dataCache.GetValue( GetAllSignature, _cacheDependency,
                culture.CultureID, enabled.ToString() );

            if ( result == null )
            {
                result = _repository.GetAll( culture, enabled );
                _dataCache.SetValue( GetAllSignature, result,
                    culture.CultureID, enabled.ToString() );
            }

            return result;
        }

        #region IRepository Members

        public IList<TableSchemaItem> GetTableSchema()
        {
            // No arguments follow the signature, so a single entry serves every caller until the
            // cache is cleared.
            IList<TableSchemaItem> result =
                (IList<TableSchemaItem>) _dataCache.GetValue( GetTableSchemaSignature, _cacheDependency );

            if ( result == null )
            {
                result = _repository.GetTableSchema();
                _dataCache.SetValue( GetTableSchemaSignature, result );
            }

            return result;
        }
        #endregion

        public IList<ContentMenuItem> SearchContentMenuItem(
            Culture culture,
            string menuPosition,
            string sortBy,
            SearchFilter searchFilter )
        {
            // The list is cached wrapped in a Pair. A search that yields a null list still leaves
            // a non-null Pair, so it counts as a hit afterwards.
            Pair result =
                (Pair) _dataCache.GetValue( SearchContentMenuItemSignature, _cacheDependency,
                culture.CultureID, menuPosition, sortBy, searchFilter.ToString() );

            if ( result == null )
            {
                // Only First is filled; Second stays unset.
                result = new Pair();

                result.First = _repository.SearchContentMenuItem( culture, menuPosition, sortBy, searchFilter );

                _dataCache.SetValue( SearchContentMenuItemSignature, result,
                    culture.CultureID, menuPosition, sortBy, searchFilter.ToString() );
            }

            return (IList<ContentMenuItem>) result.First;
        }

        public string GetMaxSortOrder( string contentMenuID )
        {
            // Goes straight to the store with no caching, so each call reflects the latest saved
            // sort orders.
            return _repository.GetMaxSortOrder( contentMenuID );
        }

        public void ReArrangeSortOrderByContentMenuID( Culture culture,
                                                       string parentContentMenuID, BoolFilter enabled )
        {
            // Renumbering changes many items at once, so the whole cache is cleared afterwards and
            // no list keeps its old order.
            _repository.ReArrangeSortOrderByContentMenuID( culture,
                parentContentMenuID, enabled );
            _dataCache.ClearRepositoryCache();
        }

        public void ReArrangeSortOrder(
            Culture culture,
            string parentContentMenuID, string contentMenuItemID, BoolFilter enabled )
        {
            _repository.ReArrangeSortOrder( culture, parentContentMenuID, contentMenuItemID, enabled );
            _dataCache.ClearRepositoryCache();
        }

        public void UpdateSortOrder( string[] sortList )
        {
            // Hands the array to the store unchanged; any cached list sorted by position would be
            // stale after this, hence the clear.
            _repository.UpdateSortOrder( sortList );
            _dataCache.ClearRepositoryCache();
        }
        public IList<ContentMenuItem> GetByStoreID(
            Culture culture,
            string storeID,
            string sortBy,
            BoolFilter isEnabled )
        {
            // Same pattern as the other keyed list reads, with storeID in place of a menu ID.
            IList<ContentMenuItem> result =
                (IList<ContentMenuItem>) _dataCache.GetValue( GetByStoreIDSignature, _cacheDependency,
                culture.CultureID, storeID, sortBy, isEnabled );

            if ( result == null )
            {
                result = _repository.GetByStoreID( culture, storeID, sortBy, isEnabled );
                _dataCache.SetValue( GetByStoreIDSignature, result,
                    culture.CultureID, storeID, sortBy, isEnabled );
            }

            return result;
        }
    }
}
