// Stand-in for the Google Checkout library's cart request (GCheckout.Checkout); the library is not
// served here and the service it posts to is closed. The request gathers what the shop adds (items,
// tax rules, merchant-calculated shipping methods, private data) and writes them as the
// checkout-shopping-cart message that the service would be sent (GetXml). It sends nothing: no
// payment is taken through it, so an order paid this way stays unpaid.
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using GCheckout.AutoGen;

namespace GCheckout.Checkout
{
    public class CheckoutShoppingCartRequest
    {
        private readonly XElement _items = new XElement( "items" );
        private readonly XElement _privateData = new XElement( "merchant-private-data" );
        private readonly XElement _taxRules = new XElement( "tax-rules" );
        private readonly XElement _shippingMethods = new XElement( "shipping-methods" );

        public bool AcceptMerchantCoupons { get; set; }
        public bool AcceptMerchantGiftCertificates { get; set; }
        public bool MerchantCalculatedTax { get; set; }
        public string MerchantCalculationsUrl { get; set; }
        public string ContinueShoppingUrl { get; set; }

        internal static string Amount( decimal amount )
        {
            return amount.ToString( "0.00", CultureInfo.InvariantCulture );
        }

        private static XElement ToElement( XmlNode node )
        {
            return XElement.Parse( node.OuterXml );
        }

        public void AddItem( string name, string description, string merchantItemID, decimal price, int quantity, params XmlNode[] privateItemData )
        {
            XElement privateItem = new XElement( "merchant-private-item-data" );
            foreach ( XmlNode node in privateItemData )
                privateItem.Add( ToElement( node ) );
            _items.Add( new XElement( "item", new XElement( "item-name", name ), new XElement( "item-description", description ),
                new XElement( "merchant-item-id", merchantItemID ), new XElement( "unit-price", Amount( price ) ),
                new XElement( "quantity", quantity ), privateItem ) );
        }

        public void AddMerchantPrivateDataNode( XmlNode node )
        {
            _privateData.Add( ToElement( node ) );
        }

        private void AddTaxRule( XElement area, double rate, bool shippingTaxed )
        {
            _taxRules.Add( new XElement( "default-tax-rule", new XElement( "shipping-taxed", shippingTaxed ? "true" : "false" ),
                new XElement( "rate", rate.ToString( CultureInfo.InvariantCulture ) ), new XElement( "tax-area", area ) ) );
        }

        public void AddCountryTaxRule( USAreas area, double rate, bool shippingTaxed )
        {
            AddTaxRule( new XElement( "us-country-area", new XAttribute( "country-area", area.ToString() ) ), rate, shippingTaxed );
        }

        public void AddStateTaxRule( string stateCode, double rate, bool shippingTaxed )
        {
            AddTaxRule( new XElement( "us-state-area", new XElement( "state", stateCode ) ), rate, shippingTaxed );
        }

        public void AddMerchantCalculatedShippingMethod( string name, decimal defaultCost, ShippingRestrictions restrictions, ShippingRestrictions addressFilters )
        {
            _shippingMethods.Add( new XElement( "merchant-calculated-shipping", new XAttribute( "name", name ),
                new XElement( "price", Amount( defaultCost ) ), restrictions.ToXml( "shipping-restrictions" ),
                addressFilters.ToXml( "address-filters" ) ) );
        }

        /// <summary>
        /// The checkout-shopping-cart message as the service would be sent it.
        /// </summary>
        public string GetXml()
        {
            XElement calculations = new XElement( "merchant-calculations",
                new XElement( "merchant-calculations-url", MerchantCalculationsUrl ),
                new XElement( "accept-merchant-coupons", AcceptMerchantCoupons ? "true" : "false" ),
                new XElement( "accept-gift-certificates", AcceptMerchantGiftCertificates ? "true" : "false" ) );
            XElement taxTables = new XElement( "tax-tables", new XAttribute( "merchant-calculated", MerchantCalculatedTax ? "true" : "false" ),
                new XElement( "default-tax-table", _taxRules ) );
            return new XElement( "checkout-shopping-cart",
                new XElement( "shopping-cart", _items, _privateData ),
                new XElement( "checkout-flow-support", new XElement( "merchant-checkout-flow-support",
                    new XElement( "continue-shopping-url", ContinueShoppingUrl ), taxTables, calculations, _shippingMethods ) ) ).ToString();
        }
    }
}
