using Torvalio.Deluxe.Domain.DataInterfaces;

namespace Torvalio.Data
{
    /// <summary>
    /// Registered as both the cached and the no-cache repository of promotion sub groups.
    /// IPromotionSubGroupRepository has no members yet.
    /// </summary>
    public class PromotionSubGroupRepository : IPromotionSubGroupRepository
    {
        public PromotionSubGroupRepository()
        {
        }
    }
}
