/*
 * Returns the admin menu page-access table for a culture, either from a cache or straight from
 * AdminMenuPageAccess, depending on the AdminCachingEnabled setting read at each Instance access.
 * The cached variant stores one table per culture ID under the method name GetAll, and ClearCache
 * drops those stored tables.
 */
using System.Data;
using Torvalio.DataAccessLib.Cart;
using Torvalio.Domain;
using Torvalio.Shared.DataAccess;

namespace Torvalio.WebUI.DataAccessCache
{
    public static class AdminMenuPageAccessCache
    {
        public static IAdminMenuPageAccessCache Instance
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

        private static CachedAdminMenuPageAccessObject _cachedObject = new CachedAdminMenuPageAccessObject();
        private static NonCachedAdminMenuPageAccessObject _nonCachedObject = new NonCachedAdminMenuPageAccessObject();

        private class CachedAdminMenuPageAccessObject : BaseDataAccessCache, IAdminMenuPageAccessCache
        {
            public CachedAdminMenuPageAccessObject()
                : base( "AdminMenuPageAccess" )
            {
            }

            public DataTable GetAll( string cultureID )
            {
                // The key is the culture ID alone, since GenerateKey adds no separator for a
                // single argument.
                return (DataTable)CachedMethod(
                    "GetAll",
                    AdminMenuPageAccess.GetAll,
                    cultureID );
            }
        }

        private class NonCachedAdminMenuPageAccessObject : IAdminMenuPageAccessCache
        {
            public DataTable GetAll( string cultureID )
            {
                return AdminMenuPageAccess.GetAll( cultureID );
            }
        }
    }
}
