/*
 * Puts a read-through cache in front of ContentRepositoryNoCache for content lookups, listings and
 * searches. Each read builds a key from a signature constant and its arguments and asks the
 * DataCache with a dependency on the ContentLocale and Content tables. On a miss it calls the
 * uncached repository and stores what that returns. The two search methods cache the result list
 * together with its total count in a Pair, so the out count can be restored on a hit. Writes go to
 * the uncached repository first and then clear cached entries.
 */
using System.Collections.Generic;
using System.Web.UI;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.Contents;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class ContentRepository : IContentRepository
    {
        #region Private

        private const string RepositoryName = "ContentRepository";
        /// <summary>
        /// Names a second cache. Save clears it along with the main one, so entries cached under
        /// this name are dropped when content is saved.
        /// </summary>
        private const string RepositoryContentMenuItemName = "ContentMenuItemRepository";
        private const string GetOneSignature = "GetOne";
        private const string GetContentIDFromUrlNameSignature = "GetContentIDFromUrlName";
        private const string GetIDByNameSignature = "GetIDByName";
        private const string GetLocalesSignature = "GetLocales";
        private const string GetAllSignature = "GetAll";
        private const string SearchContentSignature = "SearchContent";
        private const string GetTableSchemaSignature = "GetTableSchema";
        private const string AdvancedSearchContentSignature = "AdvancedSearchContent";

        private DataCache _dataCache = new DataCache( RepositoryName );
        private DataCache _dataCache_ContentMenuItem = new DataCache( RepositoryContentMenuItemName );
        /// <summary>
        /// This default dependency ties cached reads to both the ContentLocale and Content tables
        /// and is passed to every GetValue call here.
        /// </summary>
        private ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( new string[2] { "ContentLocale", "Content" } );
        private ContentRepositoryNoCache _repository = new ContentRepositoryNoCache();
        #endregion

        #region Public

        public ContentRepository()
        {
            // Empty
        }

        /// <summary>
        /// Replaces the default dependency built by the field initializer, which still runs first.
        /// </summary>
        public ContentRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        public Content Save( Content content )
        {
            Content newContent = _repository.Save( content );

            // Both caches are cleared after the save, so later reads through either one go back to
            // the store.
            _dataCache.ClearRepositoryCache();
            _dataCache_ContentMenuItem.ClearRepositoryCache();

            return newContent;
        }

        public Content GetOne( Torvalio.Domain.Culture culture, string contentID )
        {
            // The key includes the culture ID, so one content ID is cached separately per culture;
            // culture must not be null, since its CultureID is read before any lookup.
            Content contentItem = (Content)_dataCache.GetValue( GetOneSignature, _cacheDependency, culture.CultureID, contentID );

            if (contentItem == null)
            {
                contentItem = _repository.GetOne( culture, contentID );
                _dataCache.SetValue( GetOneSignature, contentItem, culture.CultureID, contentID );
            }

            return contentItem;
        }

        public string GetContentIDFromUrlName( string urlName )
        {
            // Held as object because both the cache and the store hand back an untyped ID; it
            // becomes a string only on return.
            object contentID = _dataCache.GetValue( GetContentIDFromUrlNameSignature, _cacheDependency, urlName );

            if (contentID == null)
            {
                contentID = _repository.GetContentIDFromUrlName( urlName );
                _dataCache.SetValue( GetContentIDFromUrlNameSignature, contentID, urlName );
            }

            return contentID.ToString();
        }

        public string GetIDByName( Torvalio.Domain.Culture culture, string contentName )
        {
            object contentID = _dataCache.GetValue( GetIDByNameSignature, _cacheDependency, culture.CultureID, contentName );

            if (contentID == null)
            {
                contentID = _repository.GetIDByName( culture, contentName );
                _dataCache.SetValue( GetIDByNameSignature, contentID, culture.CultureID, contentName );
            }

            return contentID.ToString();
        }

        public void Delete( string contentID )
        {
            _repository.Delete( contentID );

            // Only the main cache is cleared here; Save also clears the second one.
            _dataCache.ClearRepositoryCache();
        }

        public void DeleteLocalesByCultureID( string cultureID )
        {
            _repository.DeleteLocalesByCultureID( cultureID );

            // Cleared after the culture's locale rows are removed, so that GetLocales and
            // per-culture reads go back to the store.
            _dataCache.ClearRepositoryCache();
        }

        public IList<ILocale> GetLocales( string contentID )
        {
            IList<ILocale> contentList = (IList<ILocale>)_dataCache.GetValue(
                GetLocalesSignature, _cacheDependency, contentID );
            if (contentList == null)
            {
                contentList = _repository.GetLocales( contentID );
                _dataCache.SetValue( GetLocalesSignature, contentList, contentID );
            }
            return contentList;
        }

        public IList<Content> GetAll( Torvalio.Domain.Culture culture, BoolFilter showInSiteMap, string sortBy )
        {
            IList<Content> contentList = (IList<Content>)_dataCache.GetValue(
                GetAllSignature, _cacheDependency, culture.CultureID, showInSiteMap.ToString(), sortBy );
            if (contentList == null)
            {
                contentList = _repository.GetAll( culture, showInSiteMap, sortBy );
                _dataCache.SetValue( GetAllSignature, contentList, culture.CultureID,
                    showInSiteMap.ToString(), sortBy );
            }
            return contentList;
        }

        public IList<Content> SearchContent(
            Torvalio.Domain.Culture culture, string sortBy, SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems )
        {
            howManyItems = 0;

            // The search filter enters the key through ToString, so two filters share an entry
            // whenever their text matches; start and end indexes make each page a separate entry.
            Pair result = (Pair)_dataCache.GetValue( SearchContentSignature, _cacheDependency,
                culture.CultureID, sortBy, searchFilter.ToString(), startIndex, endIndex );

            if (result == null)
            {
                // First holds the list and Second the total count, because caching the list alone
                // would lose the out count on later hits; a cached page of 10 items with 57
                // matches restores howManyItems as 57.
                result = new Pair();
                result.First = _repository.SearchContent( culture, sortBy, searchFilter, startIndex, endIndex, out howManyItems );
                result.Second = howManyItems;
                _dataCache.SetValue( SearchContentSignature, result, culture.CultureID, sortBy,
                    searchFilter.ToString(), startIndex, endIndex );
            }

            // Read back through ConvertUtilities.ToInt32 because Pair stores Second as object.
            howManyItems = ConvertUtilities.ToInt32( result.Second );

            return (IList<Content>)result.First;
        }

        /// <summary>
        /// Gets the list of all schema items in the table.
        /// </summary>
        /// <returns>List of TableSchemaItem</returns>
        public IList<TableSchemaItem> GetTableSchema()
        {
            IList<TableSchemaItem> schema = (IList<TableSchemaItem>)_dataCache.GetValue(
                GetTableSchemaSignature, _cacheDependency );
            if (schema == null)
            {
                schema = _repository.GetTableSchema();
                _dataCache.SetValue( GetTableSchemaSignature, schema );
            }
            return schema;
        }

       public IList<Content> AdvancedSearch(
            Torvalio.Domain.Culture culture, string storeID, string contentMenuItemIDs, string sortBy, string searchTerm, string[] searchFieldList, int startIndex, int endIndex, string searchType, out int howManyItems )
        {
            howManyItems = 0;

            // The field list is joined with commas for the key, so ["Title","Body"] keys as
            // "Title,Body"; a null array makes string.Join throw before the cache is consulted.
            Pair result = (Pair)_dataCache.GetValue( AdvancedSearchContentSignature, _cacheDependency,
                culture.CultureID, storeID, contentMenuItemIDs, sortBy, searchTerm, string.Join(",", searchFieldList), startIndex, endIndex, searchType );

            if (result == null)
            {
                result = new Pair();
                // Uses the same Pair layout as SearchContent, with the list in First and the total
                // match count in Second.
                result.First = _repository.AdvancedSearch( culture, storeID, contentMenuItemIDs, sortBy, searchTerm, searchFieldList, startIndex, endIndex, searchType, out howManyItems );
                result.Second = howManyItems;
                _dataCache.SetValue( AdvancedSearchContentSignature, result, culture.CultureID, storeID, contentMenuItemIDs, sortBy,
                    searchTerm, string.Join( ",", searchFieldList ), startIndex, endIndex, searchType );
            }

            howManyItems = ConvertUtilities.ToInt32( result.Second );

            return (IList<Content>)result.First;
        }

        #endregion
    }
}
