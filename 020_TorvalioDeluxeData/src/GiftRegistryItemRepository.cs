using Torvalio.Base.Data.Caching;
using Torvalio.Deluxe.Domain.DataInterfaces;

namespace Torvalio.Deluxe.Data
{
    public class GiftRegistryItemRepository : IGiftRegistryItemRepository
    {
        private const string RepositoryName = "GiftRegistryItemRepository";

        private DataCache _dataCache = new DataCache( RepositoryName );
        private GiftRegistryItemRepositoryNoCache _repository = new GiftRegistryItemRepositoryNoCache();

        public GiftRegistryItemRepository()
        {
        }

        public void AddHasQuantity( string giftRegistryItemID, int quantity )
        {
            _repository.AddHasQuantity( giftRegistryItemID, quantity );
            // Any cached read from this repository may still hold the old quantity, so the whole
            // repository cache is dropped after the update.
            _dataCache.ClearRepositoryCache();
        }
    }
}
