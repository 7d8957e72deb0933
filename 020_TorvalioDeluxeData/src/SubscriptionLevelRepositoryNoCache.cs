using Torvalio.Deluxe.Domain.DataInterfaces;

namespace Torvalio.Deluxe.Data
{
    public class SubscriptionLevelRepositoryNoCache : ISubscriptionLevelRepository
    {
        public SubscriptionLevelRepositoryNoCache()
        {
        }
    }
}
