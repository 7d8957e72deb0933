using Torvalio.Domain;
using Torvalio.Domain.Products;
using Torvalio.Domain.Users;

namespace Torvalio.Domain.Orders
{
    /// <summary>
    /// Uses a constant unit price stored in the order item or return item,
    /// does not calculate the price automatically.
    /// </summary>
    public class OrderCartItem : CartItem
    {
        /// <summary>
        /// Fixed at construction and returned as the checkout price regardless of wholesale status.
        /// </summary>
        private decimal _unitPrice;

        public OrderCartItem(
            string shoppingCartID,
            Product product,
            int quantity,
            decimal unitPrice,
            OptionItemValueCollection options,
            CartItemGiftDetails giftDetails)
                : base( shoppingCartID, product, quantity, options, giftDetails)
        {
            _unitPrice = unitPrice;
        }

        /// <summary>
        /// Only the checkout price is pinned; other prices still come from the base CartItem logic.
        /// </summary>
        public override decimal GetCheckoutUnitPrice(
            WholesaleStatus wholesaleStatus)
        {
            return _unitPrice;
        }
    }
}
