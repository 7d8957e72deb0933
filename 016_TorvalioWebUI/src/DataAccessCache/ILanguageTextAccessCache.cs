/*
 * Declares a cache returning one page's text rows for a culture.
 */
using System.Data;

namespace Torvalio.WebUI.DataAccessCache
{
    public interface ILanguageTextAccessCache
    {
        DataTable GetTextByPage( string pageID, string cultureID );
    }
}
