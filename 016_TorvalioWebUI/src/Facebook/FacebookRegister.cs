/*
 * Handles Facebook registration: the redirect is fixed to the storefront's Register.aspx. The code
 * sent back is exchanged for a token, and that token's /me profile is copied field by field into a
 * FacebookUser. Fields missing from the profile are left unset. Any failure returns the shared
 * NullFacebookUser instance instead of null.
 */
using System;
using System.Web;
using System.Collections.Generic;
using Facebook;
using Torvalio.Domain.Users;
using Torvalio.Shared.WebUI;

namespace Torvalio.WebUI.Facebook
{
    public class FacebookRegister : FacebookConnect
    {
        public FacebookRegister()
        {
            _facebookOAuthClient.RedirectUri = new UriBuilder( UrlPath.StorefrontUrl + "Register.aspx" ).Uri;
        }

        /// <summary>
        /// Callers can compare the result with NullFacebookUser.Instance to tell a failed exchange
        /// or request from a partial profile.
        /// </summary>
        public FacebookUser GetUserInfo(string code)
        {
            try
            {
                var fparams = new Dictionary<string, object>();
                fparams.Add( "permissions", "offline_access" );

                dynamic result = _facebookOAuthClient.ExchangeCodeForAccessToken( code, fparams );

                if (!result.ContainsKey( "access_token" ))
                    return NullFacebookUser.Instance;



                // Use the obtained access token to create a FacebookClient and create the new user
                FacebookClient fb = new FacebookClient( result["access_token"].ToString() );

                dynamic me = fb.Get( "/me" );
                // Built only after a token is obtained, so a returned FacebookUser means the
                // profile request itself succeeded.
                FacebookUser facebookUser = new FacebookUser();

                if (me.ContainsKey( "id" ))
                    facebookUser.UserID = me["id"].ToString();

                if (me.ContainsKey( "first_name" ))
                    facebookUser.FirstName = me["first_name"].ToString();

                if (me.ContainsKey( "last_name" ))
                    facebookUser.LastName = me["last_name"].ToString();

                if (me.ContainsKey( "email" ))
                    facebookUser.Email = me["email"].ToString();

                if (me.ContainsKey( "location" ))
                {
                    dynamic location = me["location"];
                    if (me.ContainsKey( "name" ))
                    {
                        string[] location_detail;
                        // Splits the location name on commas: "A, B, C" gives City "A" and Country
                        // "B" after trimming. Later parts are ignored, and City is not trimmed, so
                        // any leading space stays.
                        location_detail = location["name"].ToString().Split( ",".ToCharArray() );
                        if (location_detail.Length > 0)
                        {
                            facebookUser.City = location_detail[0];

                            if (location_detail.Length > 1)
                                facebookUser.Country = location_detail[1].Trim();
                        }
                    }
                }

                if (me.ContainsKey( "work" ))
                {
                    dynamic work_array = me["work"];
                    // Takes the employer from the first work entry that has no end_date and has an
                    // employer, then stops; entries with an end date are skipped.
                    foreach (dynamic work in work_array)
                    {
                        if (!work.ContainsKey( "end_date" ))
                        {
                            if (work.ContainsKey( "employer" ))
                            {
                                dynamic company = work["employer"];
                                facebookUser.Company = company["name"].ToString();
                                break;
                            }
                        }
                    }

                }

                return facebookUser;
            }
            catch
            {
                // Any exception from the exchange, the profile request or a field read ends up
                // here and returns the null user.
                return NullFacebookUser.Instance;
            }
        }
    }
}
