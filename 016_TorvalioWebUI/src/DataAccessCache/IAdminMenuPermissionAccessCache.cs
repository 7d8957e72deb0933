/*
 * Declares a cache returning one admin's menu permission rows.
 */
using System.Data;

namespace Torvalio.WebUI.DataAccessCache
{
    public interface IAdminMenuPermissionAccessCache
    {
        DataTable GetAllByAdminID( string adminID );
    }
}
