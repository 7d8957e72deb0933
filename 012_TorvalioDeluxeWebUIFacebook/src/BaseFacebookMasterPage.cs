/*
 * Serves as a base master page for Facebook storefront pages. Its constructor attaches two Load
 * handlers, which run in the order attached: the first checks install state and database access,
 * then sets up the page head, analytics and client scripts, and the second checks the license key.
 * Install and license failures end in a redirect, and ASP.NET's default Redirect stops the rest of
 * the request. Query string values choose the analytics script. The license result is cached in
 * session state, so once it passes, later requests skip the key checks.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Torvalio.WebUI;
using Torvalio.WebUI.International;
using Torvalio.Shared.WebUI;
using Torvalio.Base.Domain;
using Torvalio.Domain;
using Torvalio.Domain.Security;
using Torvalio.Shared.Utilities;
using Torvalio.Domain.Contents;
using Torvalio.WebAppLib;
using Torvalio.Deluxe.Domain;

namespace Torvalio.Deluxe.WebUI.Facebook
{
    public class BaseFacebookMasterPage : BaseLanguageMasterPage
    {
        #region Private

        /// <summary>
        /// Page names that may load before installation is complete, compared case-insensitively
        /// with the last URL segment.
        /// </summary>
        private string[] _PageErrorException = {
            "GenericError.aspx"
        };

        public BaseFacebookMasterPage()
        { 
            // Handlers fire in the order attached, so install, database and page setup run before
            // the license check.
            base.Load += new EventHandler(BaseFacebookMasterPage_Load);
            base.Load += new EventHandler(KeyHandler);
        }

        private bool IsVerified
        {
            get
            {
                // Only a stored true skips the checks; a stored false is checked again on each
                // access, so a key or license file added later is picked up.
                bool isVerified = false;

                if (Session["FacebookMasterIsVerified"] != null)
                    isVerified = (bool)Session["FacebookMasterIsVerified"];

                if (!isVerified)
                {
                    // Passes if either the configured domain registration key or the license file
                    // in the application root verifies.
                    if ((KeyUtilities.Verify( NamedConfig.DomainRegistrationKey )) || (KeyUtilities.VerifyLicenseFile( Server.MapPath( "~/LicenseKey.xml" ) )))
                    {
                        isVerified = true;
                    }
                    Session["FacebookMasterIsVerified"] = isVerified;
                }

                return isVerified;
            }
        }

        private bool IsPageErrorException()
        {
            foreach (string urlItem in _PageErrorException)
            {
                // Only the final path segment is compared, so "/store/GenericError.aspx" matches
                // in any folder.
                if (string.Compare( GetPageName( Request.Url.AbsolutePath ), urlItem, true ) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        private string GetPageName( string url )
        {
            // The last element after splitting on '/' is the page name, so "/a/b/Page.aspx" gives
            // "Page.aspx".
            string[] urlArray = url.Split( '/' );
            int upperBound = urlArray.GetUpperBound( 0 );
            return urlArray[upperBound].ToString();
        }



        private bool IsTransaction
        {
            get
            {
                // A missing or empty value reads as false without calling the converter.
                if (!string.IsNullOrEmpty( Request.QueryString["IsTransaction"] ))
                    return ConvertUtilities.ToBoolean( Request.QueryString["IsTransaction"] );
                else
                    return false;
            }
        }

        private string OrderID
        {
            get
            {
                if (!string.IsNullOrEmpty( Request.QueryString["OrderID"] ))
                    return Request.QueryString["OrderID"];
                else
                    return "0";
            }

        }
        private void SSLVerifyAndRedirect()
        {
            string redirectUrl;
            SslPolicy sslPolicy = new SslPolicy();
            // SslPolicy decides from the displayed URL whether a redirect is needed and supplies
            // the target through the out parameter.
            if (sslPolicy.RequiresRedirect( UrlPath.GetDisplayedUrl(), out redirectUrl ))
            {
                Response.Redirect( redirectUrl );
            }
        }

        private void AddMetaItem( string name, string content )
        {
            WebUtilities.PageAddMeta( Page, name, content );
        }

        private void SetMetaAndTitle()
        {
            string strPath = Request.Url.AbsolutePath.ToLower();

            // Matching is by substring on the lowercased path, so any path containing these names,
            // such as "/myproduct.aspx", also skips the site-wide description and keywords.
            if (!(strPath.Contains( "catalog.aspx" ) || strPath.Contains( "product.aspx" ) || strPath.Contains( "content.aspx" )))
            {
                AddMetaItem( "description", NamedConfig.SiteDescription );
                AddMetaItem( "keywords", NamedConfig.SiteKeyword );
            }
        }

        private void SetCanonicalization()
        {
            // Removes the storefront prefix except its last character, so with a 20-character
            // storefront URL the remainder starts at index 19. The request URL must be at least
            // that long.
            string strUrl = Request.Url.ToString().Substring( UrlPath.StorefrontUrl.Length - 1);

            // Only catalog-style pages get a canonical link, built from the trimmed URL and the
            // store culture.
            if (strUrl.ToLower().Contains( "-details.aspx" )
                || strUrl.ToLower().Contains( "-list.aspx" )
                || strUrl.ToLower().Contains( "-items.aspx" )
                || strUrl.ToLower().Contains( "catalog.aspx" )
                || strUrl.ToLower().Contains( "department.aspx" )
                || strUrl.ToLower().Contains( "product.aspx" )
            )
            {
                WebUtilities.PageCannonicalization( Page, strUrl, StoreContext.Culture );
            }
        }

        private void AddIconLink()
        {
            HtmlLink favicon = new HtmlLink();

            favicon.Attributes.Add( "rel", "shortcut icon" );
            favicon.Attributes.Add( "type", "image/vnd.microsoft.icon" );
            // The "~" resolves to the application root when the link renders.
            favicon.Href = "~/favicon.ico";

            Page.Header.Controls.Add( favicon );
        }

        private void RegisterGoogleAnalytics()
        {
            string script;
            if (IsTransaction)
                script = GoogleAnalyticUtilities.RegisterTransactionScript( OrderID );
            else
                script = GoogleAnalyticUtilities.RegisterTrackingScript();

            // With addScriptTags false, the returned script must carry its own script tags, and
            // the "GoogleAnalytics" key keeps it from being registered twice on one page.
            ScriptManager.RegisterStartupScript( this, GetType(), "GoogleAnalytics", script, false );
        }

        private void ConfigAjaxAsyncPostBackError()
        {
            if (DataAccessContext.Configurations.GetBoolValueNoThrow( "ShowDetailAjaxErrorMessage" ))
            {
                // Needs a ScriptManager on the page. The handler is attached only when the setting
                // is on; otherwise ASP.NET's default async error message stays.
                ScriptManager.GetCurrent( Page ).AsyncPostBackError += new EventHandler<AsyncPostBackErrorEventArgs>( ScriptManager_AsyncPostBackError );
            }
        }

        private void RegisterClientScriptLibraries()
        {
            // Paths are relative to the requested page, and each key registers its include once
            // per request.
            ScriptManager.RegisterClientScriptInclude( Page, typeof( Page ), "ForCallOut", "ClientScripts/Utilities.js" );
            ScriptManager.RegisterClientScriptInclude( Page, typeof( Page ), "jquery", "ClientScripts/JQuery/jquery-1.8.1.min.js" );
            ScriptManager.RegisterClientScriptInclude( Page, typeof( Page ), "jquerycycle", "ClientScripts/JQuery/jquery.cycle.all.min.js" );
            ScriptManager.RegisterClientScriptInclude( Page, typeof( Page ), "jquerypop", "ClientScripts/JQuery/jquery.pop.js" );
        }

        private void BaseFacebookMasterPage_Load( object sender, EventArgs e )
        {
            // Redirects until setup is done, except for pages listed in _PageErrorException, so
            // the error page can still show during installation.
            if (!(DataAccessContext.ApplicationSettings.InstallCompleted || IsPageErrorException()))
            {
                Response.Redirect( "~/Install/PermissionCheck.aspx" );
            }

            DatabaseConnectionService checker = new DatabaseConnectionService();

            // Throws rather than redirects, so the failure goes through normal error handling and
            // none of the setup below runs.
            if (!checker.TryConnect())
            {
                throw new Exception( "Database Connection Error." +
                    "There is an error while attempting to connect to the database. Please verify your connection string in the file." );
            }

            SSLVerifyAndRedirect();
            SetMetaAndTitle();
            AddIconLink();
            RegisterGoogleAnalytics();
            ConfigAjaxAsyncPostBackError();
            RegisterClientScriptLibraries();

            // Canonical links are added only under a multistore license.
            if (KeyUtilities.IsMultistoreLicense())
            {
                SetCanonicalization();
            }
        }

        protected void ScriptManager_AsyncPostBackError( object sender, AsyncPostBackErrorEventArgs e )
        {
            ScriptManager scriptManager = ScriptManager.GetCurrent( Page );
            // Replaces the message sent to the client after a failed async postback with the
            // exception type, message, method and full stack trace.
            scriptManager.AsyncPostBackErrorMessage = string.Format(
                "Exception Type: {0}\n\nMessage: {1}\n\nMethod: {2}\n\nStack Trace:\n{3}",
                e.Exception.GetType().ToString(),
                e.Exception.Message,
                e.Exception.TargetSite,
                e.Exception.StackTrace
            );
        }

        protected void KeyHandler( object sender, EventArgs e )
        {
            // The relative path goes one folder up from the current request.
            if (!IsVerified)
                Response.Redirect( "../KeyValidationError.aspx" );
        }

        #endregion

        #region Protected
        protected string AffiliateCode
        {
            get
            {
                // Returns an empty string, never null, when the query string lacks the value.
                if (!string.IsNullOrEmpty( Request.QueryString["AffiliateCode"] ))
                    return Request.QueryString["AffiliateCode"];
                else
                    return string.Empty;
            }
        }
        #endregion

    }
}
