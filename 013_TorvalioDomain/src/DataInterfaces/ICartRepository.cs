/*
 * Declares whole-cart storage: create or update a full Cart, delete it, or fetch it by string cart
 * ID.
 */
using Torvalio.Domain.Orders;

namespace Torvalio.Domain.DataInterfaces
{
    public interface ICartRepository
    {
        Cart CreateWhole( Cart cart );
        Cart UpdateWhole( Cart cart );
        void Delete( string cartID );
        Cart GetOne( string cartID );
    }
}
