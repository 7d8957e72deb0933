/*
 * Declares a cache returning all admin menu pages for one culture.
 */
using System.Data;

namespace Torvalio.WebUI.DataAccessCache
{
    public interface IAdminMenuPageAccessCache
    {
        DataTable GetAll( string cultureID );
    }
}
