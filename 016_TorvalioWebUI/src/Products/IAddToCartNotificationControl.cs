/*
 * Declares how a control shows an add-to-cart notice for a product and quantity, for a product
 * with price, gift details, options and kit items, or for a selected promotion.
 */
using Torvalio.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Products;
using Torvalio.Deluxe.Domain.BundlePromotion;

namespace Torvalio.WebUI.Products
{
    public interface IAddToCartNotificationControl
    {
        void Show( Product product, int quantity );

        void Show( Product product, int quantity, decimal price, CartItemGiftDetails giftDetails, OptionItemValueCollection selectedOption, ProductKitItemValueCollection productKitItemCollection );

        void Show( PromotionSelected promotion, int quantity );
    }
}
