/*
 * Builds the form fields and target address that send a single-item payment for the whole order to
 * PayPal. The target address depends on one configuration flag. The fields combine configuration
 * values, the order total and ID, and the shipping address from the checkout details. Return,
 * cancel and notify addresses are derived from the storefront URL, which must end with a slash for
 * the appended paths to join correctly.
 */
using System.Collections.Specialized;
using Torvalio.Domain.Orders;
using Torvalio.Domain.Users;
using Torvalio.Domain;
using Torvalio.Shared.Domain.SystemServices;
using Torvalio.Shared.Utilities;
using Torvalio.Base.Domain;

namespace Torvalio.Domain.Payments.PayPal
{
    /// <summary>
    /// Summary description for PayPalRedirectPaymentMethod.
    /// </summary>
    
    public class PayPalRedirectPaymentMethod : RedirectPaymentMethod
    {
        #region Private Methods

        /// <summary>
        /// Replaces the five XML special characters with entities. &amp; goes first so the
        /// ampersands inside the later entities are not encoded again; e.g. "A &amp; &lt;B&gt;"
        /// becomes "A &amp;amp; &amp;lt;B&amp;gt;". A null argument throws.
        /// </summary>
        private string EncodeSpecialXmlCharacters( string text )
        {
            text = text.Replace( "&", "&amp;" );
            text = text.Replace( "<", "&lt;" );
            text = text.Replace( ">", "&gt;" );
            text = text.Replace( "\"", "&quot;" );
            text = text.Replace( "'", "&apos;" );

            return text;
        }

        #endregion

        #region Public Methods

        public override string GetPostedUrl()
        {
            // A true PaymentByPayPalEnvironment value selects the sandbox address; otherwise the
            // main PayPal address is used.
            if ( DataAccessContext.Configurations.GetBoolValue( "PaymentByPayPalEnvironment" ) )
                return "https://www.sandbox.paypal.com/cgi-bin/webscr";
            else
                return "https://www.paypal.com/cgi-bin/webscr";
        }

        public override  NameValueCollection CreatePostParameters(
            CheckoutDetails checkoutDetails,
            Culture culture, Currency currency, Cart shoppingCart,
            string storefrontUrl,
            string orderID,
            decimal orderTotal,
            WholesaleStatus wholesaleStatus, string ipAddress )
        {
            NameValueCollection collection = new NameValueCollection();

            // For orderID "1001", the return address is the storefront URL plus
            // "Gateway/PayPalReturn.aspx?OrderID=1001". Cancelling lands on the storefront URL
            // itself.
            string returnUrl = storefrontUrl + "Gateway/PayPalReturn.aspx?OrderID=" + orderID;
            string cancelReturn = storefrontUrl;
            string notifyUrl = storefrontUrl + "Gateway/PayPalNotification.aspx";
            
            collection.Add( "cmd", "_xclick" );
            collection.Add( "business", DataAccessContext.Configurations.GetValue( "PaymentByPayPalEmail" ) );
            collection.Add( "item_name", "Payment for " + EncodeSpecialXmlCharacters( DataAccessContext.Configurations.GetValue( culture.CultureID, "SiteName" ) ) );
            collection.Add( "amount", Currency.ConvertPriceToUSFormat( orderTotal ) );
            collection.Add( "charset", "utf-8" );
            // no_shipping and address_override are both fixed at 1, and the name and address
            // fields below come from the shipping address, not the billing address.
            collection.Add( "no_shipping", "1" );
            collection.Add( "currency_code", DataAccessContext.Configurations.GetValue( "PaymentCurrency" ) );
            collection.Add( "address_override", "1" );
            collection.Add( "first_name", EncodeSpecialXmlCharacters( checkoutDetails.ShippingAddress.FirstName ) );
            collection.Add( "last_name", EncodeSpecialXmlCharacters( checkoutDetails.ShippingAddress.LastName ) );
            collection.Add( "address1", EncodeSpecialXmlCharacters( checkoutDetails.ShippingAddress.Address1 ) );
            collection.Add( "address2", EncodeSpecialXmlCharacters( checkoutDetails.ShippingAddress.Address2 ) );
            collection.Add( "city", EncodeSpecialXmlCharacters( checkoutDetails.ShippingAddress.City ) );
            collection.Add( "state", EncodeSpecialXmlCharacters( checkoutDetails.ShippingAddress.State ) );
            collection.Add( "zip", EncodeSpecialXmlCharacters( checkoutDetails.ShippingAddress.Zip ) );
            collection.Add( "country", EncodeSpecialXmlCharacters( checkoutDetails.ShippingAddress.Country ) );
            collection.Add( "return", returnUrl );
            collection.Add( "lc", EncodeSpecialXmlCharacters( checkoutDetails.ShippingAddress.Country ) );
            collection.Add( "cancel_return", cancelReturn );
            collection.Add( "no_note", "1" );
            collection.Add( "notify_url", notifyUrl );
            // The order ID is sent both here as invoice and inside the return address.
            collection.Add( "invoice", orderID );

            return collection;
        }
        #endregion
    }
}
