using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Torvalio.Domain;
using Torvalio.Domain.Security;
using Torvalio.Domain.Stores;
using Torvalio.Shared.DataAccess;
using Torvalio.Shared.Utilities;
using Torvalio.Shared.WebUI;
using Torvalio.WebAppLib;
using Torvalio.WebUI.International;
using Torvalio.Deluxe.Domain;

namespace Torvalio.WebUI.BaseControls
{
    /// <summary>
    /// Base master page for storefront pages. It does the same load checks as the blog master, and
    /// also adds an IE 9 stylesheet and redirects phone visitors to the mobile site.
    /// </summary>
    public class BaseMasterPage : BaseLanguageMasterPage
    {
        private string[] _PageErrorException = new string[] { "GenericError.aspx" };           

        private HtmlLink CreateLink( string href )
        {
            HtmlLink link = new HtmlLink();
            link.Href = href;
            link.Attributes.Add( "rel", "stylesheet" );
            link.Attributes.Add( "type", "text/css" );

            return link;
        }

        private Literal CreateLiteral( string text )
        {
            Literal literal = new Literal();
            literal.Text = text;

            return literal;
        }

        private bool IsPageErrorException()
        {
            foreach( string pageName in _PageErrorException )
            {
                if( string.Compare( GetPageName( Request.Url.AbsolutePath ), pageName, true ) == 0 )
                    return true;
            }
            return false;
        }

        private string GetPageName( string url )
        {
            string[] splits = url.Split( '/' );
            int upperBound = splits.GetUpperBound(0);
            return splits[upperBound].ToString();    
        }        

        protected string AffiliateCode
        {
            get
            {
                if( !string.IsNullOrEmpty( Request.QueryString["AffiliateCode"] ) )
                    return Request.QueryString["AffiliateCode"];
                else
                    return String.Empty;
            }
        }

        private bool IsTransaction
        {
            get
            {
                if ( !string.IsNullOrEmpty( Request.QueryString["IsTransaction"] ) )
                    return ConvertUtilities.ToBoolean( Request.QueryString["IsTransaction"] );
                else
                    return false;
            }
        }

        private string OrderID
        {
            get
            {
                if ( !string.IsNullOrEmpty( Request.QueryString["OrderID"] ) )
                    return Request.QueryString["OrderID"];
                else
                    return "0";
            }
        }     

        private void SSLVerifyAndRedirect()
        {
            string redirectUrl;
            SslPolicy policy = new SslPolicy();
            if( policy.RequiresRedirect( UrlPath.GetDisplayedUrl(), out redirectUrl ) )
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
            string absolutePath = Request.Url.AbsolutePath.ToLower();

            // Catalog, product and content pages are excluded here; every other page gets the site
            // description and keywords.
            if( !( absolutePath.Contains( "catalog.aspx" ) ||
                absolutePath.Contains( "product.aspx" ) ||
                absolutePath.Contains( "content.aspx" ) ) )
            {
                AddMetaItem( "description", NamedConfig.SiteDescription );
                AddMetaItem( "keywords", NamedConfig.SiteKeyword );
                                        
            }
        }

        private void SetCanonicalization()
        {
            string url = Request.Url.ToString();
            string cannonUrl = url.Substring( UrlPath.StorefrontUrl.Length - 1 );

            if( 
                cannonUrl.ToLower().Contains( "-details.aspx" ) ||
                cannonUrl.ToLower().Contains( "-list.aspx" ) ||
                cannonUrl.ToLower().Contains( "-items.aspx" ) ||
                cannonUrl.ToLower().Contains( "catalog.aspx" ) ||
                cannonUrl.ToLower().Contains( "department.aspx" ) ||
                cannonUrl.ToLower().Contains( "product.aspx" ) )
            {

                WebUtilities.PageCannonicalization( Page, cannonUrl, StoreContext.Culture );
            }
        }

        private void AddIconLink()
        {
            HtmlLink icon = new HtmlLink();
            icon.Attributes.Add( "rel", "shortcut icon" );
            icon.Attributes.Add( "type", "image/vnd.microsoft.icon" );
            icon.Href = "~/favicon.ico";
            Page.Header.Controls.Add( icon );
        }

        private void RegisterGoogleAnalytics()
        {
            string script;
            if( IsTransaction )
                script = GoogleAnalyticUtilities.RegisterTransactionScript( OrderID );
            else
                script = GoogleAnalyticUtilities.RegisterTrackingScript();

            // The tracking script is registered only when this master is not itself nested in
            // another master page.
            if( MasterPageFile == null )
            {
                ScriptManager.RegisterStartupScript( this, GetType(), "GoogleAnalytics", script, false );
            }
        }

        private void ConfigAjaxAsyncPostBackError()
        {
            if( DataAccessContext.Configurations.GetBoolValueNoThrow( "ShowDetailAjaxErrorMessage" ) )
            {
                ScriptManager scriptManager =
                    ScriptManager.GetCurrent( Page );
                scriptManager.AsyncPostBackError +=
                    new EventHandler<AsyncPostBackErrorEventArgs>( ScriptManager_AsyncPostBackError );
            }
        }

        protected void ScriptManager_AsyncPostBackError( object sender, AsyncPostBackErrorEventArgs e )
        {
            ScriptManager scriptManager =
                ScriptManager.GetCurrent( Page );

            scriptManager.AsyncPostBackErrorMessage =
                String.Format( "Exception Type: {0}\n\nMessage: {1}\n\nMethod: {2}\n\nStack Trace:\n{3}",
                new object[] {
                    e.Exception.GetType().ToString(),
                    e.Exception.Message,
                    e.Exception.TargetSite,
                    e.Exception.StackTrace } );
        }
        
