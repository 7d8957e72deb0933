/*
 * Declares a cache that can be emptied through ClearCache.
 */
namespace Torvalio.WebUI.DataAccessCache
{
    interface IDictionaryCache
    {
        void ClearCache();
    }
}
