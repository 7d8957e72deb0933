// Stand-in for the licence authority, which is not part of this repository. It refuses every
// key and every licence file, so no edition, store count or server licence is ever granted.
namespace Torvalio.Deluxe.Domain
{
    public static class KeyUtilities
    {
        public static bool IsDeluxeLicense( string domainRegistrationKey, string domainName )
        {
            return false;
        }

        public static bool IsMultistoreLicense()
        {
            return false;
        }

        public static bool IsTrialLicense()
        {
            return false;
        }

        public static bool IsServerLicense()
        {
            return false;
        }

        public static bool Verify( string domainRegistrationKey )
        {
            return false;
        }

        public static bool VerifyLicenseFile( string licenseFilePath )
        {
            return false;
        }
    }
}
