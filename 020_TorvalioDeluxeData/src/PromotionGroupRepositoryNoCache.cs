using Torvalio.Deluxe.Domain.DataInterfaces;

namespace Torvalio.Deluxe.Data
{
    public class PromotionGroupRepositoryNoCache : IPromotionGroupRepository
    {
        public PromotionGroupRepositoryNoCache()
        {
        }
    }
}
