// Stand-in for the Google Checkout library's merchant calculations (GCheckout.MerchantCalculation);
// the library is not served here. The service calls the shop back while the buyer checks out, to
// have coupon and gift certificate codes, shipping rates and tax worked out: CallbackRules is what
// the shop answers with, Order the callback's order (the private data the cart was sent with) and
// AnonymousAddress the buyer's address as the service gives it before the order is placed.
using System.Xml;

namespace GCheckout.MerchantCalculation
{
    public abstract class CallbackRules
    {
        public abstract MerchantCodeResult GetMerchantCodeResult( Order thisOrder, AnonymousAddress address, string merchantCode );

        public abstract ShippingResult GetShippingResult( string shipMethodName, Order thisOrder, AnonymousAddress address );

        public abstract decimal GetTaxResult( Order thisOrder, AnonymousAddress address, decimal shippingRate );
    }

    public class Order
    {
        public XmlNode[] MerchantPrivateDataNodes { get; set; }
    }

    public class AnonymousAddress
    {
        public string City { get; set; }
        public string Region { get; set; }
        public string PostalCode { get; set; }
        public string CountryCode { get; set; }
    }

    public enum MerchantCodeType
    {
        Undefined,
        GiftCertificate,
        Coupon
    }

    public class MerchantCodeResult
    {
        public MerchantCodeType Type { get; set; }
        public bool Valid { get; set; }
        public decimal Amount { get; set; }
        public string Message { get; set; }
    }

    public class ShippingResult
    {
        public bool Shippable { get; set; }
        public decimal ShippingRate { get; set; }
    }
}
