using Torvalio.Deluxe.Domain.DataInterfaces;

namespace Torvalio.Deluxe.Data
{
    /// <summary>
    /// IGiftRegistryItemRepository has no members yet, so there is nothing to cache.
    /// </summary>
    public class GiftRegistryItemRepository : IGiftRegistryItemRepository
    {
        public GiftRegistryItemRepository()
        {
        }
    }
}
