using System.Collections.Generic;
using Torvalio.Domain.Base;

namespace Torvalio.Domain.DataInterfaces
{
    /// <summary>
    /// Storage contract for blog categories; BlogCategory loads its per-culture locales through it.
    /// </summary>
    public interface IBlogCategoryRepository
    {
        IList<ILocale> GetLocales( string blogcategoryID );
    }
}
