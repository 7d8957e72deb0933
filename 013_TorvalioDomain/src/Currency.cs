/*
 * Describes one currency and turns base-currency amounts into formatted strings. The formatters
 * multiply a base price by ConversionRate, or divide by it in the Invert variants, and print two
 * decimals with the current culture's "n2" pattern. The object overloads first go through
 * ConvertUtilities.ToDecimal. Static helpers round money, print a fixed US form, and convert using
 * a currency looked up by code in the repository.
 */
using System;
using System.Xml.Serialization;
using System.Globalization;

using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;


namespace Torvalio.Domain
{
    public class Currency : ICloneable
    {
        // Data

        private string _currencyCode = string.Empty;
        private string _currencySymbol = string.Empty;
        private string _name = string.Empty;
        /// <summary>
        /// Defaults to 1.0, so an unconfigured currency leaves amounts unchanged.
        /// </summary>
        private double _conversionRate = 1.0;
        private bool _enabled = true;
        /// <summary>
        /// FormatPrice puts the symbol first only for the exact, case-sensitive "Before"; any other
        /// value, empty included, puts it after.
        /// </summary>
        private string _currencyposition = string.Empty;

        public static Currency Null
        {
            get { return NullCurrency.Instance; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }


        /// <summary>
        /// Rounds to two places with ties going away from zero instead of to even: 2.345 gives 2.35
        /// and -2.345 gives -2.35.
        /// </summary>
        public static decimal RoundAmount( decimal amount )
        {
            return Math.Round( amount, 2, MidpointRounding.AwayFromZero );
        }

        public static decimal RoundAmount( object amount )
        {
            return RoundAmount( ConvertUtilities.ToDecimal( amount ) );
        }

        // Accessors

        public string CurrencyCode
        {
            get { return _currencyCode; }
            set { _currencyCode = value; }
        }

        public string CurrencySymbol
        {
            get { return _currencySymbol; }
            set { _currencySymbol = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public double ConversionRate
        {
            get { return _conversionRate; }
            set { _conversionRate = value; }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public string CurrencyPosition
        {
            get { return _currencyposition; }
            set { _currencyposition = value; }
        }
        // Methods

        public string FormatPrice( decimal basePrice )
        {
            if( _currencyposition == "Before" )
                return string.Format( "{0}{1:n2}", CurrencySymbol, basePrice * Convert.ToDecimal( ConversionRate ) );
            else
                return string.Format( "{1:n2}{0}", CurrencySymbol, basePrice * Convert.ToDecimal( ConversionRate ) );
        }

        public string FormatPriceInvert( decimal basePrice )
        {
            // Always puts the symbol first, whatever CurrencyPosition holds; a ConversionRate of 0
            // makes the decimal division throw DivideByZeroException.
            return string.Format( "{0}{1:n2}", CurrencySymbol, basePrice / Convert.ToDecimal( ConversionRate ) );
        }

        public string FormatPrice( object basePrice )
        {
            return FormatPrice( ConvertUtilities.ToDecimal( basePrice ) );
        }

        public string FormatPriceInvert( object basePrice )
        {
            return FormatPriceInvert( ConvertUtilities.ToDecimal( basePrice ) );
        }

        public string FormatPriceWithOutSymbol( decimal basePrice )
        {
            return string.Format( "{0:n2}", basePrice * Convert.ToDecimal( ConversionRate ) );
        }

        public string FormatPriceWithOutSymbolInvert( decimal basePrice )
        {
            return string.Format( "{0:n2}", basePrice / Convert.ToDecimal( ConversionRate ) );
        }

        public static string ConvertPriceToUSFormat( object price )
        {
            // Uses en-US with "f2", so the result has a dot and no group separators whatever the
            // thread culture: 1234.5 becomes "1234.50".
            return String.Format( new CultureInfo( "en-US" ), "{0:f" + 2 + "}", ConvertUtilities.ToDecimal( price ) );
        }

        public static string ConvertPriceToSelectedCurrency( decimal basePrice, string selectedCurrencyCode )
        {
            Currency selectedCurrency = DataAccessContext.CurrencyRepository.GetOne( selectedCurrencyCode );
            // An unknown code, seen as an IsNull result or the shared Null instance, yields an
            // empty string.
            if ( selectedCurrency.IsNull || selectedCurrency == Currency.Null )
            {
                return "";
            }
            else
            {
                // Example: price 10 at rate 0.9 with code "EUR" gives "9.00 EUR".
                return string.Format( "{0:n2} ", basePrice * Convert.ToDecimal( selectedCurrency.ConversionRate ) ) + selectedCurrency.CurrencyCode;
            }
        }

        public object Clone()
        {
            // Every field is a string, double or bool, so the shallow copy can change without
            // affecting the original.
            Currency newCurrency = (Currency) MemberwiseClone();
            return newCurrency;
        }

    }
}
