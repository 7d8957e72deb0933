/*
 * Declares a cache mapping a page path to its page ID.
 */
namespace Torvalio.WebUI.DataAccessCache
{
    public interface IPageAccessCache
    {
        string GetIDByPath( string path );
    }
}
