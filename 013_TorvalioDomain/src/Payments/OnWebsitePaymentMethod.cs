/*
 * Payment method that takes its Name from the PaymentOption it is linked to, so the name matches
 * the option that created it; it also declares a ProcessPayment taking amount, currency, culture
 * and checkout.
 */
using System;
using Torvalio.Domain.Orders;

namespace Torvalio.Domain.Payments
{
    public class OnWebsitePaymentMethod : PaymentMethod
    {
        public OnWebsitePaymentMethod()
            : base()
        {
        }

        #region PaymentMethod Members

        public override string Name
        {
            get
            {
                return PaymentOption.Name;
            }
        }

        #endregion

        public bool ProcessPayment( decimal amount, Currency currency, Culture culture,
            CheckoutDetails checkout, out ProcessPaymentResult result )
        {
            throw new Exception();
        }
    }
}
