/*
 * Handles Facebook login: the redirect points at a storefront page, and the code sent back is
 * exchanged for an access token. The token is then used to fetch the /me profile, which gives the
 * Facebook user ID.
 */
using System;
using System.Web;
using System.Collections.Generic;
using Facebook;


namespace Torvalio.WebUI.Facebook
{
    public class FacebookLogin : FacebookConnect
    {
        public FacebookLogin(string redictURL)
        {
            // Plain concatenation onto the storefront base, so no slash is added between the two
            // parts.
            _facebookOAuthClient.RedirectUri = new UriBuilder( Shared.WebUI.UrlPath.StorefrontUrl + redictURL ).Uri;
        }

        /// <summary>
        /// Returns an empty string when no token comes back, when the profile has no id, or when
        /// any step throws.
        /// </summary>
        public string GetFacebookUserID(string code)
        {
            try
            {
                var fparams = new Dictionary<string, object>();
                fparams.Add( "permissions", "offline_access" );

                dynamic result = _facebookOAuthClient.ExchangeCodeForAccessToken( code, fparams );

                if (!result.ContainsKey( "access_token" ))
                    return "";

                FacebookClient fb = new FacebookClient( result["access_token"].ToString() );

                dynamic me = fb.Get( "/me" );

                if (me.ContainsKey( "id" ))
                    return me["id"].ToString();
                else
                    return String.Empty;
            }
            catch
            {
                return String.Empty;
            }
        }

    }
}
