using Torvalio.Deluxe.Domain.DataInterfaces;

namespace Torvalio.Deluxe.Data
{
    public class GiftRegistryRepositoryNoCache : IGiftRegistryRepository
    {
        public GiftRegistryRepositoryNoCache()
        {
        }
    }
}
