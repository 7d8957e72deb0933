/*
 * Checks stock and adds a product to a cart, for both storefront and admin order entry. Each stock
 * check counts what the cart already holds plus any units held in promotions for the same product
 * or option combination. A request passes only if it still fits on top of those. Selected options
 * lead down one of three paths: no options, options without an input list (one cart line), or
 * input-list options, where each input value becomes its own cart line with its own quantity. Each
 * public method checks everything first and adds only after that, returning false with the cart
 * unchanged when a check fails.
 */
using Torvalio;
using Torvalio.Data;
using Torvalio.Domain;
using Torvalio.Domain.Configurations;
using Torvalio.Domain.Products;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Stores;
using Torvalio.Deluxe.Domain;
using Torvalio.Deluxe.Domain.Products;
using Torvalio.Deluxe.Domain.BundlePromotion;
using Torvalio.Shared.Utilities;
using Torvalio.Shared.DataAccess;

namespace Torvalio.WebUI.Orders
{
    public class CartAddItemService
    {
        /// <summary>
        /// Both are fixed for the life of the service; every stock count reads the current contents
        /// of this cart.
        /// </summary>
        private Culture _culture;
        private Cart _cart;

        /// <summary>
        /// Held units are this product's cart lines plus its units inside promotion selections. For
        /// example, 2 in the cart and 1 in a promotion pass a held count of 3, together with the
        /// request, to both GetPurchasableStock and IsOutOfStock. currentStock receives the
        /// purchasable amount.
        /// </summary>
        private bool IsOutOfStock( string productID, int purchaseQuantity, out int currentStock )
        {
            // Loads the product for the current store, whatever store the caller works in.
            Product product = DataAccessContext.ProductRepository.GetOne( _culture, productID, new StoreRetriever().GetCurrentStoreID() );
            currentStock = product.GetPurchasableStock( _cart.GetNumberOfItems( productID ) + PromotionSelectedItem.FindSubProductAmountInPromotion( _cart, productID ) );

            return product.IsOutOfStock( purchaseQuantity, _cart.GetNumberOfItems( productID ) + PromotionSelectedItem.FindSubProductAmountInPromotion( _cart, productID ) );
        }

