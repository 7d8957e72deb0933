/*
 * Null-object payment option: one shared instance, built through the private constructor with
 * Culture.Null, reports IsNull as true and returns PaymentMethod.Null instead of creating a
 * provider from a type name.
 */
namespace Torvalio.Domain.Payments
{
    public class NullPaymentOption : PaymentOption
    {
        private NullPaymentOption()
            : base( Culture.Null )
        {
        }

        private static NullPaymentOption _instance = new NullPaymentOption();
        public static PaymentOption Instance
        {
            get
            {
                return _instance;
            }
        }

        public override bool IsNull
        {
            get
            {
                return true;
            }
        }

        public override PaymentMethod CreatePaymentMethod()
        {
            return PaymentMethod.Null;
        }
    }
}
