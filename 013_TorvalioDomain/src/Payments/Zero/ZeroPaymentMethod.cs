/*
 * Payment method for orders that take no payment; its Name returns PaymentOption.NoPaymentName,
 * which IsNoPayment and GetSimpleName recognise.
 */
using Torvalio.Domain.Orders;

namespace Torvalio.Domain.Payments.Zero
{
    public class ZeroPaymentMethod : PaymentMethod
    {
        public ZeroPaymentMethod()
            : base()
        {
        }

        public override string Name
        {
            get
            {
                return PaymentOption.NoPaymentName;
            }
        }
    }
}
