/*
 * Finds the current store ID and maps store or order IDs to storefront URLs.
 */
namespace Torvalio.Domain.Stores
{
    public interface IStoreRetriever
    {
        string GetCurrentStoreID();

        string GetStorefrontUrlByStoreID( string storeID );
        string GetStorefrontUrlByOrderID( string orderID );

        bool IsStorefrontUrl();
    }
}
