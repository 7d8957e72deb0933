/*
 * Resolves a request path to a page ID, chosen by the LanguageCachingEnabled setting at each
 * Instance access. The cached variant uses a copy of the whole page table, loaded once sorted by
 * Path and kept in the runtime cache, and looks paths up by scanning it. The other variant asks
 * PageAccess on every call. ClearCache drops both that table and any base-class entries.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Caching;
using System.Collections.Generic;
using Torvalio.DataAccessLib;
using Torvalio.Domain;

namespace Torvalio.WebUI.DataAccessCache
{
    public static class PageAccessCache
    {
        public static IPageAccessCache Instance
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

        private class CachedObject : BaseDataAccessCache, IPageAccessCache
        {
            private const string PageTableCacheName = "PageAccessCache_PathToID";

            public CachedObject()
                : base( "PageAccess" )
            {
            }

            private DataTable CachedPageTable
            {
                get
                {
                    DataTable returnValue = (DataTable)HttpRuntime.Cache[PageTableCacheName];

                    if ( returnValue == null )
                    {
                        returnValue = PageAccess.GetAll( "Path" );
                        // Inserted with no expiry and above-normal priority, so it stays until
                        // ClearCache removes it or the runtime evicts it under memory pressure.
                        // After either, the next read reloads it.
                        HttpRuntime.Cache.Insert( PageTableCacheName, returnValue,
                            null, Cache.NoAbsoluteExpiration, Cache.NoSlidingExpiration,
                            CacheItemPriority.AboveNormal, null );
                    }

                    return returnValue;
                }
            }

            public override void ClearCache()
            {
                base.ClearCache();
                HttpRuntime.Cache.Remove( PageTableCacheName );
            }

            public string GetIDByPath( string path )
            {
                // A linear scan with a case-insensitive comparison, so "/Default.aspx" matches
                // "/default.aspx". An unknown path gives "0".
                foreach ( DataRow row in CachedPageTable.Rows )
                {
                    if ( String.Compare( row["Path"].ToString(), path, true ) == 0 )
                        return row["PageID"].ToString();
                }

                return "0";
            }
        }

        private class NonCachedObject : IPageAccessCache
        {
            public string GetIDByPath( string path )
            {
                return PageAccess.GetIDByPath( path );
            }
        }
    }
}
