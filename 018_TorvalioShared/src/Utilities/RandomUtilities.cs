using System;
using System.Text;

namespace Torvalio.Shared.Utilities
{
    public static class RandomUtilities
    {
        private const string Digits = "0123456789";
        private const string LettersOrDigits = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        private static readonly Random _random = new Random();

        private static string RandomText( string characters, int length )
        {
            StringBuilder builder = new StringBuilder( length );
            // System.Random is not thread-safe, so the one shared instance is locked. Using a
            // single instance also avoids equal seeds from instances made in quick succession.
            lock ( _random )
            {
                for ( int i = 0; i < length; i++ )
                    builder.Append( characters[ _random.Next( characters.Length ) ] );
            }
            return builder.ToString();
        }

        public static string RandomNumberNDigits( int digits )
        {
            // The result may begin with "0", so keep it as text.
            return RandomText( Digits, digits );
        }

        public static string RandomLettersOrDigits( int length )
        {
            return RandomText( LettersOrDigits, length );
        }
    }
}
