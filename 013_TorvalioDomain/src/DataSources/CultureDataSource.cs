/*
 * Returns every culture from the shared repository through an instance method that callers create
 * and call.
 */
using System.Collections.Generic;

using Torvalio.Domain;
using Torvalio.Base.Domain;

namespace Torvalio.Domain.DataSources
{
    public class CultureDataSource
    {
        public IList<Culture> GetAll()
        {
            return DataAccessContext.CultureRepository.GetAll();
        }
    }
}
