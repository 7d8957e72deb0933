/*
 * Builds the form fields that send a buyer to the 2Checkout purchase page. GetPostedUrl supplies
 * the target address, and CreatePostParameters fills a NameValueCollection with several groups of
 * fields: the merchant account and order identifiers, one numbered group of fields per cart line,
 * the billing address and contact details, and a demo flag when test mode is configured. Money
 * values go through Currency.ConvertPriceToUSFormat before they are added.
 */
using System;
using System.Data;
using LumenWorks.Framework.IO.Csv;
using Torvalio;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Configurations;
using Torvalio.Domain.Users;
using Torvalio.Shared.Utilities;
using System.Collections.Specialized;

namespace Torvalio.Domain.Payments.TwoCheckout
{
    public class TwoCheckoutRedirectPaymentMethod : RedirectPaymentMethod
    {
        public override string GetPostedUrl()
        {
            return "https://www.2checkout.com/2co/buyer/purchase";
        }

        public override NameValueCollection CreatePostParameters( CheckoutDetails checkoutDetails, Culture culture, Currency currency, Cart shoppingCart, string storefrontUrl, string orderID, decimal orderTotal, WholesaleStatus wholesaleStatus, string ipAddress )
        {
            NameValueCollection post = new NameValueCollection();

            post.Add( "sid", DataAccessContext.Configurations.GetValue( "2COMerchantAccount" ) );
            // The order total and each line's unit price are formatted by ConvertPriceToUSFormat,
            // so the posted numbers do not depend on the shopper's culture.
            post.Add( "total", Currency.ConvertPriceToUSFormat( orderTotal ) );
            post.Add( "cart_order_id", orderID );
            // The same orderID is sent under both order-id keys.
            post.Add( "merchant_order_id", orderID );

            post.Add( "fixed", "Y" );
            post.Add( "pay_method", "CC" );

            post.Add( "id_type", "1" );
            // The counter starts at 1, so the first cart line produces c_prod_1, c_name_1 and so
            // on, and the second produces c_prod_2.
            int count = 1;
            foreach (ICartItem item in shoppingCart.CartItems)
            {
                // The value is the product ID and quantity joined by a comma, so product 15 with
                // quantity 3 becomes "15,3".
                post.Add( "c_prod_" + count.ToString(), String.Concat( item.ProductID, ",", item.Quantity ) );
                post.Add( "c_name_" + count.ToString(), item.Product.Name );
                post.Add( "c_description_" + count.ToString(), "N/A" );
                post.Add( "c_price_" + count.ToString(), Currency.ConvertPriceToUSFormat( item.GetCheckoutUnitPrice( wholesaleStatus ) ) );
                // Downloadable items are reported as not tangible, because the flag is the
                // negation of IsDownloadable turned into Y/N by ToYN.
                post.Add( "c_tangible_" + count.ToString(), ConvertUtilities.ToYN( !item.IsDownloadable ) );
                count++;
            }
            post.Add( "card_holder_name", checkoutDetails.BillingAddress.FirstName + " " + checkoutDetails.BillingAddress.LastName );
            post.Add( "street_address", checkoutDetails.BillingAddress.Address1 );
            post.Add( "street_address2", checkoutDetails.BillingAddress.Address2 );
            post.Add( "city", checkoutDetails.BillingAddress.City );
            post.Add( "country", checkoutDetails.BillingAddress.Country );
            post.Add( "state", checkoutDetails.BillingAddress.State );
            post.Add( "zip", checkoutDetails.BillingAddress.Zip );
            post.Add( "email", checkoutDetails.Email );
            post.Add( "phone", checkoutDetails.BillingAddress.Phone );
            // The demo field is added only when the 2COTestMode setting is true; otherwise the key
            // is absent from the collection.
            if (DataAccessContext.Configurations.GetBoolValue( "2COTestMode" ))

            {
                post.Add( "demo", "Y" );
            }

            return post;
        }
    }
}
