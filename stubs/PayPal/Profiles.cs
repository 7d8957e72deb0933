// Stand-in for the PayPal SDK's API profile (com.paypal.sdk.profiles); the SDK is not served here.
// A profile holds the API credentials and environment a caller signs its calls with.
namespace com.paypal.sdk.profiles
{
    public interface IAPIProfile
    {
        string APIUsername { get; set; }
        string APIPassword { get; set; }
        string APISignature { get; set; }
        string Environment { get; set; }
        string Subject { get; set; }
    }

    public static class ProfileFactory
    {
        /// <summary>
        /// A profile signed with an API signature (rather than a certificate), empty until set.
        /// </summary>
        public static IAPIProfile createSignatureAPIProfile()
        {
            return new SignatureAPIProfile();
        }

        private class SignatureAPIProfile : IAPIProfile
        {
            public string APIUsername { get; set; }
            public string APIPassword { get; set; }
            public string APISignature { get; set; }
            public string Environment { get; set; }
            public string Subject { get; set; }
        }
    }
}
