using Torvalio.Deluxe.Domain.DataInterfaces;

namespace Torvalio.Deluxe.Data
{
    /// <summary>
    /// Paired with Torvalio.Data.QuickBooksLogRepository as its no-cache counterpart.
    /// </summary>
    public class QuickBooksLogRepositoryNoCache : IQuickBooksLogRepository
    {
        public QuickBooksLogRepositoryNoCache()
        {
        }
    }
}
