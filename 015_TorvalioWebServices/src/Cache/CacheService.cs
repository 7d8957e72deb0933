/*
 * Clears server-side caches on request. After the ticket check, ClearCache empties the page and
 * language text caches, reloads SystemConfig, removes every entry from the ASP.NET HttpRuntime
 * cache, and clears the country collection cache, in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using Torvalio.Domain.International;
using Torvalio.WebAppLib;
using Torvalio.WebServices.Base;
using Torvalio.WebServices.Cache;
using Torvalio.WebServices.Security;

namespace Torvalio.WebServices.Cache
{
    public class CacheService : ICacheService
    {
        private void ClearLanguageCache()
        {
            Torvalio.WebUI.DataAccessCache.PageAccessCache.ClearCache();
            Torvalio.WebUI.DataAccessCache.LanguageTextAccessCache.ClearCache();
        }
        private void RemoveAllCacheInMemory()
        {
            // Keys are copied out first and removed in a second pass, so the cache is not changed
            // while its enumerator is still walking it.
            StringCollection cacheList = new StringCollection();

            IDictionaryEnumerator cacheEnumerator = HttpRuntime.Cache.GetEnumerator();

            while ( cacheEnumerator.MoveNext() )
            {
                string cacheKey = cacheEnumerator.Key.ToString();
                cacheList.Add( cacheKey );
            }

            foreach ( string cacheKey in cacheList )
            {
                HttpRuntime.Cache.Remove( cacheKey );
            }
        }
        private void LoadSystemConfig()
        {
            SystemConfig.Load();
        }
        public ResponseMessage ClearCache( RequestMessage ClearMessage )
        {
            ResponseMessage result = new ResponseMessage();
            // An empty ErrorMessage marks success for the caller.
            result.ErrorMessage = string.Empty;

            if ( WcfSessionPool.GetSession( ClearMessage.Ticket ) == null )
            {
                result.ErrorMessage = "Error: Authentication is failed.";
                return result;
            }

            // The steps run in sequence inside one try. An exception leaves the earlier caches
            // cleared and the later ones untouched, and the exception is logged and reported as a
            // generic error.
            try
            {
                ClearLanguageCache();
                LoadSystemConfig();
                RemoveAllCacheInMemory();

                StandardCountryCollection.ClearCache();
            }
            catch ( Exception ex )
            {
                WebUtilities.LogError( ex );

                result.ErrorMessage = "Error: Cannot clear cache";
            }
            return result;
        }
    }
}
