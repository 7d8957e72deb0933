/*
 * Supplies a list of locale entries, each carrying its culture identifier.
 */
using System.Collections.Generic;

namespace Torvalio.Domain.Base
{
    public interface ILocaleLoader
    {
        IList<ILocale> GetLocales();
    }
}
