using Torvalio.Deluxe.Domain.DataInterfaces;

namespace Torvalio.Deluxe.Data
{
    /// <summary>
    /// IPromotionGroupRepository has no members yet, so there is nothing to cache.
    /// </summary>
    public class PromotionGroupRepository : IPromotionGroupRepository
    {
        public PromotionGroupRepository()
        {
        }
    }
}
