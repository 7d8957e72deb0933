/*
 * Declares a result holder for PayPal processing, whose three string fields start empty rather
 * than null, and an abstract PayPal method type whose subclasses implement ProcessPayment, which
 * reports success as a bool and its details through an out result.
 */
using Torvalio.Domain.Orders;

namespace Torvalio.Domain.Payments
{
    public class ProcessPayPalPaymentResult
    {
        public string GatewayOrderID;
        public string ErrorMessage;
        public string PaymentLog;

        public ProcessPayPalPaymentResult()
        {
            GatewayOrderID = string.Empty;
            ErrorMessage = string.Empty;
            this.PaymentLog = string.Empty;
        }
    }

    public abstract class OnPayPalProUSPaymentMethod : PaymentMethod
    {
        /// <summary>
        /// Checkout object (not-null) required for On(Website) PaymentMethod.
        /// </summary>
        public abstract bool ProcessPayment( decimal amount, Currency currency, Culture culture,
            CheckoutDetails checkout, out ProcessPaymentResult result );
    }
}