        private void RegisterClientScriptLibraries()
        {
            ScriptManager.RegisterClientScriptInclude( Page, typeof( Page ), "ForCallOut", "ClientScripts/Utilities.js" );
            ScriptManager.RegisterClientScriptInclude( Page, typeof( Page ), "jquery", "ClientScripts/JQuery/jquery-1.8.1.min.js" );
            ScriptManager.RegisterClientScriptInclude( Page, typeof( Page ), "jquerycycle", "ClientScripts/JQuery/jquery.cycle.all.min.js" );
            ScriptManager.RegisterClientScriptInclude( Page, typeof( Page ), "jquerypop", "ClientScripts/JQuery/jquery.pop.js" );
            // This master also includes the slides plugin, which the blog master does not.
            ScriptManager.RegisterClientScriptInclude( Page, typeof( Page ), "jqueryslide", "ClientScripts/JQuery/slides.min.jquery.js" );
        }

        private void CheckRedirectToMobile()
        {
            StoreRetriever storeRetriever = new StoreRetriever();
            Store store = storeRetriever.GetStore();

            // Redirection depends on both the per-store MobileView setting and the client being
            // detected as mobile.
            if( DataAccessContext.Configurations.GetBoolValue( "MobileView", store ) &&
                UrlManager.IsMobileClient() )
            {
                //this is for view desktop theme.
                if( !String.IsNullOrEmpty( Request.QueryString["IsViewMobile"] ) )
                {
                    // An IsViewMobile value in the query string is stored in the session, so the
                    // visitor's choice carries over to later requests.
                    bool IsViewMobile = ConvertUtilities.ToBoolean( Request.QueryString["IsViewMobile"] );
                    Session["IsViewMobile"] = ConvertUtilities.ToString( IsViewMobile );
                }

                // Redirects by default when no choice has been stored; a stored false keeps the
                // visitor on the desktop site.
                if( (Session["IsViewMobile"] == null) || (ConvertUtilities.ToBoolean( Session["IsViewMobile"].ToString() )) )
                {
                    string redirectUrl = string.Empty;
                    string requestUrl = Request.Url.AbsoluteUri;

                    if( requestUrl.StartsWith( "http://www." ) )
                        redirectUrl = requestUrl.Substring( store.UrlName.Length + 12 );
                    else if( requestUrl.StartsWith( "https://www." ) )
                        redirectUrl = requestUrl.Substring( store.UrlName.Length + 13 );
                    else if( requestUrl.StartsWith( "http://" ) )
                        redirectUrl = requestUrl.Substring( store.UrlName.Length + 8 );
                    else if( requestUrl.StartsWith( "https://" ) )
                        redirectUrl = requestUrl.Substring( store.UrlName.Length + 9 );

                    Response.Redirect( "~/" + UrlManager.MobileFolder + "/" + redirectUrl );
                }
            }
        }

        private void RegisterFixCss()
        {
            //checking is IE ?
            string browserName = Request.Browser.Browser.ToLower();
            // Adds the IE-only stylesheet inside a conditional comment, so only IE 9 applies it
            // even though every IE browser receives it.
            if( browserName == "ie" )
            {
                Page.Header.Controls.Add( CreateLiteral( "<!--[if IE 9]>\n" ) );
                Page.Header.Controls.Add( CreateLink( "~/App_Themes/FrontCommon/DefaultFixIE.css" ) );
                Page.Header.Controls.Add( CreateLiteral( "<![endif]-->" ) );
            }
        }
        
        public BaseMasterPage()
        {
            Load += new EventHandler( BaseMasterPage_Load );
        }

        private void BaseMasterPage_Load( object sender, EventArgs e )
        {
            if( !DataAccessContext.ApplicationSettings.InstallCompleted && 
                !IsPageErrorException() )
            {
                // This path is relative, so it resolves against the current page's folder; the
                // blog master uses "~/" instead.
                Response.Redirect( "Install/PermissionCheck.aspx" );
            }

            DatabaseConnectionService dbConnectionService = new DatabaseConnectionService();
            if( !dbConnectionService.TryConnect() )
            {
                throw new Exception( "Database Connection Error." +
                    "There is an error while attempting to connect to the database. " +
                        "Please verify your connection string in the file." );
            }
            
            SSLVerifyAndRedirect();
            SetMetaAndTitle();
            AddIconLink();
            RegisterGoogleAnalytics();
            ConfigAjaxAsyncPostBackError();
            RegisterFixCss();
            RegisterClientScriptLibraries();

            if( KeyUtilities.IsMultistoreLicense() )
            {
                SetCanonicalization();
            }

            //enable disable mobile view & mobile site url
            CheckRedirectToMobile();
        }

        protected bool IsRestrictedAccessPage()
        {
            string absolutePath = Request.Url.AbsolutePath.ToLower();
            bool flag = true;

            if( absolutePath.Contains( "userlogin.aspx" ) ||
            absolutePath.Contains( "register.aspx" ) ||
            absolutePath.Contains( "forgotpassword.aspx" ) ||
            absolutePath.Contains( "resetpassword.aspx" ) ||
            absolutePath.Contains( "passwordrecoveryfinished.aspx" ) ||
            absolutePath.Contains( "registerfinish.aspx" ) ||
            absolutePath.Contains( "affiliatelogin.aspx" ) ) 
            {                
                flag = false;
            }
            return flag;
        }
    }
}
