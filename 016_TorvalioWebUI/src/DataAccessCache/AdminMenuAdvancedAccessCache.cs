/*
 * Serves the admin menu advanced-access queries either through a per-process cache or straight
 * from AdminMenuAdvancedAccess. Instance reads the AdminCachingEnabled setting on each access and
 * hands back one of two static implementations of IAdminMenuAdvancedAccessCache, so the choice can
 * change at run time. The cached variant keys each result by all of its arguments through
 * BaseDataAccessCache.CachedMethod.
 */
using System.Data;
using Torvalio.DataAccessLib.Cart;
using Torvalio.Domain;
using Torvalio.Shared.DataAccess;

namespace Torvalio.WebUI.DataAccessCache
{
    public static class AdminMenuAdvancedAccessCache
    {
        public static IAdminMenuAdvancedAccessCache Instance
        {
            get
            {
                if ( DataAccessContext.Configurations.GetBoolValueNoThrow( "AdminCachingEnabled" ) )
                    return _cachedObject;
                else
                    return _nonCachedObject;
            }
        }

        /// <summary>
        /// Empties only the cached variant. Entries stored while caching was on stay in place when
        /// the setting is turned off, until this is called.
        /// </summary>
        public static void ClearCache()
        {
            _cachedObject.ClearCache();
        }

        private static CachedAdminMenuAdvancedObject _cachedObject = new CachedAdminMenuAdvancedObject();
        private static NonCachedAdminMenuAdvancedObject _nonCachedObject = new NonCachedAdminMenuAdvancedObject();

        private class CachedAdminMenuAdvancedObject : BaseDataAccessCache, IAdminMenuAdvancedAccessCache
        {
            public CachedAdminMenuAdvancedObject()
                : base( "AdminMenuAdvancedAccess" )
            {
            }

            public DataTable GetAllByAdminID( string cultureID, string adminID, string sortBy, FlagFilter isEnabled )
            {
                // Cached under the method name with a key of the four arguments joined by
                // underscores: culture "1", admin "5" and sort "Name" give "1_5_Name_" followed by
                // the filter's text. A null result is not kept and is fetched again on the next
                // call.
                return (DataTable)CachedMethod(
                    "GetAllByAdminID",
                    AdminMenuAdvancedAccess.GetAllByAdminID,
                    cultureID,
                    adminID,
                    sortBy,
                    isEnabled );
            }

            public DataTable GetAll( string cultureID, string sortBy, FlagFilter isEnabled )
            {
                return (DataTable)CachedMethod(
                    "GetAll",
                    AdminMenuAdvancedAccess.GetAll,
                    cultureID,
                    sortBy,
                    isEnabled );
            }
        }

        private class NonCachedAdminMenuAdvancedObject : IAdminMenuAdvancedAccessCache
        {
            public DataTable GetAllByAdminID( string cultureID, string adminID, string sortBy, FlagFilter isEnabled )
            {
                return AdminMenuAdvancedAccess.GetAllByAdminID( cultureID, adminID, sortBy, isEnabled );
            }

            public DataTable GetAll( string cultureID, string sortBy, FlagFilter isEnabled )
            {
                return AdminMenuAdvancedAccess.GetAll( cultureID, sortBy, isEnabled );
            }
        }
    }
}
