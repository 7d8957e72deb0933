/*
 * Payment method whose ProcessPayment also takes an order ID; its Name is read from the linked
 * PaymentOption, which CreatePaymentMethod assigns after building the instance and before
 * returning it.
 */
using System;
using Torvalio.Domain.Orders;

namespace Torvalio.Domain.Payments
{
    public class OnWebsiteRequireOrderIDPaymentMethod : PaymentMethod
    {
        public OnWebsiteRequireOrderIDPaymentMethod()
            : base()
        {
        }



        public bool ProcessPayment( string orderID, decimal amount, Currency currency, CheckoutDetails checkout,
            out ProcessPaymentResult result )
        {
            throw new Exception();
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

    }
}
