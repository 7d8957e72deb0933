namespace Torvalio.Deluxe.Domain.DataInterfaces
{
    public interface IGiftRegistryItemRepository
    {
        /// <summary>
        /// Adds bought items to the quantity the gift registry item has.
        /// </summary>
        void AddHasQuantity( string giftRegistryItemID, int quantity );
    }
}
