using Torvalio.Deluxe.Domain.DataInterfaces;

namespace Torvalio.Deluxe.Data
{
    /// <summary>
    /// Paired with EBayTemplateRepository as its no-cache counterpart.
    /// </summary>
    public class EBayTemplateRepositoryNoCache : IEBayTemplateRepository
    {
        public EBayTemplateRepositoryNoCache()
        {
        }
    }
}
