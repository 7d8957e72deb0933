/*
 * Defines a single lookup of a Help entry by Culture and string key.
 */
using Torvalio.Domain.Configurations;

namespace Torvalio.Domain.DataInterfaces
{
    public interface IHelpRepository
    {
        Help GetOne( Culture culture, string keyName );
    }
}
