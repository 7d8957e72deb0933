using Torvalio.Deluxe.Domain.DataInterfaces;

namespace Torvalio.Data
{
    /// <summary>
    /// Cached repository of QuickBooks export logs, registered with
    /// Torvalio.Deluxe.Data.QuickBooksLogRepositoryNoCache. IQuickBooksLogRepository has no
    /// members yet, so there is nothing to cache.
    /// </summary>
    public class QuickBooksLogRepository : IQuickBooksLogRepository
    {
        public QuickBooksLogRepository()
        {
        }
    }
}
