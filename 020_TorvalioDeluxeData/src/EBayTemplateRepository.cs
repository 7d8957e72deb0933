using Torvalio.Deluxe.Domain.DataInterfaces;

namespace Torvalio.Deluxe.Data
{
    /// <summary>
    /// Cached counterpart of EBayTemplateRepositoryNoCache.
    /// </summary>
    public class EBayTemplateRepository : IEBayTemplateRepository
    {
        public EBayTemplateRepository()
        {
        }
    }
}
