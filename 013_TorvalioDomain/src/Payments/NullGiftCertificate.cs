/*
 * The null-object form of GiftCertificate: one shared instance, created in a static field
 * initializer, that reports IsNull true and applies no amount.
 */
using Torvalio;
using Torvalio.Shared.Utilities;

namespace Torvalio.Domain.Payments
{
    public class NullGiftCertificate : GiftCertificate
    {
        /// <summary>
        /// The private constructor keeps outside code from making more instances, so Instance
        /// always returns this one object.
        /// </summary>
        private static NullGiftCertificate _instance = new NullGiftCertificate();
        private NullGiftCertificate()
            : base()
        { }

        public static GiftCertificate Instance
        {
            get { return _instance; }
        }

        public override bool IsNull
        {
            get { return true; }
        }
        public override decimal GetApplicableAmount(
            Torvalio.Domain.Configurations.ConfigurationCollection configurations,
            Torvalio.Domain.Orders.CartItemGroup cartItemGroup,
            decimal subtotal, decimal discount, decimal pointDiscount,
            decimal shippingCost, decimal handlingFee, decimal tax,
            decimal reservedGiftAmount )
        {
            // Ignores every input, so Calculate adds a gift certificate reduction of zero for
            // orders without a certificate.
            return 0;
        }
    }
}
