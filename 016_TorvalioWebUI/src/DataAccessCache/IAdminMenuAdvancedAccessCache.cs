/*
 * Declares a cache returning admin menu rows as a DataTable, for one admin or all, by culture,
 * sort and enabled flag.
 */
using System.Data;
using Torvalio.Shared.DataAccess;

namespace Torvalio.WebUI.DataAccessCache
{
    public interface IAdminMenuAdvancedAccessCache
    {
        DataTable GetAllByAdminID( string cultureID, string adminID, string sortBy, FlagFilter isEnabled );
        DataTable GetAll( string cultureID, string sortBy, FlagFilter isEnabled );
    }
}
