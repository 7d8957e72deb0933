/*
 * Loads known currencies from an XML file and works out which currencies every registered gateway
 * supports. The constructor deserializes the file and sets each DisplayName. AddGateway records
 * gateways with their currency codes, and GetValidCurrencies intersects the codes of all added
 * gateways and maps each code back to its loaded details. With no gateway added the result is
 * empty. Any code that is missing from the file makes the lookup throw.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Collections;
using Torvalio.Domain;
using Iesi.Collections;

namespace Torvalio.Domain.Payments
{
    [Serializable, XmlRoot( "GatewayCurrencyList" )]
    public class GatewayCurrencyList
    {
        /// <summary>
        /// Each array entry is read and written as a Currency element under the GatewayCurrencyList
        /// root.
        /// </summary>
        [XmlArrayItem( "Currency" )]
        public PaymentCurrency[] Currencies;
    }

	[Serializable]
	public class PaymentCurrency
	{
		private string _name;
		private string _currencyCode;
        private string _displayName;

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public string CurrencyCode
		{
			get { return _currencyCode; }
			set { _currencyCode = value; }
		}

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }
	}

    [Serializable]
    public class GatewayCurrency
    {
        private GatewayCurrencyList _currencyList;
        private ArrayList _gatewayList = new ArrayList();

        public GatewayCurrency( string gatewayCurrencyFile )
        {
            SetUpCurrencyList( gatewayCurrencyFile );
        }

        private void SetUpCurrencyList( string gatewayCurrencyFile )
        {
            // The file is opened read-only and closed before display names are built; a missing
            // file makes the FileStream constructor throw.
            using ( FileStream fs = new FileStream(
                gatewayCurrencyFile, FileMode.Open, FileAccess.Read ) )
            {
                XmlSerializer xs = new XmlSerializer( typeof( GatewayCurrencyList ) );
                _currencyList = ( GatewayCurrencyList )xs.Deserialize( fs );
            }
            foreach ( PaymentCurrency aCurrency in _currencyList.Currencies )
            {
                // Overwrites any DisplayName from the file: code "EUR" with name "Euro" becomes
                // "EUR (Euro)".
                aCurrency.DisplayName = aCurrency.CurrencyCode + " (" + aCurrency.Name + ")";
            }
        }

        [Serializable]
        private struct GatewayDetails
        {
            public string PaymentName;
            public string[] CurrencyCodes;

            public GatewayDetails( string c_paymentName, string[] c_currencyCodes )
            {
                PaymentName = c_paymentName;
                CurrencyCodes = c_currencyCodes;
            }
        }

        /// <summary>
        /// Matching ignores case, because the third argument of string.Compare is true.
        /// </summary>
        private PaymentCurrency GetCurrencyDetails( string currencyCode )
        {
            // Find currency code in list
            foreach ( PaymentCurrency currentCurrency in _currencyList.Currencies )
                if ( string.Compare( currentCurrency.CurrencyCode, currencyCode, true ) == 0 )
                    return currentCurrency;

            // Not found?
            throw new Exception( "Unknown gateway currency code: '" + currencyCode + "'" );
        }

        /// <summary>
        /// Starts from the first gateway's set and intersects each next one with the &amp;
        /// operator. Gateways supporting {USD, EUR, GBP} and {USD, EUR} give {USD, EUR}. Duplicate
        /// codes within one gateway collapse in the set.
        /// </summary>
        private Set GetIntersectionOfGatewayCurrencies()
        {
            /*
             * Go through each added gateway to get the currency codes that they support and
             * then AND (bitwise) their against the others to get the default set.
             */
            Set intersectionSet = null;

            if ( _gatewayList.Count > 0 ) // Only add gateway currencies if gateway list not empty
                for ( int i = 0; i < _gatewayList.Count; i++ )
                {
                    GatewayDetails details = ( GatewayDetails )_gatewayList[ i ];
                    Set set = new SortedSet( details.CurrencyCodes );

                    if ( intersectionSet == null )  // First entry
                        intersectionSet = set;
                    else                            // Bitwise intersection of each currency set
                        intersectionSet = intersectionSet & set;
                }

            // No gateway currencies?
            if ( intersectionSet == null )
                intersectionSet = new SortedSet(); // Default to an empty set

            return intersectionSet;
        }

        private PaymentCurrency[] GetCurrencyDetailsForSet( Set currencies )
        {
            // The array is sized to the set and filled in enumeration order; any code in the set
            // that is absent from the loaded file throws from GetCurrencyDetails.
            PaymentCurrency[] currencyList = new PaymentCurrency[ currencies.Count ];

            int i = 0;
            foreach ( object currencyCode in currencies )
            {
                string s = ( string )currencyCode;
                currencyList[ i ] = GetCurrencyDetails( s );

                i++;
            }

            return currencyList;
        }

        public void AddGateway( string paymentName, string[] currencyCodes )
        {
            // Gateways are not checked for duplicates; adding one twice leaves the intersection
            // unchanged.
            _gatewayList.Add( new GatewayDetails( paymentName, currencyCodes ) );
        }

        public PaymentCurrency[] GetValidCurrencies()
        {
            // Work out intersection of supported currencies from the gateway list
            Set intersection = GetIntersectionOfGatewayCurrencies();

            // Convert codes back into currency details
            PaymentCurrency[] validCodes = GetCurrencyDetailsForSet( intersection );

            return validCodes;
        }
    }
}
