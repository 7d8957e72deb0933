/*
 * Returns an administrator's menu permissions, either cached or fetched fresh from
 * AdminMenuPermissionAccess, chosen on every Instance access by the AdminCachingEnabled setting.
 * Both variants implement IAdminMenuPermissionAccessCache, so callers work the same way with
 * either one. The cached variant keeps one table per admin ID and keeps returning it until
 * ClearCache runs or the runtime cache drops it.
 */
using System.Data;
using Torvalio.DataAccessLib.Cart;
using Torvalio.Domain;
using Torvalio.Shared.DataAccess;

namespace Torvalio.WebUI.DataAccessCache
{
    public static class AdminMenuPermissionAccessCache
    {
        public static IAdminMenuPermissionAccessCache Instance
        {
            get
            {
                if ( DataAccessContext.Configurations.GetBoolValueNoThrow( "AdminCachingEnabled" ) )
                    return _cachedObject;
                else
                    return _nonCachedObject;
            }
        }

        public static void ClearCache()
        {
            _cachedObject.ClearCache();
        }

        private static CachedAdminMenuPermissionAccessObject _cachedObject = new CachedAdminMenuPermissionAccessObject();
        private static NonCachedAdminMenuPermissionAccessObject _nonCachedObject = new NonCachedAdminMenuPermissionAccessObject();

        private class CachedAdminMenuPermissionAccessObject : BaseDataAccessCache, IAdminMenuPermissionAccessCache
        {
            public CachedAdminMenuPermissionAccessObject()
                : base( "AdminMenuPermissionAccess" )
            {
            }

            public DataTable GetAllByAdminID( string adminID )
            {
                // A null table is not stored, so it is requested again on the next call.
                return (DataTable)CachedMethod(
                    "GetAllByAdminID",
                    AdminMenuPermissionAccess.GetAllByAdminID,
                    adminID );
            }
        }

        private class NonCachedAdminMenuPermissionAccessObject : IAdminMenuPermissionAccessCache
        {
            public DataTable GetAllByAdminID( string adminID )
            {
                return AdminMenuPermissionAccess.GetAllByAdminID( adminID );
            }
        }
    }
}
