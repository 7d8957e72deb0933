/*
 * Plugs cart items into BaseListedDataAccess by forwarding each create, update and delete hook to
 * DataAccessContext.CartItemRepository. The parentID argument is not passed on, and deletes go by
 * the item's CartItemID.
 */
using Torvalio.Base.Data.Implementation;
using Torvalio.Domain;
using Torvalio.Domain.Orders;

namespace Torvalio.Data.Implementation
{
    internal class CartItemAccess : BaseListedDataAccess<string, ICartItem>
    {
        #region Protected

        protected override void Create( string parentID, ICartItem item )
        {
            DataAccessContext.CartItemRepository.Create( item );
        }

        protected override void Update( string parentID, ICartItem item )
        {
            DataAccessContext.CartItemRepository.Update( item );
        }

        protected override void Delete( string parentID, ICartItem item )
        {
            DataAccessContext.CartItemRepository.Delete( item.CartItemID );
        }

        #endregion
    }
}
