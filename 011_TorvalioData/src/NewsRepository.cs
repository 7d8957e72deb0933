/*
 * Caches news reads in front of NewsRepositoryNoCache, in the same way as the newsletter
 * repository. A read asks DataCache for an entry keyed by a signature constant and the call's
 * arguments. Only on a miss does it query the uncached repository, and it then stores the result
 * under that key. Save and the three delete methods call the uncached repository first and then
 * ClearRepositoryCache. Culture-dependent reads put culture.CultureID in the key, so their culture
 * argument must not be null.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Web.UI;
using Torvalio.Base.Data;
using Torvalio.Base.Data.Caching;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Base;
using Torvalio.Domain.Contents;
using Torvalio.Domain.DataInterfaces;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;

namespace Torvalio.Data
{
    public class NewsRepository : INewsRepository
    {
        #region Private

        private const string RepositoryName = "NewsRepository";

        private const string GetOneSignature = "GetOne";
        private const string GetLocalesSignature = "GetLocales";
        private const string GetAllSignature = "GetAll";
        private const string GetHotNewsSignature = "GetHotNews";
        private const string GetTableSchemaSignature = "GetTableSchema";
        private const string SearchNewsSignature = "SearchNews";
        private const string GetNewsIDFromUrlNameSignature = "GetNewsIDFromUrlName";
        private const string GetLatestNewsSignature = "GetLatestNews";

        DataCache _dataCache = new DataCache( RepositoryName );
        /// <summary>
        /// Built from the News and NewsLocale table names and passed to every GetValue call in this
        /// class.
        /// </summary>
        ICacheDependencyUtility _cacheDependency = new CacheDependencyUtility( new[] { "NewsLocale", "News" } );

        NewsRepositoryNoCache _repository = new NewsRepositoryNoCache();
        #endregion

        public NewsRepository()
        {
        }
        /// <summary>
        /// Replaces only the dependency; the DataCache and the uncached repository keep their field
        /// defaults.
        /// </summary>
        public NewsRepository( ICacheDependencyUtility cacheDependency )
        {
            _cacheDependency = cacheDependency;
        }

        /// <summary>
        /// The result is whatever the uncached Save returns. The cache is cleared only after that
        /// call comes back, so an exception in Save leaves cached entries in place.
        /// </summary>
        public News Save( News news )
        {
            News objNews = _repository.Save( news );
            _dataCache.ClearRepositoryCache();
            return objNews;
             
        }

        /// <summary>
        /// Keyed by culture ID and news ID, so the same news item is cached once per culture.
        /// </summary>
        public News GetOne( Culture culture, string newsID )
        {
            News news =
                (News)_dataCache.GetValue( GetOneSignature, _cacheDependency, culture.CultureID, newsID );

            if (news == null)
            {
                news = _repository.GetOne( culture, newsID );
                _dataCache.SetValue( GetOneSignature, news, culture.CultureID, newsID );
            }
            return news;
        }

        /// <summary>
        /// Returns nothing, so callers cannot tell from here whether a row was removed. The cache
        /// is cleared either way.
        /// </summary>
        public void Delete( string newsID )
        {
            _repository.Delete( newsID );
            _dataCache.ClearRepositoryCache();
        }

        public void DeleteLocalesByCultureID( string cultureID )
        {
            _repository.DeleteLocalesByCultureID( cultureID );
            _dataCache.ClearRepositoryCache();
        }

        public void DeleteByStoreID( string storeID )
        {
            _repository.DeleteByStoreID( storeID );
            _dataCache.ClearRepositoryCache();
        }

        /// <summary>
        /// Keyed by the news ID alone, with no culture part.
        /// </summary>
        public IList<ILocale> GetLocales( string newsID )
        {
            IList<ILocale> list =
                (IList<ILocale>)_dataCache.GetValue( GetLocalesSignature, _cacheDependency, newsID );

            if (list == null)
            {
                list = _repository.GetLocales( newsID );
                _dataCache.SetValue( GetLocalesSignature, list, newsID );
            }
            return list;
        }

        
        public IList<News> GetAll( Culture culture, string sortBy, string storeID )
        {
            // This key includes the culture, sortBy and storeID, so each culture gets its own entry.
            IList<News> list =
                (IList<News>)_dataCache.GetValue(
                GetAllSignature, _cacheDependency, culture.CultureID, sortBy, storeID );

            if (list == null)
            {
                list = _repository.GetAll( culture, sortBy, storeID );
                _dataCache.SetValue( GetAllSignature, list, culture.CultureID, sortBy, storeID );
            }
            return list;
        }

        /// <summary>
        /// The enabled filter enters the key in its string form, after the same three values used
        /// by the overload above. Filtered and unfiltered lists are therefore stored as separate
        /// entries.
        /// </summary>
        public IList<News> GetAll( Culture culture, string sortBy, string storeID, BoolFilter isEnabled )
        {
            IList<News> list =
                (IList<News>)_dataCache.GetValue(
                GetAllSignature, _cacheDependency, culture.CultureID, sortBy, storeID, isEnabled.ToString() );

            if (list == null)
            {
                list = _repository.GetAll( culture, sortBy, storeID, isEnabled );
                _dataCache.SetValue( GetAllSignature, list, culture.CultureID, sortBy, storeID, isEnabled.ToString() );
            }
            return list;
        }

        /// <summary>
        /// The lookup and the store use the culture ID, the hot-news filter's string form and the
        /// store ID as key parts, in that order.
        /// </summary>
        public IList<News> GetHotNews( Culture culture, BoolFilter isHotNews, string storeID )
        {
            IList<News> list =
                (IList<News>)_dataCache.GetValue(
                GetAllSignature, _cacheDependency, culture.CultureID, isHotNews.ToString(), storeID );

            if (list == null)
            {
                list = _repository.GetHotNews( culture, isHotNews, storeID );
                _dataCache.SetValue( GetAllSignature, list, culture.CultureID, isHotNews.ToString(), storeID );
            }
            return list;
        }

        public IList<TableSchemaItem> GetTableSchema()
        {
            IList<TableSchemaItem> list =
                (IList<TableSchemaItem>)_dataCache.GetValue( GetTableSchemaSignature, _cacheDependency );

            if (list == null)
            {
                list = _repository.GetTableSchema();
                _dataCache.SetValue( GetTableSchemaSignature, list );
            }
            return list;
        }

        /// <summary>
        /// All eight inputs that shape the query are key parts, including the page bounds and the
        /// enabled filter's string form. Changing any one of them, say endIndex from 19 to 29,
        /// misses the cache and runs the search again.
        /// </summary>
        public IList<News> SearchNews( Culture culture, string sortBy,
             SearchFilter searchFilter, int startIndex, int endIndex, out int howManyItems, string storeID ,
            BoolFilter isEnabled)
        {
            howManyItems = 0;
            Pair searchResult = (Pair)_dataCache.GetValue( SearchNewsSignature, _cacheDependency,
                culture.CultureID, sortBy, searchFilter.ToString(), startIndex, endIndex, storeID, isEnabled.ToString() );

            if (searchResult == null)
            {
                searchResult = new Pair();
                searchResult.First = _repository.SearchNews( culture, sortBy, searchFilter, startIndex, endIndex, out howManyItems, storeID, isEnabled );
                // The total count travels with the page in the Pair, so a later hit can still fill
                // the out parameter.
                searchResult.Second = howManyItems;
                _dataCache.SetValue( SearchNewsSignature, searchResult,
                    culture.CultureID, sortBy, searchFilter.ToString(), startIndex, endIndex, storeID, isEnabled.ToString() );
            }

            howManyItems = ConvertUtilities.ToInt32( searchResult.Second );
            return (IList<News>)searchResult.First;
        }

        /// <summary>
        /// The cached value is typed as object, so it is turned back into a string with ToString
        /// when returned.
        /// </summary>
        public string GetNewsIDFromUrlName( string urlName )
        {
            object newsID = _dataCache.GetValue( GetNewsIDFromUrlNameSignature, _cacheDependency, urlName );

            if (newsID == null)
            {
                newsID = _repository.GetNewsIDFromUrlName( urlName );
                _dataCache.SetValue( GetNewsIDFromUrlNameSignature, newsID, urlName );
            }

            return newsID.ToString();
        }

        /// <summary>
        /// latestNews is used verbatim as a key part and passed on unchanged; how it is read is
        /// left to the uncached repository.
        /// </summary>
        public IList<News> GetLatestNews( string latestNews, Culture culture, string storeID )
        {
            IList<News> list =
                (IList<News>)_dataCache.GetValue(
                GetLatestNewsSignature, _cacheDependency, latestNews, culture.CultureID, storeID );

            if (list == null)
            {
                list = _repository.GetLatestNews( latestNews, culture, storeID );
                _dataCache.SetValue( GetLatestNewsSignature, list, latestNews, culture.CultureID, storeID );
            }
            return list;
        }
    }
}
