/*
 * Declares how a control adds a product and its chosen options to the wish list, with a quantity
 * string or without one.
 */
using Torvalio.Domain.Orders;
using Torvalio.Domain.Products;

namespace Torvalio.WebUI.Orders
{
    public interface IAddToWishListControl
    {
        void AddItemToWishListCart( string productID, OptionItemValueCollection selectedOptions, string quantity);

        void AddItemToWishListCart( string productID, OptionItemValueCollection selectedOptions );
    }
}
