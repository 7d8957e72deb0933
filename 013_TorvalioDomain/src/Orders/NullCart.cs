/*
 * A placeholder cart that stands for "no cart". It is a single shared instance whose IsNull is
 * true and whose CartID is the string form of Guid.Empty. AddItem is overridden to ignore every
 * item, so the placeholder never gains contents.
 */
using System;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Products;

namespace Torvalio.Domain.Orders
{
    public class NullCart : Cart
    {
        private static Cart _instance = new NullCart();

        private NullCart()
        {
            Guid ID = Guid.Empty;
            CartID = ID.ToString();
        }

        public static Cart Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }

        public override void AddItem(
            Product product,
            int quantity,
            OptionItemValueCollection optionItemCollection,
            CartItemGiftDetails giftDetails,
            decimal productCustomPrice,
            bool isSubscriptionable )
        {
            // Discards the request, leaving the cart unchanged.
            return;
        }
    }
}
