/*
 * Builds PayPal SDK callers and checkout redirect addresses for the Express Checkout flow, keeping
 * one helper object per web session. Instance keeps the helper in the current HTTP session, so it
 * needs HttpContext.Current and a session to exist. PayPalAPIInitialize gives a new
 * NVPCallerServices a signature profile built from configuration. UrlSetExpressCheckout picks the
 * command from the mobile flag and the host from the configured environment. GetErrorMessage
 * flattens the first error of a decoded reply into query-string-like text.
 */
using com.paypal.sdk.profiles;
using com.paypal.sdk.services;
using Torvalio.Domain;
using com.paypal.sdk.util;
using System.Web;

namespace Torvalio.Domain.Payments.PayPalProExpress
{
    public class PayPalProExpressUtilities
    {
        /// <summary>
        /// Reads user, password, environment and signature from configuration on each call and
        /// leaves Subject empty.
        /// </summary>
        private IAPIProfile GetProfile()
        {
            IAPIProfile profile = ProfileFactory.createSignatureAPIProfile();
            profile.APIUsername = DataAccessContext.Configurations.GetValue( "PayPalProExpressUser" );
            profile.APIPassword = DataAccessContext.Configurations.GetValue( "PayPalProExpressPassword" );
            profile.Environment = DataAccessContext.Configurations.GetValue( "PayPalProExpressEnvironment" );
            profile.Subject = string.Empty;
            profile.APISignature = DataAccessContext.Configurations.GetValue( "PayPalProExpressSignature" );

            return profile;
        }

        public static PayPalProExpressUtilities Instance
        {
            get
            {
                // Every request in the same session shares this key, so the same instance comes
                // back until the entry leaves the session.
                if (HttpContext.Current.Session["PayPalProExpressSession"] == null)
                    HttpContext.Current.Session["PayPalProExpressSession"] = new PayPalProExpressUtilities();
                return ( PayPalProExpressUtilities ) HttpContext.Current.Session["PayPalProExpressSession"];
            }
        }

        public string UrlSetExpressCheckout( bool isMobile )
        {
            string expressCheckout = string.Empty;
            if (isMobile)
            {
                expressCheckout = "_express-checkout-mobile";
            }
            else
            {
                expressCheckout = "_express-checkout";
            }
            // Only an exact, case-sensitive match to "sandbox" selects the sandbox host; any other
            // value, including "Sandbox", selects the live host.
            if (DataAccessContext.Configurations.GetValue( "PayPalProExpressEnvironment" ) == "sandbox")
                return "https://www.sandbox.paypal.com/webscr?cmd=" + expressCheckout;
            else
                return "https://www.paypal.com/webscr?cmd=" + expressCheckout;
        }

        public NVPCallerServices PayPalAPIInitialize()
        {
            NVPCallerServices caller = new NVPCallerServices();
            caller.APIProfile = GetProfile();

            return caller;
        }

        public static string GetErrorMessage( NVPCodec decoder )
        {
            // Reads only the first error entry (index 0) of the decoded reply; any later entries
            // are ignored.
            return "ErrorCode=" + decoder["L_ERRORCODE0"] + "&Desc=" + decoder["L_SHORTMESSAGE0"] + "&Desc2=" + decoder["L_LONGMESSAGE0"];
        }

        public static string PaymentType
        {
            get { return "Sale"; }
        }
    }
}
