using Torvalio.Deluxe.Domain.DataInterfaces;

namespace Torvalio.Deluxe.Data
{
    public class GiftRegistryItemRepositoryNoCache : IGiftRegistryItemRepository
    {
        public GiftRegistryItemRepositoryNoCache()
        {
        }
    }
}
