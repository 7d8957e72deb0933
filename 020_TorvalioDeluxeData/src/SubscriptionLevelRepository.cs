using Torvalio.Deluxe.Domain.DataInterfaces;

namespace Torvalio.Deluxe.Data
{
    /// <summary>
    /// ISubscriptionLevelRepository has no members yet, so there is nothing to cache.
    /// </summary>
    public class SubscriptionLevelRepository : ISubscriptionLevelRepository
    {
        public SubscriptionLevelRepository()
        {
        }
    }
}
