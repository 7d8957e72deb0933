using Torvalio.Deluxe.Domain.DataInterfaces;

namespace Torvalio.Deluxe.Data
{
    /// <summary>
    /// IGiftRegistryRepository has no members yet, so there is nothing to cache.
    /// </summary>
    public class GiftRegistryRepository : IGiftRegistryRepository
    {
        public GiftRegistryRepository()
        {
        }
    }
}
