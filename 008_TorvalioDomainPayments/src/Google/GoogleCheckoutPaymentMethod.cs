/*
 * Declares Google Checkout as an anonymous payment method whose ProcessPayment sends nothing
 * itself and always reports success with an empty result. It also publishes the two session key
 * names that GoogleCheckoutRequestHelper uses to store the checkout details and cart, and that
 * TorvalioCallBackRules uses to read them back.
 */
using System.Web;
using GCheckout.Checkout;
using GCheckout.MerchantCalculation;
using GCheckout.Util;
using Torvalio;
using Torvalio.Domain.Contents;
using Torvalio.Domain.Discounts;
using Torvalio.Domain.Orders;
using Torvalio.WebAppLib;

namespace Torvalio.Domain.Payments.Google
{
    public class GoogleCheckoutPaymentMethod : AnonymousPaymentMethod
    {
        /// <summary>
        /// Both this key and CartSessionName are written by the request helper and read by the
        /// callback rules, so renaming either changes both sides at once.
        /// </summary>
        public static string CheckoutDetailsSessionName = "CheckoutDetailsSession";
        public static string CartSessionName = "CartSession";

        #region Constructors

        public GoogleCheckoutPaymentMethod()
        {
        }

        #endregion Constructors

        #region Public Methods

        public override string Name
        {
            get { return "Google Checkout"; }
        }

        /// <summary>
        /// We will let Google Checkout to process payment, so we don't need to implement this code.
        /// </summary>
        public override bool ProcessPayment( decimal amount,
            string currency,
            CheckoutDetails checkout,
            out ProcessPaymentResult result )
        {
            // An empty result, with true returned, lets checkout carry on without any transaction
            // data from this step.
            result = new ProcessPaymentResult();
            return true;
        }

        #endregion
    }
}
