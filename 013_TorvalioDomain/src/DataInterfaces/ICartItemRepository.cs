/*
 * Declares storage for cart items typed as ICartItem, with separate create and update, deletion by
 * item ID or by whole cart ID, and lookups by either ID.
 */
using System.Collections.Generic;
using Torvalio.Domain.Orders;

namespace Torvalio.Domain.DataInterfaces
{
    public interface ICartItemRepository
    {
        ICartItem Create( ICartItem cartItem );
        ICartItem Update( ICartItem cartItem );
        void Delete( string cartItemID );
        void DeleteByCartID( string cartID );
        ICartItem GetOne( string cartItemID );
        IList<ICartItem> GetAllByCartID( string cartID );
    }
}
