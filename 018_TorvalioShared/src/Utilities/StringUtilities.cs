using System;
using System.Globalization;

namespace Torvalio.Shared.Utilities
{
    public static class StringUtilities
    {
        /// <summary>
        /// The parts between the separators, with empty parts left out.
        /// </summary>
        public static string[] SplitString( string value, params char[] separators )
        {
            return value.Split( separators, StringSplitOptions.RemoveEmptyEntries );
        }

        /// <summary>
        /// Letters and digits of any script, with their combining marks.
        /// </summary>
        public static bool IsUnicodeLetterOrDigit( char c )
        {
            if ( Char.IsLetterOrDigit( c ) )
                return true;
            UnicodeCategory category = Char.GetUnicodeCategory( c );
            return category == UnicodeCategory.NonSpacingMark || category == UnicodeCategory.SpacingCombiningMark;
        }
    }
}
