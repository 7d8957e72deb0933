/*
 * Passes a string to the forms-authentication config-file hashing helper and returns its SHA1 or
 * MD5 hash as a hexadecimal string.
 */
using System.Web.Security;

namespace Torvalio.WebAppLib
{
    public static class SecurityUtilities
    {
        public static string HashSHA1( string input )
        {
            return FormsAuthentication.HashPasswordForStoringInConfigFile( input, "SHA1" );
        }

        public static string HashMD5( string input )
        {
            return FormsAuthentication.HashPasswordForStoringInConfigFile( input, "MD5" );
        }
    }
}
