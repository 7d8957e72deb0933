/*
 * Payment method whose Name is the fixed text OfflineCreditCard, whatever PaymentOption it is
 * linked to; its constructor adds nothing beyond the base.
 */
using Torvalio.Domain.Orders;

namespace Torvalio.Domain.Payments.OfflineCreditCard
{
    public class OfflineCreditCardPaymentMethod : PaymentMethod
    {
        public OfflineCreditCardPaymentMethod()
            : base()
        {
        }

        public override string Name
        {
            get
            {
                return "OfflineCreditCard";
            }
        }
    }
}
