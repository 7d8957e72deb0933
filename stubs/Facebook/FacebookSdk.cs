// Stand-in for the Facebook SDK (namespace Facebook), the sign-in service's client, which can't
// reach the service here. Only the members the storefront calls. Nobody is signed in: a code is
// exchanged for an access token, and the token read back as the profile of "/me", only after a
// test's own call to FacebookOAuthClient.SignIn has set a user for that code.
using System;
using System.Collections.Generic;
using System.Web;

namespace Facebook
{
    public class FacebookOAuthClient
    {
        private static readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();
        internal static readonly Dictionary<string, IDictionary<string, object>> Profiles =
            new Dictionary<string, IDictionary<string, object>>();

        public string AppId { get; set; }
        public string AppSecret { get; set; }
        public Uri RedirectUri { get; set; }

        /// <summary>
        /// Signs a user in as the service would on its login dialog: the given code is then
        /// exchanged for a token whose "/me" is the given profile.
        /// </summary>
        public static void SignIn( string code, IDictionary<string, object> profile )
        {
            lock ( Profiles )
            {
                string token = Guid.NewGuid().ToString( "N" );
                _tokens[ code ] = token;
                Profiles[ token ] = profile;
            }
        }

        public Uri GetLoginUrl( IDictionary<string, object> parameters )
        {
            UriBuilder login = new UriBuilder( "https://www.facebook.com/dialog/oauth" );
            string query = "client_id=" + HttpUtility.UrlEncode( AppId ) + "&redirect_uri=" + HttpUtility.UrlEncode( RedirectUri.ToString() );
            foreach ( KeyValuePair<string, object> parameter in parameters )
                query += "&" + parameter.Key + "=" + HttpUtility.UrlEncode( Convert.ToString( parameter.Value ) );
            login.Query = query;
            return login.Uri;
        }

        /// <summary>
        /// The token of the user signed in with the code; for any other code an answer without
        /// "access_token" (not signed in).
        /// </summary>
        public object ExchangeCodeForAccessToken( string code, IDictionary<string, object> parameters )
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            lock ( Profiles )
            {
                string token;
                if ( code != null && _tokens.TryGetValue( code, out token ) )
                    result[ "access_token" ] = token;
            }
            return result;
        }
    }

    public class FacebookOAuthResult
    {
        public string Code { get; private set; }

        /// <summary>
        /// Reads the code, or the error, the service adds to the redirect address.
        /// </summary>
        public static bool TryParse( string uriString, out FacebookOAuthResult result )
        {
            result = null;
            Uri uri;
            if ( !Uri.TryCreate( uriString, UriKind.Absolute, out uri ) )
                return false;
            System.Collections.Specialized.NameValueCollection query = HttpUtility.ParseQueryString( uri.Query );
            if ( query[ "code" ] == null && query[ "error" ] == null )
                return false;
            result = new FacebookOAuthResult();
            result.Code = query[ "code" ];
            return true;
        }
    }

    public class FacebookClient
    {
        private readonly string _accessToken;

        public FacebookClient( string accessToken )
        {
            _accessToken = accessToken;
        }

        /// <summary>
        /// "/me": the profile of the token's user, empty for a token nobody holds.
        /// </summary>
        public object Get( string path )
        {
            if ( path != "/me" )
                throw new NotSupportedException( "The stand-in answers only /me." );
            lock ( FacebookOAuthClient.Profiles )
            {
                IDictionary<string, object> profile;
                if ( _accessToken != null && FacebookOAuthClient.Profiles.TryGetValue( _accessToken, out profile ) )
                    return new Dictionary<string, object>( profile );
            }
            return new Dictionary<string, object>();
        }
    }
}
