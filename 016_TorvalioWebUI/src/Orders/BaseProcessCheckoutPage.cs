/*
 * Base page for checkout processing. On Load it redirects an unauthenticated visitor to the login
 * page unless skiplogin=true is in the query string or the chosen payment option allows anonymous
 * checkout. The two order methods compute the amount as the order amount plus promotion shipping
 * and tax, then place the order and return the amount through an out parameter. Only the signed-in
 * path also updates gift registry quantities and reward point redemption.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Torvalio.WebUI.Orders;
using Torvalio.WebUI.Products;
using Torvalio;
using Torvalio.WebAppLib;
using Torvalio.WebUI.International;
using Torvalio.Domain.Products;
using Torvalio.Domain;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Users;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Payments;
using Torvalio.Shared.Utilities;
using Torvalio.Deluxe.Domain.GiftRegistry;
using Torvalio.Deluxe.Domain.Orders;
using Torvalio.Deluxe.Domain.CustomerReward;

namespace Torvalio.WebUI.Orders
{
    public class BaseProcessCheckoutPage : BaseLanguagePage
    {
        public BaseProcessCheckoutPage()
        {
            this.Load += new EventHandler( BaseProcessCheckoutPage_Load );
        }

        /// <summary>
        /// Returns the last '/'-separated segment of the absolute URL, including any query string.
        /// A URL ending "/shop/Checkout.aspx?step=2" gives "Checkout.aspx?step=2", and a trailing
        /// slash gives an empty string.
        /// </summary>
        public string GetPage()
        {
            string url = this.Request.Url.AbsoluteUri;
            string[] urlArray = url.Split( '/' );

            int PageArrayCount = urlArray.GetUpperBound( 0 );
            return urlArray[PageArrayCount];
        }

        private void BaseProcessCheckoutPage_Load(object sender, EventArgs e)
        {
            if ( !( Page.User.Identity.IsAuthenticated || Request.QueryString["skiplogin"] == "true" ) )
            {
                CheckoutDetails item = StoreContext.CheckoutDetails;

                // The option is looked up by the name of the payment method stored in the checkout
                // details, in the current culture.
                PaymentOption option = DataAccessContext.PaymentOptionRepository.GetOne( StoreContext.Culture, item.PaymentMethod.Name );

                // Response.Redirect with one argument ends the current response, so the page does
                // not go on processing.
                if ( !option.AnonymousCheckoutAllowed )
                    Response.Redirect( "~/UserLogin.aspx?ReturnUrl=Checkout.aspx" );
            }
        }

        protected Order PlaceOrder( OrderCreateService orderCreateService, out OrderAmount amount )
        {
            amount = orderCreateService.GetOrderAmount( StoreContext.Customer ).Add( CartItemPromotion.CalculatePromotionShippingAndTax( StoreContext.CheckoutDetails, StoreContext.ShoppingCart.SeparateCartItemGroups(), StoreContext.Customer ) );

            Order order = orderCreateService.PlaceOrder(
                amount, StoreContext.Customer, new StoreRetriever(), StoreContext.Culture );

            // These run after PlaceOrder because the reward point update takes the placed order.
            GiftRegistry.UpdateGiftRegistryQuantity( StoreContext.ShoppingCart, StoreContext.CheckoutDetails );

            CustomerRewardPoint.UpdateRedeemPoint( StoreContext.CheckoutDetails, StoreContext.Customer, order );

            return order;
        }

        protected Order PlaceOrderAnonymous( string userName, OrderCreateService orderCreateService, CheckoutDetails checkout, out OrderAmount amount )
        {
            // Amounts are priced for Customer.Null. Promotions still read
            // StoreContext.CheckoutDetails, while the billing address and e-mail come from the
            // checkout argument.
            amount = orderCreateService.GetOrderAmount( Customer.Null ).Add( CartItemPromotion.CalculatePromotionShippingAndTax( StoreContext.CheckoutDetails, StoreContext.ShoppingCart.SeparateCartItemGroups(), Customer.Null ) );

            Order order = orderCreateService.PlaceOrderAnonymous(
                amount, "Anonymous User", checkout.BillingAddress,
                checkout.Email, new StoreRetriever(), StoreContext.Culture );

            return order;
        }

    }
}
