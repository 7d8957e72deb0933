using System;
using System.Globalization;

namespace Torvalio.Shared.Utilities
{
    /// <summary>
    /// Converts database values, configuration strings and CSV cells. Null, DBNull and blank
    /// text give the type's empty value (0, false, "", DateTime.MinValue).
    /// </summary>
    public static class ConvertUtilities
    {
        private static readonly CultureInfo EnglishCulture = new CultureInfo( "en-US" );

        private static bool IsEmpty( object value )
        {
            return value == null || value is DBNull || ( value is string && ( ( string ) value ).Trim() == "" );
        }

        public static string ToString( object value )
        {
            // Unlike the other methods, this one returns blank text as it is, untrimmed.
            return ( value == null || value is DBNull ) ? "" : Convert.ToString( value );
        }

        public static int ToInt32( this object value )
        {
            // Non-blank text goes through Convert with the current culture, so "1.5" or "abc"
            // throws FormatException.
            return IsEmpty( value ) ? 0 : Convert.ToInt32( value );
        }

        public static decimal ToDecimal( this object value )
        {
            return IsEmpty( value ) ? 0m : Convert.ToDecimal( value );
        }

        public static double ToDouble( this object value )
        {
            return IsEmpty( value ) ? 0d : Convert.ToDouble( value );
        }

        public static DateTime ToDateTime( object value )
        {
            return IsEmpty( value ) ? DateTime.MinValue : Convert.ToDateTime( value );
        }

        /// <summary>
        /// Text reads as true for "true", "yes", "y" and any non-zero number, in any case.
        /// </summary>
        public static bool ToBoolean( this object value )
        {
            if ( IsEmpty( value ) )
                return false;
            string text = value as string;
            if ( text == null )
                return Convert.ToBoolean( value );

            text = text.Trim().ToLowerInvariant();
            double number;
            // Any number counts: "0" and "0.0" are false, "2" and "-1" are true. Other text, such
            // as "no" or "x", gives false rather than an error.
            if ( Double.TryParse( text, NumberStyles.Float, CultureInfo.InvariantCulture, out number ) )
                return number != 0;
            return text == "true" || text == "yes" || text == "y";
        }

        public static string ToYN( bool value )
        {
            return value ? "Y" : "N";
        }

        public static decimal EnglishStringToDecimal( string value )
        {
            // NumberStyles.Any with en-US reads "$1,234.50" as 1234.50 and "(5)" as -5, whatever
            // the server's culture.
            return IsEmpty( value ) ? 0m : Decimal.Parse( value, NumberStyles.Any, EnglishCulture );
        }

        public static double EnglishStringToDouble( string value )
        {
            return IsEmpty( value ) ? 0d : Double.Parse( value, NumberStyles.Any, EnglishCulture );
        }
    }
}