        /// <summary>
        /// Same check, but it also gives back the product's name when the product is out of stock;
        /// AddToCart uses this for kit components.
        /// </summary>
        private bool IsOutOfStock( string productID, int purchaseQuantity, out int currentStock, out string errorCurrentStock )
        {
            Product product = DataAccessContext.ProductRepository.GetOne( _culture, productID, new StoreRetriever().GetCurrentStoreID() );
            currentStock = product.GetPurchasableStock( _cart.GetNumberOfItems( productID ) + PromotionSelectedItem.FindSubProductAmountInPromotion( _cart, productID ) );

            if (product.IsOutOfStock( purchaseQuantity, _cart.GetNumberOfItems( productID ) + PromotionSelectedItem.FindSubProductAmountInPromotion( _cart, productID ) ))
            {
                errorCurrentStock = product.Name;
                return true;
            }
            else
            {
                errorCurrentStock = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// Returns true when stock is enough, the opposite sense of IsOutOfStock.
        /// </summary>
        private bool VerifyStockOption( string productID, string[] optionItemIDs, int quantity, out int currentStock, string storeID )
        {
            return this.VerifyStockOption( productID, optionItemIDs, quantity, string.Empty, out currentStock, storeID );
        }

        /// <summary>
        /// With no stock-using option IDs, the product-level check applies. Otherwise the stock row
        /// for that exact option combination is found, and held units are counted only for that
        /// combination.
        /// </summary>
        private bool VerifyStockOption( string productID, string[] optionItemIDs, int qty, string name, out int currentStock, string storeID )
        {
            Product product = DataAccessContext.ProductRepository.GetOne( _culture, productID, storeID );
            string optionCombinationID;

            if (optionItemIDs == null || optionItemIDs.Length == 0)
            {
                if (IsOutOfStock( productID, qty, out currentStock ))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                // The combination ID limits the cart and promotion counts to lines with these same
                // options.
                optionCombinationID = product.FindProductStock( optionItemIDs ).OptionCombinationID;

                currentStock = product.GetPurchasableStock(
                    _cart.GetNumberOfItems( productID, optionCombinationID ) + PromotionSelectedItem.FindSubProductAmountInPromotion( _cart, productID, optionCombinationID ), optionItemIDs );

                return !product.IsOutOfStock(
                    qty, _cart.GetNumberOfItems( productID, optionCombinationID ) + PromotionSelectedItem.FindSubProductAmountInPromotion( _cart, productID, optionCombinationID ), optionItemIDs );
            }
        }

        /// <summary>
        /// Each input option carries its own quantity in Details, so each is checked with the
        /// shared stock options plus itself; values that do not use stock are checked together
        /// against the shared options.
        /// </summary>
        private bool VerifyStockOptionWithInputList( string productID,
                                                OptionItemValueCollection inputList,
                                                OptionItemValueCollection optionsWithoutInputList, out string errorCurrentStock, out int currentStock )
        {
            // Starts as success, so an empty input list, or values that need no check, pass.
            // currentStock stays 0 unless a check runs.
            bool success = true;
            errorCurrentStock = string.Empty;
            currentStock = 0;
            int sharedQuantity = 0;

            foreach (OptionItemValue value in inputList)
            {
                // A fresh collection each pass, so one input value's option never joins the check
                // of the next.
                OptionItemValueCollection itemValues = optionsWithoutInputList.GetUseStockOptionItems();
                // Details holds this value's quantity as text.
                int checkQuantity = ConvertUtilities.ToInt32( value.Details );

                if (value.UseStock == true)
                {
                    itemValues.Add( value );
                }
                else
                {
                    // Values without stock share one combination, so their quantities add up.
                    sharedQuantity += checkQuantity;
                    // Two such values with Details 2 and 3 are checked as 2 and then as 5, so the
                    // second check covers both.
                    checkQuantity = sharedQuantity;
                }

                // When there are no shared stock-using options and the value does not use stock,
                // there is nothing to look up, so the value is skipped.
                if (itemValues.Count > 0)
                {
                    // Stops at the first failing value, leaving its name in errorCurrentStock and
                    // that check's stock figure in currentStock.
                    if (!VerifyStockOption( productID, itemValues.ConvertToIDArray(), checkQuantity, value.Name, out currentStock, new StoreRetriever().GetCurrentStoreID() ))
                    {
                        errorCurrentStock = value.Name;
                        success = false;
                        break;
                    }
                }
            }
            return success;
        }

        #region Public

        public CartAddItemService( Culture culture, Cart cart )
        {
            _culture = culture;
            _cart = cart;
        }

        /// <summary>
        /// Kit components are checked first, at quantity times their count per kit: 3 kits that
        /// each hold 2 of a component need 6. The first short component returns false with its name
        /// before anything is added.
        /// </summary>
        public bool AddToCart( Product product, OptionItemValueCollection selectedOptions,
            ProductKitItemValueCollection valueCollection, int quantity, CartItemGiftDetails giftDetails, decimal productCustomPrice, out string errorCurrentStock, out int currentStock )
        {
            errorCurrentStock = string.Empty;
            bool success = true;

            if (product.IsProductKit)
            {
                foreach (ProductKitItemValue value in valueCollection)
                {
                    if (IsOutOfStock( value.ProductID, quantity * value.Quantity, out currentStock, out errorCurrentStock ))
                    {
                        return false;
                    }
                }
            }

            // With no options, the product itself is checked, then one line is added; which
            // overload is used depends on the kit, custom-price, gift-certificate and subscription
            // flags.
            if (selectedOptions == null || selectedOptions.Count == 0)
            {
                if (IsOutOfStock( product.ProductID, quantity, out currentStock ))
                {
                    success = false;
                }
                else
                {
                    if (product.IsProductKit)
                    {
                        if (product.IsCustomPrice)
                        {
                            _cart.AddProductKitItem( product, quantity, OptionItemValueCollection.Null, valueCollection, productCustomPrice );
                        }
                        else
                        {
                            _cart.AddProductKitItem( product, quantity, OptionItemValueCollection.Null, valueCollection );
                        }
                    }
                    else
                    {
                        // Subscription status is looked up by product ID and passed to every
                        // non-kit add in this path.
                        ProductSubscription productSubscription = new ProductSubscription( product.ProductID );

                        if (product.IsGiftCertificate)
                        {
                            _cart.AddItem( product, quantity, giftDetails, productSubscription.IsSubscriptionProduct() );
                        }
                        else
                        {
                            if (product.IsCustomPrice)
                            {
                                _cart.AddItem( product, quantity, productCustomPrice, productSubscription.IsSubscriptionProduct() );
                            }
                            else
                            {
                                _cart.AddItem( product, quantity, productSubscription.IsSubscriptionProduct() );
                            }
                        }
                    }
                }
            }
            else
            {
                // Input-list values are split out because each one becomes a separate cart line.
                OptionItemValueCollection selectOptionValuesInputList = selectedOptions.GetOptionItemsByGroupType( OptionGroup.OptionGroupType.InputList );

                if (selectOptionValuesInputList.Count == 0)
                {
                    // Only the options that track stock take part in the check, but the cart line
                    // keeps every selected option.
                    OptionItemValueCollection itemValues = selectedOptions.GetUseStockOptionItems();

                    if (VerifyStockOption( product.ProductID, itemValues.ConvertToIDArray(), quantity, out currentStock, new StoreRetriever().GetCurrentStoreID() ))
                    {
                        if (product.IsProductKit)
                        {
                            _cart.AddProductKitItem( product, quantity, selectedOptions, valueCollection, productCustomPrice );
                        }
                        else
                        {
                            _cart.AddItem( product, quantity, selectedOptions, productCustomPrice );
                        }
                    }
                    else
                        success = false;
                }
                else
                {
                    // Every input value is checked before any is added, so a failure leaves the
                    // cart untouched.
                    OptionItemValueCollection optionsWithoutInputList = selectedOptions.GetOptionItemsNotInGroupType( OptionGroup.OptionGroupType.InputList );
                    success = VerifyStockOptionWithInputList( product.ProductID, selectOptionValuesInputList, optionsWithoutInputList, out errorCurrentStock, out currentStock );

                    if (success)
                    {
                        foreach (OptionItemValue value in selectOptionValuesInputList)
                        {
                            // Cloned for each value, so each line carries the shared options plus
                            // only its own input value.
                            OptionItemValueCollection options = optionsWithoutInputList.Clone();
                            options.Add( value );
                            if (product.IsProductKit)
                            {
                                // The quantity argument is not used in this path; each line takes
                                // its count from the value's Details.
                                _cart.AddProductKitItem( product, int.Parse( value.Details ), options, valueCollection, productCustomPrice );
                            }
                            else
                            {
                                _cart.AddItem( product, int.Parse( value.Details ), options, productCustomPrice );
                            }
                        }
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Admin version: it takes the store ID for option checks from the caller, along with an
        /// entered price that replaces the catalog price when non-zero, and it takes the
        /// subscription flag from the caller rather than looking it up.
        /// </summary>
        public bool AddToCartByAdmin( Product product, OptionItemValueCollection selectedOptions, int quantity, CartItemGiftDetails giftDetails, decimal productCustomPrice, decimal enterPrice, string storeID, out string errorCurrentStock, out int currentStock, bool isSubscriptionable )
        {
            errorCurrentStock = string.Empty;
            bool success = true;

            if (selectedOptions == null || selectedOptions.Count == 0)
            {
                if (IsOutOfStock( product.ProductID, quantity, out currentStock ))
                {
                    success = false;
                }
                else
                {
                    if (product.IsGiftCertificate)
                    {
                        _cart.AddItemByAdmin( product, quantity, OptionItemValueCollection.Null, giftDetails, 0, 0, isSubscriptionable );
                    }
                    else
                    {
                        if (product.IsCustomPrice)
                        {
                            _cart.AddItemByAdmin( product, quantity, OptionItemValueCollection.Null, CartItemGiftDetails.Null, productCustomPrice, 0, isSubscriptionable );
                        }
                        else
                        {
                            // A zero entered price counts as none, so the line goes through the
                            // plain AddItem overload instead.
                            if (enterPrice != 0.0m)
                            {
                                _cart.AddItemByAdmin( product, quantity, OptionItemValueCollection.Null, CartItemGiftDetails.Null, 0, enterPrice, isSubscriptionable );
                            }
                            else
                                _cart.AddItem( product, quantity, isSubscriptionable );
                        }
                    }
                }
            }
            else
            {
                OptionItemValueCollection selectOptionValuesInputList = selectedOptions.GetOptionItemsByGroupType( OptionGroup.OptionGroupType.InputList );

                if (selectOptionValuesInputList.Count == 0)
                {
                    OptionItemValueCollection itemValues = selectedOptions.GetUseStockOptionItems();

                    if (VerifyStockOption( product.ProductID, itemValues.ConvertToIDArray(), quantity, out currentStock, storeID ))
                    {
                        // Gift certificates with options go through AddItem with the gift details;
                        // other products use the admin overload, which always passes false for
                        // subscription here.
                        if (product.IsGiftCertificate)
                        {
                            _cart.AddItem( product, quantity, selectedOptions, giftDetails );
                        }
                        else
                        {
                            _cart.AddItemByAdmin( product, quantity, selectedOptions, CartItemGiftDetails.Null, productCustomPrice, enterPrice, false );
                        }
                    }
                    else
                        success = false;
                }
                else
                {
                    OptionItemValueCollection optionWithoutInputList = selectedOptions.GetOptionItemsNotInGroupType( OptionGroup.OptionGroupType.InputList );
                    success = VerifyStockOptionWithInputList( product.ProductID, selectOptionValuesInputList, optionWithoutInputList, out errorCurrentStock, out currentStock );

                    if (success)
                    {
                        foreach (OptionItemValue value in selectOptionValuesInputList)
                        {
                            OptionItemValueCollection options = optionWithoutInputList.Clone();
                            options.Add( value );

                            // Input-list lines are also added as non-subscription, with both the
                            // custom price and the entered price passed through.
                            _cart.AddItemByAdmin( product, int.Parse( value.Details ), options, CartItemGiftDetails.Null, productCustomPrice, enterPrice, false );
                        }
                    }
                }
            }

            return success;
        }
        #endregion
    }
}
