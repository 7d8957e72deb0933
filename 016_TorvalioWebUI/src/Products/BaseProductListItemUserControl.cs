/*
 * Handles add-to-cart and add-to-wish-list actions for one product item in a list. A button
 * command passes the product ID and URL name and runs subscription, cart and gift registry checks.
 * It then adds the product's minimum quantity, either directly or with options picked in the
 * inline option control. Products that need more input are sent to their detail page instead.
 * After adding, it shows the add-to-cart notification or redirects to ShoppingCart.aspx, and each
 * helper loads the product again by culture and current store.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Torvalio;
using Torvalio.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Products;
using Torvalio.WebUI.Orders;
using Torvalio.Domain.Users;
using Torvalio.WebUI.Contents;
using Torvalio.Shared.Utilities;
using Torvalio.Deluxe.Domain.Products;

namespace Torvalio.WebUI.Products
{
    public class BaseProductListItemUserControl : BaseProductUserControl
    {
        /// <summary>
        /// Looked up by ID among this control's children on every access; it is null when no such
        /// child exists.
        /// </summary>
        private IMessageControl uxMessage
        {
            get
            {
                return (IMessageControl) FindControl( "uxMessage" );
            }
        }

        /// <summary>
        /// Returns true only when the product has option groups that are not shown in the list,
        /// e.g. two option groups with IsDisplayOptionInProductList off.
        /// </summary>
        private bool NeedToRedirectToProductDetails( Product currentProduct )
        {
            if( ( currentProduct.ProductOptionGroups.Count <= 0 ) || OptionVisibleInProductList( currentProduct.ProductID ) )
                return false;

            return true;
        }

        /// <summary>
        /// Products without options pass with selectedOptions left null. With options, both page
        /// validation and the option control must accept the input.
        /// </summary>
        private bool CheckOptionList( Product currentProduct, out OptionItemValueCollection selectedOptions )
        {
            selectedOptions = null;
            bool isValidInput = false;

            if( currentProduct.ProductOptionGroups.Count > 0 )
            {
                if( Page.IsValid && uxOptionGroupDetailsProxy.IsValidInput )
                {
                    selectedOptions = uxOptionGroupDetailsProxy.GetSelectedOptions();
                    isValidInput = true;
                }
                else
                    isValidInput = false;
            }
            else
                isValidInput = true;


            return isValidInput;

        }

        private void AddItemToShoppingCartWithoutOption( Product product, string urlName )
        {
            // Items that need user input or a custom price can't be added with default values, so
            // the user goes to the detail page.
            if( product.RequiresUserInput() || product.IsCustomPrice )
            {
                Response.Redirect( UrlManager.GetProductUrl( product.ProductID, urlName ) );
            }
            else
            {
                Torvalio.Deluxe.Domain.Products.ProductSubscription currentProductSubscription = new Torvalio.Deluxe.Domain.Products.ProductSubscription( product.ProductID );
                // Adds the product's minimum quantity and flags it as a subscription item when the
                // product has subscriptions.
                StoreContext.ShoppingCart.AddItem( product, product.MinQuantity, currentProductSubscription.IsSubscriptionProduct() );
                bool isEnableAddToCartNotification = ConvertUtilities.ToBoolean( DataAccessContext.Configurations.GetValue( "EnableAddToCartNotification", StoreContext.CurrentStore ) );
                // Mobile devices always get the cart redirect instead of the notification.
                if( UrlManager.IsMobileDevice( Request ) )
                {
                    isEnableAddToCartNotification = false;
                }

                if( isEnableAddToCartNotification )
                {
                    uxAddToCartNotificationProxy.Show( product, product.MinQuantity );
                }
                else
                {
                    Response.Redirect( "ShoppingCart.aspx" );
                }
            }
        }

        private void AddItemToShoppingCart( string productID, string urlName )
        {
            Product currentProduct = DataAccessContext.ProductRepository.GetOne( StoreContext.Culture, productID, new Torvalio.Domain.Stores.StoreRetriever().GetCurrentStoreID() );

            // Response.Redirect(string) ends the response, so after any redirect in this method
            // the remaining steps don't run.
            if( currentProduct.IsProductKit )
            {
                Response.Redirect( UrlManager.GetProductUrl( productID, urlName ) );
            }

            if( currentProduct.ProductOptionGroups.Count > 0 )
            {
                if( !OptionVisibleInProductList( currentProduct.ProductID ) )
                {
                    Response.Redirect( UrlManager.GetProductUrl( productID, urlName ) );
                }
                else
                {
                    // Without the inline option control the options can't be read, so option
                    // selection falls back to the detail page.
                    if( uxOptionGroupDetailsProxy == null )
                    {
                        Response.Redirect( UrlManager.GetProductUrl( productID, urlName ) );
                    }
                    else if( Page.IsValid && uxOptionGroupDetailsProxy.IsValidInput )
                    {
                        OptionItemValueCollection selectedOptions = uxOptionGroupDetailsProxy.GetSelectedOptions();
                        CartItemGiftDetails giftDetails = new CartItemGiftDetails();

                        CartAddItemService cartAddItemService = new CartAddItemService( StoreContext.Culture, StoreContext.ShoppingCart );
                        int currentStock;
                        string productName;
                        // Adds the minimum quantity with no kit items, empty gift details and a
                        // zero custom price. productName and currentStock come back for the error
                        // message.
                        var isAddedToCart = cartAddItemService.AddToCart( currentProduct, selectedOptions, ProductKitItemValueCollection.Null, currentProduct.MinQuantity, giftDetails, 0.0m, out productName, out currentStock );

                        if( isAddedToCart )
                        {
                            bool isEnableAddToCartNotification = ConvertUtilities.ToBoolean( DataAccessContext.Configurations.GetValue( "EnableAddToCartNotification", StoreContext.CurrentStore ) );
                            if( UrlManager.IsMobileClient() )
                            {
                                isEnableAddToCartNotification = false;
                            }
                            if( isEnableAddToCartNotification )
                            {
                                uxAddToCartNotificationProxy.Show( currentProduct, currentProduct.MinQuantity, 0.0m, giftDetails, selectedOptions, ProductKitItemValueCollection.Null );
                            }
                            else
                            {
                                Response.Redirect( "ShoppingCart.aspx" );
                            }
                        }
                        else
                        {
                            DisplayOutOfStockError( currentStock, productName );
                        }
                    }
                }
            }
            else
            {
                AddItemToShoppingCartWithoutOption( currentProduct, urlName );
            }
        }

        protected bool OptionVisibleInProductList( string productID )
        {
            Product currentProduct = DataAccessContext.ProductRepository.GetOne( StoreContext.Culture, productID, new Torvalio.Domain.Stores.StoreRetriever().GetCurrentStoreID() );

            // Custom-price and kit products never show options inline, whatever the
            // IsDisplayOptionInProductList setting says.
            if( currentProduct.IsCustomPrice || currentProduct.IsProductKit )
                return false;

            return DataAccessContext.Configurations.GetBoolValue( "IsDisplayOptionInProductList" );
        }

        protected void DisplayOutOfStockError( int currentStock, string name )
        {
            // The shown stock leaves out the reserved threshold and is clamped at zero, e.g. stock
            // 3 with OutOfStockValue 5 gives -2, which is shown as 0.
            int stock = currentStock - DataAccessContext.Configurations.GetIntValue( "OutOfStockValue" );

            if( stock < 0 )
                stock = 0;

            string productName = name + " " + stock;

            // The bracketed tokens are passed to DisplayError as they are.
            if( DataAccessContext.Configurations.GetBoolValue( "ShowQuantity" ) )
            {
                uxMessage.DisplayError( string.Format( "[$CheckStockMesssage1] {0} [$CheckStockMesssage2]", productName.Trim() ) );
            }
            else
            {
                uxMessage.DisplayError( string.Format( "[$CheckStockMessage]" ) );
            }
        }

        protected void uxAddToCartImageButton_Command( object sender, EventArgs e )
        {
            // The sender must be a LinkButton whose CommandArgument is the product ID and whose
            // CommandName is the product's URL name.
            LinkButton button = (LinkButton) sender;
            Product product = DataAccessContext.ProductRepository.GetOne( StoreContext.Culture, button.CommandArgument.ToString(), new Torvalio.Domain.Stores.StoreRetriever().GetCurrentStoreID() );

            // Deluxe //
            Torvalio.Deluxe.Domain.Products.ProductSubscription productSubscription = new Torvalio.Deluxe.Domain.Products.ProductSubscription( product.ProductID );
            if( productSubscription.IsSubscriptionProduct() )
            {
                // Check Customer
                if( StoreContext.Customer.IsNull )
                {
                    // Guests are sent to log in, with a return URL that leads back to
                    // AddtoCart.aspx for this product.
                    string returnURL = "AddtoCart.aspx?ProductID=" + product.ProductID;
                    Response.Redirect( "~/UserLogin.aspx?ReturnUrl=" + returnURL );
                }

                // Check Customer Subscription
                if( Torvalio.Deluxe.Domain.Users.CustomerSubscription.IsContainsProductSubscriptionHigherLevel( productSubscription.ProductSubscriptions[0].SubscriptionLevelID,
                    Torvalio.Deluxe.Domain.DataAccessContextDeluxe.CustomerSubscriptionRepository.GetCustomerSubscriptionsByCustomerID( StoreContext.Customer.CustomerID ) ) )
                {
                    // Reached when the customer already holds a subscription ranked higher than
                    // the level of the product's first subscription entry.
                    Response.Redirect( "AddShoppingCartNotComplete.aspx?ProductID=" + product.ProductID );
                }
            }
            // Deluxe //

            if( !StoreContext.ShoppingCart.CheckCanAddItemToCart( product ) )
            {
                // The cart rules in CheckCanAddItemToCart can refuse the item before any option or
                // stock handling.
                Response.Redirect( "AddShoppingCartNotComplete.aspx?ProductID=" + product.ProductID );
            }

            // A gift registry in the checkout details blocks adding list items.
            if( StoreContext.CheckoutDetails.ContainsGiftRegistry() )
            {
                Response.Redirect( "AddShoppingCartNotComplete.aspx" );
            }
            else
            {
                AddItemToShoppingCart( button.CommandArgument.ToString(), button.CommandName.ToString() );
            }
        }

        protected bool QuantityDiscountVisible( object productDiscountGroupID, object categoryIDList )
        {
            // The group ID comes from the product or from its first category; see
            // CatalogUtilities.
            return CatalogUtilities.GetQuantityDiscountByProductID( productDiscountGroupID, categoryIDList );
        }

        protected void ProcessAddToWishListButton( IAddToWishListControl addToWishListControl, string productID )
        {
            Product currentProduct = DataAccessContext.ProductRepository.GetOne( StoreContext.Culture, productID, new Torvalio.Domain.Stores.StoreRetriever().GetCurrentStoreID() );

            OptionItemValueCollection selectedOption;

            // When options can't be chosen in the list, the user is sent to the detail page first.
            if( NeedToRedirectToProductDetails( currentProduct ) )
                Response.Redirect( UrlManager.GetProductUrl( currentProduct.ProductID, currentProduct.UrlName ) );

            // Invalid option input adds nothing and stays on the page.
            if( CheckOptionList( currentProduct, out selectedOption ) )
            {
                addToWishListControl.AddItemToWishListCart( currentProduct.ProductID, selectedOption, currentProduct.MinQuantity.ToString() );

                Response.Redirect( "WishList.aspx" );
            }
        }

        public void Refresh()
        {
            // Rebuilds the inline option controls and needs uxOptionGroupDetails to be found under
            // OptionGroupDetailsParent.
            uxOptionGroupDetailsProxy.PopulateControls();
        }
    }
}
