using System;
using Torvalio;
using Torvalio.Domain.Orders;
using Torvalio.Shared.Utilities;

namespace Torvalio.Domain.Payments
{
    /// <summary>
    /// Some payment methods such as Direct Payment Pro/Express or Checkout by Amazon do not require the payment information
    /// including billing address and credit card information or bank information (eg. check number). Once a customer enter
    /// a shipping address section of a checkout page, those payment methods will pop up as the ship to pops up. Therefore,
    /// we call those payment methods anonymous. These methods need to be stored in payment options to identify that 
    /// credit card and billing information are already obtained from the other authence such as PayPal or Amazon.
    /// Both payment methods do not collect billing infomration in this store, instead, it requests to the payment authenciations
    /// and obtains that information in the back end. Please be alert that, the full name is an third party payment full name.
    /// The example of difference on full names for example, Offline Credit Card - Credit Card, Checkout by Amazon - Amazon Credit Card.
    /// </summary>
    public abstract class AnonymousPaymentMethod : PaymentMethod
    {
        /// <summary>
        /// Billing details are obtained from the payment provider. The outcome is reported both as
        /// the return value and through result.
        /// </summary>
        public abstract bool ProcessPayment( 
            Decimal amount, string currency, CheckoutDetails checkout, 
            out ProcessPaymentResult result );
    }
}
