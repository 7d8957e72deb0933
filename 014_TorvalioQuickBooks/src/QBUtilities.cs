using System;

namespace Torvalio.QuickBooks
{
    public static class QBUtilities
    {
        /// <summary>
        /// Cuts the text to the field length QuickBooks allows. Shorter text and null are
        /// returned as they are.
        /// </summary>
        public static String LimitLength( String text, int maxLength )
        {
            if ( text == null || text.Length <= maxLength )
                return text;

            return text.Substring( 0, maxLength );
        }
    }
}
