using System;
using Torvalio.Deluxe.Domain.Orders;
using Torvalio.Domain.Orders;

namespace Torvalio.Deluxe.Domain.BundlePromotion
{
    /// <summary>
    /// One product of a chosen bundle, with its option combination and its units per bundle.
    /// </summary>
    [Serializable]
    public class PromotionSelectedItem
    {
        private string _productID = "0";
        private string _optionCombinationID = "0";
        private int _quantity = 1;

        public string ProductID
        {
            get { return _productID; }
            set { _productID = value; }
        }

        public string OptionCombinationID
        {
            get { return _optionCombinationID; }
            set { _optionCombinationID = value; }
        }

        public int Quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }

        public static int FindSubProductAmountInPromotion( Cart cart, string productID )
        {
            return FindSubProductAmountInPromotion( cart, productID, "0" );
        }

        /// <summary>
        /// Units of the product (in that option combination) held inside the cart's promotion
        /// lines; e.g. 2 bundles holding 1 unit each give 2.
        /// </summary>
        public static int FindSubProductAmountInPromotion( Cart cart, string productID, string optionCombinationID )
        {
            int amount = 0;
            foreach ( ICartItem item in cart.CartItems )
            {
                CartItemPromotion promotionItem = item as CartItemPromotion;
                if ( promotionItem == null )
                    continue;

                foreach ( PromotionSelectedItem selectedItem in promotionItem.PromotionSelected.PromotionSelectedItems )
                {
                    if ( selectedItem.ProductID == productID && selectedItem.OptionCombinationID == optionCombinationID )
                        amount += selectedItem.Quantity * item.Quantity;
                }
            }
            return amount;
        }
    }
}
