/*
 * Governs HTTPS for the site. One part installs a process-wide certificate check that, for local
 * hosts, accepts server certificates even when validation reports errors. The other part decides
 * whether a page request must switch between http and https. The redirect logic reads the
 * EnableSsl configuration value and matches the request path against a fixed list of account,
 * affiliate, login and checkout pages. A failure while setting up the certificate policy is logged
 * through SaveLogFile, not thrown.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Torvalio.Shared.Domain.Logging;
using Torvalio.Shared.SystemServices;
using Torvalio.Shared.DataAccess;

namespace Torvalio.Domain.Security
{
    public class SslPolicy
    {
        private static bool IsLocalHost( string host )
        {
            return String.Compare( host, "localhost", true ) == 0 || host.StartsWith( "192.168." ) || host == "127.0.0.1";
        }

        private static bool LocalCertificateValidationCallback( object sender,
           X509Certificate certificate, X509Chain chain,
           SslPolicyErrors sslPolicyErrors )
        {
            // Certificates with no validation errors pass for every host.
            if ( sslPolicyErrors == SslPolicyErrors.None )
                return true;

            // Errors are accepted only when the sender is an HttpWebRequest aimed at a local host.
            // Any other sender is rejected.
            System.Net.HttpWebRequest request = sender as System.Net.HttpWebRequest;
            return request != null && IsLocalHost( request.RequestUri.Host );
        }

        /// <summary>
        /// ServicePointManager.ServerCertificateValidationCallback is static, so the choice made
        /// here applies to all later requests in the process. A non-local site URL clears the
        /// callback, which leaves certificate validation to the platform default.
        /// </summary>
        public void SetUpCertificatePolicy( string currentWebsiteUrl )
        {                        
            try
            {
                // An empty or malformed URL makes the Uri constructor throw. The catch below logs
                // it, and the callback stays as it was.
                Uri uri = new Uri( currentWebsiteUrl );
                if ( String.Compare( uri.Host, "localhost", true ) == 0 || uri.Host.StartsWith( "192.168." ) || uri.Host == "127.0.0.1" )
                {
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = new
                    RemoteCertificateValidationCallback( LocalCertificateValidationCallback );
                }
                else
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = null;
            }
            catch ( Exception ex )
            {
                SaveLogFile.SaveLog( ex );
            }
        }

        public bool VerifyCommandPageSsl( bool isSecureConnection )
        {
            // With EnableSsl on, the result equals isSecureConnection. With it off, every
            // connection passes.
            if ( DataAccessContext.Configurations.GetBoolValue("EnableSsl") )
            {
                if ( isSecureConnection )
                {
                    return true;
                }
                else
                {                    
                    return false;
                }
            }
            return true;
        }
        
        public bool RequiresRedirect( string url, out string newUrl )
        {
            // Preset to the input so that every false return hands back the URL unchanged.
            newUrl = url;

            if ( DataAccessContext.Configurations.GetBoolValue( "EnableSsl" ) == false )
                return false;

            bool isPageSSLRequired = false;

            // Matching is a case-insensitive substring test on the path, so for example
            // "Register.aspx" also matches a path ending in "AffiliateRegister.aspx".
            foreach ( string page in _pageSSL )
            {
                Uri uri = new Uri( url );
                if ( uri.AbsolutePath.ToLower().Contains( page.ToLower() ) )
                {
                    isPageSSLRequired = true;
                }
            }

            if ( isPageSSLRequired )
            {
                if ( url.ToLower().StartsWith( "http://" ) )
                {
                    newUrl = "https://" + url.Substring( "http://".Length );
                    return true;
                }
            }
            else
            {
                // Pages not in the list are moved back to http when requested over https.
                if ( url.ToLower().StartsWith( "https://" ) )
                {
                    newUrl = "http://" + url.Substring( "https://".Length );
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Page names tested by RequiresRedirect. Any path containing one of them must be served
        /// over https when SSL is enabled.
        /// </summary>
        private string[] _pageSSL = new string[] 
     {
         "MyAccount.aspx",
         "AccountDetails.aspx",
         "ChangeUserPassword.aspx",
         "OrderHistory.aspx",
         "GiftCertificate.aspx",
         "AccountDashboard.aspx",
         "AffiliateLogin.aspx",
         "AffiliateCommission.aspx",
         "AffiliateCommissionSearch.aspx",
         "AffiliateRegister.aspx",
         "AffiliateMain.aspx",
         "AffiliateDetails.aspx",
         "AffiliateGenerateLink.aspx",
         "AffiliateRegister.aspx",
         "AffiliateRegisterFinish.aspx",
         "AffiliateDashboard.aspx",
         "Register.aspx",
         "UserLogin.aspx",
         "Checkout.aspx",
         "Payment.aspx",
         "Shipping.aspx",
         "Directpaymentsale.aspx",
         "OrderSummary.aspx",
         "Checkoutcomplete.aspx"
     };
    }
}
