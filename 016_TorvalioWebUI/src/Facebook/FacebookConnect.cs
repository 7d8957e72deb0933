/*
 * Wraps a Facebook OAuth client loaded with the FacebookAPIKey and FacebookAppSecret settings. It
 * builds the login URL and reads the authorization code from the callback URL. The constructor
 * sets only the app ID and secret. Subclasses set the redirect URI in their own constructors, and
 * callers may replace it through RedirectURL. IsConfigurationReady is static, so callers can check
 * the settings before building anything.
 */
using System;
using System.Web;
using System.Collections.Generic;
using Facebook;
using Torvalio.Domain.Users;
using Torvalio.Shared.WebUI;

namespace Torvalio.WebUI.Facebook
{
    public class FacebookConnect
    {
        /// <summary>
        /// Shared with subclasses, which set its RedirectUri and exchange codes through it.
        /// </summary>
        protected FacebookOAuthClient _facebookOAuthClient;

        /// <summary>
        /// True only when both the key and the secret are non-empty and FacebookLoginEnabled is
        /// true; if any one of the three fails, the result is false.
        /// </summary>
        public static bool IsConfigurationReady()
        {
            if (Domain.DataAccessContext.Configurations.GetValue( "FacebookAPIKey" ) != String.Empty &&
                Domain.DataAccessContext.Configurations.GetValue( "FacebookAppSecret" ) != String.Empty &&
                Domain.DataAccessContext.Configurations.GetBoolValue( "FacebookLoginEnabled" ))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Sent with every login URL request: it asks for an authorization code rather than a
        /// token, and for the popup form of the dialog.
        /// </summary>
        protected Dictionary<string, object> loginParameters = new Dictionary<string, object>
                                                               {
                                                                       {
                                                                               "response_type",
                                                                               "code"
                                                                       },
                                                                       {
                                                                               "display",
                                                                               "popup"
                                                                       }
                                                               };

        public FacebookConnect()
        {
            _facebookOAuthClient = new FacebookOAuthClient();
            _facebookOAuthClient.AppId = Domain.DataAccessContext.Configurations.GetValue( "FacebookAPIKey" );
            _facebookOAuthClient.AppSecret = Domain.DataAccessContext.Configurations.GetValue( "FacebookAppSecret" );            
        }

        public string RedirectURL
        {
            get { return _facebookOAuthClient.RedirectUri.ToString(); }
            set { _facebookOAuthClient.RedirectUri = new UriBuilder( value ).Uri; }
        }

        public string FacebookLoginURL
        {
            // Rebuilt on each read from the client's current AppId, RedirectUri and
            // loginParameters, so it reflects any redirect set before the read.
            get { return _facebookOAuthClient.GetLoginUrl( loginParameters ).ToString(); }
        }

        /// <summary>
        /// Returns the code from a callback URL, or an empty string when the URL does not parse as
        /// an OAuth result; the subclasses exchange this code for an access token.
        /// </summary>
        public string ParseCode(string url)
        {
            FacebookOAuthResult oauthResult;

            if (FacebookOAuthResult.TryParse(url, out oauthResult))
            {
                return oauthResult.Code;
            }
            else
            {
                return String.Empty;
            }
        }

        public string AppID
        {
            get { return _facebookOAuthClient.AppId; }
        }

        public string AppSecret
        {
            get { return _facebookOAuthClient.AppSecret; }
        }
    }
}
