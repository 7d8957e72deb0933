/*
 * Fetches the language text table for a page and culture, either cached or direct, depending on
 * the LanguageCachingEnabled setting checked at each Instance access. The cached variant stores
 * each table directly in the ASP.NET runtime cache under a fixed prefix rather than through
 * CachedMethod, so its ClearCache also sweeps that prefix.
 */
using Torvalio.DataAccessLib;
using Torvalio.Domain;
using System.Data;
using Torvalio.WebAppLib;

namespace Torvalio.WebUI.DataAccessCache
{
    public static class LanguageTextAccessCache
    {
        public static ILanguageTextAccessCache Instance
        {
            get
            {
                if ( DataAccessContext.Configurations.GetBoolValueNoThrow( "LanguageCachingEnabled" ) )
                    return _cachedObject;
                else
                    return _nonCachedObject;
            }
        }

        public static void ClearCache()
        {
            _cachedObject.ClearCache();
        }

        private static CachedObject _cachedObject = new CachedObject();
        private static NonCachedObject _nonCachedObject = new NonCachedObject();

        private class CachedObject : BaseDataAccessCache, ILanguageTextAccessCache
        {
            private const string PageTextCacheName = "LanguageTextAccessCache_PageIDToText_";

            public CachedObject()
                : base( "LanguageTextAccessCache" )
            {
            }

            public override void ClearCache()
            {
                base.ClearCache();
                // The page tables sit outside the base class's per-method dictionaries, so
                // base.ClearCache alone would leave them in place.
                WebUtilities.ClearCacheWithPrefix( PageTextCacheName );
            }

            public DataTable GetTextByPage( string pageID, string cultureID )
            {
                // Page "12" and culture "1" give "LanguageTextAccessCache_PageIDToText_12_1". A
                // null table is not kept and is fetched again on the next call.
                string key = PageTextCacheName + GenerateKey( pageID, cultureID );
                DataTable returnValue = (DataTable)System.Web.HttpRuntime.Cache[key];

                if ( returnValue == null )
                {
                    returnValue = LanguageTextAccess.GetTextByPage( pageID, cultureID );
                    System.Web.HttpRuntime.Cache[key] = returnValue;
                }
                return returnValue;
            }
        }

        private class NonCachedObject : ILanguageTextAccessCache
        {
            public DataTable GetTextByPage( string pageID, string cultureID )
            {
                return LanguageTextAccess.GetTextByPage( pageID, cultureID );
            }
        }

    }
}
