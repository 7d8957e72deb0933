/*
 * Runs the shared load pipeline for mobile storefront master pages. The constructor wires two Load
 * handlers. The first sends the request to the installer when setup is unfinished, or to the main
 * storefront when mobile view is off. It then checks the database, applies the SSL policy, and
 * adds head metadata, analytics, the Ajax error hook and script includes. The second handler
 * redirects to a key validation error page when neither the registration key nor the license file
 * verifies, and the session keeps both the verification result and the mobile-view flag.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Torvalio;
using Torvalio.Domain;
using Torvalio.Domain.DataInterfaces;
using Torvalio.WebAppLib;
using Torvalio.WebUI;
using Torvalio.WebUI.International;
using Torvalio.Domain.Products;
using Torvalio.Domain.Stores;
using Torvalio.Domain.Security;
using Torvalio.Shared.WebUI;
using Torvalio.Shared.Utilities;
using Torvalio.Deluxe.Domain;

namespace Torvalio.WebUI.BaseControls
{
    public class BaseMobileMasterPage : BaseLanguageMasterPage
    {
        //======ENHANCEMENT=======
        private string[] _PageErrorException =
            new string[]{
                "GenericError.aspx",
            };

        public BaseMobileMasterPage()
        {
            // Handlers run in the order they are added, so the main pipeline runs before the
            // license check, and a redirect inside it ends the response before the check is
            // reached.
            Load += new EventHandler(BaseMobileMasterPage_Load);
            Load += new EventHandler(KeyHandler);
        }

        protected void ScriptManager_AsyncPostBackError(object sender,
        AsyncPostBackErrorEventArgs e)
        {
            // Attached only when the ShowDetailAjaxErrorMessage setting is on; it replaces the
            // client-side async error text with the exception type, message, failing method and
            // stack trace.
            ScriptManager.GetCurrent(Page).AsyncPostBackErrorMessage = String.Format(
                "Exception Type: {0}\n\nMessage: {1}\n\nMethod: {2}\n\nStack Trace:\n{3}",
                e.Exception.GetType().ToString(), e.Exception.Message,
                e.Exception.TargetSite, e.Exception.StackTrace);
        }

        /// <summary>
        /// Matches substrings of the lowercased path, so any page whose name ends in login.aspx
        /// also counts as unrestricted; every other path is restricted.
        /// </summary>
        protected bool IsRestrictedAccessPage()
        {
            string path = Request.Url.AbsolutePath.ToLower();
            bool isRestrictedPage = true;

            if ( path.Contains("login.aspx") || path.Contains("register.aspx") || path.Contains("registerfinish.aspx") || path.Contains("affiliatelogin.aspx"))
            {
                isRestrictedPage = false;
            }

            return isRestrictedPage;
        }

        protected string AffiliateCode
        {
            get
            {
                if (!string.IsNullOrEmpty(Request.QueryString["AffiliateCode"]))
                    return Request.QueryString["AffiliateCode"];
                else
                    return String.Empty;
            }
        }

        private bool IsVerified
        {
            get
            {
                bool isVerified = false;
                if (Session["MobileMasterIsVerified"] != null)
                    isVerified = (bool)Session["MobileMasterIsVerified"];

                // A true result stays cached for the session. A false one is stored too, but it is
                // rechecked against the registration key and then the license file on every
                // access, so a key that starts to verify takes effect within the same session.
                if (!isVerified)
                {
                    if (KeyUtilities.Verify(NamedConfig.DomainRegistrationKey) || KeyUtilities.VerifyLicenseFile(Server.MapPath("~/LicenseKey.xml")))
                    {
                        isVerified = true;
                    }

                    Session["MobileMasterIsVerified"] = isVerified;
                }

                return isVerified;
            }
        }

        private bool IsPageErrorException()
        {
            foreach (string value in _PageErrorException)
            {
                if (String.Compare(GetPageName(Request.Url.AbsolutePath), value, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        private string GetPageName(string url)
        {
            // Takes the text after the last slash; a path ending in a slash yields an empty name,
            // which matches no entry.
            string[] arrDataUrl = url.Split('/');

            int intValue = arrDataUrl.GetUpperBound(0);

            return arrDataUrl[intValue].ToString();
        }

        private bool IsTransaction
        {
            get
            {
                if (!string.IsNullOrEmpty(Request.QueryString["IsTransaction"]))
                    return ConvertUtilities.ToBoolean(Request.QueryString["IsTransaction"]);
                else
                    return false;
            }
        }

        private string OrderID
        {
            get
            {
                if (!string.IsNullOrEmpty(Request.QueryString["OrderID"]))
                    return Request.QueryString["OrderID"];
                else
                    return "0";
            }
        }
        //=============TOOLS========================

        private void SSLVerifyAndRedirect()
        {
            string redirectUrl;

            var enforcer = new SslPolicy();
            if (enforcer.RequiresRedirect(UrlPath.GetDisplayedUrl(), out redirectUrl))
            {
                Response.Redirect(redirectUrl);
            }
        }

        private void AddMetaItem(string name, string content)
        {
            WebUtilities.PageAddMeta(Page, name, content);
        }

        private void SetMetaAndTitle()
        {
            string path = Request.Url.AbsolutePath.ToLower();
            // Catalog, product and content pages are left out, so the site-wide description and
            // keywords go only on other pages.
            if (!(path.Contains("catalog.aspx") || path.Contains("product.aspx") || path.Contains("content.aspx")))
            {
                AddMetaItem("description", NamedConfig.SiteDescription);
                AddMetaItem("keywords", NamedConfig.SiteKeyword);
            }
        }

        private void SetCanonicalization()
        {
            // Keeps the storefront URL's last character and everything after it: with a
            // 17-character storefront URL the cut starts at index 16, so a trailing slash stays in
            // front of the relative path. The request URL must be at least that long.
            string url = Request.Url.ToString().Substring(UrlPath.StorefrontUrl.Length - 1);

            if (url.ToLower().Contains("-details.aspx") || url.ToLower().Contains("-list.aspx") ||
                url.ToLower().Contains("-items.aspx") || url.ToLower().Contains("catalog.aspx") ||
                url.ToLower().Contains("department.aspx") || url.ToLower().Contains("product.aspx")
                )
            {
                WebUtilities.PageCannonicalization(Page, url, StoreContext.Culture);
            }
        }

        private void AddIconLink()
        {
            HtmlLink shortcutLink = new HtmlLink();
            shortcutLink.Attributes.Add("rel", "shortcut icon");
            shortcutLink.Attributes.Add("type", "image/vnd.microsoft.icon");
            shortcutLink.Href = "~/favicon.ico";
            Page.Header.Controls.Add(shortcutLink);
        }

        private void RegisterGoogleAnalytics()
        {
            string gaScript;
            if (IsTransaction)
                gaScript = GoogleAnalyticUtilities.RegisterTransactionScript(OrderID);
            else
                gaScript = GoogleAnalyticUtilities.RegisterTrackingScript();
            // The fixed key stops a second copy being registered in the same request; the final
            // false means the generated text must carry its own script tags.
            ScriptManager.RegisterStartupScript(this, GetType(), "GoogleAnalytics", gaScript, false);
        }

        private void ConfigAjaxAsyncPostBackError()
        {
            if (DataAccessContext.Configurations.GetBoolValueNoThrow("ShowDetailAjaxErrorMessage"))
            {
                ScriptManager.GetCurrent(Page).AsyncPostBackError += new EventHandler<AsyncPostBackErrorEventArgs>(ScriptManager_AsyncPostBackError);
            }
        }

        private void RegisterClientScriptLibraries()
        {
            // Each include is registered by key under typeof(Page), so it is emitted once per page
            // however often it is registered.
            ScriptManager.RegisterClientScriptInclude(Page, typeof(Page), "ForCallOut", "ClientScripts/Utilities.js");
            ScriptManager.RegisterClientScriptInclude(Page, typeof(Page), "jquery", "ClientScripts/JQuery/jquery-1.8.1.min.js");
            ScriptManager.RegisterClientScriptInclude(Page, typeof(Page), "jquerycycle", "ClientScripts/JQuery/jquery.cycle.all.min.js");
            ScriptManager.RegisterClientScriptInclude(Page, typeof(Page), "jquerypop", "ClientScripts/JQuery/jquery.pop.js");
        }

        private void BaseMobileMasterPage_Load( object sender, EventArgs e )
        {
            DatabaseConnectionService service;

            // Pages in the exception list still load while installation is incomplete; all others
            // go to the installer's permission check.
            if ( !DataAccessContext.ApplicationSettings.InstallCompleted && !IsPageErrorException() )
            {
                Response.Redirect( "../Install/PermissionCheck.aspx" );
            }

            // Mobile view is a per-store setting; when it is off the visitor goes to the
            // application root, and the redirect ends the response.
            if (!DataAccessContext.Configurations.GetBoolValue("MobileView", new StoreRetriever().GetStore()))
                RedirectToStoreFront();

            service = new DatabaseConnectionService();
            // A failed connection stops the request with an exception; TryConnect can still report
            // success on the error pages.
            if ( !service.TryConnect() )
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

            if (KeyUtilities.IsMultistoreLicense())
            {
                SetCanonicalization();
            }

            // Reached only when no redirect or exception has stopped the steps above.
            Session["IsViewMobile"] = ConvertUtilities.ToString( true );
        }

        protected void KeyHandler(object sender, EventArgs e)
        {
            if (!IsVerified)
                Response.Redirect("../KeyValidationError.aspx");            
        }

        private void RedirectToStoreFront()
        {
            string appPath = HttpContext.Current.Request.ApplicationPath;
            string lp = HttpContext.Current.Request.Url.LocalPath;
            string au = HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Path);
            // Cuts the part of the local path beyond the application path off the end of the full
            // path. For example, with a 25-character local path and a 5-character application
            // path, the last 20 characters go, leaving the URL up to the application root.
            int LenghtOfUrl = au.Length - (lp.Length - appPath.Length);

            Response.Redirect(au.Substring(0, LenghtOfUrl));
        }
    }
}
