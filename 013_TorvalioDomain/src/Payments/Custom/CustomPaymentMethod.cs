/*
 * An offline payment method whose name is read from PaymentOption.CustomPaymentName each time Name
 * is accessed.
 */
using System;
using Torvalio;
using Torvalio.Domain.Payments;

namespace Torvalio.Domain.Payments.Custom
{
    public class CustomPaymentMethod : OfflinePaymentMethod
    {
        public CustomPaymentMethod() { }

        public override String Name
        {
            get { return PaymentOption.CustomPaymentName; }
        }
    }
}
