namespace Torvalio.Deluxe.Domain.DataInterfaces
{
    public interface IGiftRegistryRepository
    {
        /// <summary>
        /// GiftRegistry.Null when no registry has the ID.
        /// </summary>
        GiftRegistry.GiftRegistry GetOne( string giftRegistryID );
    }
}
