// Stand-in for the Google Checkout library's shipping restrictions (GCheckout.Checkout); the
// library is not served here. The areas a shipping method is allowed in or excluded from: a
// country (with a postal code pattern or none), a US state, or the whole world.
using System.Xml.Linq;

namespace GCheckout.Checkout
{
    public class ShippingRestrictions
    {
        private readonly XElement _allowed = new XElement( "allowed-areas" );
        private readonly XElement _excluded = new XElement( "excluded-areas" );

        private static XElement PostalArea( string countryCode, string postalCodePattern )
        {
            XElement area = new XElement( "postal-area", new XElement( "country-code", countryCode ) );
            if ( postalCodePattern != null )
                area.Add( new XElement( "postal-code-pattern", postalCodePattern ) );
            return area;
        }

        private static XElement StateArea( string stateCode )
        {
            return new XElement( "us-state-area", new XElement( "state", stateCode ) );
        }

        public void AddAllowedPostalArea( string countryCode )
        {
            _allowed.Add( PostalArea( countryCode, null ) );
        }

        public void AddAllowedPostalArea( string countryCode, string postalCodePattern )
        {
            _allowed.Add( PostalArea( countryCode, postalCodePattern ) );
        }

        public void AddAllowedStateCode( string stateCode )
        {
            _allowed.Add( StateArea( stateCode ) );
        }

        public void AddAllowedWorldArea()
        {
            _allowed.Add( new XElement( "world-area" ) );
        }

        public void AddExcludedPostalArea( string countryCode )
        {
            _excluded.Add( PostalArea( countryCode, null ) );
        }

        public void AddExcludedPostalArea( string countryCode, string postalCodePattern )
        {
            _excluded.Add( PostalArea( countryCode, postalCodePattern ) );
        }

        public void AddExcludedStateCode( string stateCode )
        {
            _excluded.Add( StateArea( stateCode ) );
        }

        internal XElement ToXml( string name )
        {
            return new XElement( name, new XElement( _allowed ), new XElement( _excluded ) );
        }
    }
}
