/*
 * Declares storage for wish lists tied to customers. A customer ID resolves to a wish list ID and
 * can be tested for existence.
 */
using Torvalio.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Products;
using Torvalio.Domain.Discounts;
using Torvalio.Domain.Users;


namespace Torvalio.Domain.DataInterfaces
{
    public interface IWishListRepository
    {
        WishList Save( WishList wishList );
        WishList GetOne( string wishListID );
        string GetWishListIDFromCustomerID( string customerID );
        bool IsExistCustomer( string customerID );
        void DeleteAllByCustomerID( string customerID );
        void DeleteAll();
    }
}
